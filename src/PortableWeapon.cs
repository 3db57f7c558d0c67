using UnityEngine;
using System.Collections;

/// <summary>
/// A hand-held weapon. The owner's client fires by the Rpc_fire RPC of the character's view
/// (CharacterNetControl passes it to OnRpc_fire on every client); an empty gun reloads by Rpc_reload.
/// </summary>
public class PortableWeapon : Weapon {
	public enum Type {
		Knife,
		Gun
	}

	public Type type;

	public GameObject p_bullet;
	public Transform root_fire;
	public float reloadTime = 2f;
	public float meleeRange = 1.5f;

	JCharacter owner;
	bool isFiring;

	public override IEnumerator IEnum_equip (GameObject managerObj) {
		owner = managerObj.GetComponent<JCharacter>();
		transform.parent = owner.equipmentRootR;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		gameObject.SetActive(true);
		yield break;
	}

	public override IEnumerator IEnum_unEquip () {
		gameObject.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Callers may repeat StartFire; one loop runs, a shot each shotInterval, until StopFire.
	/// </summary>
	public override void StartFire () {
		if (isFiring) return;
		isFiring = true;
		StartCoroutine("IEnum_fire");
	}

	public override void StopFire () {
		isFiring = false;
	}

	void OnDisable () {
		isFiring = false;
	}

	IEnumerator IEnum_fire () {
		while (isFiring) {
			if (!isReloading) {
				if (type != Type.Knife && shotQuantity <= 0)
					pView.RPC("Rpc_reload", PhotonTargets.All);
				else
					pView.RPC("Rpc_fire", PhotonTargets.All, root_fire.position, root_fire.rotation);
			}
			yield return new WaitForSeconds(shotInterval);
		}
	}

	/// <summary>
	/// A knife strikes the first body part ahead (ApplyMeleeDmg lets only the attacker's owner
	/// send the hit); a gun shoots a Bullet and spends a shot.
	/// </summary>
	public override void OnRpc_fire (Vector3 pos, Quaternion rot) {
		if (type == Type.Knife) {
			RaycastHit hit;
			if (Bullet.Cast(pos, rot * Vector3.forward, meleeRange, -1, owner.transform.root, out hit)) {
				DamageReceiver r = hit.collider.GetComponent<DamageReceiver>();
				if (r) r.ApplyMeleeDmg(owner.gameObject, pow, r.name);
			}
		}
		else {
			PoolManager.ins.GetObjectFromPool(p_bullet, pos, rot).GetComponent<Bullet>().Init(pView, pow, 0);
			shotQuantity -= 1;
		}
		if (audio) audio.PlayOneShot(aClip_fire);
	}

	public override void OnRpc_reload () {
		StopCoroutine("IEnum_reload");
		StartCoroutine("IEnum_reload");
	}

	IEnumerator IEnum_reload () {
		isReloading = true;
		yield return new WaitForSeconds(reloadTime);
		shotQuantity = maxShotQuantity;
		isReloading = false;
	}
}
