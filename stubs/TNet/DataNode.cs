// Stand-in for TNet's DataNode, List<T> and Player: a named value with named children; a list; a player with its data.
using System;

namespace TNet
{
    public class DataNode
    {
        public string name;
        public object value;
        public System.Collections.Generic.List<DataNode> children = new System.Collections.Generic.List<DataNode>();

        public DataNode(string name, object value) { this.name = name; this.value = value; }

        public DataNode GetChild(string name)
        {
            foreach (DataNode c in children) if (c.name == name) return c;
            return null;
        }

        public DataNode SetChild(string name, object value)
        {
            DataNode c = GetChild(name);
            if (c == null) children.Add(c = new DataNode(name, value));
            else c.value = value;
            return c;
        }

        public T GetChild<T>(string name)
        {
            DataNode c = GetChild(name);
            if (c == null || c.value == null) return default(T);
            return c.value is T ? (T)c.value : (T)Convert.ChangeType(c.value, typeof(T));
        }
    }

    public class List<T> : System.Collections.Generic.List<T>
    {
        public int size { get { return Count; } }
    }

    public class Player
    {
        public string name;
        public int id;
        public object data;
        public DataNode dataNode { get { return data as DataNode; } }
    }
}
