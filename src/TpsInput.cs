using UnityEngine;

/// <summary>
/// The local player's input: the Joystic turned into a world move relative to the camera.
/// While auto-moving the character walks ahead without turning itself, steered by whoever turns it.
/// </summary>
public class TpsInput : UserInputControl
{
	public float autoMoveInput = 0.5f;
	[HideInInspector]
	public Vector3 moveInput;
	[HideInInspector]
	public bool isAutoMoving;
	[HideInInspector]
	public bool isOnLadder;

	JCharacterMovement movement;
	TpsCam cam;

	void Awake ()
	{
		movement = GetComponent<JCharacterMovement> ();
	}

	void Start ()
	{
		cam = FindObjectOfType<TpsCam> ();
	}

	void FixedUpdate ()
	{
		Transform view = cam ? cam.transform : transform;
		Vector2 m = Joystic.ins.move / Joystic.ins.radius;
		moveInput = Vector3.Scale (view.forward, new Vector3 (1, 0, 1)).normalized * m.y
			+ Vector3.Scale (view.right, new Vector3 (1, 0, 1)).normalized * m.x;

		if (isAutoMoving)
			movement.UpdateState (transform.forward * autoMoveInput, transform.position);
		else if (isOnLadder)
			movement.UpdateState_onLadder (moveInput);
		else
			movement.UpdateState (moveInput, cam ? cam.aimTargetPos : transform.position + transform.forward);
	}
}
