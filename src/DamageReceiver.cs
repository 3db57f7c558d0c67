using UnityEngine;

public class DamageReceiver : Photon.MonoBehaviour 
{
	[HideInInspector]
	public PhotonView pView;
	[HideInInspector]
	public float applyDmgRatio;
	private DestroyableHuman health;
	private J.Destroyable destroyable;
	
	/// <summary>
	/// Alive parts get a team layer, a kinematic body and the part name as object name, which
	/// ActivateRagdoll relies on. Dead parts only get layer 15.
	/// </summary>
	public void Init ( string dmgPart, float applyDmgRatio, PhotonView photonView, bool isAlive, string team )
	{
		health = GetComponentInParent<DestroyableHuman>();
		destroyable = GetComponentInParent<J.Destroyable>();

		if (isAlive)
		{
			if (team == "blue")
				gameObject.layer = 20;
			else
				gameObject.layer = 21;

			rigidbody.isKinematic = true;
			gameObject.name = dmgPart;
			this.applyDmgRatio = applyDmgRatio;
			pView = photonView;

			// Radius 0.1 becomes 0.15 here and ActivateRagdoll divides it back, so each must run
			// exactly once per life or the head drifts in size.
			if (gameObject.name == "head") 
			{
				GetComponent<SphereCollider>().radius *= 1.5f;
			}
		}
		else
		{
			gameObject.layer = 15;
		}
	}

	public void ActivateRagdoll ()
	{
		if (gameObject.name == "head") 
		{
			GetComponent<SphereCollider>().radius /= 1.5f;
		}

		rigidbody.isKinematic = false;
		gameObject.layer = 13;
	}

	/// <summary>
	/// 실제 데미지 처리는 대상에 있는 destroyable 에서 처리된다.
	/// </summary>
	/// <param name="info">Info.</param>
	public void ApplyDmg ( J.DamageInfo info )
	{
		// Scales by the part's ratio before forwarding, e.g. 40 damage with ratio 2.5 reaches the
		// Destroyable as 100.
		info.dmg *= applyDmgRatio;
		destroyable.ApplyDmg(info);
	}

	public void ApplyMeleeDmg (GameObject attacker, float power, string dmgPart)
	{
		if (PhotonNetwork.connected)
		{
			// Only the client running the attacker (its owner, or the master client for an AI scene
			// object) sends the RPC, so one hit is applied once rather than once per connected client.
			if (!attacker.GetPhotonView().isMine) 
			{
				return;
			}

			// && binds tighter than ||, so this passes only for layers 10 against 11 in either
			// order. Same-layer pairs never send.
			if (attacker.layer == 10 && pView.gameObject.layer == 11 || attacker.layer == 11 && pView.gameObject.layer == 10)
			{
				pView.RPC("Rpc_applyMeleeAttack" ,PhotonTargets.All, 
					attacker.GetPhotonView().owner, 
					power, 
					dmgPart,
					attacker.transform.forward);

			}
		}
	}
}
