// Stand-in for ExitGames.Client.Photon's common types: Hashtable (null for a missing key), ConnectionProtocol, DebugLevel.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol { Udp, Tcp }

    public enum DebugLevel { OFF, ERROR, WARNING, INFO, ALL }

    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }

        public override string ToString()
        {
            List<string> l = new List<string>();
            foreach (KeyValuePair<object, object> p in this) l.Add(p.Key + "=" + p.Value);
            return "{" + string.Join(", ", l) + "}";
        }
    }
}
