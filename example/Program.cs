// The start: the host's part. Registers the prefabs and scenes, plays the CS lobby and a single match
// ("vs Com") as a player would, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program {
	static Dictionary<UILabel, string> shown = new Dictionary<UILabel, string>();
	static string lastPopup = "none", lastUnits = "";

	public static int Main() {
		Engine.Reset();
		User user = Scenes.Base();
		user.s.userNick = "Player1";
		user.s.gold = 100;
		Scenes.UnitPrefabs();
		Application.AddScene("CS_2_lobby", () => Scenes.Lobby());
		Application.AddScene("CS_3_single", () => Scenes.SingleMatch());

		Say("load the lobby");
		Application.LoadLevel("CS_2_lobby");
		Watch(2);
		Say("click \"vs Com\"");
		UnityEngine.Object.FindObjectOfType<CS.LobbyManager>().OnClick_vsCom();
		Watch(0.5f);
		Say("click the map \"" + JPopup.instance.r.lb_listItems[0].text + "\"");
		JPopup.instance.r.lb_listItems[0].gameObject.SendMessage("OnClick");
		Watch(User.ins.selectedStage.timeLimit + 6);
		Say("click the result's button");
		JPopup.instance.OnClick_result();
		Watch(2);
		Say("scene " + Application.loadedLevelName + ", gold " + user.s.gold);
		return Debug.logs.Any(l => l.StartsWith("Exception") || l.StartsWith("Error")) ? 1 : 0;
	}

	static void Say(string s) {
		Console.WriteLine(Time.time.ToString("00.00") + "  " + s);
	}

	// Runs the loop, printing what changed on the screen: labels shown, the popup on top, the player and the count of red units.
	static void Watch(float seconds) {
		for (int n = (int)Math.Round(seconds / Time.fixedDeltaTime); n > 0; n--) {
			Engine.Step();
			foreach (UILabel l in UnityEngine.Object.FindObjectsOfType<UILabel>()) {
				string old;
				shown.TryGetValue(l, out old);
				if (l.text == old || string.IsNullOrEmpty(l.text)) continue;
				shown[l] = l.text;
				// The time label only every 10 s.
				if (l.name != "lb_leftTime" || l.text.EndsWith("0")) Say(l.name + ": " + l.text);
			}
			Popup top = JPopup.instance ? JPopup.instance.activePopups.LastOrDefault() : null;
			string popup = top ? top.name : "none";
			if (popup != lastPopup) Say("popup: " + (lastPopup = popup));
			Unit[] all = UnityEngine.Object.FindObjectsOfType<Unit>();
			string units = string.Join(", ", all.Where(u => u.isLocalPlayer).Select(u => u.name + " at " + u.transform.position)) + ", red units: " + all.Count(u => u.team == "red");
			if (units != lastUnits && all.Length > 0) Say("units: " + (lastUnits = units));
		}
	}
}
