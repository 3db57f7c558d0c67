/*
 * xUnit tests for the lobby and the single-player match, run on the simulated engine. The
 * constructor resets the engine and builds the base scene, keeping its User with the nick Neo and
 * 100 gold, and Dispose fails the test if any log line starts with "Exception" or "Error". Scene
 * loads are observed through callbacks registered with Application.AddScene, time moves with
 * Engine.Step and Engine.Run, and popups are read through P. Lobby tests cover connecting,
 * retrying, the map and room lists, the version and internet checks, and Escape; match tests cover
 * the countdown, spawning, the timer, the result, pause and respawn.
 */
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class LobbyAndSingleMatchTests : System.IDisposable {
	User u;
	public LobbyAndSingleMatchTests() {
		Engine.Reset();
		u = Scenes.Base();
		u.s.userNick = "Neo";
		u.s.gold = 100;
	}
	public void Dispose() { Assert.DoesNotContain(Debug.logs, l => l.StartsWith("Exception") || l.StartsWith("Error")); }

	/// <summary>
	/// Read on each use, so it follows whichever JPopup instance the current scene holds.
	/// </summary>
	static JPopup.R P { get { return JPopup.instance.r; } }
	/// <summary>
	/// Counts live units on team red; the local player is on blue.
	/// </summary>
	static int Reds() { return Object.FindObjectsOfType<Unit>().Count(x => x.team == "red"); }

	/// <summary>
	/// Adds a server room holding the listed players, with mapName set and exposed to the lobby so
	/// that map lists can count players per map. The maxPlayers of 8 is the /8 shown in the room
	/// list.
	/// </summary>
	static void Room(string name, string map, params string[] players) {
		PhotonNetwork.AddRoom(name, new RoomOptions { maxPlayers = 8, customRoomProperties = new Hashtable { { "mapName", map } }, customRoomPropertiesForLobby = new[] { "mapName" } }, players);
	}

	/// <summary>
	/// Loads the unit prefabs, selects a Desert stage with the given time limit and a 4-player cap,
	/// then builds the match scene. C05 checks that the room gets maxPlayers 4 and mapName Desert.
	/// </summary>
	SingleGameManager Match(float timeLimit) {
		Scenes.UnitPrefabs();
		u.selectedStage = new Stage { mapName = "Desert", timeLimit = timeLimit, s1 = new Stage.S1 { roundDuration = 300, maxPlayers = 4 } };
		return Scenes.SingleMatch();
	}

	[Fact]
	public void C01_LobbyConnect_ShowsServerPlayers() {
		App.ins.mainServerAppId = "main";
		App.ins.testServerAppId = "test";
		Room("r", "Desert", "a", "b");
		CS.LobbyManager lm = Scenes.Lobby();
		Engine.Step();
		Assert.Equal("Not Connected", lm.lb_playersInServer.text);
		Assert.Equal("main", PhotonNetwork.PhotonServerSettings.AppID);
		Engine.Run(1);
		Assert.True(PhotonNetwork.insideLobby);
		Assert.Equal("Neo", PhotonNetwork.player.name);
		Assert.False(JUi.instance.lb_msg.gameObject.activeSelf);
		Assert.Equal("3 Players", lm.lb_playersInServer.text);
	}

	[Fact]
	public void Lobby_WithoutNetwork_ShowsNotConnectedAndRetriesEachSecond() {
		Application.internetReachability = NetworkReachability.NotReachable;
		CS.LobbyManager lm = Scenes.Lobby();
		Engine.Run(2.5f);
		Assert.False(PhotonNetwork.connected);
		Assert.True(string.IsNullOrEmpty(JUi.instance.lb_msg.text));
		Assert.Equal("Not Connected", lm.lb_playersInServer.text);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Engine.Run(0.4f);
		Assert.False(PhotonNetwork.connected);
		Engine.Run(0.2f);
		Assert.True(PhotonNetwork.insideLobby);
		Assert.Equal("Now Connecting Server", JUi.instance.lb_msg.text);
	}

	[Theory]
	[InlineData("OnClick_vsCom", Stage.Mode.SingleWave)]
	[InlineData("OnClick_singleCoop", Stage.Mode.SingleCoop)]
	public void C02_LobbySinglePlayer_MapChoiceLoadsItsScene(string button, Stage.Mode mode) {
		bool loaded = false;
		Application.AddScene("snow", () => loaded = true);
		CS.LobbyManager lm = Scenes.Lobby();
		Stage snow = lm.stages[1];
		snow.s1.sceneName = "snow";
		lm.stages[0].s1.mode = Stage.Mode.TDM;
		Engine.Step();
		lm.SendMessage(button);
		Assert.True(P.popup_list.isShown);
		Assert.Equal(new[] { "Select Map", "Desert", "Snow" }, new[] { P.lb_listTitle.text, P.lb_listItems[0].text, P.lb_listItems[1].text });
		Assert.False(P.lb_listItems[2].gameObject.activeSelf);
		P.lb_listItems[1].SendMessage("OnClick");
		Assert.True(loaded);
		Assert.Same(snow, u.selectedStage);
		Assert.Equal(mode, snow.s1.mode);
		Assert.Equal(Stage.Mode.TDM, lm.stages[0].s1.mode);
	}

	[Fact]
	public void C03_LobbyMultiplayer_MapListWithPlayerCountsThenRoomList() {
		bool loaded = false;
		Application.AddScene("CS_3_single", () => loaded = true);
		Room("d1", "Desert", "a", "b", "c");
		Room("d2", "Desert", "d", "e", "f", "g", "h");
		Room("s1", "Snow", "i");
		CS.LobbyManager lm = Scenes.Lobby();
		Engine.Run(1.1f);
		lm.OnClick_multiPlayGame();
		Engine.Step();
		Assert.True(P.popup_list.isShown);
		Assert.StartsWith("Desert", P.lb_listItems[0].text);
		Assert.Contains(" (8 players)", P.lb_listItems[0].text);
		Assert.Contains(" (1 players)", P.lb_listItems[1].text);
		P.lb_listItems[0].SendMessage("OnClick");
		Stage desert = u.selectedStage;
		Assert.Equal(Stage.Mode.TDM, desert.s1.mode);
		Assert.True(lm.popup_roomList.isShown);
		Assert.Equal(new[] { "d1 (3/8)", "d2 (5/8)" }, lm.popup_roomList.lb_rooms.Take(2).Select(x => x.text));
		Assert.False(lm.popup_roomList.lb_rooms[2].gameObject.activeSelf);
		lm.popup_roomList.lb_rooms[1].SendMessage("OnClick");
		Assert.True(loaded);
		Assert.Equal("d2", desert.s1.photonRoomName);
	}

	[Fact]
	public void MultiPlay_OutsideLobby_ChecksInternetAndVersionThenListsOnJoiningLobby() {
		App.ins.version = 1;
		App.ins.url_market = "market://cs";
		CS.LobbyManager lm = Scenes.Lobby();
		OnlineAppDataManager.ins.uploadedAppVersion = 2;
		Application.internetReachability = NetworkReachability.NotReachable;
		Engine.Step();
		lm.OnClick_multiPlayGame();
		Assert.Empty(JPopup.instance.activePopups);
		PhotonNetwork.offlineMode = true;
		lm.OnClick_multiPlayGame();
		Assert.Equal("No Internet Conneciton", P.lb_okTitle.text);
		JPopup.instance.OnClick_ok();
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		lm.OnClick_multiPlayGame();
		Assert.Equal("New Update available", P.lb_okTitle.text);
		JPopup.instance.OnClick_ok();
		Assert.Contains("OpenURL market://cs", Debug.logs);
		OnlineAppDataManager.ins.uploadedAppVersion = 1;
		lm.OnClick_multiPlayGame();
		Assert.Empty(JPopup.instance.activePopups);
		PhotonNetwork.offlineMode = false;
		Engine.Run(1.1f);
		Assert.True(PhotonNetwork.insideLobby);
		Assert.Equal("Select Map", P.lb_listTitle.text);
		Assert.True(P.popup_list.isShown);
	}

	[Fact]
	public void C04_LobbyEscape_LoadsTitle() {
		bool title = false;
		Application.AddScene("CS_1_title", () => title = true);
		Scenes.Lobby();
		Engine.Step();
		Input.Press(KeyCode.Escape);
		Engine.Step();
		Assert.True(title);
		Assert.Equal("CS_1_title", Application.loadedLevelName);
	}

	[Fact]
	public void C05_SingleMatch_TimeOverShowsResult() {
		Application.AddScene("CS_2_lobby", () => Scenes.Lobby());
		SingleGameManager sgm = Match(10);
		GameUiManager um = Object.FindObjectOfType<GameUiManager>();
		Engine.Step();
		Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom);
		Assert.Equal("Desert", PhotonNetwork.room.customProperties["mapName"]);
		Assert.Equal(4, PhotonNetwork.room.maxPlayers);
		Assert.Equal("blue", PhotonNetwork.player.customProperties["team"]);
		Engine.Run(2.9f);
		Assert.Null(sgm.localPlayer);
		Assert.Equal("1", um.r.lb_countDown.text);
		Engine.Run(0.2f);
		Unit p = sgm.localPlayer.GetComponent<Unit>();
		Assert.True(p.isLocalPlayer);
		Assert.Equal(new Vector3(0, 0, -20), p.transform.position);
		Assert.Equal(8, p.gameObject.layer);
		Engine.Run(0.1f);
		Assert.Equal("100", um.r.lb_hp.text);
		Assert.Equal("00 : 10", um.r.lb_leftTime.text);
		Assert.True(um.r.ui_control.activeSelf && um.r.ui_attack.activeSelf);
		Assert.Equal(2, Reds());
		Object.FindObjectOfType<ScoreManager>().ChangeGoldEarning(7);
		Engine.Run(5);
		Assert.Equal(4, Reds());
		Assert.False(P.popup_result.isShown);
		Engine.Run(5);
		Assert.True(P.popup_result.isShown);
		Assert.Equal("Time Over", P.lb_resultTitle.text);
		Assert.Equal("7", P.lb_resultGold.text);
		JPopup.instance.OnClick_result();
		Assert.Equal("CS_2_lobby", Application.loadedLevelName);
		CS.LobbyManager lm = Object.FindObjectOfType<CS.LobbyManager>();
		Engine.Step();
		Assert.Equal("Not Connected", lm.lb_playersInServer.text);
		Engine.Run(1);
		Assert.True(PhotonNetwork.insideLobby);
		Assert.Equal("1 Players", lm.lb_playersInServer.text);
	}

	[Fact]
	public void SingleMatch_LiveConnectionClosedFirst_TestModeSkipsCountdown() {
		PhotonNetwork.ConnectToBestCloudServer("v");
		Engine.Step();
		Assert.True(PhotonNetwork.insideLobby);
		SingleGameManager sgm = Match(10);
		sgm.isTestMode = true;
		Engine.Run(0.1f);
		Assert.True(PhotonNetwork.offlineMode);
		Assert.Equal("offLineRoom", PhotonNetwork.room.name);
		Assert.Equal("Desert", PhotonNetwork.room.customProperties["mapName"]);
		Assert.NotNull(sgm.localPlayer);
	}

	[Fact]
	public void C06_SingleMatchPause_YesShowsAdThenLobby() {
		bool lobby = false;
		Application.AddScene("CS_2_lobby", () => lobby = true);
		Match(60);
		GameUiManager um = Object.FindObjectOfType<GameUiManager>();
		Engine.Run(4);
		string left = um.r.lb_leftTime.text;
		Input.Press(KeyCode.Escape);
		Engine.Step();
		Assert.Equal(0, Time.timeScale);
		Assert.True(AudioListener.pause);
		Assert.True(P.popup_yesNo.isShown);
		Assert.Equal("Are you sure to quit?", P.lb_yesNoMsg.text);
		Engine.Run(2);
		Assert.Equal(left, um.r.lb_leftTime.text);
		JPopup.instance.OnClick_yes();
		Assert.False(PhotonNetwork.offlineMode);
		Assert.Null(PhotonNetwork.player.customProperties["team"]);
		Assert.False(lobby);
		Engine.Step();
		Assert.True(lobby);
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SingleMatchPause_NoOrEscapeResumes(bool byEscape) {
		Match(60);
		GameUiManager um = Object.FindObjectOfType<GameUiManager>();
		Engine.Run(4);
		Input.Press(KeyCode.Escape);
		Engine.Step();
		if (byEscape) {
			Input.Press(KeyCode.Escape);
			Engine.Step();
		} else JPopup.instance.OnClick_no();
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.False(P.popup_yesNo.isShown);
		string left = um.r.lb_leftTime.text;
		Engine.Run(1);
		Assert.NotEqual(left, um.r.lb_leftTime.text);
		Input.Press(KeyCode.Escape);
		Engine.Step();
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void C07_SingleMatchDeath_RespawnAfterFiveSecondsAndAd() {
		SingleGameManager sgm = Match(60);
		Engine.Run(3.5f);
		GameObject first = sgm.localPlayer;
		Unit red = Object.FindObjectsOfType<Unit>().First(x => x.team == "red");
		first.GetComponent<Unit>().prizeGold = 3;
		first.GetComponent<J.Destroyable>().ApplyDmg(new J.DamageInfo(red.pView, 150, Vector3.forward));
		Engine.Step();
		Assert.True(first == null);
		ScoreManager sm = Object.FindObjectOfType<ScoreManager>();
		Assert.Equal(0, sm.kills);
		Assert.Equal(0, sm.goldEarning);
		Assert.Equal(100, u.s.gold);
		Engine.Run(4.9f);
		GameObject countDown = Object.FindObjectOfType<GameUiManager>().r.lb_countDown.gameObject;
		Assert.False(countDown.activeSelf);
		Engine.Run(0.2f);
		Assert.True(countDown.activeSelf);
		Assert.DoesNotContain(Object.FindObjectsOfType<Unit>(), x => x.isLocalPlayer);
		Engine.Run(3);
		Unit p = sgm.localPlayer.GetComponent<Unit>();
		Assert.True(p.isLocalPlayer && p.destoryable.isAlive);
		Assert.Equal(100, p.destoryable.hp);
		Assert.Equal(new Vector3(0, 0, -20), p.transform.position);
		// The respawn network-removes the player that its death already removed; PUN logs that.
		Assert.True(Debug.logs.Remove("Error: Failed to 'network-remove' GameObject because it's null."));
	}
}
