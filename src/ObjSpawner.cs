using UnityEngine;
using System.Collections;

/// <summary>
/// Keeps up to maxObjCount fish alive, spawning one each interval on a ring around the player.
/// FishAi lowers totalObjCount when it is destroyed.
/// </summary>
public class ObjSpawner : MonoBehaviour
{
	public GameObject[] p_objs;
	public int maxObjCount = 10;
	public float radius = 30;
	public float interval = 1;
	[HideInInspector]
	public int totalObjCount;

	IEnumerator Start ()
	{
		Transform player = GameObject.FindGameObjectWithTag ("Player").transform;
		while (true)
		{
			if (totalObjCount < maxObjCount)
			{
				Quaternion rot = Quaternion.Euler (0, Random.Range (0f, 360f), 0);
				Instantiate (p_objs [Random.Range (0, p_objs.Length)], player.position + rot * Vector3.forward * radius, rot);
				totalObjCount++;
			}
			yield return new WaitForSeconds (interval);
		}
	}
}
