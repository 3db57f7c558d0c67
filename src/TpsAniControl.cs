using UnityEngine;

/// <summary>
/// Animator weights: upper-body layer 1 and the IK weights TpsIkControl uses.
/// </summary>
public class TpsAniControl : MonoBehaviour
{
	[HideInInspector]
	public bool isLocalPlayer;
	[HideInInspector]
	public float aimIkWeight, limbIkWeight;

	Animator anim;

	void Awake ()
	{
		anim = GetComponent<Animator> ();
	}

	public void Init (bool isLocalPlayer)
	{
		this.isLocalPlayer = isLocalPlayer;
	}

	public void SetWeights (float layer1Weight, float aimIkWeight, float limbIkWeight)
	{
		anim.SetLayerWeight (1, layer1Weight);
		this.aimIkWeight = aimIkWeight;
		this.limbIkWeight = limbIkWeight;
	}
}
