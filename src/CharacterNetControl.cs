/*
 * Synchronizes a character over PUN. The owner writes hp, position, move input, aim point and two
 * animator values on every serialize; remote copies read them back in the same order. In
 * FixedUpdate, remote copies blend their rigidbody position and aim point from where they were
 * toward the latest received values, and feed both to JCharacterMovement. The RPC handlers replay
 * animation crossfades, shots and reloads on the remote copies. Init must run to set the rigidbody
 * and enabled state for owner versus remote.
 */
using J;
using UnityEngine;

public class CharacterNetControl : NetControl
{
    public Vector3 move;
    public Vector3 aimTargetPos;

    /// <summary>
    /// Blend factor, reset to 0 on each received update and raised by 0.1 per fixed step; Lerp
    /// clamps it at 1, so the target is reached after 10 steps (0.2 s at a 0.02 s fixed timestep).
    /// </summary>
    float fraction;

    JCharacter character;
    Animator anim;
    TpsAniControl aniCon;
    JCharacterMovement movement;
    TpsInput input;
    Quaternion lookRot;
    TpsCam cam;
    Destroyable destroyable;
    /// <summary>
    /// On the owner it is copied from Destroyable before sending; on remote copies it holds the
    /// received value.
    /// </summary>
    public float hp;
    Vector3 lastAimTargetPos;
    Vector3 latestCorrectPos;
    Vector3 onUpdatePos;
    Vector3 latestCorrectAimTargetPos;
    Vector3 onUpdateAimTargetPos;

    protected override void Awake()
    {
        base.Awake();
        character = GetComponent<JCharacter>();
        anim = GetComponentInChildren<Animator>();
        aniCon = GetComponentInChildren<TpsAniControl>();
        movement = GetComponent<JCharacterMovement>();
        input = GetComponent<TpsInput>();
        cam = FindObjectOfType<TpsCam>();
        movement = GetComponentInParent<JCharacterMovement>();
        destroyable = GetComponent<Destroyable>();
    }

    public override void Init(bool isPViewMine)
    {
        // Only the owner's physics body moves freely; remote bodies are kinematic and moved by
        // MovePosition.
        character.rigidbody.isKinematic = !isPViewMine;
        // Disabled on the owner, so FixedUpdate's interpolation runs only on remote copies.
        enabled = !isPViewMine;
        latestCorrectPos = transform.position;
        onUpdatePos = transform.position;
    }

    void FixedUpdate()
    {
        fraction = fraction + 0.1f;
        // Example: fraction 0.3 places the body 30% of the way from the position at the last
        // update to the received one.
        rigidbody.MovePosition(Vector3.Lerp(onUpdatePos, latestCorrectPos, fraction));
        aimTargetPos = Vector3.Lerp(lastAimTargetPos, latestCorrectAimTargetPos, fraction);
        // Passing the received move input and aim lets the remote character turn and animate like
        // the owner's.
        movement.UpdateState(move, aimTargetPos);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting == true)
        {
            hp = destroyable.hp;
            Vector3 pos = transform.position;
            move = input.moveInput;
            aimTargetPos = cam.aimTargetPos;
            float upAni = anim.GetFloat("Up");
            float crouchAni = anim.GetFloat("Crouch");
            // The write order must match the read order below exactly; the stream carries no field
            // names.
            stream.Serialize(ref hp);
            stream.Serialize(ref pos);
            stream.Serialize(ref move);
            stream.Serialize(ref aimTargetPos);
            stream.Serialize(ref upAni);
            stream.Serialize(ref crouchAni);
        }
        else
        {
            // Keeps the currently shown blended aim as the start of the next blend, so the aim
            // does not jump.
            lastAimTargetPos = aimTargetPos;

            // These zeros are only initial values; each Serialize call overwrites them with the
            // received data.
            hp = 0;
            Vector3 pos = Vector3.zero;
            move = Vector3.zero;
            aimTargetPos = Vector3.zero;
            float upAni = 0;
            float crouchAni = 0;
            stream.Serialize(ref hp);
            stream.Serialize(ref pos);
            stream.Serialize(ref move);
            stream.Serialize(ref aimTargetPos);
            stream.Serialize(ref upAni);
            stream.Serialize(ref crouchAni);

            latestCorrectPos = pos;
            // The blend starts from where the body is now, not from the last received position, so
            // there is no snap.
            onUpdatePos = transform.position;

            latestCorrectAimTargetPos = aimTargetPos;
            onUpdateAimTargetPos = lastAimTargetPos;

            // Only Crouch is applied; Up is read to keep the stream in step.
            anim.SetFloat("Crouch", crouchAni);

            // Restarts the blend toward the new values.
            fraction = 0;
        }
    }

    #region rpc
    [RPC]
    void Rpc_playAni(string stateName, float transitionDuration, int layer)
    {
        anim.CrossFade(stateName, transitionDuration, layer);
    }

    [RPC]
    void Rpc_playAni(string stateName, float transitionDuration, int layer, float layer1Weight, float aimIkWeight, float limbIkWeight)
    {
        // Weights are set before the crossfade so the new state plays with them.
        aniCon.SetWeights(layer1Weight, aimIkWeight, limbIkWeight);
        anim.CrossFade(stateName, transitionDuration, layer);
    }

    [RPC]
    void Rpc_fire(Vector3 pos, Quaternion rot)
    {
        // Skips the shot when no weapon is equipped.
        if (character.currentWeapon)
        {
            character.currentWeapon.OnRpc_fire(pos, rot);
        }
    }

    [RPC]
    void Rpc_reload()
    {
        character.currentWeapon.OnRpc_reload();
    }

    [RPC]
    void Rpc_throwGrenade(Vector3 pos, Quaternion rot, Vector3 throwDir)
    {

    }

    [RPC]
    void Rpc_meleeAttack(bool isAttackStart)
    {

    }
    #endregion
}
