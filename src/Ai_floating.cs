/*
 * Keeps a body drifting around its start point: it launches with a random velocity and, checked
 * every 0.1 s, is sent back when it strays farther than floatingAmount.
 */
using J;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;


public class Ai_floating : BaseBehavior {

	private Vector3 anchorPos;

  public float floatingAmount = 10f;
  public float speedFactor = 10f;
	Vector3 vel;

	void Start () {

		anchorPos = transform.position;

		StartCoroutine("IEnum_update");
	}

	IEnumerator IEnum_update()	{

    rigidbody.velocity = new Vector3(Random.Range(-1f, 1), Random.Range(-1f, 1), Random.Range(-1f, 1)) * speedFactor;


    while(true)  {

      // The new heading aims at a random point within floatingAmount per axis of the anchor, at 1
      // to 3 times speedFactor.
      if(Vector3.Distance(anchorPos, transform.position) > floatingAmount) {

        // a random floating pos
        rigidbody.velocity = ((anchorPos + (new Vector3(Random.Range(-1f, 1), Random.Range(-1f, 1), Random.Range(-1f, 1))) * floatingAmount)
          - transform.position).normalized * Random.Range(1f, 3f) * speedFactor;
      }

      yield return new WaitForSeconds(0.1f);

    }
	}
}
