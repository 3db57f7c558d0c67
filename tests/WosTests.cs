/*
 * Tests for the Wos lobby screens: the multiplayer lobby's Photon connection, room list and room
 * creation, and the single-player tile map, where tiles are bought with gold, upgraded, timed for
 * trials, opened in an info panel and walked to. The constructor resets Engine and builds the base
 * and UI scenes, keeping the User that holds gold and level. Map then builds a 3×3 grid of tiles
 * and stores the lobby manager and panel in fields that the tests read. Time advances with Step
 * and Run, and Dispose fails a test whenever an exception or error was logged.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.Events;
using Wos;
using Xunit;
using static UnityEngine.Engine;
using static Xunit.Assert;

public class WosTests : System.IDisposable {
	User u;
	TileInfoPanel.Panel pn;
	SingleLobbyManager sm;
	public WosTests() {
		Reset();
		u = Scenes.Base();
		Scenes.Ui();
	}
	public void Dispose() { DoesNotContain(Debug.logs, l => l.StartsWith("Exception") || l.StartsWith("Error")); }

	/// <summary>
	/// Each material carries a short name, so Mats can report which look a tile has.
	/// </summary>
	static Material M(string n) => new Material("") { name = n };
	/// <summary>
	/// Joins the tiles' material names in index order, for example "cant can cant ..." for tiles 0,
	/// 1 and 2 onward.
	/// </summary>
	static string Mats(Tile[] t) => string.Join(" ", t.Select(x => x.renderer.sharedMaterial.name));
	static void Click(Component c) => c.SendMessage("OnClick");
	static void Esc() {
		// The key is read during a frame, so a step follows the press.
		Input.Press(KeyCode.Escape);
		Step();
	}

	// 3×3 lobby map, tile i at (i/3, i%3), start tile 4; map[i]: '.' not bought, 'x' bought, '#' bought unwalkable
	Tile[] Map(string map) {
		var lobby = new GameObject("lobby", typeof(PathFinder));
		sm = lobby.AddComponent<SingleLobbyManager>();
		pn = lobby.AddComponent<TileInfoPanel>().panel = new TileInfoPanel.Panel();
		Scenes.Fill(pn, lobby.transform);
		sm.player = new GameObject("player").transform;
		var ts = new Tile[9];
		for (int i = 0; i < 9; i++) {
			var go = new GameObject("t" + i, typeof(MeshRenderer), typeof(JNode));
			// Integer division puts tile i in row i/3 and column i%3, so tile 4 is the centre at
			// (1, 0, 1) and tile 8 the corner at (2, 0, 2).
			go.transform.position = new Vector3(i / 3, 0, i % 3);
			var t = ts[i] = go.AddComponent<Tile>();
			t.category = Tile.Category.Default;
			t.isWalkable = map[i] != '#';
			t.tileNames = t.description = new List<JLangData> { new JLangData(App.Locale.Eng, "T" + i) };
			t.action_onClickStart = new UnityEvent<Stage>();
			// Opening a tile costs 150 gold, missions get 90 s and trials wait 300 s; the two
			// upgrades cost 30 and 20 gold.
			t.stage = new Stage { openPrice_gold = 150, timeLimit = 90, trialInterval = 300, upCost_missionTimeLimt = 30, upCost_trialInterval = 20 };
			t.stage.s.isPurchased = map[i] != '.';
			t.r = new Tile.R { mat_selected = M("sel"), mat_deselected = M("des"), mat_forUnwalkable = M("unw"), mat_forCanPurchased = M("can"), mat_forCanNotPurchsed = M("cant"), mat_underConstruction = M("uc") };
			Scenes.Fill(t.r, go.transform);
			// The bar needs a parent because the cooldown test checks that parent's active state.
			t.r.leftTimeSlideBar.parent = new GameObject("bar").transform;
		}
		sm.startTile = ts[4];
		return ts;
	}

	static void Open(Tile t) {
		Click(t);
		// Waits 1.2 s after the click before the panel is inspected.
		Run(1.2f);
	}

	static MultiLobbyManager Lobby() {
		var go = new GameObject("lobby");
		var m = go.AddComponent<MultiLobbyManager>();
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
		// r1 lists mapName "moon" for the lobby; r2 has no custom properties.
		PhotonNetwork.AddRoom("r1", new RoomOptions { maxPlayers = 4, customRoomProperties = new Hashtable { { "mapName", "moon" } }, customRoomPropertiesForLobby = new[] { "mapName" } }, "a");
		PhotonNetwork.AddRoom("r2", new RoomOptions { maxPlayers = 4 }, "b");
		var m = Lobby();
		Step();
		// The first frame shows the connecting message; by the second, the player carries the name
		// u1, level 4 and an id starting with u1.
		Equal("Now connecting to game lobby...", JUi.instance.lb_msg.text);
		Step();
		var p = PhotonNetwork.player;
		Equal(("u1", 4), (p.name, (int)p.customProperties["lv"]));
		StartsWith("u1", (string)p.customProperties["id"]);
		var st = new Stage { mapName = "moon" };
		st.s1.sceneName = "wos_moon";
		Application.AddScene("wos_moon", () => { });
		m.OnClick_option();
		// The room list shows only r1, with 1 of 4 players, and hides the second row; Escape then
		// closes the room list but keeps the option popup open.
		m.OnClick_multiplayGameTileStart(st);
		True(m.popup_option.isShown);
		Equal("r1 (1/4)", m.popup_roomList.lb_rooms[0].text);
		False(m.popup_roomList.lb_rooms[1].gameObject.activeSelf);
		Esc();
		True(!m.popup_roomList.isShown && m.popup_option.isShown);
		// Creating a room for the stage selects that stage on the User and loads the scene named
		// in st.s1.sceneName.
		m.CreateMultiGameRoom(st);
		Same(st, u.selectedStage);
		Equal("wos_moon", Application.loadedLevelName);
	}

	[Fact]
	public void W01_AlreadyConnected_KeepsConnection_EscapeWithNoPopupLoadsTitle() {
		Application.AddScene("wos_1_title", () => { });
		// In offline mode the lobby keeps the existing connection and shows no connecting message;
		// the first Escape only closes the option popup, and the second, with no popup left, loads
		// the title scene.
		PhotonNetwork.offlineMode = true;
		var m = Lobby();
		m.OnClick_option();
		Step();
		True(PhotonNetwork.offlineMode);
		Equal("", JUi.instance.lb_msg.text);
		Esc();
		False(m.popup_option.isShown);
		Equal("", Application.loadedLevelName);
		Esc();
		Equal("wos_1_title", Application.loadedLevelName);
	}

	[Fact]
	public void W02_TileMap_PurchasableNextToBought_PurchaseSavesAndRestores() {
		// With only the centre bought, the four edge tiles are purchasable at 150 and the corners
		// are not; buying tile 1 leaves 200 − 150 = 50 gold and makes corners 0 and 2 purchasable
		// too.
		u.s.gold = 200;
		var t = Map("....x....");
		Run(0.1f);
		Equal("cant can cant can des can cant can cant", Mats(t));
		Equal("150", t[1].r.text_costGold.text);
		True(t[1].r.icon_gold.activeSelf && !t[0].r.icon_gold.activeSelf);
		Click(t[1]);
		Equal("cant sel cant can des can cant can cant", Mats(t));
		JPopup.instance.OnClick_yes();
		Equal(50, u.s.gold);
		Equal("can sel can can des can cant can cant", Mats(t));
		False(t[1].r.icon_gold.activeSelf);
		// Reloading rebuilds the map from the same string, yet tile 1 comes back bought, so the
		// purchase was saved and restored.
		Application.AddScene("map", () => t = Map("....x...."));
		Application.LoadLevel("map");
		Run(0.1f);
		True(t[1].stage.s.isPurchased);
		Equal("can des can can des can cant can cant", Mats(t));
	}

	[Fact]
	public void W02_UnwalkableAndUnderConstruction_OpenNoNeighbour() {
		var t = Map("....x#...");
		// Tile 5 is bought but unwalkable and tile 1 is under construction; neither opens its
		// neighbours, so tiles 0, 2 and 8 stay unpurchasable.
		t[1].category = Tile.Category.UnderConstruction;
		Run(0.1f);
		Equal("cant uc cant can des unw cant can cant", Mats(t));
		True(!t[1].canPurchase && !t[5].node.isWalkable && t[4].node.isWalkable);
	}

	[Theory]
	[InlineData(120, true)]
	[InlineData(400, false)]
	public void W02_TrialCooldown_CountsFromLastPlayPlusInterval(int elapsed, bool counting) {
		// The cooldown runs 300 s from the last play: 120 s ago leaves about 180 s, drawn as a bar
		// scaled 180/300 = 0.6 with a minute-second label, while 400 s ago leaves 0 and hides
		// both.
		var t = Map("....x....")[4];
		t.stage.s.lastPlayTime = J.Methods.now - elapsed;
		Run(0.1f);
		InRange(t.leftTimeForTrial, counting ? 179 : 0, counting ? 180 : 0);
		Equal(t.leftTimeForTrial / 300, t.r.leftTimeSlideBar.localScale.x, 4);
		Equal((counting, counting), (t.r.leftTimeSlideBar.parent.gameObject.activeSelf, t.r.text_leftTime.gameObject.activeSelf));
		Equal(J.Methods.GetMinuteAndSecond(t.leftTimeForTrial), t.r.text_leftTime.text);
	}

	[Fact]
	public void W03_TilePanel_ShowsStartTile_UpgradesAndEnters() {
		// Starting from 100 gold, the two upgrades cost 30 + 20 and leave 50; they raise the
		// mission limit from 90 s to 100 s and cut the trial interval from 300 s to 290 s, which
		// is saved under "tiles".
		u.s.gold = 100;
		var t = Map("....x....");
		Run(0.1f);
		Stage started = null;
		t[4].action_onClickStart.AddListener(s => started = s);
		Open(t[4]);
		Equal(("01 : 30", "05 : 00"), (pn.lb_missionTimeLimit.text, pn.lb_trialInterval.text));
		True(pn.btn_enter.activeSelf && !pn.btn_move.activeSelf);
		pn.btn_upgradeMissionTimeLimit.SetActive(true);
		pn.btn_upgradeTrialInteval.SetActive(true);
		Click(pn.btn_upgradeMissionTimeLimit.transform);
		Click(pn.btn_upgradeTrialInteval.transform);
		Equal(50, u.s.gold);
		Equal(("01 : 40", "04 : 50"), (pn.lb_missionTimeLimit.text, pn.lb_trialInterval.text));
		Contains("290", PlayerPrefs.GetString("tiles"));
		// Entering passes the stage to the tile's start action and stamps lastPlayTime with now,
		// so the next frame shows a fresh 290 s cooldown.
		Click(pn.btn_enter.transform);
		Same(t[4].stage, started);
		InRange(t[4].stage.s.lastPlayTime, J.Methods.now - 1, J.Methods.now);
		Contains(t[4].stage.s.lastPlayTime.ToString(), PlayerPrefs.GetString("tiles"));
		Step();
		InRange(t[4].leftTimeForTrial, 289, 290);
	}

	[Theory]
	[InlineData(Tile.Category.Default, "....x....", "TTT T4 443")]
	[InlineData(Tile.Category.MultiPlayGame, "....x....", "FTT T4 443")]
	[InlineData(Tile.Category.Shop, "....x....", "FFT T4 443")]
	[InlineData(Tile.Category.Default, "....#....", "FFF T4 835")]
	[InlineData(Tile.Category.Default, ".........", "FFF  835")]
	public void W03_Panel_ByCategoryWalkableAndPurchase(Tile.Category c, string map, string expected) {
		// The expected string holds the mission-time, trial and enter flags, the tile name and the
		// panel's x: a bought walkable Default tile shows all three at 443, MultiPlayGame drops
		// the mission time, Shop keeps only enter, and unwalkable or unbought tiles show none at
		// 835, the unbought one without a name.
		var t = Map(map);
		t[4].category = c;
		Run(0.1f);
		Open(t[4]);
		string s = string.Concat(new[] { pn.root_missionTimeLimt, pn.root_trialInterval, pn.btn_enter }.Select(x => x.activeSelf ? "T" : "F"));
		Equal(expected, s + " " + pn.lb_tileName.text + " " + Mathf.Round(pn.root.localPosition.x));
	}

	[Fact]
	public void W03_Move_WalksThePathThenOffersEnter() {
		// Tiles 4, 5 and 8 are bought, so the walk from the start tile costs 2 action points;
		// after 1 s the player is still moving with the panel at 835, and by 3.5 s it stands on
		// tile 8 at (2, 0, 2) with 0 points and enter offered.
		var t = Map("....xx..x");
		Run(0.1f);
		Open(t[8]);
		Equal("2", pn.lb_actionPoint.text);
		True(pn.btn_move.activeSelf && !pn.btn_enter.activeSelf);
		Click(pn.btn_move.transform);
		Run(1);
		True(sm.isPlayerMoving);
		Equal(835, pn.root.localPosition.x, 1);
		Run(2.5f);
		False(sm.isPlayerMoving);
		Same(t[8], sm.startTile);
		Equal(new Vector3(2, 0, 2), sm.player.position);
		True(pn.btn_enter.activeSelf);
		Equal("0", pn.lb_actionPoint.text);
	}

	[Fact]
	public void W02_W03_NotEnoughGold_RefusesPurchaseAndUpgrade() {
		// With 10 gold both the purchase and the upgrade are refused: the popup shows a message,
		// the limit stays at 90 s and nothing is saved under "tiles".
		u.s.gold = 10;
		var t = Map("....x....");
		Run(0.1f);
		Click(t[1]);
		JPopup.instance.OnClick_yes();
		False(t[1].stage.s.isPurchased);
		Equal("Not enough gold.", JUi.instance.lb_popMsg.text);
		Open(t[4]);
		pn.btn_upgradeMissionTimeLimit.SetActive(true);
		Click(pn.btn_upgradeMissionTimeLimit.transform);
		Equal((90f, "01 : 30", 10), (t[4].stage.timeLimit, pn.lb_missionTimeLimit.text, u.s.gold));
		False(PlayerPrefs.HasKey("tiles"));
	}
}
