// Stand-in for Unity's rigidbodies, colliders, collisions and joints: not Unity's code.
using System;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public float mass = 1, drag = 0, angularDrag = 0.05f;
		public bool isKinematic, useGravity = true;
		internal Vector3 v, w;
		internal int still;
		public Vector3 velocity { get { return v; } set { v = value; still = 0; } }
		public Vector3 angularVelocity { get { return w; } set { w = value; still = 0; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		internal Vector3 acc;
		internal Vector3? movePos;
		internal Quaternion? moveRot;

		public void AddForce(Vector3 force) { acc += force / mass; }
		public void MovePosition(Vector3 position) { movePos = position; }
		public void MoveRotation(Quaternion rot) { moveRot = rot; }

		internal void Step(float dt)
		{
			if (movePos.HasValue) transform.position = movePos.Value;
			if (moveRot.HasValue) transform.rotation = moveRot.Value;
			if (movePos.HasValue || moveRot.HasValue || acc != Vector3.zero) still = 0;
			movePos = null; moveRot = null;
			if (!isKinematic)
			{
				v = (v + (acc + (useGravity ? Physics.gravity : Vector3.zero)) * dt) * (1f / (1f + drag * dt));
				w = w * (1f / (1f + angularDrag * dt));
				transform.position += v * dt;
				if (w.sqrMagnitude > 1e-10f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
			}
			acc = Vector3.zero;
		}

		// Unity lets a body left alone whose speeds stay under its sleep thresholds (0.14) for a while come to rest.
		internal void Settle()
		{
			if (isKinematic) return;
			still = v.magnitude < 0.14f && w.magnitude < 0.14f ? still + 1 : 0;
			if (still >= 5) v = w = Vector3.zero;
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	/// <summary>
	/// Only the other collider and one contact point are carried here; Unity's Collision also gives
	/// relativeVelocity, impulse and the other body's rigidbody, transform and gameObject.
	/// </summary>
	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
	}

	public class HingeJoint : Component
	{
		public bool useSpring;
	}
}
