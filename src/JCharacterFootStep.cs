/*
 * Detects footfalls for the locally controlled or offline character and plays a random footstep
 * clip scaled by speed. It also builds pos, an offset that restarts at each footfall and follows
 * curvePos scaled by speed.
 */
using UnityEngine;

public class JCharacterFootStep : MonoBehaviour 
{
	[HideInInspector]
	public Vector3 pos;
	public AudioClip[] audio_footSteps;
	public AnimationCurve curvePos;
	public Transform footL, footR;

	private bool isLocal;
	private JCharacterMovement movement;
	private float t, rootSpeed; // 루트 스피드는 단순히 속도에 따른 거리 느려짐 처리
	private float speed_last;
	private float footLposY_last;
	private float footRPosY_last;
	private bool isLeftFootTouchGround;
	private bool isRightFootTouchGround;
	private float posX = 0.3f;

	void Start () 
	{
		movement = GetComponent<JCharacterMovement> ();
		// With no PhotonView in the parents, the method returns here, leaving isLocal false and
		// the footsteps silent.
		if (GetComponentInParent<PhotonView>() == false)
			return;

		isLocal = PhotonNetwork.connected == false || GetComponentInParent<PhotonView>().isMine ? true : false;
	}

	void FixedUpdate ()
	{
		if (rigidbody == false) { return; }
		rootSpeed = rigidbody.velocity.magnitude * 0.3f;

		if (isLocal == false)
			return;


		if (t <= 1)
			t += Time.fixedDeltaTime * rootSpeed;

		if (rigidbody)
			pos = new Vector3 (posX, 3, 0.5f) * curvePos.Evaluate (t) * rootSpeed;

		if (movement.onGround)
		{
			float footLposY = footL.position.y - transform.position.y;
			float footRPosY = footR.position.y - transform.position.y;
			
			// A footfall is a foot below 0.15 of the root that is still descending. The flag keeps
			// one contact from firing again until the foot rises back above 0.15.
			if (footLposY < 0.15f)
			{
				if (footLposY < footLposY_last && isLeftFootTouchGround == false)
				{
					posX = -1;
					isLeftFootTouchGround = true;
					
					// Volume uses the speed recorded at the previous footfall or while airborne: 6
					// units/s gives 0.6, and the cap of 1 is reached at 10.
					audio.PlayOneShot (
						audio_footSteps [Random.Range (0, audio_footSteps.Length)], Mathf.Min (speed_last * 0.1f, 1));
					t = 0;
					speed_last = rigidbody.velocity.magnitude;
				}
			}
			else
			{
				isLeftFootTouchGround = false;
			}
			
			if (footRPosY < 0.15f)
			{
				if (footRPosY < footRPosY_last && isRightFootTouchGround == false)
				{
					posX = 1;
					isRightFootTouchGround = true;

					audio.PlayOneShot (
						audio_footSteps [Random.Range (0, audio_footSteps.Length)], Mathf.Min (speed_last * 0.1f, 1));
					t = 0;
					speed_last = rigidbody.velocity.magnitude;
				}
			}
			else
			{
				isRightFootTouchGround = false;
			}
			
			footLposY_last = footLposY;
			footRPosY_last = footRPosY;
		}
		else
		{
			speed_last = rigidbody.velocity.magnitude;
		}
	}
}
