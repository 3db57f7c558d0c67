using UnityEngine;

/// <summary>
/// Animator weights: the upper-body layer 1 (no IK runs, so the IK weights go unused).
/// </summary>
public class TpsAniControl : MonoBehaviour
{
	Animator anim;

	void Awake ()
	{
		anim = GetComponent<Animator> ();
	}

	public void Init (bool isLocalPlayer)
	{
	}

	public void SetWeights (float layer1Weight, float aimIkWeight, float limbIkWeight)
	{
		anim.SetLayerWeight (1, layer1Weight);
	}
}
