/*
 * Makes this body trail targetPos, either by easing toward it each fixed step or, in precise mode,
 * by replaying its recorded positions, and optionally rotations, qCount steps late.
 */
using J;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;


public class Ai_follow : BaseBehavior {
	
	public Transform targetPos;

  public bool isLookTarget;

	// If follow with queue
	public bool isPreciseFollow;

  [InspectorShowIf("isPreciseFollow")]
  public bool isPreciseRotate;

  [InspectorShowIf("isPreciseRotate")]
  public Transform targetRot;

  [InspectorShowIf("isPreciseRotate")]
  public Transform objToBeRotated;

	

	public float posDamp = 1f;

	[InspectorShowIf("isLookTarget")]
	public float rotDamp=1f;

  [InspectorShowIf("isPreciseFollow")]
  public int qCount = 20;
  Queue<Vector3> targetPoss = new Queue<Vector3>();
  Queue<Quaternion> targetRots = new Queue<Quaternion>();
	

	void Start () {
		// Detaching lets targetPos move independently of this object, and OnDestroy removes it
		// along with this one.
		targetPos.parent = null;
	}

	void FixedUpdate () {

    if(isPreciseFollow) {
      if(isPreciseRotate) {

        targetPoss.Enqueue(targetPos.position);
        targetRots.Enqueue(targetRot.rotation);

        // Playback begins once more than qCount samples are queued; with qCount 20 and a 0.02 s
        // step the follower lags by 0.4 s.
        if(targetPoss.Count > qCount)  {
          rigidbody.MovePosition(targetPoss.Dequeue());
          objToBeRotated.rotation = targetRots.Dequeue();

          // A second dequeue shrinks the queue by one extra when qCount has been lowered at
          // runtime.
          if(targetPoss.Count > qCount)  {
            targetPoss.Dequeue();
            targetRots.Dequeue();
          }
        }

      }  else {

        targetPoss.Enqueue(targetPos.position);

        if(targetPoss.Count > qCount)  {
          rigidbody.MovePosition(targetPoss.Dequeue());

          if(targetPoss.Count > qCount)  {
            targetPoss.Dequeue();
          }

        }

      }
    }  else {
      rigidbody.MovePosition(Vector3.Lerp(rigidbody.position, targetPos.position, Time.fixedDeltaTime * posDamp));
    }

	}
  

	void OnDestroy()	{
		if(targetPos)
			Destroy(targetPos.gameObject);
	}

}
