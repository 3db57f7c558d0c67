using UnityEngine;

/// <summary>
/// A popup panel shown and hidden by activating its object. Shown popups are listed in
/// JPopup.instance.activePopups, last shown last.
/// </summary>
public class Popup : MonoBehaviour {
	public bool isShown;

	public void Show() {
		isShown = true;
		gameObject.SetActive(true);
		if (JPopup.instance) {
			JPopup.instance.activePopups.Remove(this);
			JPopup.instance.activePopups.Add(this);
		}
	}

	public void Hide() {
		isShown = false;
		gameObject.SetActive(false);
		if (JPopup.instance) JPopup.instance.activePopups.Remove(this);
	}
}
