using UnityEngine;
using System.Collections;

namespace Wos
{
	/// <summary>
	/// The ship's forward speed, measured from its body each physics step (weapons add it to their
	/// shots); after the ship dies it follows the given transform (its explosion).
	/// </summary>
	public class JSpaceshipMovement : MonoBehaviour
	{
		public float speedForward;

		void FixedUpdate ()
		{
			if (rigidbody)
				speedForward = Vector3.Dot (rigidbody.velocity, transform.forward);
		}

		IEnumerator IEnum_follow (Transform target)
		{
			while (target && target.gameObject.activeInHierarchy)
			{
				transform.position = target.position;
				yield return null;
			}
		}
	}
}
