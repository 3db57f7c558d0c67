/*
 * Pushes a body around center each fixed step: it faces sideways to the centre, gets a tangent
 * thrust tilted by axisAngles, and a spring-like pull toward radius dist.
 */
using J;
using UnityEngine;
using FullInspector;


public class  Ai_orbit : MonoBehaviour {

	public Transform center;

  public Vector3 axisAngles;

  public float dist;

	public bool isClockWise;

	public float speedFactor = 100f;

	void Start () {

		speedFactor *= rigidbody.mass;

	}
  
  void FixedUpdate()  {

		Vector3 dir = (center.position-transform.position).normalized;

		rigidbody.MoveRotation(Quaternion.LookRotation(dir) * Quaternion.Euler(0, 90, 0));

		// At 110 units with dist 100 the pull is 10×speedFactor inward; inside dist it turns
		// outward.
		Vector3 closeForce = dir * (Vector3.Distance(center.position, transform.position) - dist) * speedFactor;

		if(isClockWise)	{
			rigidbody.AddForce(Quaternion.Euler(axisAngles) * transform.forward * speedFactor + closeForce);
		}  else {
			rigidbody.AddForce(Quaternion.Euler(axisAngles) * -transform.forward * speedFactor + closeForce);
		}

  }

}
