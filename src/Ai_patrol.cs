/*
 * Moves a body around a JPath loop at a fixed 160 units/s, starting from the nearest waypoint and
 * heading straight to each in turn.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using J;
using FullInspector;

public class Ai_patrol : BaseBehavior {

  public J.JPath path;

	private float targetRotDamp;

  private float targetGuideSpeed;
	private float guideSpeed = 160f;

	private float speedRatio = 0.8f;

	private float rotationDamp = 2.5f;

  

  void Start () {

    StartCoroutine("IEnum_patrol");
  }


  public void Start_patrol() {

    StopAllCoroutines();

    StartCoroutine("IEnum_patrol");
    StartCoroutine("IEnum_followGuide");
  }


  IEnumerator IEnum_patrol()  { 

    // make sure start from guide
    guideSpeed = 160;
    speedRatio = 1;
    targetRotDamp = 1.5f;
    
    // First throws if path.wps is empty, so the path needs at least one waypoint.
    J.JWaypoint wp = path.wps.OrderBy(x => Vector3.Distance(x.transform.position, transform.position)).First();

    while(true)  {

      rigidbody.velocity = (wp.transform.position - transform.position).normalized * guideSpeed;


      // At 160 units/s and a 0.02 s step the body moves 3.2 units per step, so it lands inside
      // this 5-unit reach radius.
      if(Vector3.Distance(wp.transform.position, transform.position) < 5) {

        if(path.wps.IndexOf(wp) < path.wps.Count-1)  {
          wp = path.wps[path.wps.IndexOf(wp)+1];
        }  else {
          wp = path.wps[0];
        }

      }

      yield return new WaitForFixedUpdate();
    }
  }
}
