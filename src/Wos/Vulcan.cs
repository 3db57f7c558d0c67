/*
 * A rapid-fire gun that shoots pooled bullets with random spread in rounds of shotsPerRound,
 * pausing between rounds. With a PhotonView, start and stop go to every client by RPC. Without
 * one, OnRpc_startFire and OnRpc_endFire run locally, starting or stopping the firing coroutine,
 * the muzzle particles and the halo. On the owning client the loop ends once the detector sees
 * nothing and then broadcasts the stop. Other clients keep firing until that stop arrives.
 */
using UnityEngine;
using System.Collections;

namespace Wos
{
	public class Vulcan : Weapon
	{
		public int shotsPerRound = 30;
		public float spreadAngle;

		public J.Detector detector;

		public GameObject p_bulletValcan;
		public ParticleSystem ptc_vulcanFire;
		public GameObject halo_forVulcan;

		public Transform root_fire;

		public float delayBetweenRound;

		Quaternion initLocalRot;


		JSpaceshipMovement movement;

		void Start()
		{
			// Spread is applied to root_fire relative to its own starting local rotation.
			initLocalRot = root_fire.localRotation;
		}

		public override void Init (Item.S s, Unit owner)
		{
			base.Init (s, owner);

			movement = transform.GetComponentInParent<JSpaceshipMovement>();

			// Muzzle particles start off. Firing sets them to 50.
			if (ptc_vulcanFire) ptc_vulcanFire.emissionRate = 0;

			UpdateStat(s);
		}

		public override void UpdateStat (Item.S s)
		{
			base.UpdateStat (s);
			pow = initPow + (s.lv-1) * 0.2f;
			// Each level above 1 adds 0.2 power and takes 0.0005 s off the interval, never going
			// below 0.05 s: level 21 is 0.01 s faster.
			shotInterval = Mathf.Max(0.05f, initShotInterval - (s.lv-1)*0.0005f);
		}

		public override string GetDescription()
		{
			string s = string.Empty;

			s += JLang.Get("Power : ", "파워 : ") + pow.ToString("0.0");
			// Shots per minute from the interval: 0.1 s gives 600.
			s += "\n" + JLang.Get("Shot a Min : ", "분당연사 : ") + (60/shotInterval).ToString("N0");
			return s;
		}


		public override IEnumerator IEnum_equip (GameObject managerObj)
		{
			yield break;
		}

		public override IEnumerator IEnum_unEquip ()
		{
			yield break;
		}

		public override void StartFire()
		{
			if (pView)
				pView.RPC("StartFire", PhotonTargets.All, gameObject.name);
			else
				OnRpc_startFire();

		}

		public override void OnRpc_startFire()
		{
			// Restarting keeps a repeated start from running two loops.
			StopCoroutine("IEnum_fireVulcan");
			StartCoroutine("IEnum_fireVulcan");
		}

		public override void StopFire()
		{			
			if (pView)
				pView.RPC("StopFire", PhotonTargets.All, gameObject.name);
			else
				OnRpc_endFire();
		}

		public override void OnRpc_endFire()
		{
			StopCoroutine("IEnum_fireVulcan");
			
			if (ptc_vulcanFire) ptc_vulcanFire.emissionRate = 0;
			if (halo_forVulcan) halo_forVulcan.SetActive(false);
		}

		IEnumerator IEnum_fireVulcan()
		{
			
			float leftShots = shotsPerRound;
			// Without a PhotonView, or on a non-owning client, the loop runs until stopped from
			// outside. The owner fires only while the detector sees something.
			while (!pView || (!pView.isMine || detector.detectedObjs.Count > 0))
			{
				if (ptc_vulcanFire) ptc_vulcanFire.emissionRate = 50;

				// Random pitch and yaw of up to ±spreadAngle on top of the starting local
				// rotation.
				root_fire.localRotation = initLocalRot * Quaternion.Euler(Random.Range(-spreadAngle, spreadAngle), Random.Range(-spreadAngle, spreadAngle), 0);


				GameObject go = PoolManager.ins.GetObjectFromPool(p_bulletValcan, root_fire.position, root_fire.rotation);

				audio.volume = Random.Range(0.7f, 1);
				audio.pitch = Random.Range(0.8f, 1);
				audio.PlayOneShot(aClip_fire);

				if (movement)
				{
					// Passes the ship's forward speed when a JSpaceshipMovement is found among the
					// parents, otherwise 0.
					go.GetComponent<Bullet>().Init(pView, pow, movement.speedForward);
				}
				else
				{
					go.GetComponent<Bullet>().Init(pView, pow, 0);
				}

				if (halo_forVulcan)
					halo_forVulcan.SetActive(true);

				yield return new WaitForSeconds(0.03f);

				if (halo_forVulcan)
					halo_forVulcan.SetActive(false);

				// After shotsPerRound shots the count resets and an extra delayBetweenRound pause
				// is added. Otherwise each shot takes 0.03 s plus shotInterval.
				leftShots -= 1;
				if (leftShots <= 0)
				{
					leftShots = shotsPerRound;
					yield return new WaitForSeconds(delayBetweenRound);
				}

				yield return new WaitForSeconds(shotInterval);
			}

			// Reached only on the owner once targets run out. StopFire then tells every client to
			// stop.
			if (ptc_vulcanFire) ptc_vulcanFire.emissionRate = 0;
			if (halo_forVulcan) halo_forVulcan.SetActive(false);
			StopFire();
		}	
	}	
}
