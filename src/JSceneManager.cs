/*
 * Two ad flags reached through instance, which each Awake overwrites with the latest component.
 */
using UnityEngine;

/// <summary>Scene-wide ad flags.</summary>
public class JSceneManager : MonoBehaviour {
	public static JSceneManager instance;
	public bool isInterstisialAdsOpen;
	public bool isBannerClicked;

	void Awake() {
		instance = this;
	}
}
