/*
 * A weapon that launches homing missiles from the pool in one of two modes, chosen by isAutoFire.
 * Auto mode fires a volley every autoFireInteval seconds at the first object the detector sees.
 * Manual mode spends the detector's lock-on list, splitting up to maxCountPerOneShot_missile
 * missiles among the locked targets and drawing them from shotQuantity. Missiles leave fireRoot in
 * a cone: it is tilted off its axis and turned evenly around it for each shot. With PhotonViews on
 * both sides, manual shots go out as an RPC that OnRpc_fire handles on every client.
 */
using UnityEngine;
using System.Collections;
using FullInspector;


namespace Wos
{
	public class MissileLauncher : Weapon
	{
		public J.Detector detector;

		public GameObject p_missile;

		public bool isAutoFire = true;

		[InspectorShowIf("isAutoFire")]
		public float autoFireInteval = 5f;

		public int maxCountPerOneShot_missile = 12;
		public int missilePerOneEnemy = 3;
		public float spreadAngle = 60;
		public float detectTime_forLockOn = 3;

		public Transform fireRoot;

		GameUiManager um;
		
		public override void Init (Item.S s, Unit owner)
		{
			base.Init (s, owner);
			um = FindObjectOfType<GameUiManager>();

			UpdateStat (s);
		}

		public override void UpdateStat (Item.S s)
		{
			base.UpdateStat (s);
			
			// Each level above 1 adds 0.2 power and one missile of capacity: level 4 gives
			// initPow+0.6 and initShotCount+3.
			pow = initPow + (s.lv-1) * 0.2f;
			shotQuantity = initShotCount + (s.lv-1) * 1;
		}

		public override string GetDescription()
		{
			string s = string.Empty;

			s += JLang.Get("Power : ", "파워 : ") + pow.ToString("0.0");
			s += "\n" + JLang.Get("Shot a Round : ", "샷당 미사일 : ") + maxCountPerOneShot_missile.ToString("N0");
			s += "\n" + JLang.Get("Capacity : ", "적재량 : ") + shotQuantity.ToString("N0");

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
			if (isAutoFire)
			{
				// Restarting keeps a single auto-fire loop running per weapon.
				StopCoroutine("IEnum_autoFire");
				StartCoroutine("IEnum_autoFire");
			}
			else
			{
				// Manual fire needs at least one lock and some capacity left. Otherwise the call
				// does nothing.
				int lockedOnEnemies = detector.lockedOnObjs.Count;
				if (lockedOnEnemies > 0 && shotQuantity > 0)
				{
					StopCoroutine("IEnum_manualFire");
					StartCoroutine("IEnum_manualFire", lockedOnEnemies);
				}
			}

		}

		public override void StopFire()
		{
			StopCoroutine("IEnum_autoFire");
			StopCoroutine("IEnum_manualFire");
		}


		public override void OnRpc_fire (Vector3 spawnPos, Quaternion spawnRot, int targetViewId)
		{
			// Runs on each client for a networked shot. If the view id no longer resolves, the
			// missile is launched with no target.
			GameObject shotObj = PoolManager.ins.GetObjectFromPool(p_missile, spawnPos, spawnRot);
			PhotonView targetPView = PhotonView.Find(targetViewId);
			shotObj.GetComponent<JMissile>().Init(pView, pow, targetPView ? targetPView.GetComponentInChildren<J.Detectable>().indicatorTargetRoot : null);
			
			audio.Play();
		}


		#region Coroutines

		IEnumerator IEnum_manualFire(int lockedOnEnemies)
		{
				int leftMissiles = maxCountPerOneShot_missile; 
				// The per-shot budget is split over the locks, rounded up: 12 missiles over 5
				// locks gives ceil(2.4)=3, placed 120° apart. This local hides the field of the
				// same name.
				int missilePerOneEnemy = Mathf.Min(Mathf.CeilToInt((float)maxCountPerOneShot_missile / lockedOnEnemies), leftMissiles);
				float angleBetweenMissiles = 360f/missilePerOneEnemy;

				detector.detectTime_forLockOn = detectTime_forLockOn;

				while (detector.lockedOnObjs.Count > 0)
				{
					J.Detectable detectedObj = detector.lockedOnObjs[0];
					// Each target leaves the list with its lock flags cleared before its missiles
					// fire, so the loop ends once the list is empty.
					detector.lockedOnObjs.Remove(detectedObj);
					detectedObj.isLockedOn = false;
					detectedObj.isOnLockOn = false;

					Quaternion initLocalRot = Quaternion.AngleAxis(spreadAngle, Vector3.right);
					for (int j = 0; j < missilePerOneEnemy; j++)
					{
						// Stops firing at a target destroyed in the meantime.
						if (!detectedObj) break;
						fireRoot.localRotation = Quaternion.Euler(0, 0, angleBetweenMissiles * j) * initLocalRot;

						// With PhotonViews on both sides, every client spawns the missile through
						// OnRpc_fire. Otherwise it is spawned locally.
						if (pView && detectedObj.pView)
						{
							pView.RPC("Rpc_fireGuidedShot", PhotonTargets.All, gameObject.name, fireRoot.position, fireRoot.rotation, detectedObj.pView.viewID);
						}
						else
						{
							GameObject shotObj = PoolManager.ins.GetObjectFromPool(p_missile, fireRoot.position, fireRoot.rotation);
							if (detectedObj)
							{
								shotObj.GetComponent<JMissile>().Init(pView, pow, detectedObj.GetComponentInChildren<J.Detectable>().indicatorTargetRoot);
							}
						}
						

						// Both counters fall with each missile, and the volley ends when either
						// runs out. With 5 locks at 3 each, a budget of 12 ends after the fourth
						// target's third missile.
						shotQuantity -= 1;
						leftMissiles -= 1;
						if (shotQuantity <= 0)
						{
							yield return null;
							yield break;
						}
						if (leftMissiles <= 0)
						{
							yield return null;
							yield break;
						}

						yield return new WaitForSeconds(shotInterval);
					}
				}
				
			yield return null;
		}

		IEnumerator IEnum_autoFire()
		{
			// This uses the missilePerOneEnemy field: with 3, shots sit 120° apart around a 60°
			// cone.
			float angleBetweenMissiles = 360f / missilePerOneEnemy;

			while (true)
			{


				int leftMissiles = maxCountPerOneShot_missile;
				Quaternion initLocalRot = Quaternion.AngleAxis(60, Vector3.right);
				for (int i = 0; i < missilePerOneEnemy; i++)
				{
					// Every missile targets the first detected object, and the volley stops early
					// when nothing is detected.
					if (detector.detectedObjs.Count > 0)
					{
						fireRoot.localRotation = Quaternion.Euler(0, 0, angleBetweenMissiles * i) * initLocalRot;

						GameObject shotObj = PoolManager.ins.GetObjectFromPool(p_missile, fireRoot.position, fireRoot.rotation);
						shotObj.GetComponent<JMissile>().Init(pView, pow, detector.detectedObjs[0].GetComponentInChildren<J.Detectable>().indicatorTargetRoot);

						leftMissiles -= 1;

						if (leftMissiles <= 0) break;
					}
					else
						break;

					yield return new WaitForSeconds(0.3f);
				}
				
				yield return new WaitForSeconds(autoFireInteval);
			}
		}

		#endregion
	}
}
