// Stand-in for Unity's player loop: object registry, message dispatch, frames, coroutines, Invoke, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		internal class Call { public MonoBehaviour owner; public string method; public float due; }
		internal static GameObject making;
		static readonly List<GameObject> all = new List<GameObject>();
		static readonly List<Component> comps = new List<Component>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Call> invokes = new List<Call>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string, bool), MethodInfo[]> methods = new Dictionary<(Type, string, bool), MethodInfo[]>();

		public static List<GameObject> AllObjects => all.Where(g => !g.destroyed && !g.asset).ToList();
		public static List<GameObject> Roots => AllObjects.Where(g => g.transform.parent == null).ToList();

		internal static void Register(GameObject g) { all.Add(g); g.live = true; }
		internal static Component Make(GameObject g, Type t)
		{
			GameObject before = making;
			making = g;
			try { return (Component)Activator.CreateInstance(t, true); }
			finally { making = before; }
		}

		// Message lookup: by name through the type hierarchy (up to the engine's own types), public or not.
		static MethodInfo[] Methods(Type t, string name, bool statics)
		{
			var key = (t, name, statics);
			if (methods.TryGetValue(key, out MethodInfo[] r)) return r;
			List<MethodInfo> l = new List<MethodInfo>();
			BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | (statics ? BindingFlags.Static : 0);
			for (; t != null && t.Namespace != "UnityEngine"; t = t.BaseType)
				l.AddRange(t.GetMethods(f).Where(m => m.Name == name && !m.IsGenericMethodDefinition));
			return methods[key] = l.ToArray();
		}
		internal static MethodInfo Method(Type t, string name, bool hasArg, bool statics = false)
		{
			MethodInfo[] ms = Methods(t, name, statics);
			return (hasArg ? ms.FirstOrDefault(m => m.GetParameters().Length == 1) : null)
				?? ms.FirstOrDefault(m => m.GetParameters().Length == 0) ?? ms.FirstOrDefault(m => m.GetParameters().All(p => p.IsOptional));
		}
		internal static bool Message(Component c, string name, bool hasArg = false, object arg = null)
		{
			MethodInfo m = Method(c.GetType(), name, hasArg);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Select(p => p.HasDefaultValue ? p.DefaultValue : Type.Missing).ToArray();
			if (hasArg && ps.Length == 1) args[0] = arg;
			object r = Invoke(c, m, args);
			if (r is IEnumerator e && c is MonoBehaviour b && !c.destroyed) Run(b, e, null);
			return true;
		}
		static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(m.IsStatic ? null : target, args); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException ? e.InnerException : e); return null; }
		}

		// Activation and lifecycle messages.
		internal static void Wake(Component c)
		{
			if (!c.awoken) { c.awoken = true; comps.Add(c); Message(c, "Awake"); }
			if (c.on && !c.isOn && c.go.live && !c.destroyed) { c.isOn = true; Message(c, "OnEnable"); }
		}
		static void Sleep(Component c)
		{
			if (c.isOn) { c.isOn = false; Message(c, "OnDisable"); }
			if (c is MonoBehaviour b) Stop(b, r => true);
		}
		internal static void Toggle(Component c, bool on)
		{
			if (on && !c.isOn) { c.isOn = true; Message(c, "OnEnable"); }
			else if (!on && c.isOn) { c.isOn = false; Message(c, "OnDisable"); }
		}
		internal static void Sync(GameObject g)
		{
			if (g.asset || g.destroyed) return;
			bool now = g.activeInHierarchy;
			if (now == g.live) return;
			g.live = now;
			foreach (Component c in g.components.ToArray())
				if (!c.destroyed) { if (now) Wake(c); else Sleep(c); }
			foreach (Transform t in g.transform.children.ToArray()) Sync(t.gameObject);
		}
		internal static void Reparented(GameObject g)
		{
			if (g.transform.parent?.gameObject.asset == true && !g.asset) MarkAsset(g); else Sync(g);
		}
		internal static void MarkAsset(GameObject g)
		{
			foreach (GameObject x in g.Tree(true))
			{
				foreach (Component c in x.components) if (c.isOn) Sleep(c);
				x.asset = true;
				x.live = false;
			}
		}
		public static void Pause(bool paused)
		{
			foreach (Component c in comps.ToArray())
				if (c is MonoBehaviour && c.isOn && !c.destroyed) Message(c, "OnApplicationPause", true, paused);
		}

		// Coroutines.
		internal static Coroutine Run(MonoBehaviour owner, IEnumerator e, string method)
		{
			if (e == null) return null;
			Coroutine co = new Coroutine { owner = owner, method = method };
			co.stack.Add(e);
			if (!owner.go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!"); co.done = true; return co; }
			routines.Add(co);
			Advance(co);
			return co;
		}
		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in routines.Where(c => c.owner == owner && !c.done && which(c)).ToArray()) c.done = true;
		}
		static void Advance(Coroutine co)
		{
			while (!co.done && co.stack.Count > 0)
			{
				IEnumerator e = co.stack[co.stack.Count - 1];
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); co.done = true; break; }
				if (co.done) break;
				if (!more) { co.stack.RemoveAt(co.stack.Count - 1); continue; }
				object y = e.Current;
				if (y is IEnumerator n) { co.stack.Add(n); continue; }
				if (y is Coroutine c && c.done) continue;
				co.wait = y;
				co.frame = Time.frameCount;
				co.since = Time.time;
				return;
			}
			co.done = true;
		}
		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (w is WaitForSeconds s) return Time.time >= co.since + s.seconds && Time.frameCount > co.frame;
			if (w is WWW www) { www.Wait(); return true; }
			if (w is Coroutine c) return c.done;
			return Time.frameCount > co.frame;
		}
		static void Resume()
		{
			foreach (Coroutine co in routines.ToArray())
				if (!co.done && Ready(co)) Advance(co);
			routines.RemoveAll(c => c.done);
		}

		// Destroy.
		internal static void QueueDestroy(Object o, float delay)
		{
			if ((object)o != null && !o.destroyed) doomed.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
		}
		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.destroyed) return;
			// Passing a Transform here leaves it in place with no message, whereas Unity logs an
			// error that a Transform cannot be destroyed.
			if (o is GameObject g) { Kill(g); g.transform.parent?.children.Remove(g.transform); }
			else if (o is Component c) { if (!(c is Transform)) { Unmake(c); c.go.components.Remove(c); } }
			else o.destroyed = true;
		}
		static void Unmake(Component c)
		{
			if (c.destroyed) return;
			Sleep(c);
			if (c.awoken) Message(c, "OnDestroy");
			c.destroyed = true;
			if (c is MonoBehaviour b) invokes.RemoveAll(i => i.owner == b);
		}
		static void Kill(GameObject g)
		{
			if (g.destroyed) return;
			foreach (Component c in g.components.ToArray()) Unmake(c);
			foreach (Transform t in g.transform.children.ToArray()) Kill(t.gameObject);
			g.destroyed = true; g.live = false;
		}

		// Instantiate: clone the hierarchy, copy serialized fields with references remapped into the clone, then wake it.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original is Component oc ? oc.go : original as GameObject;
			if (src == null) return original.Copy();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(src, map);
			foreach (KeyValuePair<Object, Object> p in map.ToArray())
				if (p.Key is Component c && !(c is Transform)) CopyFields(c, p.Value, c.GetType(), map);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = position ?? src.transform.position;
			root.transform.localRotation = rotation ?? src.transform.localRotation;
			root.transform.localScale = src.transform.localScale;
			root.live = false;
			foreach (GameObject g in root.Tree(true)) { g.asset = false; g.live = false; all.Add(g); }
			Sync(root);
			return map[original];
		}
		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name) { tag = src.tag, layer = src.layer, selfActive = src.selfActive, asset = true, live = false };
			all.Remove(g);
			Transform s = src.transform, t = g.transform;
			map[src] = g;
			map[s] = t;
			t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale; t.localEulerAngles = s.localEulerAngles;
			foreach (Component c in src.components)
				if (!(c is Transform)) g.components.Add((Component)(map[c] = Make(g, c.GetType())));
			foreach (Transform c in s.children) CloneTree(c.gameObject, map).transform.SetParent(t, false);
			return g;
		}
		static void CopyFields(object from, object to, Type t, Dictionary<Object, Object> map)
		{
			for (; t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					if (Map(f.GetValue(from), map, out object v)) f.SetValue(to, v);
				}
		}
		static bool Map(object v, Dictionary<Object, Object> map, out object r)
		{
			r = v;
			if (v == null || v is string || v.GetType().IsValueType) return true;
			if (v is Object o) { if (map.TryGetValue(o, out Object x)) r = x; return true; }
			Type t = v.GetType();
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) if (Map(a.GetValue(i), map, out object e)) n.SetValue(e, i);
				r = n;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) n.Add(Map(x, map, out object e) ? e : null);
				r = n;
				return true;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				r = Activator.CreateInstance(t, true);
				CopyFields(v, r, t, map);
				return true;
			}
			return false;
		}

		internal static IEnumerable<Object> Find(Type t)
		{
			foreach (GameObject g in AllObjects)
			{
				if (!g.activeInHierarchy) continue;
				if (t.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g.components.ToArray())
					if (t.IsInstanceOfType(c) && c.on && !c.destroyed) yield return c;
			}
		}

		// One frame, in the order of Unity's player loop.
		public static void Step(float dt)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledTime += dt;
			Component[] frame = comps.Where(c => c is MonoBehaviour).ToArray();
			foreach (Component c in frame)
				if (!c.started && c.isOn && !c.destroyed) { c.started = true; Message(c, "Start"); }
			// No FixedUpdate is ever sent in this stub, whereas Unity calls FixedUpdate on enabled
			// scripts on its fixed timestep, apart from Update.
			Each(frame, "Update");
			Resume();
			foreach (Call i in invokes.Where(i => i.due <= Time.time).ToArray())
				if (invokes.Remove(i) && !i.owner.destroyed) Message(i.owner, i.method);
			Each(frame, "LateUpdate");
			GUI.Begin();
			// OnGUI runs exactly once per frame here, whereas Unity calls it more than once a
			// frame, once for each GUI event such as layout and repaint.
			Each(frame, "OnGUI");
			GUI.End();
			foreach (KeyValuePair<Object, float> d in doomed.Where(d => d.Value <= Time.time).ToArray()) { doomed.Remove(d); DestroyNow(d.Key); }
			all.RemoveAll(g => g.destroyed);
			comps.RemoveAll(c => c.destroyed);
			Input.EndFrame();
		}
		static void Each(Component[] frame, string name)
		{
			foreach (Component c in frame)
				if (c.started && c.isOn && !c.destroyed) Message(c, name);
		}
	}
}
