/*
 * Flies a ship at 100 units/s along its facing, with yaw x and pitch y as shared world angles.
 * IEnum_freeFlight applies them every fixed step and adds a slow random wander.
 * IEnum_checkObstacles casts four 500-unit rays every 0.2 s and nudges the angles 10 degrees away
 * from any hit. Both run only after Start_freeFlight and stop together in Stop_freeFlight.
 */
using UnityEngine;
using System.Collections;
using FullInspector;

public class Ai_spaceShip_freeFlight : BaseBehavior {
	
	public LayerMask layerMask;

	Quaternion rot = Quaternion.identity;


	float t2;


  RaycastHit hit_l;
  RaycastHit hit_r;
  RaycastHit hit_t;
  RaycastHit hit_b;

	float dist_l;		// dist = limit(500)
	float dist_r;
	float dist_t;
	float dist_b;

  float x;
	float y;

	float x1, y1;


	public void Start_freeFlight()	{
		StartCoroutine("IEnum_freeFlight");
		StartCoroutine("IEnum_checkObstacles");
	}
	
  IEnumerator IEnum_freeFlight()  {
    
    
		float t = 0;
		float rand = Random.Range(3f, 10f);
		Vector2 randXY = new Vector2(Random.Range(-1f, 1), Random.Range(-1f, 1));

		while(true)	{

      rigidbody.velocity = transform.forward * 100;


			t2 += Time.fixedDeltaTime;	// timer check for obstacle 
			
			// In this branch rot stays at identity until t2 passes 5 s, so angle changes made
			// earlier take effect only once wandering starts.
			if(x1==0 && y1==0)	{
				if(t2>5)	{

					t += Time.fixedDeltaTime;
					if(t>rand)	{
						t=0;
						rand = Random.Range(3f, 10f);
						randXY = new Vector2(Random.Range(-1f, 1), Random.Range(-1f, 1));
					}
					
					// Wander drifts the angles by 0.3 degrees per step in a random direction that
					// is rerolled every 3 to 10 s.
					x += randXY.x * 0.3f;
					y += randXY.y * 0.3f;
					rot = Quaternion.AngleAxis(x, Vector3.up) *
									Quaternion.AngleAxis(y, Vector3.right);
				}

			}else	{

					t2 = 0;
					rot = Quaternion.AngleAxis(x, Vector3.up) *
							 Quaternion.AngleAxis(y, Vector3.right);


			}
				

			rigidbody.MoveRotation(rot);


			yield return new WaitForFixedUpdate();
		}



  }

  IEnumerator IEnum_checkObstacles()  {
    

    while(true)	{
				
			Ray ray_l = new Ray(transform.position, Quaternion.AngleAxis(-10, transform.up) * transform.forward);
			Ray ray_r = new Ray(transform.position, Quaternion.AngleAxis(10, transform.up) * transform.forward);
			Ray ray_t = new Ray(transform.position, Quaternion.AngleAxis(-10, transform.right) * transform.forward);
			Ray ray_b = new Ray(transform.position, Quaternion.AngleAxis(10, transform.right) * transform.forward);

      Debug.DrawRay (ray_l.origin, ray_l.direction * 500, Color.yellow);
      Debug.DrawRay (ray_t.origin, ray_t.direction * 500, Color.yellow);

			// A hit on the ray 10 degrees left raises yaw, turning the ship right; the others pair
			// the same way: right lowers yaw, top raises pitch to nose down, bottom lowers it.
			if(Physics.Raycast(ray_l, out hit_l, 500, layerMask))	{
				dist_l = Vector3.Distance(ray_l.origin, hit_l.point);
				x += 10;
			}	else {
				dist_l = 500;
				
			}

			if(Physics.Raycast(ray_r, out hit_r, 500, layerMask))	{
				dist_r = Vector3.Distance(ray_r.origin, hit_r.point);
				x -= 10;
			}	else {
				dist_r = 500;
				
			}

			if(Physics.Raycast(ray_t, out hit_t, 500, layerMask))	{
				dist_t = Vector3.Distance(ray_t.origin, hit_t.point);
				y += 10;
			}	else {
				dist_t = 500;
				
			}

			if(Physics.Raycast(ray_b, out hit_b, 500, layerMask))	{
				dist_b = Vector3.Distance(ray_b.origin, hit_b.point);
				y -= 10;
			}	else {
				dist_b = 500;
				
			}
			

      yield return new WaitForSeconds(0.2f);
    
    } 
  }
  

	public void Stop_freeFlight()	{
		StopCoroutine("IEnum_freeFlight");
		StopCoroutine("IEnum_checkObstacles");
	}

}
