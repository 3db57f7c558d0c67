/*
 * Gives an object water physics against a JWater trigger on layer 4. Entering turns off gravity,
 * adds drag, plays a splash and attaches a looping splash effect. While inside, lift, gravity and
 * the loop sound are set by depth below topSurfacePosY. Leaving restores gravity and zero drag.
 * jWater is set on entry and cleared on exit, and the stay and exit handlers act only while it is
 * set.
 */
using UnityEngine;

public class JWaterObject : MonoBehaviour 
{
	public GameObject p_ptcWaterSplash;
	public GameObject p_ptcWaterSplashLoop;
	public AudioClip audip_splashBig;
	public AudioClip audio_underWater;
	public AudioClip audio_waterSplahsLoop;

	JWater jWater;

	GameObject ins_ptcWaterSplashLoop;

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == 4) // water collider layer
		{
			jWater = col.GetComponent<JWater>();
			rigidbody.useGravity = false;
			rigidbody.drag = 1f;
			Instantiate(p_ptcWaterSplash, transform.position, Quaternion.identity);

			AudioSource.PlayClipAtPoint(audip_splashBig, transform.position, 1f);

			if (p_ptcWaterSplashLoop)
			{
				ins_ptcWaterSplashLoop = Instantiate(p_ptcWaterSplashLoop, transform.position+Vector3.up*1.3f, Quaternion.identity) as GameObject;
				ins_ptcWaterSplashLoop.transform.parent = transform;
				ins_ptcWaterSplashLoop.transform.eulerAngles = new Vector3(-90,0,0);
			}

			if (gameObject.tag == "Player")
			{
				GetComponentInChildren<Animator>().Play("JumpFall");
			}
		}
	}

	void OnTriggerStay(Collider col)
	{
		if (jWater && col.gameObject.layer == 4) 
		{
			// More than 3 units below the surface the lift is strongest and the loop sound is
			// stopped.
			if (transform.position.y < jWater.topSurfacePosY-3)
			{
				rigidbody.AddForce(Vector3.up * 3f * rigidbody.mass);
				rigidbody.useGravity = false;

				if (audio_waterSplahsLoop && audio.isPlaying)
				{
					audio.Stop();
					audio.clip = null;
					audio.loop = false;
				}
			}
			else if (transform.position.y <jWater.topSurfacePosY-1.3f)
			{

				// Between 1.3 and 3 units deep the loop plays with volume falling by depth. At 1.8
				// deep, Lerp(1,0,0.5) gives 0.5, and from 2.3 down it is 0.
				if (audio_waterSplahsLoop)
				{
					if (!audio.isPlaying)
					{
						audio.clip = audio_waterSplahsLoop;
						audio.loop = true;
						audio.Play();
					}
					audio.volume = Mathf.Lerp(1, 0, jWater.topSurfacePosY-transform.position.y - 1.3f);
				}

				rigidbody.AddForce(Vector3.up * 0.5f * rigidbody.mass);
				rigidbody.useGravity = false;
			}
			else
			{
				// Within 1.3 of the surface or above it, gravity returns.
				rigidbody.useGravity = true;
			}
		}
	}

	/// <summary>
	/// Leaving the water restores gravity and zero drag, stops the loop sound and removes the
	/// splash loop.
	/// </summary>
	void OnTriggerExit(Collider col)
	{
		if (jWater && col.gameObject.layer == 4) 
		{
			jWater = null;
			rigidbody.useGravity = true;
			rigidbody.drag = 0f;
			if (audio_waterSplahsLoop && audio.isPlaying) audio.Stop();

			if (ins_ptcWaterSplashLoop)
				Destroy(ins_ptcWaterSplashLoop);
		}
	}
}
