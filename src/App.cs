using UnityEngine;

/// <summary>
/// App settings, kept across scenes. Holds the current locale that JLang reads.
/// </summary>
public class App : MonoBehaviour {
	public enum Locale { Eng, Kor }
	public static App ins;

	public Locale locale;
	public string projectName;
	public string serverVersion;
	public bool isTestMode;
	public string testServerAppId;
	public string mainServerAppId;
	public float version;
	public string url_market;
	public Vector2 targetResolution = new Vector2(1280, 720);

	void Awake() {
		// A scene loaded again brings its own copy; the first one stays.
		if (ins) {
			Destroy(gameObject);
			return;
		}
		ins = this;
		DontDestroyOnLoad(gameObject);
	}

	public void LoadLevel(string sceneName) {
		Application.LoadLevel(sceneName);
	}
}
