/*
 * Turns trigger contacts into hits. The root is this object if it has a BasicStat, otherwise its
 * parent. By the other collider's tag it deals the root's attackPower through that collider's
 * DamageController. It then messages its own root with Attack, DestroySomething, Eat or FreeMove,
 * depending on whether the target survived.
 */
using UnityEngine;

public class DamageSender : MonoBehaviour
{
	GameObject rootObj;
	
	BasicStat stat;
	
	void Start()
	{
		if (GetComponent<BasicStat>())
			rootObj = gameObject;
		else
			rootObj = transform.parent.gameObject;

		stat = rootObj.GetComponent<BasicStat>();
	}
	
	void OnTriggerEnter(Collider other)
	{
		GameObject target = null;

		switch (other.tag)
		{
			case "Attackable":

				target = other.GetComponent<DamageController>().rootObj;
				// Read before the damage, so a target already at zero hp is not counted as a new
				// kill.
				bool wasAlive = target.GetComponent<BasicStat>().currentHp > 0;
				other.GetComponent<DamageController>().ApplyDamage(stat.attackPower);

				if (target.GetComponent<BasicStat>().currentHp > 0)
				{
					rootObj.SendMessage("Attack");
				}
				else
				{
					// Sent for the killing hit only: other hits in its frame found no hp left, and
					// after it isUntouchable stays true, so later hits do nothing.
					if (wasAlive && !other.GetComponent<DamageController>().isUntouchable)
						rootObj.SendMessage("DestroySomething", target);
				}
				
				break;

			case "Eatable":
				target = other.GetComponent<DamageController>().rootObj;

				// 내가 내를 공격한 경우
				if (target == rootObj) break;

				other.GetComponent<DamageController>().ApplyDamage(stat.attackPower);

				if (target.GetComponent<BasicStat>().currentHp > 0)
				{
					rootObj.SendMessage("Attack");
				}
				else
				{
					rootObj.SendMessage("Eat", target);
				}

				break;

			case "PlayerHitBox":

				target = other.GetComponent<DamageController>().rootObj;

				other.GetComponent<DamageController>().ApplyDamage(stat.attackPower);

				if (target.GetComponent<BasicStat>().currentHp > 0)
				{
					rootObj.SendMessage("Attack");
				}
				else
				{
					// Killing the player's hit box sends FreeMove to the attacker's root.
					rootObj.SendMessage("FreeMove");
				}

				break;
		}
	}
}
