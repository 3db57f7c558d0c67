using UnityEngine;

/// <summary>
/// Item buttons, each named after its item.
/// </summary>
public class ItemSelector : MonoBehaviour
{
	public static event System.Action<string> onItemSelected;
	public GameObject[] btns_item;

	void Start ()
	{
		foreach (GameObject btn in btns_item)
			UIEventListener.Get (btn).onClick += OnClick_item;
	}

	void OnClick_item (GameObject go)
	{
		if (onItemSelected != null)
			onItemSelected (go.name);
	}
}
