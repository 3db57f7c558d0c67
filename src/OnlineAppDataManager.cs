using UnityEngine;

/// <summary>App data published online: the store's current app version.</summary>
public class OnlineAppDataManager : MonoBehaviour {
	public static OnlineAppDataManager ins;
	public float uploadedAppVersion;

	void Awake() {
		ins = this;
	}
}
