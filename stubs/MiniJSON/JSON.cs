// Stand-in for MiniJSON: Deserialize gives Dictionary<string,object>, List<object>, int/long, double, string, bool or null (null for invalid JSON), through Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class JSON
{
    public static object Deserialize(string json)
    {
        try { return Convert(JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })); }
        catch (System.Exception) { return null; }
    }

    static object Convert(JToken t)
    {
        if (t == null) return null;
        switch (t.Type)
        {
            case JTokenType.Object:
                Dictionary<string, object> d = new Dictionary<string, object>();
                foreach (JProperty p in ((JObject)t).Properties()) d[p.Name] = Convert(p.Value);
                return d;
            case JTokenType.Array:
                List<object> l = new List<object>();
                foreach (JToken i in t) l.Add(Convert(i));
                return l;
            case JTokenType.Integer:
                long n = (long)t;
                // Integers that fit in an int come back as int in this stub, while MiniJSON
                // returns every integer as long.
                return n >= int.MinValue && n <= int.MaxValue ? (object)(int)n : n;
            case JTokenType.Float:
                return (double)t;
            default:
                return ((JValue)t).Value;
        }
    }
}
