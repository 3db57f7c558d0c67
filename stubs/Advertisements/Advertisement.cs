// Stand-in for Unity Ads' show call, with no ad network: not Unity's code.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed }

	public class ShowOptions
	{
		public bool pause { get; set; }
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		/// <summary>
		/// Shows no ad and always reports Failed a frame later, unlike Unity Ads.
		/// </summary>
		public static void Show(string zoneId, ShowOptions options)
		{
			float timeScale = Time.timeScale;
			bool audioPause = AudioListener.pause;
			if (options.pause) { Time.timeScale = 0f; AudioListener.pause = true; }
			Engine.NextFrame(() => {
				if (options.pause) { Time.timeScale = timeScale; AudioListener.pause = audioPause; }
				if (options.resultCallback != null) options.resultCallback(ShowResult.Failed);
			});
		}
	}
}
