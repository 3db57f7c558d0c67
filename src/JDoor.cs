/*
 * A hinged door that JButton controls through SendMessage. Activate unlocks it at once. Deactivate
 * waits until the door has stopped near its starting rotation, then locks it. CloseAndSleep turns
 * on the hinge spring and freezes the body once the door has settled closed.
 */
using UnityEngine;
using System.Collections;

public class JDoor : MonoBehaviour
{
    public bool isLock;
    public Material mat_forLock;
    public Material mat_forUnlock;
    public string pw;
    public string keyId;
    Quaternion initRot;


    // Use this for initialization
    void Start()
    {
        if (isLock)
        {
            renderer.material = mat_forLock;
        }
        else
        {
            renderer.material = mat_forUnlock;
        }
        // The starting rotation is the closed pose that both settle checks compare against.
        initRot = transform.rotation;
    }

    public void CloseAndSleep()
    {
        // Restarting keeps only one settle loop running.
        StopCoroutine("IEnum_closeAndSleep");
        StartCoroutine("IEnum_closeAndSleep");
    }

    IEnumerator IEnum_closeAndSleep()
    {
        HingeJoint joint = GetComponent<HingeJoint>();
        joint.useSpring = true;
        while (true)
        {
            // The door counts as settled only with zero angular velocity and within 3 degrees of
            // its starting rotation, rechecked every 0.3 s.
            if (rigidbody.angularVelocity.sqrMagnitude <= 0 && Quaternion.Angle(transform.rotation, initRot) < 3)
            {
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.3f);
            }
        }
        // Kinematic stops physics from moving the door; the local rotation is then zeroed so it
        // rests exactly at its local rest pose.
        rigidbody.isKinematic = true;
        transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    IEnumerator IEnum_lock()
    {
        while (true)
        {
            if (rigidbody.angularVelocity.sqrMagnitude <= 0 && Quaternion.Angle(transform.rotation, initRot) < 3)
            {
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.3f);
            }
        }
        isLock = true;
        renderer.material = mat_forLock;
    }

    /// <summary>
    /// Called by JButton when pressed; unlocks immediately.
    /// </summary>
    void Activate()
    {
        isLock = false;
        renderer.material = mat_forUnlock;
    }

    void Deactivate()
    {
        // Called by JButton after its delay; the lock waits for the door to close.
        StopCoroutine("IEnum_lock");
        StartCoroutine("IEnum_lock");
    }



}
