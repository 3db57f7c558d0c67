/*
 * Takes hits for a creature: ApplyDamage lowers the root's BasicStat hp, attaches a blood effect
 * to the root and sends it Die or Attacked. A coroutine then makes the creature untouchable for
 * one second, or permanently after a killing hit.
 */
using UnityEngine;
using System.Collections;

public class DamageController : MonoBehaviour
{
	BasicStat stat;
	public GameObject p_ptcBloodLoop;

	[HideInInspector] public bool isUntouchable;

	[HideInInspector] public GameObject rootObj;

	void Awake()
	{
		// A hit-box child has no BasicStat of its own, so its parent is the root whose stat is
		// used.
		if (GetComponent<BasicStat>())
			rootObj = gameObject;
		else
			rootObj = transform.parent.gameObject;

		stat = rootObj.GetComponent<BasicStat>();
	}

	public void ApplyDamage(float damage)
	{
		if (!isUntouchable)
		{
			stat.currentHp -= damage;

			if (p_ptcBloodLoop)
			{
				GameObject insBlood = Instantiate(p_ptcBloodLoop, transform.position, Quaternion.identity) as GameObject;
				insBlood.transform.parent = rootObj.transform;
			}

			if (stat.currentHp <= 0)
			{
				StopCoroutine("IEnum_controlUntouchable");
				StartCoroutine("IEnum_controlUntouchable", true);

				rootObj.SendMessage("Die");
			}
			else
			{
				StopCoroutine("IEnum_controlUntouchable");
				StartCoroutine("IEnum_controlUntouchable", false);

				rootObj.SendMessage("Attacked");
			}
		}
	}

	IEnumerator IEnum_controlUntouchable(bool isUntouchableForever)
	{
		// The flag is set one frame later, so other hits in the same frame still land.
		yield return null;
		
		isUntouchable = true;
		yield return new WaitForSeconds(1f);

		if (!isUntouchableForever)
			isUntouchable = false;
	}
}
