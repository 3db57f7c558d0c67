/*
 * Marks a water volume. Any non-trigger collider entering or leaving it spawns a pooled splash at
 * that collider's position. JWaterObject reads topSurfacePosY as the surface height.
 */
using UnityEngine;

public class JWater : MonoBehaviour 
{
	public GameObject p_ptcWaterSplash;
	public AudioClip audip_splashBig;
	public AudioClip audio_underWater;

	public LayerMask layerMask_forTopSurfacePosY;
	RaycastHit hit;

	public float topSurfacePosY;

	void OnTriggerEnter(Collider col)
	{
		if (col.isTrigger) return;

		PoolManager.ins.GetObjectFromPool(p_ptcWaterSplash, col.transform.position, Quaternion.Euler(0, 1, 0));
	}

	void OnTriggerExit(Collider col)
	{
		if (col.isTrigger) return;

		PoolManager.ins.GetObjectFromPool(p_ptcWaterSplash, col.transform.position, Quaternion.Euler(0, 1, 0));
	}
}
