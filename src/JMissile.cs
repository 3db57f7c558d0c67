using UnityEngine;

/// <summary>
/// A Bullet that turns toward its target while the target is there.
/// </summary>
public class JMissile : Bullet {
	public float turnSpeed = 10f;

	Transform target;

	public void Init (PhotonView shooter, float pow, Transform target) {
		Init(shooter, pow, 0f);
		this.target = target;
	}

	protected override void Update () {
		if (target && target.gameObject.activeInHierarchy)
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position - transform.position), Time.deltaTime * turnSpeed);
		base.Update();
	}
}
