/*
 * Drives a fish with rigidbody forces through coroutine modes. Wandering re-rolls speed and turn
 * rates every 2 to 5 seconds and turns harder when a ray finds something within 20 units ahead. A
 * danger check every 0.3 s, or being hit through Attacked, switches Eatable fish to fleeing and
 * Hostile fish to chasing the Player-tagged object. Each switch calls StopAllCoroutines first, so
 * the new mode replaces whatever was running. Update applies the chosen speed and turns every
 * frame. Die freezes the body and animation, and destruction lowers the spawner's object count.
 */
using UnityEngine;
using System.Collections;


public class FishAi : MonoBehaviour 
{
	Animation ani;
	
	public enum Type
	{
		Hostile,
		Eatable,
		Uneatable
	}
	
	public enum State
	{
		Flee,
		Chase,
		FreeMove
	}
		
	
	BasicStat stat;
	ObjSpawner spawner;

	public string swimAniName;
	
	float buoyancy;
	float normalSpeedForce;
	public float speed;
	public float rotSpeedY;
	public float rotSpeedX;

	RaycastHit hit;

	public Transform player;

	public FishAi.Type type = FishAi.Type.Eatable;
	public FishAi.State state = FishAi.State.FreeMove;

	public float sightAngleHaf = 70;

	bool isAlive = true;

	void Start()
	{
		spawner = FindObjectOfType<ObjSpawner>();
		player = GameObject.FindGameObjectWithTag("Player").transform;
		ani = transform.GetComponentInChildren<Animation>();
		stat = GetComponent<BasicStat>();

		// Lift per second underwater, proportional to mass so its effect on acceleration does not
		// depend on mass.
		buoyancy = stat.mass * 500;
		
		StartCoroutine("IEnum_checkDanger");
		StartCoroutine("IEnum_freeMove");

		// Base forward force. Every mode picks speeds as multiples of it, and Update divides by it
		// to set the swim animation rate.
		normalSpeedForce = stat.speed * stat.mass;
		speed = normalSpeedForce;
	}

	IEnumerator IEnum_checkDanger()
	{
		while (true)
		{
			// 플레이어와의 거리 체크
			float distance = Vector3.Distance(player.position, transform.position); // distance.

			// The player counts as danger only within 40 units and less than 60° off the fish's
			// facing.
			if (distance < 40 && Vector3.Angle(transform.forward, player.position-transform.position) < 60)
			{
				switch (type)
				{
				case Type.Eatable:
					// This also stops the danger check itself. It resumes only when IEnum_freeMove
					// runs again.
					StopAllCoroutines();
					StartCoroutine("IEnum_fleeMove");
					break;
				
				case Type.Uneatable:
					
					break;

				case Type.Hostile:
					StopAllCoroutines();
					StartCoroutine("IEnum_atackMove");
					break;
				}
			}
			
			yield return new WaitForSeconds(0.3f);
		}
	}

	public void FreeMove()
	{
		StopAllCoroutines();
		StartCoroutine("IEnum_freeMove");
	}

	IEnumerator IEnum_freeMove()
	{
		state = State.FreeMove;
		// Restarted here because every mode switch stops all coroutines, this check included.
		StartCoroutine("IEnum_checkDanger");

		while (true)
		{
			float rand = Random.Range(2f, 5f);
			
			// 잔방에 뭔가 있으면 피하는 로직..
			Ray ray = new Ray(transform.position, transform.forward);
			Debug.DrawRay(transform.position, transform.forward*20f, Color.yellow, 0.5f);
			// With an obstacle ahead, speed drops to 10–30% of base and turns reach up to 90°/s
			// times dex·0.02. With dex 50 that factor is 1.
			if (Physics.Raycast (ray, out hit, 20))
			{
					print( "잔방에 뭔가 있다. " + hit.transform.name);
					
					speed = Random.Range(normalSpeedForce*0.1f, normalSpeedForce * 0.3f);
					rotSpeedY = Random.Range(-90f, 90f) * stat.dex * 0.02f;
					rotSpeedX = Random.Range(-30f, 30f) * stat.dex * 0.02f;
			}
			else
			{
				speed = Random.Range(normalSpeedForce*0.5f, normalSpeedForce * 1.5f);
				rotSpeedY = Random.Range(-20f, 20f) * stat.dex * 0.02f;
				rotSpeedX = Random.Range(-10f, 10f) * stat.dex * 0.02f;
			}

			yield return new WaitForSeconds(rand);

		}
	}
	
	public void Attack()
	{
		print("적이 플레이어를 공격");


	}

	IEnumerator IEnum_atackMove()
	{
		print("공격모드 시작..");
		state = State.Chase;
		float fightDuration = 0;

		while (true)
		{
			// Grows by 0.1 every 0.1 s tick, so it roughly counts seconds. The limit of 60 and the
			// low-hp check below run only while the player is within 50 units.
			fightDuration += 0.1f;

			if (Vector3.Distance(player.position, transform.position) < 50)
			{
				if (Vector3.Angle(transform.forward, player.position-transform.position) < 30)
				{
					speed = Random.Range(normalSpeedForce * 2f, normalSpeedForce * 3);
				}
				else
				{
					speed = Random.Range(normalSpeedForce * 1f, normalSpeedForce * 1.5f);
				}
				
				// 오래 전투할때 도망감.
				if (fightDuration > 60)
				{
					StopAllCoroutines();
					
					StartCoroutine("IEnum_fleeMove");
					break;
				}

				if (stat.currentHp < 10)
				{
					StopAllCoroutines();
					StartCoroutine("IEnum_fleeMove");
					break;
				}
			}		

			yield return new WaitForSeconds(0.1f);
		}


	}

	IEnumerator IEnum_fleeMove()
	{
		print("도망모드 시작");

		state = State.Flee;

		// Keeps re-rolling a fast speed (1.5 to 3 times base) and sharp turns until the player is
		// 200 units away, then goes back to wandering.
		while (Vector3.Distance(player.position, transform.position) < 200)
		{
			float rand = Random.Range(1f, 3f);

			speed = Random.Range(normalSpeedForce*1.5f, normalSpeedForce * 3);
			rotSpeedY = Random.Range(-90f, 90f) * stat.dex * 0.02f;
			rotSpeedX = Random.Range(-30f, 30f) * stat.dex *0.02f;

			yield return new WaitForSeconds(rand);
		}

		StopAllCoroutines();
		StartCoroutine("IEnum_freeMove");
		print ("도망성공...");
	}

	public void Die()
	{
		// A trigger, kinematic body no longer moves under physics. isAlive false also stops Update
		// from driving it.
		isAlive = false;
		collider.isTrigger = true;
		rigidbody.isKinematic = true;

		StopAllCoroutines();
		ani[swimAniName].speed = 0;
	}

	public void Attacked()
	{
		// DamageController sends this for a hit that leaves hp above zero. Uneatable fish do not
		// react.
		switch (type)
		{
		case Type.Eatable:
			StopAllCoroutines();
			StartCoroutine("IEnum_fleeMove");
			break;
			
		case Type.Uneatable:
			
			break;

		case Type.Hostile:
			StopAllCoroutines();
			StartCoroutine("IEnum_atackMove");
			break;
		}	
	}

	void Update()
	{
		if (isAlive)
		{
			// 회전
			switch (state)
			{
			case State.FreeMove:
				transform.Rotate(Vector3.up, rotSpeedY * Time.deltaTime);
				transform.Rotate(Vector3.right, rotSpeedX * Time.deltaTime);
				break;

			case State.Chase:
				// Chasing blends the facing toward the player's direction at 0.1 per second of
				// frame time, so it turns slowly.
				transform.forward = Vector3.Lerp(transform.forward,  player.position-transform.position, Time.deltaTime * 0.1f);
				break;

			case State.Flee:
				transform.Rotate(Vector3.up, rotSpeedY * Time.deltaTime);
				transform.Rotate(Vector3.right, rotSpeedX * Time.deltaTime);
				break;
			}

			// 전진
			if (transform.position.y < 0)
			{
				rigidbody.AddForce(transform.forward*Time.deltaTime*speed);
				rigidbody.AddForce(Vector3.up * Time.deltaTime * buoyancy);

				rigidbody.drag = 5f;
			}
			else
			{
				rigidbody.drag = 0.5f;
			}
			
			// Slowly levels pitch and roll while keeping the heading, countering the X-axis
			// turning.
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, transform.eulerAngles.y, 0), Time.deltaTime * 1f);
			
			// Animation speed works out to speed / normalSpeedForce: at 1.5 times base force the
			// swim plays at 1.5x, and at 0.1 times base it plays at 0.1x.
			float ratio = (speed - normalSpeedForce) / normalSpeedForce;
			ani[swimAniName].speed = ratio + 1f;
		}
	}

	void OnDestroy()
	{
		print("Script was destroyed");
		// Keeps the spawner's live count in step as fish are removed.
		spawner.totalObjCount--;
	}
}
