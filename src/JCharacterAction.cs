/*
 * Handles the action button for the character this client controls. A press casts a 0.2-radius
 * sphere five units along the camera's view and, by the tag of what it hits, runs a coroutine to
 * push a button, walk through a door or climb a ladder. For their duration these coroutines set
 * input.isAutoMoving or input.isOnLadder and drive the rigidbody, the animator and
 * JCharacterMovement directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JCharacterAction : MonoBehaviour
{
    public LayerMask layerMask_forAction;

    JCharacter character;
    JCharacterMovement movement;
    TpsInput input;
    TpsAniControl ani;
    Animator anim;
    Joystic joystick;
    TpsCam tpsCam;
    RaycastHit hit;
    PhotonView pView;

    void Awake()
    {
        character = GetComponent<JCharacter>();
        movement = GetComponent<JCharacterMovement>();
        anim = GetComponentInChildren<Animator>();
        pView = GetComponent<PhotonView>();
    }

    void Start()
    {
        // Only the owned, controllable character subscribes, so input, ani, joystick and tpsCam
        // are set only for it. OnDestroy unsubscribes only when joystick was found.
        if (pView.isMine && character.canControl)
        {
			input = GetComponent<TpsInput>();
			ani = GetComponentInChildren<TpsAniControl>();
			joystick = FindObjectOfType<Joystic>();
			tpsCam = FindObjectOfType<TpsCam>();

			if (joystick.btn_action)
	            UIEventListener.Get(joystick.btn_action.gameObject).onPress += OnPress_actoin;
		}
    }

    void OnDestroy()
    {
        if (joystick && joystick.btn_action)
            UIEventListener.Get(joystick.btn_action.gameObject).onPress -= OnPress_actoin;
    }

    void OnPress_actoin(GameObject go, bool isPressed)
    {
        if (isPressed)
        {
            Ray ray = new Ray(tpsCam.transform.position, tpsCam.transform.forward);
			if (Physics.SphereCast(ray, 0.2f, out hit, 5, layerMask_forAction))
            {
                switch (hit.transform.tag)
                {
                    case "Ladder":
                        StartCoroutine(IEnum_useLadder(hit.transform.FindChild("bottom"), hit.transform.FindChild("top")));
                        break;
                    case "Door":
                        StartCoroutine(IEnum_useDoor(hit.transform.GetComponent<JDoor>()));
                        break;
                    case "Button":
                        StartCoroutine(IEnum_useButton(hit.transform.GetComponent<JButton>()));
                        break;
                    default:
                        break;
                }
            }
        }
    }

    IEnumerator IEnum_useButton(JButton button)
    {
        if (!button.isPressed)
        {
            input.isAutoMoving = true;
            Transform target = button.transform.FindChild("targetPos");
            // The loop only turns the body toward targetPos, flattened to the ground plane, and
            // waits until the position comes within 0.2 units of it.
            while (true)
            {
                Quaternion lookRot = Quaternion.LookRotation(Vector3.Scale(target.position - transform.position, new Vector3(1, 0, 1)));
                rigidbody.MoveRotation(lookRot);

                if (Vector3.Distance(transform.position, target.position) < 0.2f)
                    break;
                yield return null;
            }
            transform.forward = target.forward;
            // CrossFade takes a fraction of the current state's length, so dividing 0.2 by that
            // length gives about 0.2 seconds; a 2 s state gives 0.1.
            anim.CrossFade("ButtonPush_RH", 0.2f / anim.GetCurrentAnimatorStateInfo(0).length);
            yield return new WaitForSeconds(1f);

            // The button is notified after the one-second push animation. Pressing a button that
            // is already pressed does nothing but log.
            button.OnPressed(true);
            input.isAutoMoving = false;
        }
        yield return null;

        print("using button complete");
    }

    IEnumerator IEnum_useDoor(JDoor door)
    {
        


        if (door.isLock)
        {
            JUi.instance.PopMessage(JUi.MsgType.Notice, "This door is Locked.", 2);
        }
        else
        {
			// The door must also be within 1.1 units straight ahead, cast from one unit up;
			// otherwise the press only logs.
			if (Physics.Raycast (transform.position + Vector3.up, transform.forward, 1.1f, layerMask_forAction))
			{
				// The door body is made non-kinematic while the character is pushed forward for
				// 2.5 s, then CloseAndSleep is called.
				door.rigidbody.isKinematic = false;
				movement.AddSpeed (1, 0);
				anim.CrossFade ("WalkThroughDoor_RH", 0.2f / anim.GetCurrentAnimatorStateInfo (0).length);
				yield return new WaitForSeconds (2.5f);
				movement.AddSpeed (0, 0);
				
				door.CloseAndSleep ();
			}
        }

        print("using door complete");
    }

    IEnumerator IEnum_useLadder(Transform bottom, Transform top)
    {
        input.isAutoMoving = true;

        #region Go to Target(top or bottom)
        // Picks the nearer end, with the bottom winning at equal distances. The top counts as
        // reached within 1.2 units, the bottom within 0.2.
        Transform target = Vector3.Distance(transform.position, bottom.position) > Vector3.Distance(transform.position, top.position) ? top : bottom;

        // 타겟으로 이동
        while (true)
        {
            Quaternion lookRot = Quaternion.LookRotation(Vector3.Scale(target.position - transform.position, new Vector3(1, 0, 1)));
            rigidbody.MoveRotation(lookRot);

            if (target == top)
            {
                if (Vector3.Distance(transform.position, target.position) < 1.2f)
                    break;
            }
            else
            {
                if (Vector3.Distance(transform.position, target.position) < 0.2f)
                    break;
            }


            yield return null;
        }
        #endregion

        rigidbody.isKinematic = true;
        rigidbody.MovePosition(target.position);
        rigidbody.MoveRotation(Quaternion.LookRotation(target.forward));
        anim.CrossFade("ClimbLadderSideRung", 0.03f);
        yield return new WaitForSeconds(1);


        rigidbody.isKinematic = false;
		rigidbody.useGravity = false;
		input.isAutoMoving = false;
		input.isOnLadder = true;
		
		// t counts fixed steps in seconds. The bottom exit is ignored for the first 2 s because a
		// climb that starts at the bottom is already below bottom.y + 0.1.
		float t = 0;
		while (true)
		{
			t += Time.fixedDeltaTime;
            // 도착 했을 땐
            if (t > 2f)
            {
                if (transform.position.y < bottom.position.y + 0.1f)
                {
                    rigidbody.useGravity = true;
                    input.isOnLadder = false;
                    anim.speed = 1;
                    anim.CrossFade("Strafe", 0.1f);
                    break;
                }
            }

            // Rising 0.1 above the top mark ends the climb with a ledge-up move. Mounting from the
            // top places the body at top.y, which does not trigger this.
            if (transform.position.y > top.position.y + 0.1f)
            {
                movement.UpdateState_onLadder(Vector3.zero);
                anim.speed = 1;
                rigidbody.useGravity = true;
                input.isOnLadder = false;

                anim.CrossFade("LedgeUp", 0.1f);
                movement.AddSpeed(3, 5);
                break;
            }

            yield return new WaitForFixedUpdate();
		}
    }
}
