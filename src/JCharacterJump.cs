/*
 * Jump, wall-climb and ledge-hang moves for the owned character, started from the joystick jump
 * button. Unarmed, IEnum_jump probes the wall ahead with forward rays and picks a standing jump, a
 * wall jump that hands off to IEnum_checkForLedge, a low vault or a running jump, each applied
 * through movement.AddSpeed. Armed, it sends Rpc_jump to all clients instead. IEnum_checkForLedge
 * hangs the body kinematically on a found ledge and lets it shimmy, climb up or jump again.
 */
using UnityEngine;
using System.Collections;

public class JCharacterJump : Photon.MonoBehaviour 
{
	public LayerMask layerMask_forJump;

	JCharacterMovement movement;
	DestroyableHuman health;
	JCharacter weaponManager;
	float jumpInput = .8f;
	Animator anim;
	[HideInInspector]
	public bool isSprint;
	[HideInInspector]
	public bool isCrouch;
	public bool isOnLedge;
	float time_lastJumpBtnRelease;
	PhotonView pView;
	Unit unit;

	void Awake ()
	{
		movement = GetComponent<JCharacterMovement> ();
		health = GetComponent<DestroyableHuman>();
		weaponManager = GetComponent<JCharacter> ();
		anim = GetComponentInChildren<Animator> ();
		pView = GetComponent<PhotonView>();
		unit = GetComponent<Unit>();
	}

	void Start ()
	{
		JCharacter jchar = GetComponent<JCharacter>();
		if (pView.isMine && jchar.canControl)
		{
			UIEventListener.Get(Joystic.ins.btn_jump).onPress += OnPress_jump;
		}
	}

	void OnDestroy ()
	{
		if (unit.isLocalPlayer == false) { return; }
		
		if (Joystic.ins)
		{
			UIEventListener.Get(Joystic.ins.btn_jump).onPress -= OnPress_jump;
		}
	}
	
	void OnPress_jump (GameObject go, bool isPressed)
	{
		if (unit.isLocalPlayer == false) { return; }
		
		if (movement.onGround == false) { return; }

		if (isPressed)
		{
			// A press within 0.2 s of the last release counts as a power jump. Each press restarts
			// IEnum_jump by name, which needs the string form of StartCoroutine.
			if (Time.time - time_lastJumpBtnRelease < 0.2f)
			{
				StopCoroutine("IEnum_jump");
				StartCoroutine("IEnum_jump", true);
			}
			else
			{
				StopCoroutine("IEnum_jump");
				StartCoroutine("IEnum_jump", false);
			}
		}
		else
		{
			time_lastJumpBtnRelease = Time.time;
		}
	}

	IEnumerator IEnum_jump (bool isPowerJump)
	{
		// The jump fires 0.2 s after the press, so a quick second tap can replace it with a power
		// jump before it fires.
		yield return new WaitForSeconds(0.2f);
		movement.jumpEndTime = 0.5f;

		movement.onGround = false;

		if (weaponManager.currentWeapon == false)
		{
			// Four one-unit forward rays at heights 0.3, 0.8, 1.5 and 2.2 describe the obstacle
			// ahead.
			bool isHit_low = Physics.Raycast(transform.position + Vector3.up * 0.3f, transform.forward, 1f, layerMask_forJump)
				? true : false;

			bool isHit_middle = Physics.Raycast(transform.position + Vector3.up * 0.8f, transform.forward, 1f, layerMask_forJump)
				? true : false;
			
			bool isHit_high = Physics.Raycast(transform.position + Vector3.up * 1.5f, transform.forward, 1f, layerMask_forJump) 
				? true : false;

			bool isHit_above = Physics.Raycast(transform.position + Vector3.up * 2.2f, transform.forward, 1f, layerMask_forJump) 
				? true : false;
			
			// 주먹모드
			if (Joystic.ins.move.magnitude < 0.1f)
			{
				if (isPowerJump && health.stamina > 20)
				{
					anim.CrossFade("JumpHigh", Mathf.Max(0.01f, rigidbody.velocity.magnitude * 0.01f));
					movement.AddSpeed(movement.speedXZ * 6, 10);

					health.stamina -= 20;
				}
				else
				{
					anim.CrossFade("JumpHigh", Mathf.Max(0.01f, rigidbody.velocity.magnitude * 0.01f));
					movement.AddSpeed(movement.speedXZ * 6, 7);
				}
			}
            else if (isHit_low && isHit_middle && isHit_high)
			{
				// A wall at all three lower heights triggers a wall jump, and the ledge check runs
				// alongside it.
				StopCoroutine("IEnum_checkForLedge");
				StartCoroutine("IEnum_checkForLedge");

				anim.CrossFade("climb_walljump", 0.1f / anim.GetCurrentAnimatorStateInfo(0).length);

				// Jumping again from a hang gives an upward 5, a wall that also reaches 2.2 gives
				// 4, and a lower wall gives 2.
				if (isOnLedge)
				{
					isOnLedge = false;
					movement.AddSpeed (0, 5, 3);
				}
				else if (isHit_above)
				{
					movement.AddSpeed (0, 4, 3);
				}
				else 
				{
					movement.AddSpeed (0, 2, 3);
				}
				
				while (rigidbody.velocity.y > -0.3f) // 상승중이거나 멈추고, 아직 떨어지고 있지는 않은 상태.
				{
					yield return new WaitForFixedUpdate();
				}
				
				// Runs once the vertical speed falls to -0.3 or below.
				movement.AddSpeed (0, 0, 25);
			}
			else if (isHit_low && isHit_middle && !isHit_high)
			{
				// An obstacle hit at 0.3 and 0.8 but not at 1.5 gets a vault with an upward 8.
				anim.CrossFade("Rifle_Climb_1m", 0.05f);
				movement.AddSpeed(0, 8);
			}
			// 달리는 도중 못가면
			else if (movement.speedXZ < 1.2f)
			{
				// Slow movement gets a running start; with speedXZ 1 and a velocity of 2, the
				// first argument is 1*2+2*0.4 = 2.8. The power version costs 30 stamina and needs
				// more than 30.
				if (isPowerJump && health.stamina > 30)
				{
					anim.CrossFade("JumpRunStart_LU", Mathf.Max(0.05f, rigidbody.velocity.magnitude * 0.05f));
					movement.AddSpeed(movement.speedXZ * 2 + rigidbody.velocity.magnitude * 0.4f, 10);
					
					health.stamina -= 30;
				}
				else
				{
					anim.CrossFade("JumpRunStart_LU", Mathf.Max(0.05f, rigidbody.velocity.magnitude * 0.05f));
					movement.AddSpeed(movement.speedXZ * 2 + rigidbody.velocity.magnitude * 0.4f, 7);
				}
			}
			else
			{
				anim.CrossFade("JumpRunStart_LU", Mathf.Max(0.05f, rigidbody.velocity.magnitude * 0.05f));

				// A downward ray from two units ahead looks for ground there; over a gap the jump
				// gets 10 instead of 7.
				bool isHit_bottom = Physics.Raycast(transform.position + transform.forward * 2 + Vector3.up * 0.3f, Vector3.down, 1.5f, layerMask_forJump) 
					? true : false;

				if (isHit_bottom)
				{
					movement.AddSpeed(movement.speedXZ * 3, 7);
				}
				else
				{
					movement.AddSpeed(movement.speedXZ * 3, 10);
				}
			}
		}
		else
		{
			// Armed characters jump through the RPC, and each client calls movement.Jump with
			// whether it owns this view.
			photonView.RPC ("Rpc_jump", PhotonTargets.All, jumpInput);
			Joystic.ins.SetZoomZero();
			jumpInput = 0.8f;
		}

	}


	[RPC]
	void Rpc_jump (float jumpInput)
	{
		if (photonView.isMine)
		{
			movement.Jump (jumpInput, true);
			anim.CrossFade ("JumpStart", 0.05f);
		}
		else
		{
			movement.Jump (jumpInput, false);
			anim.CrossFade ("JumpStart", 0.05f);
		}
	}




	RaycastHit hit_above;
	RaycastHit hit_top;
	public LayerMask layerMask_forLedge;

	IEnumerator IEnum_checkForLedge()
	{
		hit_above = new RaycastHit();
		hit_top = new RaycastHit();
		
		yield return new WaitForSeconds(0.3f);

		while (true)
		{
			Debug.DrawRay(transform.position + Vector3.up * 2, transform.forward * 30, Color.red);
			Debug.DrawRay(transform.position + Vector3.up * 1.8f, transform.forward * 30, Color.blue);
			
			bool isHit_above = Physics.Raycast(
				transform.position + Vector3.up * 2, transform.forward, out hit_above, 1f, layerMask_forLedge) ? true : false;

			bool isHit_top = Physics.Raycast(
				transform.position + Vector3.up * 1.8f, transform.forward, out hit_top, 1f, layerMask_forLedge) ? true : false;

			// Horizontal distance to each hit point, ignoring height.
			float dist_hitAbove = (hit_above.point - new Vector3(transform.position.x, hit_above.point.y, transform.position.z)).magnitude;
			float dist_hitTop = (hit_top.point - new Vector3(transform.position.x, hit_top.point.y, transform.position.z)).magnitude;
			
			// A ledge is found when the 1.8 ray hits but the 2.0 ray does not, or when the surface
			// at 2.0 is more than 0.1 farther away, as where the wall steps back.
			if ( (	!isHit_above && isHit_top ) || dist_hitAbove - dist_hitTop > 0.1f)
			{
				isOnLedge = true;

				rigidbody.isKinematic = true;
				rigidbody.useGravity = false;

				movement.AddSpeed (0, 0, 25);
				anim.CrossFade("climb_catch", 0.1f / anim.GetCurrentAnimatorStateInfo(0).length);
				
				rigidbody.MoveRotation (Quaternion.LookRotation(-hit_top.normal));
				// Hangs the body with the top hit point 1.8 above and 0.5 in front of it, matching
				// the height of the ray origin.
				rigidbody.MovePosition (hit_top.point - Vector3.up * 1.8f - transform.forward * 0.5f);

				yield return new WaitForSeconds (0.3f);

				float input_h = 0;
				while (true)
				{
					// edge 양쪽 체크
					RaycastHit hit_l = new RaycastHit ();
					RaycastHit hit_r = new RaycastHit ();

					Debug.DrawRay(transform.position + Vector3.up * 1.8f + transform.right * -0.5f, transform.forward * 30, Color.red);
					Debug.DrawRay(transform.position + Vector3.up * 1.8f + transform.right * 0.5f, transform.forward * 30, Color.red);
					Ray ray_l = new Ray (transform.position + Vector3.up * 1.8f + transform.right * -0.5f, transform.forward);
					Ray ray_r = new Ray (transform.position + Vector3.up * 1.8f + transform.right * 0.5f, transform.forward);
					Ray ray_t = new Ray (transform.position + Vector3.up * 1.8f, transform.forward);

					Physics.Raycast(ray_l, out hit_l, 1f, layerMask_forLedge);
					Physics.Raycast(ray_r, out hit_r, 1f, layerMask_forLedge);

					isHit_top = Physics.Raycast (ray_t, out hit_top, 1f, layerMask_forLedge) ? true : false;

					// 위쪽에 감지가 됐을 시...
					if (isHit_top )
					{
						rigidbody.MoveRotation (Quaternion.LookRotation(-hit_top.normal));
						
						// If the left ray's wall is more than 0.05 farther than the centre's, the
						// ledge ends on the left and only rightward input is kept. The right side
						// is checked the same way.
						if (Vector3.Distance (ray_l.origin,	hit_l.point) > 
						    Vector3.Distance (ray_t.origin,	hit_top.point) + 0.05f)  // 탑이 튀어나와있으면 가려면 오른쪽으로 가세요~
						{
							input_h = Mathf.Max (0, Joystic.ins.move.x);
						}
						else if (Vector3.Distance (ray_r.origin,	hit_r.point) > 
						         Vector3.Distance (ray_t.origin,	hit_top.point) + 0.05f) // 탑이 튀어나와있으면 가려면 왼쪽으로 가세요~
						{
							input_h = Mathf.Min (0, Joystic.ins.move.x);
						}
						else
						{
							input_h = Joystic.ins.move.x;
						}
						
						// A move.x of 100 shifts the body 0.05 units along transform.right per
						// fixed step.
						rigidbody.MovePosition(rigidbody.position + transform.right * input_h * 0.0005f);

						anim.SetFloat("Right", Mathf.Lerp (anim.GetFloat("Right"), input_h * 0.02f, 0.2f));


						if (Joystic.ins.move.y > 100)
						{
							// With the wall still above head height, the body drops off and runs
							// IEnum_jump again. isOnLedge stays true, so if the wall rays hit,
							// that jump takes the upward-5 branch.
							if (Physics.Raycast(transform.position + Vector3.up * 2, transform.forward, 1f, layerMask_forLedge) )
							{
								rigidbody.isKinematic = false;
								rigidbody.useGravity = true;
								StartCoroutine("IEnum_jump", false);
								break;
							}
							else
							{
								isOnLedge = false;
								
								rigidbody.isKinematic = false;
								rigidbody.useGravity = true;
								
								anim.CrossFade("LedgeUp", 0.1f / anim.GetCurrentAnimatorStateInfo(0).length);
								movement.AddSpeed(4, 8);
								break;
							}
						}
					}
					yield return new WaitForFixedUpdate();
				}
				break;
			}

			// When both rays come up clear during the rise, the wall top has been passed, so the
			// body climbs up without hanging.
			if (!isHit_above && !isHit_top)
			{
				isOnLedge = false;
				
				rigidbody.isKinematic = false;
				rigidbody.useGravity = true;
				
				anim.CrossFade("LedgeUp", 0.1f / anim.GetCurrentAnimatorStateInfo(0).length);
				movement.AddSpeed(4, 8);
				break;
			}

			if (movement.onGround)
			{
				break;
			}
			yield return new WaitForFixedUpdate();
		}
		print("coroutine end.." + movement.jumpEndTime);
	}
}
