using UnityEngine;

/// <summary>
/// Flies forward at speed (plus the shooter's speed), damages the first solid thing it meets that
/// is not the shooter's, then goes back to the pool (inactive). Only the shooter's owner applies
/// damage, since every client flies its own copy of a networked shot.
/// </summary>
public class Bullet : MonoBehaviour {
	public float speed = 300f;
	public float lifeTime = 2f;
	public LayerMask hitMask = -1;

	PhotonView shooter;
	float pow;
	float curSpeed;
	float endTime;

	public void Init (PhotonView shooter, float pow, float addSpeed) {
		this.shooter = shooter;
		this.pow = pow;
		curSpeed = speed + addSpeed;
		endTime = Time.time + lifeTime;
	}

	protected virtual void Update () {
		if (Time.time > endTime) {
			gameObject.SetActive(false);
			return;
		}
		float dist = curSpeed * Time.deltaTime;
		RaycastHit hit;
		if (Cast(transform.position, transform.forward, dist, hitMask, shooter ? shooter.transform.root : null, out hit)) {
			if (shooter && shooter.isMine) {
				J.DamageInfo info = new J.DamageInfo(shooter, pow, transform.forward, hit.point);
				DamageReceiver r = hit.collider.GetComponent<DamageReceiver>();
				J.Destroyable d = hit.collider.GetComponentInParent<J.Destroyable>();
				if (r) r.ApplyDmg(info);
				else if (d) d.ApplyDmg(info);
			}
			gameObject.SetActive(false);
			return;
		}
		transform.position += transform.forward * dist;
	}

	/// <summary>
	/// Raycast that passes through triggers (detector spheres, pickups) and the ignored root.
	/// </summary>
	public static bool Cast (Vector3 pos, Vector3 dir, float dist, int mask, Transform ignoredRoot, out RaycastHit hit) {
		while (Physics.Raycast(pos, dir, out hit, dist, mask)) {
			if (!hit.collider.isTrigger && hit.collider.transform.root != ignoredRoot) return true;
			float step = hit.distance + 0.01f;
			pos += dir * step;
			dist -= step;
		}
		return false;
	}
}
