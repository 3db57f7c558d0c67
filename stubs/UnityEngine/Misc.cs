// Stand-in for Unity's Resources, Application, PlayerPrefs, Input, Debug, attributes and UnityEvent: not Unity's code.
using System;
using System.Collections.Generic;
namespace UnityEngine {
	public static class Resources {
		static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static void Reset() { assets.Clear(); }
		public static void Add(string path, GameObject go) { MakeAsset(go); if (path != null) assets[path] = go; } // stand-in: register a prefab
		internal static void MakeAsset(GameObject go) { foreach (GameObject g in go.Tree(true)) { g.asset = true; Engine.objs.Remove(g); } }
		public static Object Load(string path) { Object o; return assets.TryGetValue(path, out o) ? o : null; }
		public static Object Load(string path, Type systemTypeInstance) { Object o = Load(path); return systemTypeInstance.IsInstanceOfType(o) ? o : null; }
		/// <summary>
		/// Does nothing and returns nothing here, whereas Unity frees assets that nothing
		/// references and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	public static class Application {
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static string loadedLevelName = "";
		public static bool isPlaying { get { return true; } }
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; // stand-in: settable
		/// <summary>
		/// Only logs the address, while Unity opens it in the browser or whatever app handles it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void AddScene(string name, Action build) { scenes[name] = build; } // stand-in: scene builder
		internal static void Reset() { scenes.Clear(); loadedLevelName = ""; internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
		public static void LoadLevel(string name) {
			loadedLevelName = name;
			foreach (GameObject g in Engine.objs.ToArray()) if (!g.transform.root.gameObject.keep) Engine.Kill(g);
			Action b; if (scenes.TryGetValue(name, out b)) b(); else Debug.LogError("Level '" + name + "' couldn't be loaded");
		}
	}
	public static class PlayerPrefs {
		/// <summary>
		/// Values live only in this dictionary while the process runs and are never written to
		/// disk, unlike Unity's PlayerPrefs.
		/// </summary>
		static Dictionary<string, object> d = new Dictionary<string, object>();
		static T Get<T>(string k, T def) { object v; return d.TryGetValue(k, out v) && v is T ? (T)v : def; }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { d[key] = value; }
		public static bool HasKey(string key) { return d.ContainsKey(key); }
		public static void DeleteAll() { d.Clear(); }
	}
	public enum KeyCode {
		Escape = 27
	}
	public static class Input {
		static HashSet<KeyCode> next = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		public static void Press(KeyCode key) { next.Add(key); } // stand-in: down for the next frame only
		internal static void Frame() { var t = down; down = next; next = t; next.Clear(); }
		internal static void Reset() { next.Clear(); down.Clear(); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// <summary>
		/// Uses the same test as GetKeyDown, so a key counts as held only for the one frame after
		/// Press, while Unity's GetKey stays true on every frame the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return down.Contains(key); }
	}
	public static class Debug {
		public static List<string> logs = new List<string>(); // stand-in: the last lines logged
		static void Put(string s) { Console.WriteLine(s); logs.Add(s); if (logs.Count > 200) logs.RemoveAt(0); }
		public static void Log(object message) { Put(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Put("Warning: " + message); }
		public static void LogError(object message) { Put("Error: " + message); }
		public static void LogException(Exception exception) { Put("Exception: " + exception); }
		/// <summary>
		/// Draws nothing, while Unity shows the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0, bool depthTest = true) { }
	}
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class RPC : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	[Serializable]
	public class UnityEvent {
		[NonSerialized] List<UnityAction> ls = new List<UnityAction>();
		public void AddListener(UnityAction call) { ls.Add(call); }
		public void Invoke() { foreach (UnityAction a in ls.ToArray()) a(); }
	}
	[Serializable]
	public class UnityEvent<T0> {
		[NonSerialized] List<UnityAction<T0>> ls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { ls.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in ls.ToArray()) a(arg0); }
	}
}
