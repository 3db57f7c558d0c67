/*
 * Drives a ship between patrol and fight by whether target is set: Start, run as a coroutine,
 * starts one routine and stops the other each time target switches. IEnum_patrol steers toward a
 * guide point sliding along each path segment. IEnum_fight loops through closing in, a fast pass
 * with almost no turning, and a slow re-aim. Both share angularDamp, which each phase eases toward
 * its own value.
 */
using J;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FullInspector;
using System;

public class JSpaceshipAi : MonoBehaviour{

	public Transform target;

	public JPath path;

	float speed;
	float angularDamp;

	/// <summary>
	/// Picks fight when a target is set and patrol otherwise, and switches when that changes.
	/// </summary>
	IEnumerator Start () {

		while(true)	{
			if(target)	{
				StopCoroutine("IEnum_patrol");
				StartCoroutine("IEnum_fight");
				while(target) yield return new WaitForFixedUpdate();
			}	else {
				StopCoroutine("IEnum_fight");
				StartCoroutine("IEnum_patrol");
				while(!target) yield return new WaitForFixedUpdate();
			}

			yield return new WaitForFixedUpdate();
		}

	}

	IEnumerator IEnum_patrol()	{
			
			JWaypoint wp = path.wps.OrderBy(x => Vector3.Distance(x.transform.position, transform.position)).First();
			Vector3 wp_lastPos = transform.position;

			Vector3 targetPos = transform.position;

      float distance_wp_wpLast = Vector3.Distance(wp.transform.position, wp_lastPos);
      float t = 0;
			// The guide point moves at 100 units/s: with a 500-unit segment and a 0.02 s step, t
			// gains 0.004 per step and reaches 1 in 5 s, after which Lerp holds it on the
			// waypoint.
			float t_span = Time.fixedDeltaTime/distance_wp_wpLast * 50;

			while(!target)	{
        t += t_span * 2;

				angularDamp = Mathf.Lerp(angularDamp, 1f, Time.fixedDeltaTime * 0.1f);

				targetPos = Vector3.Lerp(wp_lastPos, wp.transform.position, t);
        
					Debug.DrawLine(transform.position, targetPos, Color.red);

				rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(targetPos - transform.position), Time.fixedDeltaTime * angularDamp));
				// The blend factor is elapsed game time times 0.03, so after about 33 s the
				// velocity is set straight to forward×100.
				rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, transform.forward*100, Time.fixedTime*0.03f);


				// After the last waypoint the guide segment runs from it back to the first.
				if(Vector3.Distance(wp.transform.position, transform.position)<100)	{

					if(path.wps.IndexOf(wp) < path.wps.Count-1)	{

						wp_lastPos = wp.transform.position;
						wp = path.wps[path.wps.IndexOf(wp)+1];

					}	else{

						wp_lastPos = path.wps.Last().transform.position;
						wp = path.wps[0];

					}

					t = 0;
					distance_wp_wpLast = Vector3.Distance(wp.transform.position, wp_lastPos);
					t_span = Time.fixedDeltaTime/distance_wp_wpLast * 50;

				}

				yield return new WaitForFixedUpdate();

			}

	}


	
	
	IEnumerator IEnum_fight()	{

		while(true)	{

			/// FIGHT state


			float t = 0;

			// Transform approach
			Vector3 targetLocalPos = transform.InverseTransformPoint(target.position);

			// Closing in lasts until the target is within 15 units ahead or is behind the ship.
			while(targetLocalPos.z > 15)	{

					angularDamp = Mathf.Lerp(angularDamp, 2f, Time.fixedDeltaTime * 3f);

					targetLocalPos = transform.InverseTransformPoint(target.position);

					rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position - transform.position), Time.fixedDeltaTime * angularDamp));
					rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, transform.forward*100, Time.fixedTime*0.03f);


				yield return new WaitForFixedUpdate();

			}

			// Reset t
			t = 0;

			/// Dog fight: Approach
			while(true)	{
				
				t += Time.fixedDeltaTime;

				if(t > 5)	{
					break;
				}						

				// Checked against the previous step's local position; the pass ends after 5 s or
				// once the target is 500 units behind.
				if(targetLocalPos.z < -500)	{
					break;
				}

					// angularDamp drops almost at once toward 0.02, so the ship barely turns
					// during the pass.
					angularDamp = Mathf.Lerp(angularDamp, 0.02f, Time.fixedDeltaTime * 50f);

					targetLocalPos = transform.InverseTransformPoint(target.position);

					rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position - transform.position), Time.fixedDeltaTime * angularDamp));
					rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, transform.forward*150, Time.fixedTime*0.03f);		// The ship is supposed to have no acc here


				yield return new WaitForFixedUpdate();

			}


			// FIGHT STARTED.... (No turning here)


			t = 0;

			while(true)	{
				t += Time.fixedDeltaTime;



				if(t > 10)	{
					break;
				}		


				// Re-aiming stops once the nose is within 3 degrees of the target or after 10 s,
				// and the whole cycle repeats.
				if(Vector3.Angle(transform.forward, target.position - transform.position) < 3f)	{

					break;
				}


					angularDamp=Mathf.Lerp(angularDamp, 1f, Time.fixedDeltaTime * 0.3f);

					rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position - transform.position), Time.fixedDeltaTime * angularDamp));


					rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, transform.forward*70, Time.fixedTime*0.03f);

				yield return new WaitForFixedUpdate();

			}	


			yield return new WaitForFixedUpdate();

		}
	}

}
