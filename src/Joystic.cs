using UnityEngine;

/// <summary>
/// On-screen stick fed by NGUI's OnPress/OnDrag messages; move is the thumb's offset in pixels,
/// up to radius.
/// </summary>
public class Joystic : MonoBehaviour
{
	public static Joystic ins;
	public GameObject btn_action, btn_jump;
	public float radius = 150;
	[HideInInspector]
	public Vector2 move;
	[HideInInspector]
	public float zoom;

	void Awake ()
	{
		ins = this;
	}

	void OnPress (bool isPressed)
	{
		if (!isPressed)
			move = Vector2.zero;
	}

	void OnDrag (Vector2 delta)
	{
		move = Vector3.ClampMagnitude (move + delta, radius);
	}

	public void SetZoomZero ()
	{
		zoom = 0;
	}
}
