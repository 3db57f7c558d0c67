/*
 * Keeps a boat afloat and upright: below y=0 it raises drag and pushes up in proportion to mass,
 * and every frame it eases pitch and roll back toward zero.
 */
using UnityEngine;

public class BoatAi : MonoBehaviour 
{
	BasicStat stat;

	void Awake()
	{
		stat = GetComponent<BasicStat>();
	}

	void Start () 
	{
	
	}

	void Update () 
	{
		if (transform.position.y < 0)
		{
			rigidbody.drag = 0.5f;
			rigidbody.angularDrag = 0.1f;
			rigidbody.AddForce(Vector3.up * Time.deltaTime * stat.mass * 700);
		}
		else
		{
			rigidbody.drag = 0.05f;
			rigidbody.angularDrag = 0.02f;
		}

		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, transform.eulerAngles.y, 0), Time.deltaTime * 5f);
	}

	void Attacked()
	{

	}

	void Die()
	{
	}
}
