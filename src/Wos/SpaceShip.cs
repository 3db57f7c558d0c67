using UnityEngine;

namespace Wos
{
	/// <summary>
	/// The Wos unit. Inits its child weapons once, before Unit.Init scales them, and holds the RPCs
	/// its weapons send by the ship's view, each passed to the child weapon of that name.
	/// </summary>
	public class SpaceShip : Unit
	{
		public override void Init (string _team, bool _isLocalPlayer, bool _isAi, bool _doRespawn)
		{
			if (ins_weapons.Count == 0)
			{
				foreach (Weapon w in GetComponentsInChildren<Weapon>())
				{
					w.Init (w.s, this);
					ins_weapons.Add (w);
				}
			}
			base.Init (_team, _isLocalPlayer, _isAi, _doRespawn);
		}

		Weapon GetWeapon (string weaponName)
		{
			return ins_weapons.Find (x => x.name == weaponName);
		}

		[RPC]
		void StartFire (string weaponName)
		{
			GetWeapon (weaponName).OnRpc_startFire ();
		}

		[RPC]
		void StopFire (string weaponName)
		{
			GetWeapon (weaponName).OnRpc_endFire ();
		}

		[RPC]
		void Rpc_fireGuidedShot (string weaponName, Vector3 pos, Quaternion rot, int targetViewId)
		{
			GetWeapon (weaponName).OnRpc_fire (pos, rot, targetViewId);
		}
	}
}
