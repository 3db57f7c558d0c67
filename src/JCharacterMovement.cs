using UnityEngine;

/// <summary>
/// Moves the character's rigidbody: walks along the move input (world space, length up to 1),
/// turns toward the aim point (not at all when it is the body's own position), and carries
/// pushes from AddSpeed until landing.
/// </summary>
public class JCharacterMovement : MonoBehaviour
{
	public float moveSpeed = 3;
	public float turnSpeed = 10;
	public float climbSpeed = 1.5f;
	public float jumpPower = 8;
	public LayerMask layerMask_forGround = 1;

	[HideInInspector]
	public bool onGround;
	// Seconds left before the ground check runs again after a jump.
	[HideInInspector]
	public float jumpEndTime;
	[HideInInspector]
	public float speedXZ;

	Vector3 move, walk;
	float push, pushDecay;
	Animator anim;

	void Awake ()
	{
		anim = GetComponentInChildren<Animator> ();
	}

	public void UpdateState (Vector3 move, Vector3 aimPos)
	{
		this.move = move;
		Vector3 dir = Vector3.Scale (aimPos - transform.position, new Vector3 (1, 0, 1));
		if (dir.sqrMagnitude > 0.0001f)
			rigidbody.MoveRotation (Quaternion.Lerp (rigidbody.rotation, Quaternion.LookRotation (dir), Time.deltaTime * turnSpeed));
	}

	/// <summary>
	/// Pushing toward the ladder climbs, pulling away climbs down.
	/// </summary>
	public void UpdateState_onLadder (Vector3 move)
	{
		this.move = walk = Vector3.zero;
		float climb = Vector3.Dot (move, transform.forward);
		rigidbody.velocity = Vector3.up * climb * climbSpeed;
		if (anim)
			anim.speed = Mathf.Abs (climb);
	}

	/// <summary>
	/// Forward is kept as a push along the facing, fading at the rate decay (0 keeps it) until
	/// replaced or until landing; a non-zero up sets the vertical speed once.
	/// </summary>
	public void AddSpeed (float forward, float up, float decay = 0)
	{
		push = forward;
		pushDecay = decay;
		if (up != 0)
			rigidbody.velocity = new Vector3 (rigidbody.velocity.x, up, rigidbody.velocity.z);
	}

	/// <summary>
	/// Only the owner lifts the body; remote copies follow the synced position.
	/// </summary>
	public void Jump (float jumpInput, bool isMine)
	{
		onGround = false;
		if (isMine)
			AddSpeed (0, jumpInput * jumpPower);
	}

	void FixedUpdate ()
	{
		if (jumpEndTime > 0)
			jumpEndTime = Mathf.Max (0, jumpEndTime - Time.fixedDeltaTime);
		else
		{
			bool wasOnGround = onGround;
			onGround = Physics.Raycast (transform.position + Vector3.up * 0.3f, Vector3.down, 0.4f, layerMask_forGround);
			if (onGround && !wasOnGround)
				push = 0;
		}

		push = Mathf.Lerp (push, 0, pushDecay * Time.fixedDeltaTime);
		// In the air the last walking speed is kept.
		if (onGround)
			walk = move * moveSpeed;

		Vector3 v = walk + transform.forward * push;
		speedXZ = v.magnitude;
		if (rigidbody.isKinematic == false)
			rigidbody.velocity = new Vector3 (v.x, rigidbody.velocity.y, v.z);
	}
}
