/*
 * Wanders a body in straight legs: every 1 to 10 s it turns up to 60 degrees in pitch and yaw from
 * its heading at a new random speed, turns back down once a second if climbing above maxHeight,
 * and bounces off what it hits.
 */
using UnityEngine;
using System.Collections;

public class Ai_freeMove : MonoBehaviour {

	float speed;

  public float maxHeight = 1500;
  public float speedFactor = 1;



	void Start()  {

		StartCoroutine("IEnum_update");
    StartCoroutine("IEnum_checkLimit");

	}

	IEnumerator IEnum_update()  {


		while(true)  {


      float interval = Random.Range(1f,10f);

      // Cache old rotation before first time use Euler function
      Quaternion lastRot = transform.rotation;

      transform.rotation = lastRot * Quaternion.Euler(new Vector3(Random.Range(-60f, 60f), Random.Range(-60f, 60f), 0f));

      speed = Random.Range(0.5f,1f) * speedFactor;
			
			rigidbody.velocity = transform.forward * speed;


			yield return new WaitForSeconds(interval);
		}

	}

  IEnumerator IEnum_checkLimit()  {


		while(true)  {

      if(transform.position.y > maxHeight && transform.forward.y > 0) {
        transform.forward = Vector3.Reflect(transform.forward, -Vector3.up);
        rigidbody.velocity = transform.forward * speed;
      }

      yield return new WaitForSeconds(1);
    }
  }

  // Reflect and velocity changed
  void OnCollisionEnter(Collision col) {
    // speed is the last value picked by IEnum_update, so a bounce keeps the current leg's speed.
    print("coll~");
    transform.forward = Vector3.Reflect(transform.forward, col.contacts[0].normal);
    rigidbody.velocity = transform.forward * speed;
  }
}
