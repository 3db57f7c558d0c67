// Stand-in for Unity's physics queries and simulation step: not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { Rigidbody r = rigidbody; return r != null ? r.transform : collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{ RaycastHit h; return Cast(origin, direction, 0, out h, maxDistance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{ return Cast(origin, direction, 0, out hitInfo, maxDistance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{ return Cast(ray.origin, ray.direction, 0, out hitInfo, maxDistance, layerMask); }
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{ return Cast(ray.origin, ray.direction, radius, out hitInfo, maxDistance, layerMask); }

		// A collider in world terms: a sphere (c, r) or an oriented box (c, q, half extents h).
		struct Shape { public bool box; public Vector3 c, h; public Quaternion q; public float r; }

		static Shape Of(Collider col)
		{
			Transform t = col.transform;
			Vector3 s = t.lossyScale;
			s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
			SphereCollider sc = col as SphereCollider;
			if (sc != null) return new Shape { c = t.TransformPoint(sc.center), r = sc.radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)), q = Quaternion.identity };
			BoxCollider bc = col as BoxCollider;
			Vector3 h = Vector3.Scale(bc.size, s) * 0.5f;
			return new Shape { box = true, c = t.TransformPoint(bc.center), q = t.rotation, h = new Vector3(Mathf.Abs(h.x), Mathf.Abs(h.y), Mathf.Abs(h.z)) };
		}

		static float[] A(Vector3 v) { return new float[] { v.x, v.y, v.z }; }
		static Vector3 V(float[] a) { return new Vector3(a[0], a[1], a[2]); }
		static Vector3 E(int i, float s) { float[] a = new float[3]; a[i] = s < 0 ? -1 : 1; return V(a); }

		static bool Live(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

		static List<Collider> Colliders()
		{
			List<Collider> l = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) { Collider c = (Collider)o; if (Live(c)) l.Add(c); }
			return l;
		}

		static bool Cast(Vector3 o, Vector3 d, float r, out RaycastHit hit, float max, int mask)
		{
			hit = new RaycastHit();
			if (d.sqrMagnitude == 0) return false;
			d = d.normalized;
			bool any = false;
			foreach (Collider col in Colliders())
			{
				if ((mask & (1 << col.gameObject.layer)) == 0) continue;
				Shape s = Of(col);
				float t; Vector3 n, p;
				if (!(s.box ? CastBox(s, o, d, r, out t, out n, out p) : CastSphere(s, o, d, r, out t, out n, out p)) || t > max || (any && t >= hit.distance)) continue;
				hit = new RaycastHit { point = p, normal = n, distance = t, collider = col };
				any = true;
			}
			return any;
		}

		static bool CastSphere(Shape s, Vector3 o, Vector3 d, float r, out float t, out Vector3 n, out Vector3 p)
		{
			float R = s.r + r;
			Vector3 oc = o - s.c;
			float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - R * R, disc = b * b - cc;
			t = -b - Mathf.Sqrt(Mathf.Max(disc, 0));
			n = (o + d * t - s.c) / R;
			p = s.c + n * s.r;
			return cc > 0 && disc >= 0 && t >= 0;
		}

		// Signed distance from a local point to the box, and its outward normal there.
		static float Sdf(float[] p, float[] h, out Vector3 n)
		{
			float[] q = new float[3], m = new float[3];
			int k = 0;
			for (int i = 0; i < 3; i++) { q[i] = Mathf.Abs(p[i]) - h[i]; m[i] = Mathf.Max(q[i], 0) * (p[i] < 0 ? -1 : 1); if (q[i] > q[k]) k = i; }
			Vector3 mv = V(m);
			float out_ = mv.magnitude;
			n = out_ > 1e-5f ? mv / out_ : E(k, p[k]);
			return out_ + Mathf.Min(q[k], 0);
		}

		static bool CastBox(Shape s, Vector3 o, Vector3 d, float r, out float t, out Vector3 n, out Vector3 p)
		{
			Quaternion iq = Quaternion.Inverse(s.q);
			float[] O = A(iq * (o - s.c)), D = A(iq * d), H = A(s.h);
			float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
			t = 0; p = n = Vector3.zero;
			if (Sdf(O, H, out n) <= r) return false;
			for (int i = 0; i < 3; i++)
			{
				float hr = H[i] + r;
				if (Mathf.Abs(D[i]) < 1e-9f) { if (Mathf.Abs(O[i]) > hr) return false; continue; }
				float a = (-hr - O[i]) / D[i], b = (hr - O[i]) / D[i];
				t0 = Mathf.Max(t0, Mathf.Min(a, b)); t1 = Mathf.Min(t1, Mathf.Max(a, b));
			}
			if (t0 > t1 || t1 < 0) return false;
			t = Mathf.Max(t0, 0);
			float[] P = null;
			float gap = 1;
			for (int it = 0; it < 64 && t <= t1; it++)
			{
				P = new float[] { O[0] + D[0] * t, O[1] + D[1] * t, O[2] + D[2] * t };
				gap = Sdf(P, H, out n) - r;
				if (gap < 1e-5f) break;
				t += gap;
			}
			if (gap >= 1e-4f) return false;
			p = s.c + s.q * (V(P) - n * (gap + r));
			n = s.q * n;
			return true;
		}

		// Overlap of two shapes: n points from b to a, depth along n, point on b's surface.
		static bool Contact(Shape a, Shape b, out Vector3 n, out float depth, out Vector3 p)
		{
			if (!a.box && !b.box)
			{
				Vector3 d = a.c - b.c;
				float m = d.magnitude;
				n = m > 1e-6f ? d / m : Vector3.up;
				depth = a.r + b.r - m; p = b.c + n * b.r;
				return depth > 0;
			}
			if (!a.box) return SphereBox(a, b, out n, out depth, out p);
			if (!b.box) { bool k = SphereBox(b, a, out n, out depth, out p); n = -n; return k; }
			Vector3[] ax = { a.q * Vector3.right, a.q * Vector3.up, a.q * Vector3.forward }, bx = { b.q * Vector3.right, b.q * Vector3.up, b.q * Vector3.forward };
			List<Vector3> axes = new List<Vector3>(ax);
			axes.AddRange(bx);
			foreach (Vector3 u in ax) foreach (Vector3 w in bx) { Vector3 c = Vector3.Cross(u, w); if (c.sqrMagnitude > 1e-6f) axes.Add(c.normalized); }
			float[] ha = A(a.h), hb = A(b.h);
			Vector3 D = a.c - b.c;
			n = Vector3.up; depth = float.PositiveInfinity;
			for (int i = 0; i < axes.Count; i++)
			{
				Vector3 L = axes[i];
				float ra = 0, rb = 0, dd = Vector3.Dot(D, L);
				for (int j = 0; j < 3; j++) { ra += ha[j] * Mathf.Abs(Vector3.Dot(ax[j], L)); rb += hb[j] * Mathf.Abs(Vector3.Dot(bx[j], L)); }
				float o = ra + rb - Mathf.Abs(dd);
				if (o <= 0) { p = Vector3.zero; return false; }
				if (o < (i < 6 ? depth : depth * 0.95f)) { depth = o; n = dd < 0 ? -L : L; }
			}
			Quaternion iq = Quaternion.Inverse(b.q);
			Vector3 l = iq * (a.c - b.c);
			p = b.c + b.q * new Vector3(Mathf.Clamp(l.x, -b.h.x, b.h.x), Mathf.Clamp(l.y, -b.h.y, b.h.y), Mathf.Clamp(l.z, -b.h.z, b.h.z));
			return true;
		}

		static bool SphereBox(Shape s, Shape b, out Vector3 n, out float depth, out Vector3 p)
		{
			float[] l = A(Quaternion.Inverse(b.q) * (s.c - b.c)), h = A(b.h), k = new float[3];
			for (int i = 0; i < 3; i++) k[i] = Mathf.Clamp(l[i], -h[i], h[i]);
			Vector3 diff = V(l) - V(k);
			float m = diff.magnitude;
			if (m > 1e-5f) { n = b.q * (diff / m); depth = s.r - m; }
			else
			{
				int j = 0;
				for (int i = 1; i < 3; i++) if (h[i] - Mathf.Abs(l[i]) < h[j] - Mathf.Abs(l[j])) j = i;
				n = b.q * E(j, l[j]); depth = s.r + h[j] - Mathf.Abs(l[j]); k[j] = l[j] < 0 ? -h[j] : h[j];
			}
			p = b.c + b.q * V(k);
			return depth > 0;
		}

		class Pair { public Collider a, b; public Vector3 n, p; }
		static Dictionary<long, Pair> trig = new Dictionary<long, Pair>(), coll = new Dictionary<long, Pair>();

		internal static void Reset()
		{
			trig.Clear(); coll.Clear();
			gravity = new Vector3(0, -9.81f, 0);
		}

		static bool Dynamic(Rigidbody r) { return r != null && !r.isKinematic; }

		static void Push(Rigidbody r, Vector3 n, float d)
		{
			r.transform.position += n * d;
			float vn = Vector3.Dot(r.v, n);
			if (vn < 0) r.v -= n * vn;
		}

		internal static void Step(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody))) { Rigidbody r = (Rigidbody)o; if (r.gameObject.activeInHierarchy) bodies.Add(r); }
			foreach (Rigidbody r in bodies) r.Step(dt);
			List<Collider> cols = Colliders();
			Rigidbody[] rbs = cols.ConvertAll(c => c.attachedRigidbody).ToArray();
			Dictionary<long, Pair> tNow = new Dictionary<long, Pair>(), cNow = new Dictionary<long, Pair>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Rigidbody A = rbs[i], B = rbs[j];
					// Layers play no part in which pairs touch here; Unity filters pairs through
					// its layer collision matrix.
					if ((A == null && B == null) || A == B) continue;
					bool trigger = cols[i].isTrigger || cols[j].isTrigger;
					if (!trigger && !Dynamic(A) && !Dynamic(B)) continue;
					Vector3 n, p; float d;
					if (!Contact(Of(cols[i]), Of(cols[j]), out n, out d, out p)) continue;
					int ia = cols[i].GetInstanceID(), ib = cols[j].GetInstanceID();
					long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
					Pair pr = new Pair { a = cols[i], b = cols[j], n = n, p = p };
					if (trigger) { tNow[key] = pr; continue; }
					cNow[key] = pr;
					if (Dynamic(A) && Dynamic(B))
					{
						// Contacts only cancel the approach speed along the normal, so no friction
						// or spin comes from a hit here; Unity's default physics material has
						// friction, and its solver applies torque at the contact points.
						float wa = 1f / A.mass, wb = 1f / B.mass, vr = Vector3.Dot(A.v - B.v, n), im = Mathf.Min(vr, 0) / (wa + wb);
						A.transform.position += n * (d * wa / (wa + wb)); B.transform.position -= n * (d * wb / (wa + wb));
						A.v -= n * (im * wa); B.v += n * (im * wb);
					}
					else if (Dynamic(A)) Push(A, n, d);
					else Push(B, -n, d);
				}
			foreach (Rigidbody r in bodies) r.Settle();
			Dispatch(trig, tNow, "OnTrigger", false);
			Dispatch(coll, cNow, "OnCollision", true);
			trig = tNow; coll = cNow;
		}

		static void Dispatch(Dictionary<long, Pair> before, Dictionary<long, Pair> now, string msg, bool collision)
		{
			foreach (KeyValuePair<long, Pair> kv in now) Send(kv.Value, msg + (before.ContainsKey(kv.Key) ? "Stay" : "Enter"), collision);
			foreach (KeyValuePair<long, Pair> kv in before)
				if (!now.ContainsKey(kv.Key) && Live(kv.Value.a) && Live(kv.Value.b)) Send(kv.Value, msg + "Exit", collision);
		}

		static void Send(Pair p, string msg, bool collision)
		{
			To(p.a, msg, collision ? Hit(p.b, p.p, p.n) : (object)p.b);
			To(p.b, msg, collision ? Hit(p.a, p.p, -p.n) : (object)p.a);
		}

		static Collision Hit(Collider other, Vector3 p, Vector3 n)
		{
			return new Collision { collider = other, contacts = new ContactPoint[] { new ContactPoint { point = p, normal = n } } };
		}

		static void To(Collider c, string msg, object arg)
		{
			c.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody r = c.attachedRigidbody;
			if (r != null && r.gameObject != c.gameObject) r.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static partial class Engine
	{
		static partial void ResetPhysics() { Physics.Reset(); Screen.width = 1280; Screen.height = 720; AudioListener.pause = false; AudioSource.played.Clear(); }
		static partial void StepPhysics(float dt) { Physics.Step(dt); }
	}
}
