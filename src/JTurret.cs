/*
 * Fires bullets endlessly from Start. Normal fires from each fire root in turn, 0.1 s apart, then
 * pauses 0.2 s. Circle fires a ring of 12 shots from the first root every second.
 */
using UnityEngine;
using System.Collections;

public class JTurret : MonoBehaviour 
{
	public enum Type
	{
		Normal,
		Circle
	}

	public Type type;

	public GameObject p_shot;

	public Transform[] fireRoots;

	public PhotonView pView;

	void Start ()
	{
		Fire();
	}


	void Fire()
	{
		switch (type)
		{
		case Type.Normal:
			StartCoroutine("IEnum_fireNormal");
			break;
		case Type.Circle:
			StartCoroutine("IEnum_fireCircle");
			break;
		}
	}

	IEnumerator IEnum_fireNormal()
	{
		while (true)
		{
			for (int i = 0; i < fireRoots.Length; i++)
			{
				GameObject obj = Instantiate(p_shot, fireRoots[i].position, Quaternion.LookRotation(fireRoots[i].forward)) as GameObject;
				obj.GetComponent<Bullet>().Init(pView, 10, 0);
				yield return new WaitForSeconds(0.1f);
			}

			yield return new WaitForSeconds(0.2f);
		}
	}

	IEnumerator IEnum_fireCircle()
	{
		while (true)
		{
			Quaternion initLocalRot = Quaternion.AngleAxis(5f, Vector3.right);
			for (int i = 0; i < 12; i++)
			{
				// Each shot is turned 30° further around local z and tilted 5° by initLocalRot, so
				// the 12 shots cover a full 360°.
				fireRoots[0].localRotation = Quaternion.Euler(0, 0, 30 * i) * initLocalRot;
				GameObject obj = Instantiate(p_shot, fireRoots[0].position, fireRoots[0].rotation) as GameObject;
				obj.GetComponent<Bullet>().Init(pView, 10, 0);
			}

			yield return new WaitForSeconds(1f);
		}
	}
}
