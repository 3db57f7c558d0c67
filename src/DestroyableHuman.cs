using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A human's Destroyable: inits its DamageReceiver body parts (damage ratio by part name, 1 where
/// not listed), takes melee hits on the owner's client, ragdolls the parts on death.
/// </summary>
public class DestroyableHuman : J.Destroyable {
	public float stamina = 100f;
	public Dictionary<string, float> dmgRatios = new Dictionary<string, float>();

	public override void Init (string team) {
		base.Init(team);
		foreach (DamageReceiver d in GetComponentsInChildren<DamageReceiver>())
			d.Init(d.name, Ratio(d.name), pView, isAlive, team);
	}

	float Ratio (string dmgPart) {
		float r;
		return dmgRatios.TryGetValue(dmgPart, out r) ? r : 1f;
	}

	[RPC]
	void Rpc_applyMeleeAttack (PhotonPlayer attacker, float power, string dmgPart, Vector3 attackDir) {
		if (pView.isMine)
			Rpc_applyDmg(attacker, power * Ratio(dmgPart), attackDir, transform.position, false);
	}

	public override void OnRpc_destroyThis (PhotonPlayer attacker, Vector3 attackDir, float dmg) {
		foreach (DamageReceiver d in GetComponentsInChildren<DamageReceiver>())
			d.ActivateRagdoll();
		base.OnRpc_destroyThis(attacker, attackDir, dmg);
	}
}
