namespace J {

using UnityEngine;
using System;

public static class Methods {
	/// <summary>Seconds since 0001-01-01 (UTC), whole.</summary>
	public static long now {
		get { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond; }
	}

	/// <summary>NGUI colour markup: "[rrggbb]text[-]".</summary>
	public static string GetColorString(Color32 color, string text) {
		return "[" + color.r.ToString("x2") + color.g.ToString("x2") + color.b.ToString("x2") + "]" + text + "[-]";
	}

	/// <summary>Team "blue" or "red" in its colour, anything else white.</summary>
	public static string GetColorString(string team, string text) {
		return GetColorString(team == "blue" ? Color.blue : team == "red" ? Color.red : Color.white, text);
	}

	/// <summary>"&lt;Lv.3&gt; name" in the team's colour.</summary>
	public static string GetColorName(string team, int lv, string name) {
		return GetColorString(team, "<Lv." + lv + "> " + name);
	}

	/// <summary>90 gives "01 : 30"; a part second counts as a whole one, so only 0 or less gives "00 : 00".</summary>
	public static string GetMinuteAndSecond(float seconds) {
		int t = Mathf.Max(0, Mathf.CeilToInt(seconds));
		return (t / 60).ToString("00") + " : " + (t % 60).ToString("00");
	}
}

}
