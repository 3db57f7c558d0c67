/*
 * Runs the multiplayer match flow against a simulated Photon network: joining or creating rooms,
 * spawning on team points, round timing and pause popups, room events, disconnects, scores, unit
 * setup and damage. Scene builds the shared UI, HUD, chat, pool and score manager and registers a
 * unit prefab. Match adds a SpawnManager with one blue point at x 5 and one red point at x -5,
 * plus a MultiGameManager. Offline creates an offline room and instantiates the unit after filling
 * in the owner's properties. Tests read the local player's custom properties through P, the chat
 * through Text, and the seconds left in the round through LeftTime.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using FullInspector;
using J;
using UnityEngine;
using Xunit;
using Mode = MultiGameManager.Mode;

public class MultiMatchTests : System.IDisposable {
	/// <summary>
	/// Set by Scene so that tests can read the HUD's popups and labels and the score labels.
	/// </summary>
	GameUiManager um;
	ScoreManager sm;
	public MultiMatchTests() { Engine.Reset(); }
	public void Dispose() { Assert.DoesNotContain(Debug.logs, l => l.StartsWith("Exception") || l.StartsWith("Error")); }

	/// <summary>
	/// Returns the local player's property table itself, so writing through it stages team, kills
	/// or unit data directly.
	/// </summary>
	static Hashtable P { get { return PhotonNetwork.player.customProperties; } }
	static string Text { get { return JUi.instance.lb_textList.text; } }
	static Transform Point(float x) { Transform t = new GameObject("sp").transform; t.position = new Vector3(x, 0, 0); return t; }
	static PhotonView Gun(PhotonPlayer owner) { PhotonView v = new GameObject("gun").AddComponent<PhotonView>(); v.ownerId = owner.ID; return v; }
	/// <summary>
	/// Serializes the manager into a writing stream as the sending side and returns the first value
	/// written, which the tests read as the seconds left in the round.
	/// </summary>
	static float LeftTime(MultiGameManager m) { PhotonStream s = new PhotonStream(true, null); m.OnPhotonSerializeView(s, null); return (float)s.ToArray()[0]; }

	// UI, HUD, chat, pool, score, the player's unit prefab "unit" (lv 3, hp 100, no shield part, a weapon of pow 10)
	void Scene() {
		Scenes.Ui(); um = Scenes.Hud();
		new GameObject("sys", typeof(PhotonView), typeof(ChatManager), typeof(PoolManager), typeof(JSceneManager));
		sm = new GameObject("score").AddComponent<ScoreManager>();
		Scenes.Fill(sm, sm.transform);
		// Registering the lobby scene lets leaving or disconnecting load it, and loadedLevelName
		// then reads CS_2_lobby.
		Application.AddScene("CS_2_lobby", () => { });
		PhotonNetwork.player.name = "me";
		// The user's level 2 appears as <Lv.2> in the join message, and the unit entry's lv 2 is
		// what the join stores in unitData.
		User.ins.s = new User.S { lv = 2, userNick = "me", userId = "id1", clanName = "cl" };
		User.ins.s.units.Add(new Unit.S { lv = 2, path = "unit" });
		User.ins.selectedStage = new Stage { mapName = "m", s1 = { roundDuration = 60, maxPlayers = 8 } };
		GameObject go = Scenes.UnitPrefab("unit", 100), w = new GameObject("weapon", typeof(Weapon));
		go.AddComponent<Rigidbody>().useGravity = false;
		// AI and input start disabled on the prefab, so the unit tests can see which of them Init
		// turns on.
		go.GetComponent<AI>().enabled = go.GetComponent<UserInputControl>().enabled = false;
		// The explosion prefab gets a rigidbody so the kill test can read the velocity it
		// inherits.
		go.GetComponent<Destroyable>().p_explosionMedium.AddComponent<Rigidbody>();
		w.transform.parent = go.transform;
		w.GetComponent<Weapon>().pow = 10;
		Unit u = go.GetComponent<Unit>();
		u.s.lv = 3;
		u.weapons = new List<Weapon> { w.GetComponent<Weapon>() };
		Resources.Add("unit", go);
	}

	/// <summary>
	/// With random false, the manager uses the stage's photonRoomName instead of a random room.
	/// </summary>
	MultiGameManager Match(bool random = true, Mode mode = Mode.TDM) {
		Scene();
		GameObject go = new GameObject("mgr", typeof(PhotonView), typeof(SpawnManager));
		SpawnManager spm = go.GetComponent<SpawnManager>();
		spm.blueSpawns = new List<Transform> { Point(5) };
		spm.redSpawns = new List<Transform> { Point(-5) };
		MultiGameManager m = go.AddComponent<MultiGameManager>();
		m.isToConnectRandomRoom = random;
		m.mode = mode;
		return m;
	}

	// An offline room and the local player's unit from it; the owner's properties carry its data.
	Unit Offline() {
		Scene();
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom("x");
		Engine.Step();
		// The owner's unitData has lv 4 and name x; a local Init takes the level 4 but keeps the
		// player's own name me.
		P["unitData"] = SerializationHelpers.SerializeToContent<Unit.S, FullSerializerSerializer>(new Unit.S { lv = 4, name = "x" });
		P["clanName"] = "cl"; P["lv"] = 2;
		return PhotonNetwork.Instantiate("unit", Vector3.zero, Quaternion.identity, 0).GetComponent<Unit>();
	}

	[Fact]
	public void C08_MultiJoin_RandomRoomIsNonFullWithMostSlots() {
		// Free slots: a has 5, b none and c 10, so the random join must choose c.
		PhotonNetwork.AddRoom("a", new RoomOptions { maxPlayers = 8 }, "p1", "p2", "p3");
		PhotonNetwork.AddRoom("b", new RoomOptions { maxPlayers = 16 }, Enumerable.Range(0, 16).Select(i => "q" + i).ToArray());
		PhotonNetwork.AddRoom("c", new RoomOptions { maxPlayers = 12 }, "r1", "r2");
		Match();
		Engine.Run(0.1f);
		Assert.Equal("c", PhotonNetwork.room.name);
		Assert.Equal("us", PlayerPrefs.GetString("PUNCloudBestRegion"));
		Assert.True(um.r.popup_tdmPause.isShown);
		Assert.False(JUi.instance.lb_msg.gameObject.activeSelf);
		Assert.Contains("<Lv.2> me[-] entered this room.", Text);
		// The stored unit data carries the user's unit entry, lv 2, not the prefab's 3.
		Assert.Equal(2, SerializationHelpers.DeserializeFromContent<Unit.S, FullSerializerSerializer>((string)P["unitData"]).lv);
		Assert.Equal("cl", P["clanName"]);
		Assert.StartsWith("id1", (string)P["id"]);
	}

	[Theory, InlineData(true), InlineData(false)]
	public void RandomRoom_NoneOpen_CreatesRoomWithStageSetup(bool fullRoomListed) {
		if (fullRoomListed) PhotonNetwork.AddRoom("b", new RoomOptions { maxPlayers = 1 }, "q");
		MultiGameManager m = Match();
		Engine.Run(0.1f);
		Room r = PhotonNetwork.room;
		Assert.NotEqual("b", r.name);
		Assert.Equal(8, r.maxPlayers);
		Assert.Equal("m", r.customProperties["mapName"]);
		Assert.Equal(60f, r.customProperties["roundDuratoin"]);
		Assert.Equal(60f, LeftTime(m));
	}

	[Theory, InlineData(false, null), InlineData(true, null), InlineData(true, "r")]
	public void ChosenRoom_JoinedFromLobbyOnly_NameKeptOnStage(bool inLobby, string roomName) {
		if (roomName != null) PhotonNetwork.AddRoom(roomName, new RoomOptions { maxPlayers = 4 }, "bob");
		if (inLobby) { PhotonNetwork.ConnectToBestCloudServer("v"); Engine.Step(); }
		Match(false);
		User.ins.selectedStage.s1.photonRoomName = roomName;
		Engine.Run(0.1f);
		string name = User.ins.selectedStage.s1.photonRoomName;
		Assert.Equal(inLobby ? "" : "CS_2_lobby", Application.loadedLevelName);
		Assert.Equal(inLobby ? name : null, PhotonNetwork.inRoom ? PhotonNetwork.room.name : null);
		Assert.Equal(roomName == null ? 1 : 2, inLobby ? PhotonNetwork.room.playerCount : 1);
	}

	[Fact]
	public void C09_MultiRound_SpawnOnTeamPointThenRoundEndsAndClearsTeam() {
		MultiGameManager m = Match();
		m.isShowCountDown = true;
		User.ins.selectedStage.s1.roundDuration = 2;
		Engine.Run(0.1f);
		m.Spawn("blue");
		Assert.Equal("blue", P["team"]);
		Assert.Equal(0, P["kills"]);
		Assert.Contains("blue team.", Text);
		// Spawning waits for the countdown: at 2.9 s it still reads 1 and no player exists, and
		// 0.2 s later the player stands on the blue point.
		Engine.Run(2.9f);
		Assert.Equal("1", um.r.lb_countDown.text);
		Assert.True(m.localPlayer == null);
		Engine.Run(0.2f);
		Assert.Equal("blue_localPlayer", m.localPlayer.name);
		Assert.Equal(new Vector3(5, 0, 0), m.localPlayer.transform.position);
		Assert.True(um.r.ui_control.activeSelf && um.r.ui_attack.activeSelf);
		Assert.Equal(1.5f, LeftTime(m));
		Assert.Equal("00 : 02", um.r.lb_leftTime.text);
		Engine.Run(2.5f);
		Assert.True(m.localPlayer == null);
		Assert.True(um.r.popup_tdmPause.isShown);
		Assert.Equal("blue", P["team"]);
		// The team is kept while the round-end popup is up and cleared later, when the timer is
		// back at the full 2 s.
		Engine.Run(7);
		Assert.Null(P["team"]);
		Assert.Equal(2f, LeftTime(m));
		// Spawn resets kills to 0 even when they were 4.
		P["kills"] = 4;
		m.Spawn("red");
		Assert.Equal("red", P["team"]);
		Assert.Equal(0, P["kills"]);
	}

	[Fact]
	public void C10_MultiDeath_AdThenRespawnOnSameTeam() {
		MultiGameManager m = Match();
		Engine.Run(0.1f);
		m.Spawn("red");
		GameObject first = m.localPlayer;
		P["kills"] = 3;
		// After a death the old unit is gone by 5.1 s and the pause popup shows; 5 s later the
		// player respawns on the red point with kills still 3, unlike a fresh Spawn.
		m.ActionOnPlayerDestroyed(null);
		Engine.Run(5.1f);
		Assert.True(first == null);
		Assert.True(um.r.popup_tdmPause.isShown);
		Engine.Run(5);
		Assert.False(um.r.popup_tdmPause.isShown);
		Assert.Equal("red_localPlayer", m.localPlayer.name);
		Assert.Equal(new Vector3(-5, 0, 0), m.localPlayer.transform.position);
		Assert.Equal(3, P["kills"]);
	}

	[Theory, InlineData(Mode.TDM), InlineData(Mode.DM)]
	public void Escape_TogglesTheModesPausePopup(Mode mode) {
		MultiGameManager m = Match(true, mode);
		User.ins.selectedStage.s1.roundDuration = 1;
		Engine.Run(0.1f);
		Popup mine = mode == Mode.TDM ? um.r.popup_tdmPause : um.r.popup_dmPause;
		Popup other = mode == Mode.TDM ? um.r.popup_dmPause : um.r.popup_tdmPause;
		Assert.True(mine.isShown);
		// Each Escape flips the current mode's pause popup, and the other mode's popup stays
		// hidden throughout.
		Input.Press(KeyCode.Escape);
		Engine.Step();
		Assert.False(mine.isShown);
		Input.Press(KeyCode.Escape);
		Engine.Step();
		Assert.True(mine.isShown);
		Assert.False(other.isShown);
		m.Spawn("blue");
		Engine.Run(2);
		Assert.True(mine.isShown && !other.isShown); // the round end shows the mode's popup too
	}

	[Fact]
	public void C11_MultiEvents_NonMasterFollowsStreamAndLeaversAreAnnounced() {
		Room c = PhotonNetwork.AddRoom("c", new RoomOptions { maxPlayers = 4 });
		PhotonPlayer bob = c.AddPlayer("bob"), ann = c.AddPlayer("ann");
		bob.SetCustomProperties(new Hashtable { { "team", "red" }, { "lv", 3 } });
		MultiGameManager m = Match();
		Engine.Run(0.1f);
		m.Spawn("blue");
		Engine.Run(1);
		Assert.Equal(100f, LeftTime(m));
		// A reading stream carrying 42 is what a non-master receives; half a second later the
		// label shows 00 : 42.
		m.OnPhotonSerializeView(new PhotonStream(false, new object[] { 42f }), new PhotonMessageInfo());
		Engine.Run(0.5f);
		Assert.Equal("00 : 42", um.r.lb_leftTime.text);
		c.RemovePlayer(bob);
		c.RemovePlayer(ann);
		Engine.Step();
		// bob's red team colors his name and his lv 3 is shown, while ann, who has no properties,
		// gets level 0 and the other color.
		Assert.Contains("[ff0000]<Lv.3> bob[-] left this room.", Text);
		Assert.Contains("[00ff00]<Lv.0> ann[-] left this room.", Text);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void Disconnect_ResetsTeamAndStats_BackToLobbyUnlessAdOpen(bool adOpen) {
		MultiGameManager m = Match();
		Engine.Run(0.1f);
		m.Spawn("blue");
		P["kills"] = 3;
		// With the interstitial ad flagged open the scene is not changed; team and kills are reset
		// either way.
		JSceneManager.instance.isInterstisialAdsOpen = adOpen;
		PhotonNetwork.Disconnect();
		Engine.Step();
		Assert.Null(P["team"]);
		Assert.Equal(0, P["kills"]);
		Assert.Equal(adOpen ? "" : "CS_2_lobby", Application.loadedLevelName);
	}

	[Fact]
	public void C12_Score_DeathScoresForTheOtherTeam() {
		PhotonNetwork.AddRoom("a", new RoomOptions { maxPlayers = 8, customRoomProperties = new Hashtable { { "blueScore", 2 }, { "redScore", 1 } } });
		Match();
		Engine.Run(0.1f);
		Assert.Equal("2", sm.lb_blueScore.text);
		Assert.Equal("1", sm.lb_redScore.text);
		PhotonPlayer bob = PhotonNetwork.room.AddPlayer("bob");
		bob.SetCustomProperties(new Hashtable { { "team", "red" }, { "unitData", SerializationHelpers.SerializeToContent<Unit.S, FullSerializerSerializer>(new Unit.S()) } });
		GameObject go = (GameObject)Object.Instantiate(Resources.Load("unit"));
		go.GetComponent<PhotonView>().ownerId = bob.ID;
		Engine.Step();
		// bob is red, so his unit's destruction adds one to blue, 2 becomes 3 in both the label
		// and the room property, and the local deaths stay 0.
		go.GetPhotonView().RPC("Rpc_destroyThis", PhotonTargets.All, PhotonNetwork.room.AddPlayer("carl"), Vector3.forward, 50f);
		Assert.Equal("3", sm.lb_blueScore.text);
		Assert.Equal(3, PhotonNetwork.room.customProperties["blueScore"]);
		Assert.Equal(0, sm.deaths);
	}

	[Fact]
	public void Score_KillsDeathsAndGoldReachUserAndPlayer() {
		Scene();
		P["team"] = "red";
		// Two kills, one death and gold of 5 + 2 = 7 reach both the player properties and the
		// user's stats, and the team entry stays as set.
		sm.AddKills();
		sm.AddKills();
		sm.AddDeaths();
		sm.ChangeGoldEarning(5);
		sm.ChangeGoldEarning(2);
		Assert.Equal(new object[] { 2, 1, "red" }, new[] { P["kills"], P["deaths"], P["team"] });
		Assert.Equal(new[] { 2, 1, 7, 7 }, new[] { User.ins.s.kills, User.ins.s.deaths, User.ins.s.gold, sm.goldEarning });
	}

	[Fact]
	public void C13_UnitInit_LocalPlayerTakesOwnersDataAndTeamLayers() {
		Unit u = Offline();
		// A child already on layer 10 keeps it through Init, while the unit root and its weapon
		// are moved to their team layers.
		GameObject kept = new GameObject("k") { layer = 10 };
		kept.transform.parent = u.transform;
		u.Init("blue", true, false, false);
		Assert.Equal(new object[] { 4, "me", "cl", 4 }, new object[] { u.s.lv, u.s.name, u.s.clan, u.prizeGold });
		Assert.Equal("blue_localPlayer", u.name);
		Assert.Equal(new[] { 8, 10, 22 }, new[] { u.gameObject.layer, kept.layer, u.weapons[0].gameObject.layer });
		Assert.True(u.GetComponent<UserInputControl>().enabled);
		u.UpdateItemDataManually();
		// The item list then holds the weapon's own data object, the same instance rather than a
		// copy.
		Assert.Same(u.weapons[0].s, u.s.items.Single());
	}

	[Fact]
	public void Unit_RemoteCopyInitsFromItsOwnerInStart() {
		Offline();
		PhotonPlayer bob = PhotonNetwork.room.AddPlayer("bob");
		bob.SetCustomProperties(new Hashtable { { "team", "red" }, { "unitData", P["unitData"] }, { "clanName", "bc" } });
		GameObject go = (GameObject)Object.Instantiate(Resources.Load("unit"));
		go.GetComponent<PhotonView>().ownerId = bob.ID;
		Engine.Step();
		Unit u = go.GetComponent<Unit>();
		Assert.Equal(new object[] { "red", "bob", "bc", 9 }, new object[] { u.team, u.s.name, u.s.clan, go.layer });
		Assert.False(u.isLocalPlayer || u.GetComponent<UserInputControl>().enabled);
	}

	[Fact]
	public void Unit_AiScalesHpAndPowerByLevel() {
		// As AI, hp goes from 100 to 110 and the weapon's power from 10 to 12.
		Unit u = Offline();
		u.Init("red", false, true, true);
		Assert.Equal(110f, u.destoryable.hp, 3);
		Assert.Equal(12f, u.weapons[0].pow, 3);
		Assert.Equal(new object[] { "AI", 3, 9, 23 }, new object[] { u.s.name, u.prizeGold, u.gameObject.layer, u.weapons[0].gameObject.layer });
		Assert.True(u.GetComponent<AI>().enabled);
		Assert.False(u.GetComponent<UserInputControl>().enabled);
	}

	[Fact]
	public void C14_Damage_KillExplodesAndTellsTheOwnersManager() {
		MultiGameManager m = Match();
		Engine.Run(0.1f);
		m.Spawn("blue");
		Destroyable d = m.localPlayer.GetComponent<Destroyable>();
		PhotonView gun = Gun(PhotonNetwork.room.AddPlayer("bob"));
		// 100 - 60 leaves 40; the next 50 takes hp to -10 and kills.
		d.ApplyDmg(new DamageInfo(gun, 60, Vector3.forward));
		Assert.Equal(40f, d.hp);
		Assert.True(um.r.fx_bodyHit.activeSelf);
		d.ApplyDmg(new DamageInfo(gun, 50, Vector3.forward));
		Assert.False(d.isAlive);
		// Damage after death leaves hp at -10, and the destroy call counts one death and one red
		// point, with no gold.
		d.ApplyDmg(new DamageInfo(gun, 50, Vector3.forward));
		d.OnRpc_destroyThis(gun.owner, Vector3.forward, 50);
		Assert.Equal(-10f, d.hp);
		Assert.Equal(new[] { 1, 0, 1 }, new[] { sm.deaths, sm.goldEarning, sm.redScore });
		Assert.Equal(new Vector3(5, 0, 0), GameObject.Find("explosion(Clone)").transform.position);
		Engine.Step();
		Assert.True(d == null);
		Engine.Run(10.1f);
		Assert.Equal("blue_localPlayer", m.localPlayer.name);
		// The respawn network-removes the player that its death already removed; PUN logs that.
		Assert.True(Debug.logs.Remove("Error: Failed to 'network-remove' GameObject because it's null."));
	}

	[Theory, InlineData(20, 10, 100, true), InlineData(50, 0, 80, false)]
	public void Damage_ShieldTakesTheHitFirst(float dmg, float shieldLeft, float hpLeft, bool shieldOnly) {
		Unit u = Offline();
		GameObject sh = new GameObject("shield", typeof(MeshRenderer), typeof(Wos.Shield));
		sh.renderer.material = new Material("");
		sh.transform.parent = u.transform;
		// With a shield of 30, 20 damage leaves 10 shield and hp 100; 50 damage empties the shield
		// and the other 20 comes off hp, 100 to 80.
		u.destoryable.shieldHp = 30;
		u.Init("blue", true, false, false);
		u.destoryable.ApplyDmg(new DamageInfo(Gun(PhotonNetwork.player), dmg, Vector3.forward));
		Assert.Equal(new[] { shieldLeft, hpLeft }, new[] { u.destoryable.shieldHp, u.destoryable.hp });
		Assert.Equal(shieldOnly, um.r.fx_shieldHit.activeSelf);
		Assert.True(um.r.fx_hitSuccess.activeSelf);
	}

	[Fact]
	public void Damage_KillerGetsThePrize_ExplosionKeepsTheVelocity() {
		Unit u = Offline();
		u.Init("red", false, true, true);
		u.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 7);
		// The local player's gun kills the AI unit with 200 explosion damage, so its prize of 3
		// gold and one kill go to the local score and user, and the explosion carries the unit's
		// velocity of 7 on z.
		u.destoryable.ApplyExplosionDmg(new DamageInfo(Gun(PhotonNetwork.player), 200, Vector3.up));
		Assert.Equal(new[] { 3, 3, 1 }, new[] { sm.goldEarning, User.ins.s.gold, sm.kills });
		Assert.Equal(new Vector3(0, 0, 7), GameObject.Find("explosion(Clone)").rigidbody.velocity);
	}
}
