using UnityEngine;

/// <summary>
/// Camera rig pivot kept on the local player.
/// </summary>
public class TpsCamRoot : MonoBehaviour
{
	TpsInput input;

	public void Init (TpsInput input)
	{
		this.input = input;
	}

	void LateUpdate ()
	{
		if (input)
			transform.position = input.transform.position;
	}
}
