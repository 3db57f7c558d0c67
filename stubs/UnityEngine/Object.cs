// Stand-in for Unity's Object, GameObject, Component, Behaviour and MonoBehaviour: not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public class Object {
		static int ids;
		int id = ++ids;
		internal bool dead;
		string _name = "";
		public virtual string name { get { return _name; } set { _name = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		static bool Null(Object o) { return ReferenceEquals(o, null) || o.dead; }
		public static bool operator ==(Object a, Object b) { return Null(a) ? Null(b) : !Null(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Null(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && dead; }
		public override int GetHashCode() { return id; }
		internal Object Copy() { Object o = (Object)MemberwiseClone(); o.id = ++ids; return o; }
		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { if (obj) Engine.doomed.Add(new KeyValuePair<Object, double>(obj, Engine.t + t)); }
		public static void DontDestroyOnLoad(Object target) { GameObject g = target as GameObject ?? (target as Component)?.gameObject; if (g) g.transform.root.gameObject.keep = true; }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type) {
			var r = new List<Object>();
			foreach (GameObject g in Engine.objs.ToArray()) if (g.activeInHierarchy) {
				if (type.IsInstanceOfType(g)) r.Add(g);
				foreach (Component c in g.comps) if (type.IsInstanceOfType(c)) r.Add(c);
			}
			return r.ToArray();
		}
	}
	public partial class GameObject : Object {
		internal List<Component> comps = new List<Component>();
		internal bool active = true, keep, asset;
		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components) {
			this.name = name; comps.Add(new Transform { go = this });
			Engine.objs.Add(this);
			foreach (Type t in components) AddComponent(t);
		}
		public Transform transform { get { return (Transform)comps[0]; } }
		public GameObject gameObject { get { return this; } }
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return On && !asset; } }
		internal bool On { get { Transform p = transform.parent; return active && (p == null || p.go.On); } }
		public void SetActive(bool value) {
			if (value == active) return;
			bool was = activeInHierarchy; active = value;
			if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t) {
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(t, true); c.go = this; comps.Add(c);
			Engine.Wake(c);
			return c;
		}
		public Component GetComponent(Type t) { return comps.FirstOrDefault(c => t.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }
		internal IEnumerable<GameObject> Tree(bool all) { yield return this; foreach (Transform c in transform.kids.ToArray()) if (all || c.go.active) foreach (GameObject g in c.go.Tree(all)) yield return g; }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) {
			return (includeInactive || On ? Tree(includeInactive) : new GameObject[0]).SelectMany(g => g.comps).Where(c => t.IsInstanceOfType(c)).ToArray();
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type t) {
			for (Transform p = transform; p != null; p = p.parent) if (p.go.On) { Component c = p.go.GetComponent(t); if (c != null) return c; }
			return null;
		}
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			if (!activeInHierarchy) return;
			bool got = false;
			foreach (MonoBehaviour b in comps.OfType<MonoBehaviour>().ToArray()) got |= Engine.Call(b, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public static GameObject Find(string name) {
			// Names are matched whole here, while Unity reads a name containing '/' as a path
			// through the hierarchy.
			return Engine.objs.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.objs.Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
	}
	public partial class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
	}
	public class Behaviour : Component {
		[SerializeField] bool m_Enabled = true;
		public bool enabled {
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour) Engine.EnableChanged((MonoBehaviour)this); }
		}
	}
	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, onEn;
		public static void print(object message) { Debug.Log(message); }
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			var m = Engine.Find(GetType(), methodName, value == null ? new object[0] : new[] { value }) ?? Engine.Find(GetType(), methodName, new[] { value });
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Engine.Start(this, (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
		}
		public void StopCoroutine(string methodName) { foreach (Coroutine c in Engine.cos) if (c.mb == this && c.name == methodName) c.done = true; }
		public void StopAllCoroutines() { foreach (Coroutine c in Engine.cos) if (c.mb == this) c.done = true; }
	}
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour mb; internal IEnumerator e; internal string name; internal bool done;
		internal object wait; internal double until; internal int frame;
	}
}
