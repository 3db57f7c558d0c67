using UnityEngine;

/// <summary>
/// Camera behind the local character; its aim point is what the view's centre hits.
/// Joystic zoom 1 halves the distance.
/// </summary>
public class TpsCam : MonoBehaviour
{
	public Vector3 offset = new Vector3 (0.5f, 2, -3.5f);
	public LayerMask layerMask_forAim;
	[HideInInspector]
	public Vector3 aimTargetPos;

	JCharacter character;
	RaycastHit hit;

	public void Init (JCharacter character)
	{
		this.character = character;
	}

	void LateUpdate ()
	{
		if (!character)
			return;
		transform.position = character.transform.position + transform.rotation * offset * (1 - Joystic.ins.zoom * 0.5f);
		aimTargetPos = Physics.Raycast (transform.position, transform.forward, out hit, 100, layerMask_forAim)
			? hit.point : transform.position + transform.forward * 100;
	}
}
