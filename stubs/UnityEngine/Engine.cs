// Stand-in for Unity's player loop, messages, coroutines, cloning and Time: not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine {
	public static class Time {
		public static float time { get { return (float)Engine.t; } }
		public static float fixedTime { get { return (float)Engine.ft; } }
		/// <summary>
		/// Every frame here lasts exactly fixedDeltaTime times timeScale (0.02 at the defaults), so
		/// Update always reads that value, while Unity measures the real length of each frame.
		/// </summary>
		public static float deltaTime { get { return Engine.inFixed ? fixedDeltaTime : fixedDeltaTime * timeScale; } }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1;
	}
	public static partial class Engine { // stand-in: the host's side of Unity's player loop
		internal static List<GameObject> objs = new List<GameObject>();
		internal static List<Coroutine> cos = new List<Coroutine>();
		internal static List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		internal static double t, ft; internal static int frames; internal static bool inFixed;
		static partial void ResetPhysics();
		static partial void StepPhysics(float dt);
		static partial void ResetPhoton();
		static partial void UpdatePhoton();
		static partial void ResetTweens();
		static partial void UpdateTweens();
		static List<Action> nextFrame = new List<Action>();
		// stand-in: runs the action at the start of the next frame (Photon callbacks, A* paths, Unity Ads)
		internal static void NextFrame(Action a) { nextFrame.Add(a); }
		public static void Reset() {
			foreach (GameObject g in objs.ToArray()) Kill(g);
			objs.Clear(); cos.Clear(); doomed.Clear();
			t = ft = 0; frames = 0; Time.timeScale = 1; Time.fixedDeltaTime = 0.02f;
			Input.Reset(); Resources.Reset(); Debug.logs.Clear(); PlayerPrefs.DeleteAll(); Application.Reset();
			nextFrame.Clear(); ResetPhysics(); ResetPhoton(); ResetTweens();
		}
		public static void Run(float seconds) { for (int n = (int)Math.Round(seconds / 0.02f); n > 0; n--) Step(); }
		static IEnumerable<MonoBehaviour> Live() {
			foreach (GameObject g in objs.ToArray()) if (!g.dead && g.activeInHierarchy) foreach (MonoBehaviour b in g.comps.OfType<MonoBehaviour>().ToArray()) if (!b.dead && b.enabled && b.go.activeInHierarchy) yield return b;
		}
		static void Starts() { foreach (MonoBehaviour b in Live()) if (!b.started && b.awoken) { b.started = true; Call(b, "Start", null); } }
		static void Each(string m) { foreach (MonoBehaviour b in Live()) if (b.started) Call(b, m, null); }
		public static void Step() {
			double nt = t + Time.fixedDeltaTime * Time.timeScale;
			while (ft + Time.fixedDeltaTime <= nt + 1e-7) {
				inFixed = true; Starts(); Each("FixedUpdate");
				StepPhysics(Time.fixedDeltaTime);
				foreach (Coroutine c in cos.ToArray()) if (!c.done && c.wait is WaitForFixedUpdate) Advance(c);
				inFixed = false; ft += Time.fixedDeltaTime;
			}
			t = nt; frames++; Input.Frame();
			UpdatePhoton();
			List<Action> due = nextFrame; nextFrame = new List<Action>();
			foreach (Action a in due) a();
			UpdateTweens();
			Starts(); Each("Update");
			foreach (Coroutine c in cos.ToArray()) if (!c.done && c.frame < frames && (c.wait is WaitForSeconds ? c.until <= t + 1e-6 : !(c.wait is WaitForFixedUpdate || c.wait is Coroutine))) Advance(c);
			Each("LateUpdate");
			foreach (var d in doomed.ToArray()) if (d.Value <= t + 1e-6) { doomed.Remove(d); Kill(d.Key); }
			cos.RemoveAll(c => c.done);
		}
		static Dictionary<string, MethodInfo[]> cache = new Dictionary<string, MethodInfo[]>();
		internal static MethodInfo Find(Type type, string name, object[] args) {
			MethodInfo[] ms;
			if (!cache.TryGetValue(type.FullName + ":" + name, out ms)) {
				var l = new List<MethodInfo>();
				for (Type t = type; t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
					l.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
				cache[type.FullName + ":" + name] = ms = l.ToArray();
			}
			return ms.FirstOrDefault(m => Fits(m.GetParameters(), args)) ?? ms.FirstOrDefault(m => m.GetParameters().Length == args.Length) ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
		}
		internal static bool Fits(ParameterInfo[] ps, object[] a) {
			if (ps.Length != a.Length) return false;
			for (int i = 0; i < a.Length; i++) if (a[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(a[i])) return false;
			return true;
		}
		internal static bool Call(MonoBehaviour b, string name, object arg) {
			MethodInfo m = Find(b.GetType(), name, arg == null ? new object[0] : new[] { arg });
			if (m == null) return false;
			try {
				object r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator && !b.dead) Start(b, (IEnumerator)r, null);
			} catch (Exception e) { Debug.LogException(e.InnerException ?? e); }
			return true;
		}
		internal static Coroutine Start(MonoBehaviour b, IEnumerator e, string name) {
			if (!b.go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!"); return null; }
			var c = new Coroutine { mb = b, e = e, name = name };
			cos.Add(c); Advance(c); return c;
		}
		static void Advance(Coroutine c) {
			bool more = false;
			try { more = c.e.MoveNext(); } catch (Exception ex) { Debug.LogException(ex); }
			if (c.done) return;
			if (!more) {
				c.done = true;
				foreach (Coroutine w in cos.ToArray()) if (!w.done && w.wait == c) Advance(w);
				return;
			}
			object y = c.e.Current; c.frame = frames;
			if (y is IEnumerator) y = Start(c.mb, (IEnumerator)y, null);
			if (y is WaitForSeconds) c.until = t + ((WaitForSeconds)y).s;
			c.wait = y is Coroutine && ((Coroutine)y).done ? null : y;
		}
		internal static void Wake(Component c) {
			MonoBehaviour b = c as MonoBehaviour; if (b == null || b.dead || !b.go.activeInHierarchy) return;
			if (!b.awoken) { b.awoken = true; Call(b, "Awake", null); }
			if (b.enabled && !b.onEn && !b.dead && b.go.activeInHierarchy) { b.onEn = true; Call(b, "OnEnable", null); }
		}
		static void Sleep(MonoBehaviour b) {
			foreach (Coroutine c in cos) if (c.mb == b) c.done = true;
			if (b.onEn) { b.onEn = false; Call(b, "OnDisable", null); }
		}
		internal static void ActiveChanged(GameObject g, bool on) {
			foreach (GameObject x in g.Tree(false).ToArray()) foreach (MonoBehaviour b in x.comps.OfType<MonoBehaviour>().ToArray()) if (on) Wake(b); else Sleep(b);
		}
		internal static void EnableChanged(MonoBehaviour b) {
			if (!b.go.activeInHierarchy || !b.awoken) return;
			if (b.enabled) Wake(b); else if (b.onEn) { b.onEn = false; Call(b, "OnDisable", null); }
		}
		internal static void Kill(Object o) {
			// A Transform is skipped here without a message, whereas Unity refuses to destroy a
			// Transform and logs an error.
			if (!o || o is Transform) return;
			GameObject g = o as GameObject;
			if (g == null) {
				MonoBehaviour b = o as MonoBehaviour;
				if (b != null) { Sleep(b); if (b.awoken) Call(b, "OnDestroy", null); }
				var c = o as Component; if (c != null) c.go.comps.Remove(c);
				o.dead = true;
				return;
			}
			GameObject[] all = g.Tree(true).ToArray();
			if (g.activeInHierarchy) ActiveChanged(g, false);
			if (g.transform.p != null) g.transform.p.kids.Remove(g.transform);
			foreach (GameObject x in all) foreach (MonoBehaviour b in x.comps.OfType<MonoBehaviour>()) { foreach (Coroutine c in cos) if (c.mb == b) c.done = true; if (b.awoken) Call(b, "OnDestroy", null); }
			foreach (GameObject x in all) { objs.Remove(x); x.dead = true; foreach (Component c in x.comps) c.dead = true; }
		}
		internal static Object Clone(Object o, Vector3? pos, Quaternion? rot) {
			GameObject src = o as GameObject ?? (o as Component)?.gameObject;
			if (src == null) { Object n = o.Copy(); n.name = o.name + "(Clone)"; return n; }
			var map = new Dictionary<Object, Object>();
			GameObject root = Make(src, null, map);
			root.name = src.name + "(Clone)";
			foreach (var kv in map) if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0, kv.Key is FullInspector.ISerializedObject);
			if (pos != null) { root.transform.position = pos.Value; root.transform.rotation = rot.Value; }
			if (root.activeInHierarchy) ActiveChanged(root, true);
			return map[o];
		}
		static GameObject Make(GameObject s, Transform parent, Dictionary<Object, Object> map) {
			var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, active = s.active };
			map[s] = g; map[s.transform] = g.transform;
			if (parent != null) { g.transform.p = parent; parent.kids.Add(g.transform); }
			foreach (Component c in s.comps.Skip(1)) { var n = (Component)Activator.CreateInstance(c.GetType(), true); n.go = g; g.comps.Add(n); map[c] = n; }
			foreach (Transform k in s.transform.kids) Make(k.go, g.transform, map);
			return g;
		}
		static readonly object skip = new object();
		internal static void CopyFields(object a, object b, Dictionary<Object, Object> map, int depth, bool fi) {
			for (Type t = a.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)) {
						object v = CloneValue(f.GetValue(a), map, depth, fi);
						if (v != skip) f.SetValue(b, v);
					}
		}
		static object CloneValue(object v, Dictionary<Object, Object> map, int depth, bool fi) {
			if (v == null) return null;
			Object uo = v as Object; Object m;
			if (!ReferenceEquals(uo, null)) return map.TryGetValue(uo, out m) ? m : v;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Delegate || depth > 7) return skip;
			if (v is Array) { var a = (Array)((Array)v).Clone(); for (int i = 0; i < a.Length; i++) a.SetValue(CloneValue(a.GetValue(i), map, depth + 1, fi), i); return a; }
			if (t.GetConstructor(Type.EmptyTypes) == null) return skip;
			// Any list type with a parameterless constructor is rebuilt item by item here, while
			// Unity's serializer keeps only arrays and List<T> and leaves other collections out of
			// a clone.
			if (v is IList) { var l = (IList)Activator.CreateInstance(t); foreach (object x in (IList)v) l.Add(CloneValue(x, map, depth + 1, fi)); return l; }
			// Dictionaries are copied here too, unlike plain Unity components, whose serializer
			// skips Dictionary fields so that a clone keeps only what its own field initializer
			// gives.
			if (v is IDictionary) { var d = (IDictionary)Activator.CreateInstance(t); foreach (DictionaryEntry e in (IDictionary)v) d[CloneValue(e.Key, map, depth + 1, fi)] = CloneValue(e.Value, map, depth + 1, fi); return d; }
			if (!fi && !t.IsDefined(typeof(SerializableAttribute), false)) return skip;
			object n = Activator.CreateInstance(t); CopyFields(v, n, map, depth + 1, fi); return n;
		}
	}
}
