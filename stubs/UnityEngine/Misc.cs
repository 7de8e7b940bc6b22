// Stand-in for Unity's runtime services: Application, PlayerPrefs, Debug, Input, Screen, SystemInfo, Time, Random, Resources, GUI, audio, Camera, Physics, AndroidJavaObject.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
		Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
		SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public static partial class Application
	{
		static T Env<T>(string name, T def) where T : struct { T v; return Enum.TryParse(Environment.GetEnvironmentVariable(name), true, out v) ? v : def; }
		public static RuntimePlatform platform { get; set; } = Env("UNITY_PLATFORM", RuntimePlatform.LinuxPlayer);
		public static SystemLanguage systemLanguage { get; set; } = Env("UNITY_LANGUAGE", SystemLanguage.English);
		public static bool isEditor => false;
		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		/// <summary>
		/// Only prints the URL; Unity opens it in the platform's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static partial class PlayerPrefs
	{
		// Kept in the file that UNITY_PREFS names (read at the start, written at each change); else in memory.
		static readonly string file = Environment.GetEnvironmentVariable("UNITY_PREFS");
		static readonly Dictionary<string, object> prefs = string.IsNullOrEmpty(file) || !File.Exists(file) ? new Dictionary<string, object>()
			: JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)).ToDictionary(p => p.Key, p => p.Value is long l ? (int)l : p.Value);
		static void Changed() { if (!string.IsNullOrEmpty(file)) File.WriteAllText(file, JsonConvert.SerializeObject(prefs)); }
		static T Get<T>(string key, T def) { object v; return prefs.TryGetValue(key, out v) && v is T t ? t : def; }
		public static string GetString(string key, string def = "") => Get(key, def);
		public static int GetInt(string key, int def = 0) => Get(key, def);
		public static float GetFloat(string key, float def = 0f) => Get(key, def);
		public static void SetString(string key, string v) { prefs[key] = v; Changed(); }
		public static void SetInt(string key, int v) { prefs[key] = v; Changed(); }
		public static bool HasKey(string key) => prefs.ContainsKey(key);
		public static void DeleteKey(string key) { prefs.Remove(key); Changed(); }
		public static void DeleteAll() { prefs.Clear(); Changed(); }
	}

	public static partial class Debug
	{
		/// <summary>
		/// Fixed at false, while Unity returns true in the Editor and in development builds.
		/// </summary>
		public static bool isDebugBuild => false;
		static string S(object m) => m == null ? "Null" : m.ToString();
		public static void Log(object m) { Console.WriteLine(S(m)); }
		public static void LogWarning(object m) { Console.WriteLine("Warning: " + S(m)); }
		public static void LogError(object m) { Console.WriteLine("Error: " + S(m)); }
		public static void LogException(Exception e)
		{
			Console.WriteLine(e.GetType().Name + ": " + e.Message);
			foreach (string l in (e.StackTrace ?? "").Split('\n')) if (!l.Contains(" System.Reflection.")) Console.WriteLine(l.TrimEnd());
		}
	}

	public static partial class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition { get; private set; }
		public static bool GetKey(KeyCode k) => held.Contains(k);
		public static bool GetKeyDown(KeyCode k) => down.Contains(k);
		public static bool GetKeyUp(KeyCode k) => up.Contains(k);
		public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
		public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
		public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static void SetMousePosition(Vector3 p) { mousePosition = p; }
		public static void SetMouseButton(int button, bool isDown) { SetKey(KeyCode.Mouse0 + button, isDown); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetKey(KeyCode k, bool isDown)
		{
			if (isDown && held.Add(k)) down.Add(k);
			if (!isDown && held.Remove(k)) up.Add(k);
		}
		internal static void EndFrame() { down.Clear(); up.Clear(); axes.Clear(); }
	}

	public static partial class Screen
	{
		/// <summary>
		/// Settable defaults here; in Unity width and height are read-only and report the real
		/// display.
		/// </summary>
		public static int width { get; set; } = 1136;
		public static int height { get; set; } = 640;
	}

	public static partial class SystemInfo
	{
		static string id;
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (id != null) return id;
				string src = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
				return id = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(src))).ToLowerInvariant();
			}
		}
	}

	public static partial class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public static partial class Random
	{
		static System.Random rng = new System.Random();
		public static void InitState(int seed) { rng = new System.Random(seed); }
		public static int Range(int min, int max) => min >= max ? min : rng.Next(min, max);
		/// <summary>
		/// Float Range and value exclude the upper bound because NextDouble stays below 1, unlike
		/// Unity, where both ends are inclusive.
		/// </summary>
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static float value => (float)rng.NextDouble();
		public static Vector2 insideUnitCircle
		{
			get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
		}
	}

	public partial class TextAsset : Object
	{
		byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { data = bytes; }
		public byte[] bytes => data;
		public string text => new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd();
		public override string ToString() => text;
	}

	public static partial class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			if (!prefab.asset) EngineHost.MarkAsset(prefab);
			prefab.SetActive(true);
			prefabs[path] = prefab;
		}
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type t)
		{
			GameObject g;
			if (prefabs.TryGetValue(path, out g))
				return t.IsInstanceOfType(g) ? g : typeof(Component).IsAssignableFrom(t) ? g.GetComponent(t) : null;
			if (t.IsAssignableFrom(typeof(TextAsset)))
				foreach (string ext in new[] { "", ".txt", ".csv", ".bytes" })
				{
					string f = Path.Combine(root, path + ext);
					if (File.Exists(f)) return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) };
				}
			// Any path yields a new clip of length zero even when no such file exists; Unity
			// returns null for a missing asset.
			if (t == typeof(AudioClip)) return new AudioClip { name = Path.GetFileName(path) };
			return null;
		}
	}

	public partial class GUIStyle { public static GUIStyle none => new GUIStyle(); }
	public partial class GUIContent
	{
		public string text = "";
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public static GUIContent none => new GUIContent();
	}

	public static partial class GUI
	{
		public class Drawn { public string caption; public Rect rect; public int window = -1, order; }
		public delegate void WindowFunction(int id);
		public static List<Drawn> buttons = new List<Drawn>();
		public static List<string> labels = new List<string>();
		static List<Drawn> drawing = new List<Drawn>();
		static List<string> labelling = new List<string>();
		static HashSet<int> front = new HashSet<int>(), lastFront = new HashSet<int>();
		static string clickCaption, frameCaption;
		static Drawn clickTarget, frameTarget;
		static int window = -1;
		static Vector2 origin;

		public static bool ClickCaption(string caption) { clickCaption = caption; return buttons.Any(b => b.caption == caption); }
		public static bool ClickAt(Vector2 point)
		{
			clickTarget = buttons.Where(b => b.rect.Contains(point))
				.OrderBy(b => b.window < 0 ? 0 : lastFront.Contains(b.window) ? 2 : 1).ThenBy(b => b.order).LastOrDefault();
			return clickTarget != null;
		}
		internal static void Begin()
		{
			drawing = new List<Drawn>();
			labelling = new List<string>();
			front = new HashSet<int>();
			frameCaption = clickCaption; frameTarget = clickTarget;
			clickCaption = null; clickTarget = null;
		}
		internal static void End() { buttons = drawing; labels = labelling; lastFront = front; window = -1; origin = Vector2.zero; }

		static bool Record(Rect r, string caption)
		{
			Drawn d = new Drawn { caption = caption ?? "", rect = new Rect(r.x + origin.x, r.y + origin.y, r.width, r.height), window = window, order = drawing.Count };
			drawing.Add(d);
			if (frameCaption != null && frameCaption == d.caption) { frameCaption = null; return true; }
			if (frameTarget != null && frameTarget.caption == d.caption && frameTarget.window == d.window && frameTarget.order == d.order) { frameTarget = null; return true; }
			return false;
		}
		public static bool Button(Rect r, string text) => Record(r, text);
		public static bool Button(Rect r, string text, GUIStyle style) => Record(r, text);
		/// <summary>
		/// Box and DrawTexture draw nothing and only Button calls are recorded, whereas Unity
		/// renders all of them.
		/// </summary>
		public static void Box(Rect r, GUIContent content) { }
		public static void DrawTexture(Rect r, Texture image) { }
		public static void DrawTexture(Rect r, Texture image, ScaleMode mode) { }
		internal static void AddLabel(string text) { labelling.Add(text); }
		static Rect Window(int id, Rect r, WindowFunction func)
		{
			int w = window; Vector2 o = origin;
			window = id; origin = o + r.position;
			try { func(id); } finally { window = w; origin = o; }
			return r;
		}
		public static Rect Window(int id, Rect r, WindowFunction func, string text, GUIStyle style) => Window(id, r, func);
		public static Rect Window(int id, Rect r, WindowFunction func, Texture image, GUIStyle style) => Window(id, r, func);
		public static void BringWindowToFront(int id) { front.Add(id); }
	}

	public partial class GUILayoutOption { }
	public static partial class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { GUI.AddLabel(text); }
	}

	public partial class AudioClip : Object
	{
		internal AudioClip() { }
		public float length { get; internal set; }
	}

	public static partial class AudioListener
	{
		public static float volume { get; set; } = 1f;
	}

	public partial class AudioSource : Behaviour
	{
		public static List<string> played = new List<string>();
		public AudioClip clip;
		public bool loop;
		float vol = 1f;
		public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
		bool playing;
		float startedAt;
		/// <summary>
		/// No sound is played. A clip from Resources.Load has length zero, so a non-looping source
		/// reports false right after Play, while Unity reports true until the clip ends.
		/// </summary>
		public bool isPlaying => playing && (loop || clip != null && Time.unscaledTime < startedAt + clip.length);
		static string N(AudioClip c) => c == null ? "null" : c.name;
		public void Play() { playing = true; startedAt = Time.unscaledTime; played.Add((loop ? "bgm " : "play ") + N(clip)); }
		public void Pause() { playing = false; }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip c) { played.Add("sfx " + N(c)); }
	}

	public partial class Camera : Behaviour
	{
		public float orthographicSize = 5f, depth;
		public static Camera main
		{
			get
			{
				Camera[] all = EngineHost.Find(typeof(Camera)).Cast<Camera>().ToArray();
				// Falls back to any camera when none is tagged MainCamera; Unity returns null in
				// that case.
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}
		float Unit => 2f * orthographicSize / Screen.height;
		/// <summary>
		/// Treats the camera as orthographic and unrotated; Unity applies the camera's full
		/// projection and rotation.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * Unit, c.y + (p.y - Screen.height / 2f) * Unit, c.z + p.z);
		}
		public Ray ScreenPointToRay(Vector3 p) { Vector3 o = ScreenToWorldPoint(new Vector3(p.x, p.y, 0)); return new Ray(o, Vector3.forward); }
	}

	public partial struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform => collider != null ? collider.transform : null;
	}

	public static partial class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			// Only BoxColliders are tested, and the ray is taken straight along +z from its origin
			// with no rotation; Unity casts along the ray's direction against every collider type.
			foreach (BoxCollider b in EngineHost.Find(typeof(BoxCollider)))
			{
				if ((layerMask & (1 << b.gameObject.layer)) == 0) continue;
				Vector3 s = b.transform.lossyScale, c = b.transform.position + Vector3.Scale(s, b.center), h = Vector3.Scale(s, b.size) / 2f;
				h = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
				Vector3 o = ray.origin;
				float d = Math.Max(0f, c.z - h.z - o.z);
				if (o.x >= c.x - h.x && o.x <= c.x + h.x && o.y >= c.y - h.y && o.y <= c.y + h.y && d <= maxDistance)
					hits.Add(new RaycastHit { collider = b, distance = d, point = new Vector3(o.x, o.y, o.z + d) });
			}
			return hits.OrderBy(x => x.distance).ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
			hit = all.FirstOrDefault();
			return all.Length > 0;
		}
	}

	public partial class AndroidJavaObject
	{
		readonly string cls;
		public AndroidJavaObject(string className, params object[] args) { cls = className; Console.WriteLine("AndroidJavaObject " + cls + ".<init>"); }
		public void Call(string method, params object[] args) { Console.WriteLine("AndroidJavaObject " + cls + "." + method); }
		/// <summary>
		/// Only prints and returns default(T); Unity invokes the Java method and converts its
		/// result.
		/// </summary>
		public T Call<T>(string method, params object[] args) { Call(method, args); return default(T); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum TimeScope { Today, Week, AllTime }
}
