// Stand-in for Unity's Transform: not Unity's code.
using System.Collections.Generic;
namespace UnityEngine {
	public class Transform : Component {
		internal Transform p;
		internal List<Transform> kids = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		public Transform parent { get { return p; } set { SetParent(value, true); } }
		public void SetParent(Transform parent, bool worldPositionStays) {
			Vector3 pos = position, s = lossyScale; Quaternion r = rotation;
			bool was = go.activeInHierarchy;
			if (p != null) p.kids.Remove(this);
			p = parent;
			if (p != null) { p.kids.Add(this); if (p.go.asset && !go.asset) Resources.MakeAsset(go); }
			if (worldPositionStays) {
				position = pos; rotation = r;
				if (p != null) { Vector3 ps = p.lossyScale; localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z); } else localScale = s;
			}
			if (was != go.activeInHierarchy) Engine.ActiveChanged(go, !was);
		}
		public Transform root { get { return p == null ? this : p.root; } }
		public Transform Find(string name) {
			Transform t = this;
			foreach (string n in name.Split('/')) { t = t.kids.Find(k => k.go.name == n); if (t == null) return null; }
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		public Vector3 position {
			get { return p == null ? localPosition : p.TransformPoint(localPosition); }
			set { localPosition = p == null ? value : p.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return p == null ? localRotation : p.rotation * localRotation; }
			set { localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
		}
		/// <summary>
		/// lossyScale here is the component-wise product of local scales and ignores rotation;
		/// Unity derives it from the world matrix, so a rotated, non-uniformly scaled parent gives
		/// different values.
		/// </summary>
		public Vector3 lossyScale { get { return p == null ? localScale : Vector3.Scale(p.lossyScale, localScale); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 TransformPoint(Vector3 v) { v = localPosition + localRotation * Vector3.Scale(localScale, v); return p == null ? v : p.TransformPoint(v); }
		public Vector3 InverseTransformPoint(Vector3 v) {
			if (p != null) v = p.InverseTransformPoint(v);
			v = Quaternion.Inverse(localRotation) * (v - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}
		public Vector3 InverseTransformDirection(Vector3 v) { return Quaternion.Inverse(rotation) * v; }
		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
	}
}
