using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.Events;
using Wos;
using Xunit;

public class WosTests {
	User u;
	public WosTests() { Engine.Reset(); u = Scenes.Base(); Scenes.Ui(); }

	static Material M(string n) { return new Material("") { name = n }; }
	static string Mats(Tile[] t) { return string.Join(" ", t.Select(x => x.renderer.sharedMaterial.name)); }
	static void Click(Component c) { c.SendMessage("OnClick"); }

	// 3×3 lobby map, tile i at (i/3, i%3), start tile 4; map[i]: '.' not bought, 'x' bought, '#' bought unwalkable
	static Tile[] Map(string map) {
		GameObject lobby = new GameObject("lobby", typeof(PathFinder));
		SingleLobbyManager m = lobby.AddComponent<SingleLobbyManager>();
		TileInfoPanel p = lobby.AddComponent<TileInfoPanel>();
		p.panel = new TileInfoPanel.Panel();
		Scenes.Fill(p.panel, lobby.transform);
		m.player = new GameObject("player").transform;
		Tile[] ts = new Tile[9];
		for (int i = 0; i < 9; i++) {
			GameObject go = new GameObject("t" + i, typeof(MeshRenderer), typeof(JNode));
			go.transform.position = new Vector3(i / 3, 0, i % 3);
			Tile t = ts[i] = go.AddComponent<Tile>();
			t.category = Tile.Category.Default;
			t.isWalkable = map[i] != '#';
			t.tileNames = t.description = new List<JLangData> { new JLangData(App.Locale.Eng, "T" + i) };
			t.action_onClickStart = new UnityEvent<Stage>();
			t.stage = new Stage { openPrice_gold = 150, timeLimit = 90, trialInterval = 300, upCost_missionTimeLimt = 30, upCost_trialInterval = 20 };
			t.stage.s.isPurchased = map[i] != '.';
			t.r = new Tile.R { mat_selected = M("sel"), mat_deselected = M("des"), mat_forUnwalkable = M("unw"), mat_forCanPurchased = M("can"), mat_forCanNotPurchsed = M("cant"), mat_underConstruction = M("uc") };
			Scenes.Fill(t.r, go.transform);
			t.r.leftTimeSlideBar.parent = new GameObject("bar").transform;
		}
		m.startTile = ts[4];
		return ts;
	}

	static MultiLobbyManager Lobby() {
		GameObject go = new GameObject("lobby");
		MultiLobbyManager m = go.AddComponent<MultiLobbyManager>();
		Scenes.Fill(m, go.transform);
		Scenes.Fill(m.popup_roomList, m.popup_roomList.transform);
		m.popup_roomList.gameObject.AddComponent<UIPanel>();
		m.popup_option.gameObject.AddComponent<UIPanel>();
		return m;
	}

	[Fact]
	public void W01_MultiLobby_JoinsLobbyAndOpensStageRooms() {
		u.s.userId = "u1";
		u.s.lv = 4;
		RoomOptions o = new RoomOptions { maxPlayers = 4, customRoomProperties = new Hashtable { { "mapName", "moon" } }, customRoomPropertiesForLobby = new[] { "mapName" } };
		PhotonNetwork.AddRoom("r1", o, "a");
		PhotonNetwork.AddRoom("r2", new RoomOptions { maxPlayers = 4 }, "b");
		MultiLobbyManager m = Lobby();
		Engine.Step();
		Assert.Equal("Now connecting to game lobby...", JUi.instance.lb_msg.text);
		Engine.Step();
		Assert.Equal("u1", PhotonNetwork.player.name);
		Assert.Equal(4, PhotonNetwork.player.customProperties["lv"]);
		Assert.StartsWith("u1", (string)PhotonNetwork.player.customProperties["id"]);

		Stage st = new Stage { mapName = "moon" };
		st.s1.sceneName = "wos_moon";
		m.OnClick_option();
		m.OnClick_multiplayGameTileStart(st);
		Assert.True(m.popup_option.isShown);
		Assert.Equal("r1 (1/4)", m.popup_roomList.lb_rooms[0].text);
		Assert.False(m.popup_roomList.lb_rooms[1].gameObject.activeSelf);
		Input.Press(KeyCode.Escape);
		Engine.Step();
		Assert.False(m.popup_roomList.isShown);
		Assert.True(m.popup_option.isShown);

		m.CreateMultiGameRoom(st);
		Assert.Same(st, u.selectedStage);
		Assert.Equal("wos_moon", Application.loadedLevelName);
		Assert.DoesNotContain(Debug.logs, l => l.Contains("Exception"));
	}

	[Fact]
	public void W01_AlreadyConnected_KeepsConnection_EscapeWithNoPopupLoadsTitle() {
		PhotonNetwork.offlineMode = true;
		MultiLobbyManager m = Lobby();
		m.OnClick_option();
		Engine.Step();
		Assert.True(PhotonNetwork.offlineMode);
		Assert.Equal("", JUi.instance.lb_msg.text);
		Input.Press(KeyCode.Escape);
		Engine.Step();
		Assert.False(m.popup_option.isShown);
		Assert.Equal("", Application.loadedLevelName);
		Input.Press(KeyCode.Escape);
		Engine.Step();
		Assert.Equal("wos_1_title", Application.loadedLevelName);
	}

	[Fact]
	public void W02_TileMap_PurchasableNextToBought_PurchaseSavesAndRestores() {
		u.s.gold = 200;
		Tile[] t = Map("....x....");
		Engine.Run(0.1f);
		Assert.Equal("cant can cant can des can cant can cant", Mats(t));
		Assert.Equal("150", t[1].r.text_costGold.text);
		Assert.Equal(-0.101f, t[1].r.icon_gold.transform.localPosition.x, 4);
		Assert.True(t[1].r.icon_gold.activeSelf);
		Assert.False(t[0].r.icon_gold.activeSelf);
		Click(t[1]);
		Assert.Equal("cant sel cant can des can cant can cant", Mats(t));
		JPopup.instance.OnClick_yes();
		Assert.Equal(50, u.s.gold);
		Assert.Equal("can sel can can des can cant can cant", Mats(t));
		Assert.False(t[1].r.icon_gold.activeSelf);

		Application.AddScene("map", () => t = Map("....x...."));
		Application.LoadLevel("map");
		Engine.Run(0.1f);
		Assert.True(t[1].stage.s.isPurchased);
		Assert.Equal("can des can can des can cant can cant", Mats(t));
		Assert.DoesNotContain(Debug.logs, l => l.Contains("Exception"));
	}

	[Fact]
	public void W02_UnwalkableAndUnderConstruction_OpenNoNeighbour() {
		Tile[] t = Map("....x#...");
		t[1].category = Tile.Category.UnderConstruction;
		Engine.Run(0.1f);
		Assert.Equal("cant uc cant can des unw cant can cant", Mats(t));
		Assert.False(t[1].canPurchase);
		Assert.False(t[5].node.isWalkable);
		Assert.True(t[4].node.isWalkable);
	}

	[Theory]
	[InlineData(120, true)]
	[InlineData(400, false)]
	public void W02_TrialCooldown_CountsFromLastPlayPlusInterval(int elapsed, bool counting) {
		Tile[] t = Map("....x....");
		t[4].stage.s.lastPlayTime = J.Methods.now - elapsed;
		Engine.Run(0.1f);
		Assert.InRange(t[4].leftTimeForTrial, counting ? 179 : 0, counting ? 180 : 0);
		Assert.Equal(t[4].leftTimeForTrial / 300, t[4].r.leftTimeSlideBar.localScale.x, 4);
		Assert.Equal(counting, t[4].r.leftTimeSlideBar.parent.gameObject.activeSelf);
		Assert.Equal(counting, t[4].r.text_leftTime.gameObject.activeSelf);
		Assert.Equal(J.Methods.GetMinuteAndSecond(t[4].leftTimeForTrial), t[4].r.text_leftTime.text);
	}

	[Fact]
	public void W03_TilePanel_ShowsStartTile_UpgradesAndEnters() {
		u.s.gold = 100;
		Tile[] t = Map("....x....");
		TileInfoPanel p = Object.FindObjectOfType<TileInfoPanel>();
		TileInfoPanel.Panel pn = p.panel;
		Stage started = null;
		t[4].action_onClickStart.AddListener(s => started = s);
		Engine.Run(0.1f);
		Click(t[4]);
		Engine.Run(1.2f);
		Assert.Equal("T4", pn.lb_tileName.text);
		Assert.Equal("T4", pn.lb_description.text);
		Assert.Equal("01 : 30", pn.lb_missionTimeLimit.text);
		Assert.Equal("05 : 00", pn.lb_trialInterval.text);
		Assert.Equal("30", pn.lb_upCostMissionTimeLimit.text);
		Assert.Equal("20", pn.lb_upCostTrialInterval.text);
		Assert.Equal("0", pn.lb_actionPoint.text);
		Assert.True(pn.btn_enter.activeSelf);
		Assert.False(pn.btn_move.activeSelf);
		Assert.Equal(443, pn.root.localPosition.x, 1);

		pn.btn_upgradeMissionTimeLimit.SetActive(true);
		pn.btn_upgradeTrialInteval.SetActive(true);
		Click(pn.btn_upgradeMissionTimeLimit.transform);
		Click(pn.btn_upgradeTrialInteval.transform);
		Assert.Equal(50, u.s.gold);
		Assert.Equal("01 : 40", pn.lb_missionTimeLimit.text);
		Assert.Equal("04 : 50", pn.lb_trialInterval.text);
		string saved = PlayerPrefs.GetString("tiles");
		Assert.Contains("290", saved);

		Click(pn.btn_enter.transform);
		Assert.Same(t[4].stage, started);
		Assert.InRange(t[4].stage.s.lastPlayTime, J.Methods.now - 1, J.Methods.now);
		Assert.Contains(t[4].stage.s.lastPlayTime.ToString(), PlayerPrefs.GetString("tiles"));
		Engine.Step();
		Assert.InRange(t[4].leftTimeForTrial, 289, 290);
		Assert.DoesNotContain(Debug.logs, l => l.Contains("Exception"));
	}

	[Theory]
	[InlineData(Tile.Category.Default, "....x....", "TTT T4 443")]
	[InlineData(Tile.Category.MultiPlayGame, "....x....", "FTT T4 443")]
	[InlineData(Tile.Category.Shop, "....x....", "FFT T4 443")]
	[InlineData(Tile.Category.Default, "....#....", "FFF T4 835")]
	[InlineData(Tile.Category.Default, ".........", "FFF  835")]
	public void W03_Panel_ByCategoryWalkableAndPurchase(Tile.Category c, string map, string expected) {
		Tile[] t = Map(map);
		t[4].category = c;
		TileInfoPanel.Panel pn = Object.FindObjectOfType<TileInfoPanel>().panel;
		Engine.Run(0.1f);
		Click(t[4]);
		Engine.Run(1.2f);
		string s = string.Concat(new[] { pn.root_missionTimeLimt, pn.root_trialInterval, pn.btn_enter }.Select(x => x.activeSelf ? "T" : "F"));
		Assert.Equal(expected, s + " " + pn.lb_tileName.text + " " + Mathf.Round(pn.root.localPosition.x));
	}

	[Fact]
	public void W03_Move_WalksThePathThenOffersEnter() {
		Tile[] t = Map("....xx..x");
		TileInfoPanel.Panel pn = Object.FindObjectOfType<TileInfoPanel>().panel;
		SingleLobbyManager m = Object.FindObjectOfType<SingleLobbyManager>();
		Engine.Run(0.1f);
		Click(t[8]);
		Engine.Run(1.2f);
		Assert.Equal("2", pn.lb_actionPoint.text);
		Assert.True(pn.btn_move.activeSelf);
		Assert.False(pn.btn_enter.activeSelf);
		Click(pn.btn_move.transform);
		Engine.Run(1);
		Assert.True(m.isPlayerMoving);
		Assert.Equal(835, pn.root.localPosition.x, 1);
		Engine.Run(2.5f);
		Assert.False(m.isPlayerMoving);
		Assert.Same(t[8], m.startTile);
		Assert.Equal(new Vector3(2, 0, 2), m.player.position);
		Assert.True(pn.btn_enter.activeSelf);
		Assert.Equal("0", pn.lb_actionPoint.text);
	}

	[Fact]
	public void W02_W03_NotEnoughGold_RefusesPurchaseAndUpgrade() {
		u.s.gold = 10;
		Tile[] t = Map("....x....");
		TileInfoPanel.Panel pn = Object.FindObjectOfType<TileInfoPanel>().panel;
		Engine.Run(0.1f);
		Click(t[1]);
		JPopup.instance.OnClick_yes();
		Assert.False(t[1].stage.s.isPurchased);
		Click(t[4]);
		Engine.Run(1.2f);
		pn.btn_upgradeMissionTimeLimit.SetActive(true);
		Click(pn.btn_upgradeMissionTimeLimit.transform);
		Assert.Equal(90, t[4].stage.timeLimit);
		Assert.Equal("01 : 30", pn.lb_missionTimeLimit.text);
		Assert.Equal(10, u.s.gold);
		Assert.False(PlayerPrefs.HasKey("tiles"));
	}
}
