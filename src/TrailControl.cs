/*
 * Sets both trail alphas to speedFactor every physics step.
 */
using UnityEngine;

public class TrailControl : MonoBehaviour {

	[Range(0,1)]
	public float speedFactor;
	public TronTrail trailL;
	public TronTrail trailR;

	void FixedUpdate() {
		trailL.alpha = Mathf.Lerp(0, 1, speedFactor);
		trailR.alpha = Mathf.Lerp(0, 1, speedFactor);

	}

}
