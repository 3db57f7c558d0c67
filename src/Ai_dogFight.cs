/*
 * Flies a physics-driven fighter around a target with coroutines that take turns driving the
 * rigidbody. IEnum_update cycles through approach, break-away and attack phases. IEnum_checkHeight
 * polls altitude once a second; above maxHeight it stops the update, steers the ship back down,
 * then restarts it. A collision also stops the update and runs IEnum_reflect, which thrusts along
 * the bounced heading before restarting the update. Every routine also turns followObj toward the
 * ship or toward a lead point on the target.
 */
using UnityEngine;
using System.Collections;
using J;
using FullInspector;

// Consider as a combination of Ai_follow & Ai_lookAt
public class Ai_dogFight : BaseBehavior {

	public Transform target;
	public Transform followObj;
  public AnimationCurve curve;
  public float speedFactor = 10f;
  public float maxHeight = 2500;

	void Start () {

      // Scaling by mass gives the forces below the same acceleration whatever the body's mass;
      // StartAttack does not repeat this, so the scale is applied once.
      speedFactor *= rigidbody.mass;

			StartCoroutine("IEnum_update");
      StartCoroutine("IEnum_checkHeight");
	}
  
  IEnumerator IEnum_checkHeight()  {


    bool isExceedLimit = false;

    while(true)  {

      if(transform.position.y > maxHeight) {

        // Stop original update
        isExceedLimit = true;
        StopCoroutine("IEnum_update");

        // Reflecting off a horizontal plane flips only the vertical part of forward and of the
        // velocity that the facing follows below, so a climb becomes an equal dive.
        transform.forward = Vector3.Reflect(transform.forward, -Vector3.up);
        rigidbody.velocity = Vector3.Reflect(rigidbody.velocity, -Vector3.up);



        float t = Random.Range(0.5f, 1f);

        // Runs every fixed step until the ship has been back under maxHeight for a random 0.5 to 1
        // s; the timer pauses whenever it climbs above again.
        while(true)  {


          if(transform.position.y < maxHeight)  isExceedLimit = false;

          if(!isExceedLimit) {
            t -= Time.fixedDeltaTime;
          }


          if(t<0)  {

            StopCoroutine("IEnum_update");
            StartCoroutine("IEnum_update");
            break;
          }


          followObj.rotation = Quaternion.Lerp(followObj.rotation, Quaternion.LookRotation(transform.position - followObj.position), Time.fixedDeltaTime * 3);

          // Pushes mostly forward with a downward part, and the heading then follows the resulting
          // velocity.
          rigidbody.AddForce((transform.forward*5 - Vector3.up*2) * speedFactor);
          transform.forward = rigidbody.velocity;

          yield return new WaitForFixedUpdate();
        }

      }


      yield return new WaitForSeconds(1);
    }
	}


  // Go reverse
  IEnumerator IEnum_reflect()  {
    
    StopCoroutine("IEnum_update");

    float t = Random.Range(0.5f, 1f);

    while(t>0)  {

      t -= Time.fixedDeltaTime;


      followObj.rotation = Quaternion.Lerp(followObj.rotation, Quaternion.LookRotation(transform.position - followObj.position), Time.fixedDeltaTime * 3);
      rigidbody.AddForce(transform.forward * 8 * speedFactor);


      yield return new WaitForFixedUpdate();

    }

    // Only restart update when no collision
    StopCoroutine("IEnum_update");
    StartCoroutine("IEnum_update");
    
    yield return new WaitForFixedUpdate();

  }


  // On collided
  void OnCollisionEnter(Collision col) {

    // The reflected heading keeps a tenth of its vertical part, so the ship turns back mostly level.
    transform.forward = Vector3.Scale(Vector3.Reflect(transform.forward, col.contacts[0].normal), new Vector3(1, 0.1f, 1)).normalized;

    // Both routines are stopped before the restart, so repeated hits reset the reflect timer
    // instead of stacking copies.
    StopCoroutine("IEnum_update");
    StopCoroutine("IEnum_reflect");
    StartCoroutine("IEnum_reflect");




  }





  #region command


  public void StartAttack()  {

      StopAllCoroutines();

			StartCoroutine("IEnum_update");
      StartCoroutine("IEnum_checkHeight");


  }
  

  #endregion


	#region Routine

	IEnumerator IEnum_update () {

    float damp=3;
    float followObjRotDampFactor = 0;


    // The target's rigidbody is looked up once per start of this routine, so the target needs one
    // on itself or a parent.
    Rigidbody rigid = target.GetComponentInParent<Rigidbody>();
   
		while(true)	{


			// Fighting... But no attack  ------------
			
			float t = 0f;



      followObjRotDampFactor = 0;


			while(true) {

        // The factor restarts at 0 on each approach and eases toward 3, so followObj swings onto
        // the target gradually.
        followObjRotDampFactor = Mathf.Lerp(followObjRotDampFactor, 3, Time.fixedDeltaTime * 1);
   
        // Check relative dist to target. If far away, head for it
        Vector3 relPos = transform.InverseTransformPoint(target.position);

        // Leads the target by relative velocity times distance times 0.0012: at 500 units apart
        // and 100 units/s relative speed, the lead is 60 units.
        Vector3 predictedTargetPos = target.transform.position + ((rigid.velocity - rigidbody.velocity) * Vector3.Distance(transform.position, target.position) * 0.0012f);

        followObj.rotation = Quaternion.Lerp(followObj.rotation, Quaternion.LookRotation(predictedTargetPos-followObj.position), Time.fixedDeltaTime * followObjRotDampFactor);

        // Approach continues only while the target is more than 60 units ahead along the ship's
        // own forward axis; once closer or behind, the break-away starts.
        if(relPos.z > 60)  {

          rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, Quaternion.LookRotation(target.position - transform.position), Time.fixedDeltaTime * damp));
				  rigidbody.AddForce(Vector3.ClampMagnitude(target.transform.position - transform.position, 5) * speedFactor);
        }  else {
          break;
        }

				yield return new WaitForFixedUpdate();
			}



			// Reflection -----------
			rigidbody.MoveRotation(Quaternion.Euler(Random.Range(-30f, 30f), Random.Range(-90f, 90f), 0) * rigidbody.rotation);
			// Break-away lasts a random 3 to 10 s of strong thrust along the randomly turned
			// heading.
			t = Random.Range(3f, 10f);
			while(t>0)	{
				t -= Time.fixedDeltaTime;

         followObj.rotation = Quaternion.Lerp(followObj.rotation, Quaternion.LookRotation(transform.position - followObj.position), Time.fixedDeltaTime * 1);


				rigidbody.AddForce(transform.forward * 15 * speedFactor);
				yield return new WaitForFixedUpdate();
			}	
			

			// Attack-------------

      t=0;
      while(t <= 1) {
        // t grows by 0.3 per second, so the attack run lasts about 3.3 s.
        t+=Time.fixedDeltaTime * 0.3f;

        followObj.rotation = Quaternion.Lerp(followObj.rotation, Quaternion.LookRotation(transform.position - followObj.position), Time.fixedDeltaTime * 2);


        // damp, shaped by curve, eases from 3 toward 0.3; it is set only here, so the next
        // approach turns at whatever value the attack ended with.
        damp = Mathf.Lerp(3f, 0.3f, curve.Evaluate(t));
			  Quaternion targetRot = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position - rigidbody.position), 0.5f);

        rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, targetRot, Time.fixedDeltaTime * damp));
        

        rigidbody.AddForce(transform.forward * 10 * speedFactor);

				yield return new WaitForFixedUpdate();

      }

      yield return new WaitForSeconds(0.05f);


    
		}
	}



  #endregion


}
