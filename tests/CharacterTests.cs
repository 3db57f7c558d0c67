using System;
using System.Collections.Generic;
using System.Linq;
using FullInspector;
using J;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CharacterTests {
	public CharacterTests() { Engine.Reset(); }

	static GameObject Obj(string n, Vector3 p, GameObject parent = null) {
		GameObject g = new GameObject(n);
		if (parent) g.transform.parent = parent.transform;
		g.transform.position = p;
		return g;
	}
	static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }
	static AudioClip Clip(string n) { return AudioClip.Create(n, 4410, 1, 44100, false, false); }
	static bool Is(Component c, string s, int layer = 0) { return c.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(layer).IsName(s); }
	static void Clean() { Assert.DoesNotContain(Debug.logs, l => l.StartsWith("Exception") || l.StartsWith("Error")); }

	static GameObject Block(string tag, int layer, Vector3 c, Vector3 size) {
		GameObject g = Obj(tag, c);
		g.tag = tag; g.layer = layer;
		g.AddComponent<BoxCollider>().size = size;
		g.AddComponent<MeshRenderer>();
		return g;
	}
	static void Ground() { Block("ground", 0, V(0, -0.5f, 0), V(40, 1, 40)); }

	static void Gun(string n) {
		GameObject g = new GameObject(n), b = new GameObject("bullet");
		Resources.Add("CS/items/" + n, g);
		Resources.Add(null, b);
		b.AddComponent<Bullet>();
		PortableWeapon w = g.AddComponent<PortableWeapon>();
		w.s.name = n; w.type = PortableWeapon.Type.Gun; w.shotName = "ammo";
		w.shotQuantity = 25; w.maxShotQuantity = 30; w.reloadTime = 1; w.root_fire = g.transform; w.p_bullet = b;
	}

	// An offline room, the UI, the third-person camera, the pool, the stick with its buttons and the rifle prefab.
	static Joystic Scene() {
		Scenes.Ui();
		PhotonNetwork.offlineMode = true; PhotonNetwork.CreateRoom("x"); Engine.Step();
		new GameObject("cam").AddComponent<TpsCam>();
		new GameObject("pool").AddComponent<PoolManager>();
		Joystic j = new GameObject("joy").AddComponent<Joystic>();
		j.btn_action = new GameObject("act"); j.btn_jump = new GameObject("jump");
		Gun("rifle");
		return j;
	}

	// The character prefab's parts; the local player's is inited as the game managers do, a remote one inits itself in Start.
	static JCharacter Char(PhotonPlayer owner, params Type[] extra) {
		owner.SetCustomProperties(new Hashtable { { "team", "red" }, { "currentItem", "rifle" }, { "unitData",
			SerializationHelpers.SerializeToContent<Unit.S, FullSerializerSerializer>(new Unit.S { consumables = new Dictionary<string, Item.S> { { "ammo", new Item.S { name = "ammo" } } } }) } });
		GameObject go = new GameObject("c"), m = Obj("m", Vector3.zero, go);
		m.AddComponent<Animator>(); m.AddComponent<TpsAniControl>();
		go.AddComponent<Rigidbody>().useGravity = false;
		BoxCollider b = go.AddComponent<BoxCollider>();
		b.center = V(0, 0.9f, 0); b.size = V(0.6f, 1.8f, 0.6f);
		go.AddComponent<PhotonView>().ownerId = owner.ID;
		go.AddComponent<JCharacterMovement>();
		JCharacter c = go.AddComponent<JCharacter>();
		foreach (Type t in new[] { typeof(DestroyableHuman), typeof(AI), typeof(TpsInput), typeof(CharacterNetControl) }.Concat(extra)) go.AddComponent(t);
		c.equipmentRootR = m.transform; c.canControl = true;
		c.weapons = new List<Weapon> { Resources.Load<GameObject>("CS/items/rifle").GetComponent<Weapon>() };
		if (owner.isLocal) c.Init("blue", true, false, false);
		return c;
	}

	static Detector Det(bool mark) {
		GameObject g = new GameObject("det");
		g.AddComponent<Rigidbody>().isKinematic = true;
		g.AddComponent<SphereCollider>().isTrigger = true;
		Detector d = g.AddComponent<Detector>();
		d.isForMarkDetected = mark; d.detectingRadius = 5; d.detectTime_forLockOn = 1;
		d.detectedObjs = new List<GameObject>(); d.actions_enemyDetected = new UnityEvent(); d.acitons_enemyNotDetected = new UnityEvent();
		d.Init("blue");
		return d;
	}

	static Detectable Enemy(GameObject indicator) {
		GameObject g = Obj("bot", V(0, 0, 20));
		g.layer = 9;
		g.AddComponent<SphereCollider>();
		g.AddComponent<Destroyable>();
		g.GetComponent<Unit>().s = new Unit.S { lv = 2, name = "bot" };
		Detectable e = g.GetComponent<Detectable>();
		e.p_indicator = indicator; e.doShowIndicatorOfSameTeam = false;
		e.curve_forLockedOnIndicatorAni = new AnimationCurve(new Keyframe(0, 2.5f), new Keyframe(1, 1));
		return e;
	}

	[Fact]
	public void C15_Detection_IndicatorThenLockOnAfterTheLockTime() {
		Scenes.Base();
		GameUiManager um = Scenes.Hud();
		um.aClip_detection = Clip("detect"); um.aClip_lockOn = Clip("lock");
		Obj("main", V(0, 0, -10)).AddComponent<Camera>().tag = "MainCamera";
		new GameObject("Panel_indicators");
		GameObject ind = new GameObject("ind");
		foreach (string n in new[] { "lb_dist", "lb_name", "lb_clan" }) Obj(n, Vector3.zero, ind).AddComponent<UILabel>();
		Obj("slide_hp", Vector3.zero, ind).AddComponent<UISlider>();
		Obj("tex", Vector3.zero, ind).AddComponent<UITexture>();
		Resources.Add(null, ind);
		Detector d = Det(true);
		Detectable e = Enemy(ind);
		Engine.Step();
		e.transform.position = V(0, 0, 3);
		Engine.Run(0.8f);
		Assert.Equal(new[] { e.gameObject }, d.detectedObjs);
		Assert.True(e.isDetected && !e.isLockedOn);
		Assert.Equal("<Lv.2> bot", e.ins_indicator.transform.FindChild("lb_name").GetComponent<UILabel>().text);
		Engine.Run(0.2f);
		Assert.True(e.isLockedOn);
		Engine.Run(0.3f);
		Assert.Equal(new[] { e }, d.lockedOnObjs);
		Assert.Equal(new[] { "detect", "lock" }, AudioSource.played.Select(c => c.name));
		UnityEngine.Object.Destroy(d.gameObject);
		Engine.Step();
		Assert.False(e.isLockedOn || e.isDetected || e.ins_indicator.activeSelf);
		Clean();
	}

	[Fact]
	public void Detector_ForAttack_ActsOnEnemiesOnlyAndClearsWhenTheyLeave() {
		Scenes.Hud();
		Detector d = Det(false);
		int on = 0, off = 0;
		d.actions_enemyDetected.AddListener(() => on++);
		d.acitons_enemyNotDetected.AddListener(() => off++);
		Detectable e = Enemy(null);
		Obj("friend", V(0, 0, 2)).AddComponent<SphereCollider>().gameObject.layer = 8;
		Engine.Step();
		e.transform.position = V(0, 0, 3);
		Engine.Run(0.1f);
		Assert.Equal(new[] { e.gameObject }, d.detectedObjs);
		Assert.Equal(1, on);
		e.transform.position = V(0, 0, 20);
		Engine.Step();
		Assert.Empty(d.detectedObjs);
		Assert.Equal(1, off);
		Clean();
	}

	[Fact]
	public void Detectable_Destroyed_TellsEventCastersWhichActWhenAllAreGone() {
		EventCaster_onDestroyed c = new GameObject("ev").AddComponent<EventCaster_onDestroyed>();
		int n = 0;
		c.actions.AddListener(() => n++);
		Detectable a = Enemy(null), b = Enemy(null);
		c.detectables.AddRange(new[] { a, b });
		new GameObject("em").AddComponent<EventManager>().StartMonitorEvent();
		UnityEngine.Object.Destroy(a.gameObject);
		Engine.Step();
		Assert.Equal(new[] { b }, c.detectables);
		Assert.Equal(0, n);
		UnityEngine.Object.Destroy(b.gameObject);
		Engine.Step();
		Assert.Equal(1, n);
	}

	[Fact]
	public void C16_ItemSelection_ChangesWeaponByRpcAndLoadsEachPrefabOnce() {
		Scene();
		Gun("pistol");
		JCharacter c = Char(PhotonNetwork.player);
		ItemSelector sel = new GameObject("sel").AddComponent<ItemSelector>();
		sel.btns_item = new[] { new GameObject("pistol"), new GameObject("rifle") };
		Engine.Step();
		sel.btns_item[0].SendMessage("OnClick");
		sel.btns_item[1].SendMessage("OnClick"); // mid-change: dropped
		Engine.Step();
		PortableWeapon pistol = c.currentWeapon;
		Assert.True(pistol.s.name == "pistol" && pistol.transform.parent == c.equipmentRootR);
		sel.btns_item[1].SendMessage("OnClick");
		Engine.Run(0.1f);
		Assert.Equal("rifle", c.currentWeapon.s.name);
		Assert.False(pistol.gameObject.activeSelf);
		Assert.Equal("rifle", PhotonNetwork.player.customProperties["currentItem"]);
		sel.btns_item[0].SendMessage("OnClick");
		Engine.Run(0.1f);
		Assert.True(c.currentWeapon == pistol && pistol.gameObject.activeSelf);
		Assert.Equal(2, c.ins_weapons.Count);
		PhotonPlayer bob = PhotonNetwork.room.AddPlayer("bob");
		JCharacter r = Char(bob);
		bob.SetCustomProperties(new Hashtable { { "currentItem", "pistol" } });
		Engine.Step();
		Assert.True(r.name == "remote" && r.currentWeapon.s.name == "pistol");
		Clean();
	}

	[Fact]
	public void Pickup_AmmoAddedToConsumablesAndTheGunClampedToItsMax() {
		Scene();
		JCharacter c = Char(PhotonNetwork.player);
		c.OnItemSelected("rifle");
		Item p = Obj("ammo", V(0, 1, 0)).AddComponent<Item>();
		p.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		p.s = new Item.S { name = "ammo", quantity = 10 };
		Engine.Step();
		Assert.Equal(30, c.currentWeapon.shotQuantity);
		Assert.Equal(10, c.s.consumables["ammo"].quantity);
		Assert.Equal("You've got 10 ammo", JUi.instance.lb_popMsg.text);
		Assert.True(p == null);
		Clean();
	}

	static JCharacter Actor(params Type[] extra) {
		JCharacter c = Char(PhotonNetwork.player, extra.Concat(new[] { typeof(JCharacterAction) }).ToArray());
		c.GetComponent<JCharacterAction>().layerMask_forAction = 1 << 12;
		Engine.Step();
		return c;
	}

	[Fact]
	public void C17_Action_LockedDoorSaysSoAndAnUnlockedOneIsPushed() {
		Joystic j = Scene();
		GameObject dg = Block("Door", 12, V(0, 1.5f, 1), V(2, 3, 0.2f));
		Rigidbody db = dg.AddComponent<Rigidbody>();
		db.isKinematic = true; db.useGravity = false;
		dg.AddComponent<HingeJoint>();
		JDoor door = dg.AddComponent<JDoor>();
		door.isLock = true;
		JCharacter c = Actor();
		j.btn_action.SendMessage("OnPress", true);
		Engine.Step();
		Assert.Equal("This door is Locked.", JUi.instance.lb_popMsg.text);
		Assert.True(db.isKinematic);
		door.isLock = false;
		j.btn_action.SendMessage("OnPress", true);
		Engine.Run(1);
		Assert.False(db.isKinematic);
		Assert.True(Is(c, "WalkThroughDoor_RH"));
		Assert.True(c.transform.position.z > 0.4f);
		Engine.Run(1.6f);
		Assert.True(db.isKinematic && dg.GetComponent<HingeJoint>().useSpring);
		Clean();
	}

	[Fact]
	public void Action_Ladder_MountsClimbsAndLedgesUpPastTheTop() {
		Joystic j = Scene();
		GameObject l = Block("Ladder", 12, V(0, 1.5f, 1.5f), V(1, 3, 0.2f));
		Obj("bottom", V(0, 0, 0.1f), l); Obj("top", V(0, 2, 0.1f), l);
		JCharacter c = Actor();
		TpsInput input = c.GetComponent<TpsInput>();
		j.move = V(0, 150, 0);
		j.btn_action.SendMessage("OnPress", true);
		Engine.Run(0.5f);
		Assert.True(c.rigidbody.isKinematic && Is(c, "ClimbLadderSideRung"));
		Engine.Run(1);
		Assert.True(input.isOnLadder);
		Assert.InRange(c.transform.position.y, 0.5f, 1f);
		Engine.Run(1.5f);
		Assert.True(!input.isOnLadder && c.rigidbody.useGravity && Is(c, "LedgeUp") && c.transform.position.y > 2);
		Clean();
	}

	[Fact]
	public void Action_Button_PressedAfterTheArmMoveActivatesItsTargets() {
		Joystic j = Scene();
		GameObject bg = Block("Button", 12, V(0, 1.5f, 1.5f), V(1, 3, 0.2f));
		Obj("targetPos", V(0, 0, 0.1f), bg);
		JButton b = bg.AddComponent<JButton>();
		GameObject dg = Block("Door", 0, V(10, 1, 10), V(1, 2, 0.2f));
		JDoor door = dg.AddComponent<JDoor>();
		door.isLock = true;
		b.targets = new[] { dg }; b.delay_forDeactivate = 5;
		JCharacter c = Actor();
		j.btn_action.SendMessage("OnPress", true);
		Engine.Run(0.9f);
		Assert.True(c.GetComponent<TpsInput>().isAutoMoving && Is(c, "ButtonPush_RH"));
		Assert.True(door.isLock);
		Engine.Run(0.2f);
		Assert.True(b.isPressed && !door.isLock && !c.GetComponent<TpsInput>().isAutoMoving);
		Clean();
	}

	static JCharacter Jumper(Joystic j, float wall, Vector2 move) {
		Ground();
		if (wall > 0) Block("wall", 0, V(0, wall / 2, 1.5f), V(4, wall, 1));
		JCharacter c = Char(PhotonNetwork.player, typeof(JCharacterJump));
		c.rigidbody.useGravity = true;
		JCharacterJump jump = c.GetComponent<JCharacterJump>();
		jump.layerMask_forJump = jump.layerMask_forLedge = 1;
		j.move = move;
		Engine.Run(0.5f);
		return c;
	}

	[Fact]
	public void C18_Jump_PowerJumpOnAQuickSecondPressCostsStamina() {
		Joystic j = Scene();
		JCharacter c = Jumper(j, 0, Vector2.zero);
		DestroyableHuman h = c.GetComponent<DestroyableHuman>();
		j.btn_jump.SendMessage("OnPress", true);
		Engine.Run(0.2f);
		Assert.InRange(c.rigidbody.velocity.y, 6.8f, 7.01f);
		Assert.Equal(100, h.stamina);
		Engine.Run(2);
		j.btn_jump.SendMessage("OnPress", false);
		Engine.Step();
		j.btn_jump.SendMessage("OnPress", true);
		Engine.Run(0.2f);
		Assert.InRange(c.rigidbody.velocity.y, 9.8f, 10.01f);
		Assert.Equal(80, h.stamina);
		Clean();
	}

	[Theory]
	[InlineData(0f, "JumpRunStart_LU", 7f)]
	[InlineData(1f, "Rifle_Climb_1m", 8f)]
	[InlineData(3f, "climb_walljump", 4f)]
	public void Jump_RunningKindChosenByTheRaysAhead(float wall, string state, float up) {
		Joystic j = Scene();
		JCharacter c = Jumper(j, wall, V(0, 150, 0));
		j.btn_jump.SendMessage("OnPress", true);
		Engine.Run(0.2f);
		Assert.True(Is(c, state));
		Assert.InRange(c.rigidbody.velocity.y, up - 0.2f, up + 0.01f);
		Clean();
	}

	[Fact]
	public void Jump_CatchesALedgeThenClimbsOverWhenPushedUp() {
		Joystic j = Scene();
		JCharacter c = Jumper(j, 2.06f, V(0, 150, 0));
		JCharacterJump jump = c.GetComponent<JCharacterJump>();
		j.btn_jump.SendMessage("OnPress", true);
		Engine.Run(0.6f);
		Assert.True(jump.isOnLedge && c.rigidbody.isKinematic && Is(c, "climb_catch"));
		Engine.Run(0.4f);
		Assert.False(jump.isOnLedge || c.rigidbody.isKinematic);
		Assert.True(Is(c, "LedgeUp"));
		Clean();
	}

	static JCapturePoint Point(float value) {
		GameObject g = Block("CapturePoint", 0, Vector3.zero, V(4, 4, 4));
		g.GetComponent<BoxCollider>().isTrigger = true;
		JCapturePoint p = g.AddComponent<JCapturePoint>();
		p.render_flag = g.renderer;
		p.mat_redFlag = new Material("") { name = "red" };
		p.mat_blueFlag = new Material("") { name = "blue" };
		p.mat_greyFlag = new Material("") { name = "grey" };
		p.capturePoint = value;
		Engine.Step();
		return p;
	}

	[Fact]
	public void C19_Capture_TenPointsASecondInsideThenBlueFlagSnapsTo60() {
		Scenes.Ui();
		JCapturePoint p = Point(0);
		GameObject body = Obj("me", V(0, 0, 10));
		body.AddComponent<Rigidbody>().useGravity = false;
		body.AddComponent<SphereCollider>();
		body.AddComponent<JCharacterEvent>();
		body.transform.position = Vector3.zero;
		Engine.Run(1.1f);
		Assert.Equal(10, p.capturePoint);
		Assert.Equal("Progress 58%", JUi.instance.lb_msg.text);
		Assert.Equal("grey", p.render_flag.sharedMaterial.name);
		Engine.Run(3);
		Assert.Equal(60, p.capturePoint);
		Assert.Equal("blue", p.render_flag.sharedMaterial.name);
		Assert.Equal("Progress 100%", JUi.instance.lb_msg.text);
		body.transform.position = V(0, 0, 10);
		Engine.Step();
		Assert.False(JUi.instance.lb_msg.gameObject.activeSelf);
		p.capturePoint = 0;
		Engine.Run(2);
		Assert.Equal(0, p.capturePoint);
	}

	[Theory]
	[InlineData(-31f, "red", -60f)]
	[InlineData(31f, "blue", 60f)]
	[InlineData(-30f, "grey", -30f)]
	[InlineData(30f, "grey", 30f)]
	public void CapturePoint_FlagPastThirtySnapsOnceUntilBackInTheGreyBand(float value, string flag, float snapped) {
		JCapturePoint p = Point(value);
		Assert.Equal(flag, p.render_flag.sharedMaterial.name);
		Assert.Equal(snapped, p.capturePoint);
		p.capturePoint = value * 2;
		p.SetFlag();
		Assert.Equal(Mathf.Abs(value) > 30 ? snapped : Mathf.Clamp(value * 2, -60, 60), p.capturePoint);
	}

	[Theory]
	[InlineData(false, 2)]
	[InlineData(true, 0)]
	public void C20_FootStep_SoundWhenAFootComesDownAndSwayFromSpeed(bool remote, int steps) {
		Ground();
		PhotonNetwork.offlineMode = true; PhotonNetwork.CreateRoom("x"); Engine.Step();
		GameObject g = new GameObject("c");
		g.AddComponent<PhotonView>().ownerId = remote ? PhotonNetwork.room.AddPlayer("bob").ID : PhotonNetwork.player.ID;
		g.AddComponent<AudioSource>();
		Rigidbody rb = g.AddComponent<Rigidbody>();
		rb.isKinematic = true; rb.velocity = V(5, 0, 0);
		g.AddComponent<JCharacterMovement>();
		JCharacterFootStep f = g.AddComponent<JCharacterFootStep>();
		f.footL = Obj("L", V(0, 0.3f, 0), g).transform; f.footR = Obj("R", V(0, 0.3f, 0), g).transform;
		f.audio_footSteps = new[] { Clip("step") };
		f.curvePos = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
		Engine.Step();
		foreach (float y in new[] { 0.1f, 0.05f, 0.3f, 0.1f, 0.1f }) {
			f.footL.localPosition = V(0, y, 0);
			Engine.Step();
		}
		Assert.Equal(steps, AudioSource.played.Count);
		Assert.Equal(remote ? Vector3.zero : V(-1.5f, 4.5f, 0.75f), f.pos);
		Clean();
	}

	[Fact]
	public void C21_NetSync_OwnerWritesAndTheRemoteCopyReadsAndInterpolates() {
		Scene();
		JCharacter o = Char(PhotonNetwork.player), r = Char(PhotonNetwork.room.AddPlayer("bob"));
		r.transform.position = V(0, 0, -5);
		Engine.Step();
		o.transform.position = V(4, 0, 0);
		o.GetComponentInChildren<Animator>().SetFloat("Crouch", 1);
		o.GetComponent<DestroyableHuman>().hp = 70;
		PhotonStream w = new PhotonStream(true, null);
		o.GetComponent<CharacterNetControl>().OnPhotonSerializeView(w, new PhotonMessageInfo());
		CharacterNetControl rn = r.GetComponent<CharacterNetControl>();
		rn.OnPhotonSerializeView(new PhotonStream(false, w.ToArray()), new PhotonMessageInfo());
		Assert.Equal(70, rn.hp);
		Assert.Equal(1, r.GetComponentInChildren<Animator>().GetFloat("Crouch"));
		Engine.Run(0.1f);
		Assert.Equal(V(2, 0, -2.5f), r.transform.position);
		Engine.Run(0.2f);
		Assert.Equal(V(4, 0, 0), r.transform.position);
		Assert.True(r.rigidbody.isKinematic && !o.rigidbody.isKinematic && !o.GetComponent<CharacterNetControl>().enabled);
		Clean();
	}

	[Fact]
	public void NetControl_Rpcs_PlayAnimationFireAndReload() {
		Scene();
		JCharacter c = Char(PhotonNetwork.player);
		PhotonView v = c.pView;
		v.RPC("Rpc_fire", PhotonTargets.All, Vector3.zero, Quaternion.identity);
		c.OnItemSelected("rifle");
		Engine.Step();
		v.RPC("Rpc_playAni", PhotonTargets.All, "Reload", 0.1f, 1);
		v.RPC("Rpc_playAni", PhotonTargets.All, "Aim", 0.1f, 0, 0.5f, 1f, 0f);
		Assert.True(Is(c, "Reload", 1) && Is(c, "Aim"));
		Assert.Equal(0.5f, c.GetComponentInChildren<Animator>().GetLayerWeight(1));
		v.RPC("Rpc_fire", PhotonTargets.All, Vector3.zero, Quaternion.identity);
		Assert.Equal(24, c.currentWeapon.shotQuantity);
		Assert.True(UnityEngine.Object.FindObjectOfType<Bullet>());
		v.RPC("Rpc_reload", PhotonTargets.All);
		Engine.Run(0.9f);
		Assert.True(c.currentWeapon.isReloading);
		Engine.Run(0.2f);
		Assert.Equal(30, c.currentWeapon.shotQuantity);
		Clean();
	}
}
