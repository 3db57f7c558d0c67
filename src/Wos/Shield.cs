using UnityEngine;
using System.Collections;

namespace Wos
{
	/// <summary>
	/// The Destroyable's shield. IEnum_recharge, restarted on each shield hit, waits rechargeDelay
	/// and then refills the shield to its start value at rechargePerSec.
	/// </summary>
	public class Shield : MonoBehaviour
	{
		public float rechargeDelay = 3f;
		public float rechargePerSec = 20f;

		J.Destroyable destroyable;

		void Start ()
		{
			destroyable = GetComponentInParent<J.Destroyable> ();
			destroyable.initShieldHp = destroyable.shieldHp;
		}

		IEnumerator IEnum_recharge ()
		{
			yield return new WaitForSeconds (rechargeDelay);
			while (destroyable.shieldHp < destroyable.initShieldHp)
			{
				destroyable.shieldHp = Mathf.Min (destroyable.initShieldHp, destroyable.shieldHp + rechargePerSec * Time.deltaTime);
				yield return null;
			}
		}
	}
}
