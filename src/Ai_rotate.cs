/*
 * Spins an object with an angular velocity that repeatedly rises from zero toward a new random
 * target along curve, on a rigidbody if present or by rotating the transform otherwise.
 */
using J;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

public class Ai_rotate : BaseBehavior {

  public AnimationCurve curve;

	public float rotateChangeIntevalFactor = 0.3f;
	public float rotateSpeedFactor=1;

	void Start () {

		StartCoroutine("IEnum_update");
	}

	IEnumerator IEnum_update()  {

    float t = 0;
    // Each cycle lasts 1/speedFactor seconds; with rotateChangeIntevalFactor 0.3 that is about 3.3
    // to 33 s.
    float speedFactor = Random.Range(0.1f,1f) * rotateChangeIntevalFactor;

    Vector3 targetAngVel = new Vector3(Random.Range(-1f,1),
      Random.Range(-1f,1),
      Random.Range(-1f,1)) * rotateSpeedFactor;


    while(true)  {


      t += Time.fixedDeltaTime * speedFactor;

			if(rigidbody)	{
				rigidbody.angularVelocity = Vector3.Lerp(Vector3.zero, targetAngVel, curve.Evaluate(t));
			}	else {
				// Without a rigidbody the vector is applied as degrees per fixed step.
				transform.Rotate(Vector3.Lerp(Vector3.zero, targetAngVel, curve.Evaluate(t)));
			}


      if(t>=1) {
        t=0;

        speedFactor = Random.Range(0.1f,1f) * rotateChangeIntevalFactor;

        targetAngVel = new Vector3(Random.Range(-1f,1),
                      Random.Range(-1f,1),
                      Random.Range(-1f,1)) * rotateSpeedFactor;


      }

      yield return new WaitForFixedUpdate();
    }
  }
}
