// Stand-in for Unity's scene objects: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, Collider.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

	public partial class Object
	{
		static int lastId;
		int id = ++lastId;
		string objName = "";
		internal bool destroyed;
		public string name
		{
			get => this is Component c ? c.go.objName : objName;
			set { if (this is Component c) c.go.objName = value; else objName = value; }
		}
		internal Object Copy() { Object o = (Object)MemberwiseClone(); o.id = ++lastId; return o; }
		static bool Alive(Object o) => (object)o != null && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || ((object)a == null ? !Alive(b) : (object)b == null && !Alive(a));
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && !Alive(this);
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object o, float t = 0f) { EngineHost.QueueDestroy(o, t); }
		public static void DestroyImmediate(Object o) { EngineHost.DestroyNow(o); }
		/// <summary>
		/// Does nothing; Unity keeps the object alive across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object o) { }
		public static Object Instantiate(Object original) => EngineHost.Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)EngineHost.Clone(original, position, rotation);
		public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.Find(typeof(T)).Cast<T>().ToArray();
		public static T FindObjectOfType<T>() where T : Object => (T)EngineHost.Find(typeof(T)).FirstOrDefault();
	}

	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool live, asset, selfActive = true;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			components.Add(transform = (Transform)EngineHost.Make(this, typeof(Transform)));
			EngineHost.Register(this);
			foreach (Type t in types) AddComponent(t);
		}
		public Transform transform { get; }
		public GameObject gameObject => this;
		public bool activeSelf => selfActive;
		public bool activeInHierarchy => selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			selfActive = value;
			EngineHost.Sync(this);
		}

		public Component AddComponent(Type t)
		{
			Component c = EngineHost.Make(this, t);
			components.Add(c);
			if (live) EngineHost.Wake(c);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		internal IEnumerable<GameObject> Tree(bool inactive)
		{
			if (!inactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform c in transform.children.ToArray())
				foreach (GameObject g in c.gameObject.Tree(inactive)) yield return g;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();

		public void SendMessage(string method, SendMessageOptions options) { Send(method, options, false, null); }
		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Send(method, options, value != null, value); }
		void Send(string method, SendMessageOptions options, bool hasArg, object arg)
		{
			bool got = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour && !c.destroyed) got |= EngineHost.Message(c, method, hasArg, arg);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		public static GameObject Find(string path)
		{
			string[] parts = path.TrimStart('/').Split('/');
			foreach (GameObject g in EngineHost.AllObjects)
			{
				if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
				Transform t = g.transform;
				int i = parts.Length - 2;
				for (; i >= 0 && t.parent != null && t.parent.name == parts[i]; i--) t = t.parent;
				if (i < 0 && (!path.StartsWith("/") || t.parent == null)) return g;
			}
			return null;
		}
	}

	public partial class Component : Object
	{
		internal GameObject go;
		internal bool awoken, isOn, started;
		protected Component() { go = EngineHost.making; }
		internal virtual bool on => true;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public bool CompareTag(string t) => go.tag == t;
		public Component GetComponent(Type t) => go.GetComponent(t);
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string method, SendMessageOptions options) { go.SendMessage(method, options); }
		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(method, value, options); }
	}

	public partial class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		internal override bool on => m_Enabled;
		public bool enabled
		{
			get => m_Enabled;
			set { if (m_Enabled != value) { m_Enabled = value; if (go.live && awoken) EngineHost.Toggle(this, value); } }
		}
		public bool isActiveAndEnabled => m_Enabled && go.activeInHierarchy;
	}

	public partial class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.Run(this, routine, null);
		public Coroutine StartCoroutine(string method, object value = null)
		{
			System.Reflection.MethodInfo m = EngineHost.Method(GetType(), method, value != null, true);
			if (m != null) return EngineHost.Run(this, (IEnumerator)m.Invoke(m.IsStatic ? null : this, m.GetParameters().Length == 1 ? new[] { value } : new object[0]), method);
			Debug.LogError("Coroutine '" + method + "' couldn't be started!");
			return null;
		}
		public void StopCoroutine(string method) { EngineHost.Stop(this, c => c.method == method); }
		public void StopAllCoroutines() { EngineHost.Stop(this, c => true); }
		public void Invoke(string method, float time) { EngineHost.invokes.Add(new EngineHost.Call { owner = this, method = method, due = Time.time + time }); }
		public static void print(object message) { Debug.Log(message); }
	}

	public partial class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform up;
		public Vector3 localPosition, localScale = Vector3.one, localEulerAngles;
		public Quaternion localRotation = Quaternion.identity;
		static Vector3 Div(Vector3 a, Vector3 s) => new Vector3(s.x == 0 ? a.x : a.x / s.x, s.y == 0 ? a.y : a.y / s.y, s.z == 0 ? a.z : a.z / s.z);
		public Vector3 lossyScale => up == null ? localScale : Vector3.Scale(up.lossyScale, localScale);
		public Vector3 position
		{
			// Position and lossyScale ignore localRotation and localEulerAngles, so a rotated
			// parent does not turn its children as it does in Unity.
			get => up == null ? localPosition : up.position + Vector3.Scale(up.lossyScale, localPosition);
			set => localPosition = up == null ? value : Div(value - up.position, up.lossyScale);
		}
		public Transform parent { get => up; set => SetParent(value, true); }
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position, scale = lossyScale;
			up?.children.Remove(this);
			up = p;
			p?.children.Add(this);
			if (worldPositionStays) { position = pos; localScale = p == null ? scale : Div(scale, p.lossyScale); }
			EngineHost.Reparented(go);
		}
		public int childCount => children.Count;
		public Transform GetChild(int i) => children[i];
		public int GetSiblingIndex() => up == null ? EngineHost.Roots.IndexOf(go) : up.children.IndexOf(this);
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string n in path.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.name == n)) == null) return null;
			return t;
		}
		/// <summary>
		/// Moves in world space; Unity's one-argument Translate moves along the object's own
		/// rotated axes.
		/// </summary>
		public void Translate(Vector3 v) { position += v; }
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public partial class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		internal override bool on => m_Enabled;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
	}

	public partial class YieldInstruction { }
	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed partial class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string method;
		internal readonly List<IEnumerator> stack = new List<IEnumerator>();
		internal object wait;
		internal int frame;
		internal float since;
		internal bool done;
	}
}
