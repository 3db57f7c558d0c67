/*
 * Swings a body back and forth along initVel; the half-length first leg centres the swing on its
 * start, e.g. ±5 units for speed 2, interval 5.
 */
using UnityEngine;
using System.Collections;
using J;
using FullInspector;

public class Ai_linearMove : BaseBehavior {

	public Vector3 initVel;

  public float velRevertInterval = 5;

	void Start () {

		StartCoroutine("IEnum_update");
	}

  // Using concave rect to imitate jitter
  IEnumerator IEnum_update()  {
    rigidbody.velocity = initVel;


    yield return new WaitForSeconds(velRevertInterval*0.5f);

    while(true) {
      initVel = -initVel;
			rigidbody.velocity = initVel;

      yield return new WaitForSeconds(velRevertInterval);
    }
  }

}
