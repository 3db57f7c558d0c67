/*
 * Destroys this object once it is farther than maxDistance from the object named targetObjName,
 * checking every half second while that target still exists.
 */
using UnityEngine;
using System.Collections;

public class AutoDestroyFarObj : MonoBehaviour 
{
	public string targetObjName = "player";
	public float maxDistance = 250;

	Transform target;

	IEnumerator Start()
	{
		target = GameObject.Find(targetObjName).transform;

		while (target)
		{
			if (Vector3.Distance(transform.position, target.position) > maxDistance)
			{
				Destroy(gameObject);
				break;
			}

			yield return new WaitForSeconds(0.5f);
		}
	}
}
