using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's data, kept across scenes.
/// </summary>
public class User : MonoBehaviour {
	public static User ins;

	[Serializable]
	public class S {
		public int lv = 1;
		public string userNick;
		public string userId;
		public string clanName;
		public int gold;
		public int kills;
		public int deaths;
		public List<Unit.S> units = new List<Unit.S>();
	}
	public S s = new S();
	public Stage selectedStage;

	void Awake() {
		if (ins) {
			Destroy(gameObject);
			return;
		}
		ins = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Gold never goes below zero: such a change is refused with a message and onChanged is not called.
	/// </summary>
	public void ChangeGold(int delta, Action onChanged) {
		if (s.gold + delta < 0) {
			JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("Not enough gold.", "골드가 부족합니다."), 2);
			return;
		}
		s.gold += delta;
		onChanged();
	}

	public void AddKills() {
		s.kills++;
	}

	public void AddDeaths() {
		s.deaths++;
	}
}
