/*
 * Drives a wandering AI body by physics. Start records the spawn position and picks a random
 * target offset. FixedUpdate steers the velocity toward that point, picks a new target about every
 * ten seconds, and spins the core and shell in opposite directions.
 */
using UnityEngine;
using FullInspector;

namespace Wos {
	public class AI_8legs : BaseBehavior {


		#region references
		public Transform core;
		public Transform shell;

		Joystic joystic;
		public Vector2 velLocalXY;
		[HideInInspector]
		public Vector2 lookLerp;
		[HideInInspector]
		public Vector2 lookLerp2;

		public ParticleSystem ptc_speedEffect;

		[HideInInspector]
		public bool canControl;
		Quaternion rot;
		[HideInInspector]
		public Transform shipBodyRoot;

		[HideInInspector]
		public float speedForward;

		#endregion
		#region vars
		float x;
		float y;
		public float accelVal;

		float inputX;
		float inputY;

		Vector2 delayedJoysticMove;

		float refFloat;
		#endregion


		// Use this for initialization
		void Start() {
			// velTarget's x falls in [-900, 900] and its y in [-600, 600], as an offset from the
			// fixed start position pos.
			t = 0;
			pos = rigidbody.position;
			velTarget = new Vector3(Random.Range(-3f, 3f), Random.Range(-2f, 2f), 0) * 300;
			initRot = rigidbody.rotation;
		}

		Vector3 vel = Vector3.zero;
		float t = 0;
		Vector3 pos;
		Vector3 velTarget;
		Quaternion initRot;
		// Update is called once per frame
		void FixedUpdate() {
			// These values decay toward zero each step; at a fixed step of 0.02 s, each one loses
			// 6% per step.
			accelVal = Mathf.Lerp(accelVal, 0, Time.fixedDeltaTime * 3f);
			speedForward = Mathf.Lerp(speedForward, 0, Time.fixedDeltaTime * 3f);

			// The inputs take vel from before this step's update, so the steering lags one step
			// behind.
			inputX = vel.x;
			inputY = vel.y;


			// t grows by half of the elapsed time, so the check for t > 5 comes true after about
			// 10 seconds.
			t += Time.fixedDeltaTime * 0.5f;
			Vector3 tempTarget = pos + (transform.right * velTarget.x) + (Vector3.up * velTarget.y);
			// vel moves 5% per step toward the local-space direction of the target point.
			vel = Vector3.Lerp(vel, transform.InverseTransformDirection(tempTarget - rigidbody.position), 0.05f);


			if(t > 5) {
				t = 0;
				velTarget = new Vector3(UnityEngine.Random.Range(-3f, 3f), UnityEngine.Random.Range(-2f, 2f), 0) * 300;
			}

			// The sideways input is scaled by 1.8 and the vertical input by 0.9 before smoothing.
			velLocalXY = Vector2.Lerp(velLocalXY, new Vector2(inputX * 1.8f, inputY * 0.9f), Time.fixedDeltaTime * 3);

			rigidbody.velocity = (transform.right * velLocalXY.x) + (transform.up * velLocalXY.y) + (transform.forward * speedForward); ;




			// The core turns at 100 degrees per second and the shell at 150 degrees per second the
			// other way.
			core.localEulerAngles += (Vector3.up * Time.deltaTime * 100);
			shell.localEulerAngles -= (Vector3.up * Time.deltaTime * 150);







		}

	}
}
