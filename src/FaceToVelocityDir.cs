using UnityEngine;

public class FaceToVelocityDir : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {	
		// Skipped at zero velocity, which has no direction to face.
		if (rigidbody.velocity.magnitude > 0)  {
			transform.forward = Vector3.Lerp(transform.forward, rigidbody.velocity.normalized, Time.deltaTime*10); // Make sure we have a normalized direction (damn hidden bugs)-_-;
		}
	}
}
