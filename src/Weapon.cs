using UnityEngine;
using System.Collections;

/// <summary>
/// Base of every weapon. Init keeps the item data, the owner's view and the inspector values as
/// the init* bases that UpdateStat levels from.
/// </summary>
public class Weapon : Item {
	public float pow;
	[HideInInspector]
	public float initPow;
	public int shotQuantity;
	[HideInInspector]
	public int initShotCount;
	public int maxShotQuantity;
	public float shotInterval;
	[HideInInspector]
	public float initShotInterval;
	public string shotName;
	public bool isReloading;
	public AudioClip aClip_fire;
	[HideInInspector]
	public PhotonView pView;

	public virtual void Init (Item.S s, Unit owner) {
		this.s = s;
		pView = owner.pView;
		initPow = pow;
		initShotCount = shotQuantity;
		initShotInterval = shotInterval;
	}

	public virtual void UpdateStat (Item.S s) {
		this.s = s;
	}

	public virtual string GetDescription () {
		return string.Empty;
	}

	public virtual IEnumerator IEnum_equip (GameObject managerObj) {
		yield break;
	}

	public virtual IEnumerator IEnum_unEquip () {
		yield break;
	}

	public virtual void StartFire () {}
	public virtual void StopFire () {}
	public virtual void OnRpc_startFire () {}
	public virtual void OnRpc_endFire () {}
	public virtual void OnRpc_fire (Vector3 pos, Quaternion rot) {}
	public virtual void OnRpc_fire (Vector3 pos, Quaternion rot, int targetViewId) {}
	public virtual void OnRpc_reload () {}
}
