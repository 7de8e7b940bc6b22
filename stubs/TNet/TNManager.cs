// Stand-in for TNet's TNManager: an in-process connection to a stand-in server; callbacks go by name to every active MonoBehaviour.
using System.Reflection;
using UnityEngine;

namespace TNet
{
    public static class TNManager
    {
        public static string playerName;
        public static bool isConnected { get; private set; }
        /// <summary>
        /// The id is always 1 while connected in this stub; TNet's TNManager gives the id that the
        /// server assigned to this player.
        /// </summary>
        public static int playerID { get { return isConnected ? 1 : 0; } }
        public static DataNode playerDataNode = new DataNode("Version", 0);
        public static DataNode playerData { get { return playerDataNode; } set { playerDataNode = value; } }
        static bool inChannel;
        static int lastId = 1;
        static List<Player> online = new List<Player>();
        public static List<Player> players { get { return inChannel ? online : new List<Player>(); } }

        public static void Connect(string address)
        {
            // In this stub, any non-empty address connects at once, and the callback is raised
            // before Connect returns; TNet's TNManager connects over the network and reports the
            // result later.
            isConnected = !string.IsNullOrEmpty(address);
            Broadcast("OnNetworkConnect", isConnected, isConnected ? null : "Unable to resolve the address");
        }

        public static void Disconnect()
        {
            if (!isConnected) return;
            isConnected = inChannel = false;
            Broadcast("OnNetworkDisconnect");
        }

        public static void JoinChannel(int channelID, string levelName)
        {
            // In this stub, the channel id and level name are ignored, and the join succeeds
            // whenever connected; TNet joins the given channel and loads the named level.
            inChannel = isConnected;
            Broadcast("OnNetworkJoinChannel", inChannel, inChannel ? null : "Not connected");
        }

        public static void AddRemotePlayer(string name, int state, int lv)
        {
            Player p = Find(name);
            if (p == null) online.Add(p = new Player { name = name, id = ++lastId });
            DataNode node = new DataNode("state", 0);
            node.SetChild("state", state);
            node.SetChild("lv", lv);
            bool joined = p.data == null;
            p.data = node;
            if (joined && inChannel) Broadcast("OnNetworkPlayerJoin", p);
        }

        public static void RemoveRemotePlayer(string name)
        {
            Player p = Find(name);
            if (p == null) return;
            online.Remove(p);
            if (inChannel) Broadcast("OnNetworkPlayerLeave", p);
        }

        public static void Deliver(string rfcName, params object[] args)
        {
            if (!isConnected) { Debug.Log("TNet: not connected, " + rfcName + " dropped"); return; }
            foreach (TNObject tno in Object.FindObjectsOfType<TNObject>()) RunRFC(tno, rfcName, args);
        }

        static Player Find(string name)
        {
            foreach (Player p in online) if (p.name == name) return p;
            return null;
        }

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] a = new object[ps.Length];
            for (int i = 0; i < a.Length; i++) a[i] = i < args.Length ? args[i] : ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
            try { m.Invoke(mb, a); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Broadcast(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
            {
                MethodInfo m = mb.GetType().GetMethod(name, Flags);
                if (m != null && mb.isActiveAndEnabled) Call(mb, m, args);
            }
        }

        internal static void RunRFC(TNObject tno, string name, object[] args)
        {
            bool found = false;
            foreach (MonoBehaviour mb in tno.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = mb.GetType().GetMethod(name, Flags);
                if (m == null || !m.IsDefined(typeof(RFC), true)) continue;
                found = true;
                Call(mb, m, args);
            }
            if (!found) Debug.Log("TNet: no RFC " + name + " on " + tno.name);
        }
    }
}
