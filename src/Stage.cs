using System;
using FullInspector;
using UnityEngine;

/// <summary>
/// A stage (map) and its play settings. s is the player's progress on it, s1 the room setup.
/// Times are whole seconds.
/// </summary>
[Serializable]
public class Stage {
	public enum Mode { SingleWave, SingleCoop, DM, TDM }

	public string mapName;
	public float timeLimit;
	public int trialInterval;
	public int openPrice_gold;
	public int openPrice_cash;
	public int upCost_missionTimeLimt;
	public int upCost_trialInterval;

	[Serializable]
	public class S {
		public bool isPurchased;
		public long lastPlayTime;
	}
	public S s = new S();

	[Serializable]
	public class S1 {
		public string sceneName;
		public Mode mode;
		public string photonRoomName;
		public float roundDuration;
		public int maxPlayers;
	}
	public S1 s1 = new S1();

	// What a save line keeps: the progress and the invested values.
	[Serializable]
	class Saved {
		public S s;
		public float timeLimit;
		public int trialInterval;
	}

	public string GetSaveData() {
		return SerializationHelpers.SerializeToContent<Saved, FullSerializerSerializer>(new Saved { s = s, timeLimit = timeLimit, trialInterval = trialInterval });
	}

	public void InitFromSavedData(string data) {
		Saved saved = SerializationHelpers.DeserializeFromContent<Saved, FullSerializerSerializer>(data);
		s = saved.s;
		timeLimit = saved.timeLimit;
		trialInterval = saved.trialInterval;
	}

	/// <summary>Each investment adds 10 s to the mission time limit.</summary>
	public float Invest_missionTimeLimit() {
		return timeLimit += 10;
	}

	/// <summary>Each investment takes 10 s off the trial interval, down to 10 s.</summary>
	public int Invest_trialInterval() {
		return trialInterval = Mathf.Max(10, trialInterval - 10);
	}
}
