/*
 * xUnit tests that build small scenes in the simulated engine, drive input by sending OnPress and
 * OnClick messages or calling RPCs, advance time with Step and Run, and then assert on detection,
 * weapon switching, doors, ladders, buttons, jumps, capture points, footsteps and network sync.
 * The constructor calls Reset before every test. Dispose fails the test if any logged line starts
 * with "Exception" or "Error", so each test also checks that its path logs no errors. Scene fills
 * the shared fields j, c and rifle; Actor and Jumper call Scene themselves, so a test uses one of
 * them before touching those fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FullInspector;
using J;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static UnityEngine.Engine;
using static UnityEngine.Object;
using static Xunit.Assert;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CharacterTests : IDisposable {
	/// <summary>
	/// Joystick, local character and rifle prefab that Scene fills; they stay null in tests that
	/// never call Scene, such as the detector, capture point and footstep ones.
	/// </summary>
	Joystic j;
	JCharacter c;
	Weapon rifle;
	public CharacterTests() { Reset(); }
	public void Dispose() { DoesNotContain(Debug.logs, l => l.StartsWith("Exception") || l.StartsWith("Error")); }

	Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
	AudioClip Clip(string n) => AudioClip.Create(n, 1, 1, 1000, false, false);
	Animator An(Component c) => c.GetComponent<Animator>();
	/// <summary>
	/// True when character c's animator is in state s on layer l. Layer 0 is the base layer; the
	/// weapon test checks "Reload" on layer 1.
	/// </summary>
	bool Is(string s, int l = 0) => An(c).GetCurrentAnimatorStateInfo(l).IsName(s);
	string Flag(JCapturePoint p) => p.render_flag.sharedMaterial.name;
	T Add<T>() where T : Component => new GameObject().AddComponent<T>();
	/// <summary>
	/// Adds a second player named bob to the current room, so a room must exist first; C16 expects
	/// a character he owns to be named "remote".
	/// </summary>
	PhotonPlayer Bob() => PhotonNetwork.room.AddPlayer("bob");
	void Act() => j.btn_action.SendMessage("OnPress", true);
	/// <summary>
	/// Passing false releases the jump button. The power-jump test releases it and then presses
	/// again to make a second press.
	/// </summary>
	void Jump(bool on = true) => j.btn_jump.SendMessage("OnPress", on);
	/// <summary>
	/// Sends through the local character's PhotonView to PhotonTargets.All, which in PUN also runs
	/// the method on the sender, so the effect shows up on c within the same test.
	/// </summary>
	void Rpc(string m, params object[] a) => c.pView.RPC(m, PhotonTargets.All, a);
	/// <summary>
	/// offlineMode must be set before CreateRoom so that PUN makes the room locally without a
	/// server.
	/// </summary>
	void Room() {
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom("x");
		Step();
	}
	/// <summary>
	/// A 40 by 40 slab 1 high, centered at y -0.5, so its top face is at y 0, where a character's
	/// collider (spanning y 0 to 1.8) rests.
	/// </summary>
	void Ground() => Block("ground", 0, V(0, -0.5f, 0), V(40, 1, 40));

	/// <summary>
	/// Parents before placing, so p is a world position turned into local coordinates under pa. For
	/// example, "bottom" at (1.2, 0, 0.5) under a ladder at (1.2, 1.5, 1) gets localPosition (0,
	/// -1.5, -0.5). A null pa leaves the object at the root with p unchanged.
	/// </summary>
	GameObject Obj(string n, Vector3 p, GameObject pa = null, params Type[] t) {
		var g = new GameObject(n, t);
		g.transform.parent = pa ? pa.transform : null;
		g.transform.position = p;
		return g;
	}

	/// <summary>
	/// Name and tag are the same string. The MeshRenderer gives Point a renderer to use as its
	/// flag, and the layer l is what action masks match, as with Actor's 12.
	/// </summary>
	GameObject Block(string tag, int l, Vector3 p, Vector3 s) {
		var g = Obj(tag, p, null, typeof(MeshRenderer));
		g.tag = tag;
		g.layer = l;
		g.AddComponent<BoxCollider>().size = s;
		return g;
	}

	/// <summary>
	/// Registers the gun as a resource under "CS/items/" plus its name, and its bullet prefab under
	/// no path. The magazine starts at 25 of 30 rounds, with "ammo" as the shot item and a 1 second
	/// reload, which the weapon test times.
	/// </summary>
	PortableWeapon Gun(string n) {
		GameObject g = new GameObject(n), b = Add<Bullet>().gameObject;
		Resources.Add("CS/items/" + n, g);
		Resources.Add(null, b);
		var w = g.AddComponent<PortableWeapon>();
		w.s.name = n;
		w.type = PortableWeapon.Type.Gun;
		w.shotName = "ammo";
		w.shotQuantity = 25;
		w.maxShotQuantity = 30;
		w.reloadTime = 1;
		w.root_fire = g.transform;
		w.p_bullet = b;
		return w;
	}

	/// <summary>
	/// Order matters here. The UI and an offline room exist before the character, and the rifle
	/// prefab is made before Char, which puts it in the character's weapons list. The joystick's
	/// action and jump buttons are bare objects that tests message directly.
	/// </summary>
	void Scene(params Type[] extra) {
		Scenes.Ui();
		Room();
		Add<TpsCam>();
		Add<PoolManager>();
		j = Add<Joystic>();
		j.btn_action = new GameObject("act");
		j.btn_jump = new GameObject("jump");
		rifle = Gun("rifle");
		c = Char(PhotonNetwork.player, extra);
	}

	/// <summary>
	/// Stores currentItem "rifle" and a serialized Unit.S with one empty "ammo" consumable in the
	/// owner's custom properties before building the body. Gravity is off, so the character holds
	/// still unless a test turns it on. The box spans y 0 to 1.8, and components go on in the
	/// listed order followed by the extras. Weapons hang from the character's own transform, set as
	/// equipmentRootR. Init is called only for a local owner, so this helper leaves a remote
	/// character uninitialized.
	/// </summary>
	JCharacter Char(PhotonPlayer owner, params Type[] extra) {
		owner.SetCustomProperties(new Hashtable { { "currentItem", "rifle" }, { "unitData",
			new FullSerializerSerializer().Serialize(typeof(Unit.S), new Unit.S { consumables = new Dictionary<string, Item.S> { { "ammo", new Item.S() } } }) } });
		var g = new GameObject("c", typeof(Rigidbody), typeof(BoxCollider), typeof(Animator), typeof(TpsAniControl));
		g.rigidbody.useGravity = false;
		var b = g.GetComponent<BoxCollider>();
		b.center = V(0, 0.9f, 0);
		b.size = V(0.6f, 1.8f, 0.6f);
		g.AddComponent<PhotonView>().ownerId = owner.ID;
		foreach (var t in new[] { typeof(JCharacterMovement), typeof(JCharacter), typeof(DestroyableHuman), typeof(AI), typeof(TpsInput), typeof(CharacterNetControl) }.Concat(extra)) g.AddComponent(t);
		var c = g.GetComponent<JCharacter>();
		c.equipmentRootR = g.transform;
		c.canControl = true;
		c.weapons = new List<Weapon> { rifle };
		if (owner.isLocal) c.Init("blue", true, false, false);
		return c;
	}

	/// <summary>
	/// A kinematic trigger sphere serves as the detector body. mark true makes the marking detector
	/// of C15, and false the attack detector. The radius of 5 and the 1 second lock-on time set the
	/// distances and timings those tests assert.
	/// </summary>
	Detector Det(bool mark) {
		var g = new GameObject("det", typeof(Rigidbody), typeof(SphereCollider));
		g.rigidbody.isKinematic = g.collider.isTrigger = true;
		var d = g.AddComponent<Detector>();
		d.isForMarkDetected = mark;
		d.detectingRadius = 5;
		d.detectTime_forLockOn = 1;
		d.detectedObjs = new List<GameObject>();
		d.actions_enemyDetected = new UnityEvent();
		d.acitons_enemyNotDetected = new UnityEvent();
		d.Init("blue");
		return d;
	}

	/// <summary>
	/// Placed at z 20, outside the radius of 5 of a detector at the origin, so it goes undetected
	/// until a test moves it in. It sits on layer 9, and its one-key curve holds a constant 1.
	/// </summary>
	Detectable Enemy(GameObject ind = null) {
		var g = Obj("bot", V(0, 0, 20), null, typeof(SphereCollider), typeof(Destroyable));
		g.layer = 9;
		g.GetComponent<Unit>().s = new Unit.S { lv = 2, name = "bot" };
		var e = g.GetComponent<Detectable>();
		e.p_indicator = ind;
		e.doShowIndicatorOfSameTeam = false;
		e.curve_forLockedOnIndicatorAni = new AnimationCurve(new Keyframe(0, 1));
		return e;
	}

	[Fact]
	public void C15_Detection_IndicatorThenLockOn() {
		Scenes.Base();
		var um = Scenes.Hud();
		um.aClip_detection = Clip("detect");
		um.aClip_lockOn = Clip("lock");
		Obj("main", V(0, 0, -10), null, typeof(Camera)).tag = "MainCamera";
		new GameObject("Panel_indicators");
		var ind = new GameObject("ind");
		// The indicator template's children are found by name, as the lb_name check below shows;
		// the template is then registered with no resource path.
		foreach (var n in new[] { "lb_dist", "lb_name", "lb_clan" }) Obj(n, default, ind, typeof(UILabel));
		Obj("slide_hp", default, ind, typeof(UISlider));
		Obj("tex", default, ind, typeof(UITexture));
		Resources.Add(null, ind);
		var d = Det(true);
		var e = Enemy(ind);
		e.isShowDistance = true;
		e.maxDistanceToShow = 2;
		Step();
		e.transform.position = V(0, 0, 3);
		Run(0.8f);
		Equal(Vector3.zero, e.ins_indicator.transform.localScale); // hidden beyond the distance shown
		True(d.detectedObjs.Single() == e.gameObject && e.isDetected && !e.isLockedOn);
		Equal("<Lv.2> bot", e.ins_indicator.transform.FindChild("lb_name").GetComponent<UILabel>().text);
		Run(0.2f);
		True(e.isLockedOn);
		Run(0.3f);
		True(d.lockedOnObjs.Single() == e);
		Equal(new[] { "detect", "lock" }, AudioSource.played.Select(c => c.name));
		Destroy(d.gameObject);
		Step();
		False(e.isLockedOn || e.isDetected || e.ins_indicator.activeSelf);
	}

	[Fact]
	public void Detector_ForAttack_EnemiesOnly_CasterOnAllDead() {
		Scenes.Hud();
		var d = Det(false);
		var ev = Add<EventCaster_onDestroyed>();
		int on = 0, off = 0, n = 0;
		d.actions_enemyDetected.AddListener(() => on++);
		d.acitons_enemyNotDetected.AddListener(() => off++);
		ev.actions.AddListener(() => n++);
		Detectable e = Enemy(), b = Enemy();
		ev.detectables.AddRange(new[] { e, b });
		Add<EventManager>().StartMonitorEvent();
		Obj("friend", V(0, 0, 2), null, typeof(SphereCollider)).layer = 8;
		Step();
		e.transform.position = V(0, 0, 3);
		Run(0.1f);
		True(d.detectedObjs.Single() == e.gameObject && on == 1);
		e.transform.position = V(0, 0, 20);
		Step();
		True(d.detectedObjs.Count == 0 && off == 1);
		Destroy(e.gameObject);
		Step();
		True(ev.detectables.Single() == b && n == 0);
		Destroy(b.gameObject);
		Step();
		Equal(1, n);
	}

	[Fact]
	public void C16_ItemSelection_ChangesWeaponByRpc() {
		Scene();
		Gun("pistol");
		var b = Add<ItemSelector>().btns_item = new[] { new GameObject("pistol"), new GameObject("rifle") };
		void Click(int i) => b[i].SendMessage("OnClick");
		Step();
		Click(0);
		Click(1); // the second is dropped mid-change
		Step();
		var p = c.currentWeapon;
		True(p.s.name == "pistol" && p.transform.parent == c.equipmentRootR);
		Click(1);
		Run(0.1f);
		Equal(("rifle", "rifle"), (c.currentWeapon.s.name, (string)PhotonNetwork.player.customProperties["currentItem"]));
		False(p.gameObject.activeSelf);
		Click(0);
		Run(0.1f);
		True(c.currentWeapon == p && p.gameObject.activeSelf && c.ins_weapons.Count == 2);
		var bob = Bob();
		var r = Char(bob);
		// Char stored "rifle" for bob, so this overwrite is what his remote character is expected
		// to pick up; for ann the key is removed instead.
		bob.SetCustomProperties(new Hashtable { { "currentItem", "pistol" } });
		var ann = PhotonNetwork.room.AddPlayer("ann");
		var n = Char(ann);
		ann.customProperties.Remove("currentItem"); // none stored yet
		Step();
		True(r.name == "remote" && r.currentWeapon.s.name == "pistol");
		True(n.name == "remote" && n.currentWeapon == null);
	}

	/// <summary>
	/// Builds a scene with JCharacterAction whose mask, 1 &lt;&lt; 12 (4096), matches layer 12.
	/// After one frame it places a block w wide, 3 high and 0.2 thick, centered at (x, 1.5, z), so
	/// it stands on y 0 ahead of the character at the origin.
	/// </summary>
	GameObject Actor(string tag, float z, float w, float x = 0) {
		Scene(typeof(JCharacterAction));
		c.GetComponent<JCharacterAction>().layerMask_forAction = 1 << 12;
		Step();
		return Block(tag, 12, V(x, 1.5f, z), V(w, 3, 0.2f));
	}

	[Fact]
	public void C17_Action_DoorLockedSaysSo_UnlockedOpens() {
		var g = Actor("Door", 1, 2);
		var rb = g.AddComponent<Rigidbody>();
		rb.isKinematic = true;
		rb.useGravity = false;
		var h = g.AddComponent<HingeJoint>();
		var door = g.AddComponent<JDoor>();
		door.isLock = true;
		Act();
		Step();
		Equal("This door is Locked.", JUi.instance.lb_popMsg.text);
		True(rb.isKinematic);
		door.isLock = false;
		Act();
		Run(1);
		True(!rb.isKinematic && Is("WalkThroughDoor_RH") && c.transform.position.z > 0.4f);
		Run(1.6f);
		True(rb.isKinematic && h.useSpring);
	}

	[Fact]
	public void C17_Action_LadderOffTheFacingLine_ClimbsThenLedgesUp() {
		var l = Actor("Ladder", 1, 2, 1.2f);
		Obj("bottom", V(1.2f, 0, 0.5f), l);
		Obj("top", V(1.2f, 2, 0.5f), l);
		Ground();
		var i = c.GetComponent<TpsInput>();
		j.move = V(0, 150, 0);
		Act();
		Run(1.2f);
		True(c.rigidbody.isKinematic && Is("ClimbLadderSideRung"));
		Run(1.1f);
		True(i.isOnLadder && c.transform.position.y is > 0.5f and < 1f);
		Run(1.5f);
		True(!i.isOnLadder && c.rigidbody.useGravity && Is("LedgeUp") && c.transform.position.y > 2);
	}

	[Fact]
	public void Action_Button_ActivatesTargets() {
		var g = Actor("Button", 1.5f, 1);
		Obj("targetPos", V(0, 0, 0.1f), g);
		var b = g.AddComponent<JButton>();
		var door = Block("Door", 0, V(10, 1, 10), V(1, 2, 0.2f)).AddComponent<JDoor>();
		door.isLock = true;
		b.targets = new[] { door.gameObject };
		b.delay_forDeactivate = 5;
		var i = c.GetComponent<TpsInput>();
		Act();
		Run(0.9f);
		True(i.isAutoMoving && Is("ButtonPush_RH") && door.isLock);
		Run(0.2f);
		True(b.isPressed && !door.isLock && !i.isAutoMoving);
	}

	/// <summary>
	/// The optional wall is 4 wide and 1 thick, centered at z 1.5, so its near face is at z 1 and
	/// its top at height wall. Both masks are 1, which is layer 0, where Ground and Block put their
	/// boxes. Gravity is turned on and the stick is set for running or standing. Then 0.5 s passes
	/// before the jump press and 0.2 s after it, so callers see the take-off.
	/// </summary>
	JCharacterJump Jumper(float wall, bool run) {
		Scene(typeof(JCharacterJump));
		Ground();
		if (wall > 0) Block("wall", 0, V(0, wall / 2, 1.5f), V(4, wall, 1));
		c.rigidbody.useGravity = true;
		var jc = c.GetComponent<JCharacterJump>();
		jc.layerMask_forJump = jc.layerMask_forLedge = 1;
		j.move = V(0, run ? 150 : 0, 0);
		Run(0.5f);
		Jump();
		Run(0.2f);
		return jc;
	}

	[Fact]
	public void C18_Jump_QuickSecondPressPowerJumps() {
		Jumper(0, false);
		var h = c.GetComponent<DestroyableHuman>();
		InRange(c.rigidbody.velocity.y, 6.8f, 7.01f);
		Equal(100, h.stamina);
		Run(2);
		Jump(false);
		Step();
		Jump();
		Run(0.2f);
		InRange(c.rigidbody.velocity.y, 9.8f, 10.01f);
		Equal(80, h.stamina);
	}

	[Theory]
	[InlineData(0f, "JumpRunStart_LU", 7f)]
	[InlineData(1f, "Rifle_Climb_1m", 8f)]
	[InlineData(3f, "climb_walljump", 4f)]
	public void Jump_RunningKindByRaysAhead(float wall, string state, float up) {
		Jumper(wall, true);
		True(Is(state));
		InRange(c.rigidbody.velocity.y, up - 0.2f, up + 0.01f);
	}

	[Fact]
	public void Jump_CatchesALedgeThenClimbsOver() {
		var jc = Jumper(2.06f, true);
		Run(0.4f);
		True(jc.isOnLedge && c.rigidbody.isKinematic && Is("climb_catch"));
		Run(0.4f);
		True(!jc.isOnLedge && !c.rigidbody.isKinematic && Is("LedgeUp"));
	}

	/// <summary>
	/// A 4 m trigger cube at the origin, so a body placed there is inside it. The flag renderer is
	/// the block's MeshRenderer, and the three materials differ only by name, which is what Flag
	/// reads. v is the starting value, and the Step lets the point apply its flag before the caller
	/// checks.
	/// </summary>
	JCapturePoint Point(float v) {
		var g = Block("CapturePoint", 0, default, V(4, 4, 4));
		g.collider.isTrigger = true;
		var p = g.AddComponent<JCapturePoint>();
		Material M(string n) => new Material("") { name = n };
		p.render_flag = g.renderer;
		p.mat_redFlag = M("red");
		p.mat_blueFlag = M("blue");
		p.mat_greyFlag = M("grey");
		p.capturePoint = v;
		Step();
		return p;
	}

	[Fact]
	public void C19_Capture_TenASecondThenBlueAt60() {
		Scenes.Ui();
		var p = Point(0);
		var lb = JUi.instance.lb_msg;
		var b = Obj("me", default, null, typeof(Rigidbody), typeof(SphereCollider), typeof(JCharacterEvent));
		b.rigidbody.useGravity = false;
		Run(1.1f);
		Equal((10f, "Progress 58%", "grey"), (p.capturePoint, lb.text, Flag(p)));
		Run(3);
		Equal((60f, "Progress 100%", "blue"), (p.capturePoint, lb.text, Flag(p)));
		b.transform.position = V(0, 0, 10);
		Step();
		False(lb.gameObject.activeSelf);
		p.capturePoint = 0;
		Run(2);
		Equal(0, p.capturePoint);
	}

	[Theory]
	[InlineData(-31f, "red", -60f)]
	[InlineData(-30f, "grey", -30f)]
	[InlineData(30f, "grey", 30f)]
	public void CapturePoint_FlagPast30SnapsTo60(float v, string flag, float snapped) {
		var p = Point(v);
		Equal((flag, snapped), (Flag(p), p.capturePoint));
		p.capturePoint = v * 2;
		p.SetFlag();
		Equal(Mathf.Abs(v) > 30 ? snapped : Mathf.Clamp(v * 2, -60, 60), p.capturePoint);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void C20_FootStep_SoundOnFootDownAndSway(bool remote) {
		Ground();
		Room();
		var g = new GameObject("c", typeof(PhotonView), typeof(AudioSource), typeof(Rigidbody), typeof(JCharacterMovement), typeof(JCharacterFootStep));
		g.GetPhotonView().ownerId = remote ? Bob().ID : PhotonNetwork.player.ID;
		g.rigidbody.isKinematic = true;
		g.rigidbody.velocity = V(5, 0, 0);
		var f = g.GetComponent<JCharacterFootStep>();
		f.footL = Obj("L", V(0, 0.3f, 0), g).transform;
		f.footR = Obj("R", V(0, 0.3f, 0), g).transform;
		f.audio_footSteps = new[] { Clip("step") };
		f.curvePos = new AnimationCurve(new Keyframe(0, 1));
		Step();
		foreach (var y in new[] { 0.1f, 0.05f, 0.3f, 0.1f, 0.1f }) {
			f.footL.localPosition = V(0, y, 0);
			Step();
		}
		Equal((remote ? 0 : 2, remote ? Vector3.zero : V(-1.5f, 4.5f, 0.75f)), (AudioSource.played.Count, f.pos));
	}

	[Fact]
	public void C21_NetSync_RemoteReadsAndInterpolates() {
		Scene();
		var r = Char(Bob());
		r.transform.position = V(0, 0, -5);
		Step();
		c.transform.position = V(4, 0, 0);
		An(c).SetFloat("Crouch", 1);
		c.GetComponent<DestroyableHuman>().hp = 70;
		var w = new PhotonStream(true, null);
		CharacterNetControl on = c.GetComponent<CharacterNetControl>(), rn = r.GetComponent<CharacterNetControl>();
		on.OnPhotonSerializeView(w, null);
		rn.OnPhotonSerializeView(new PhotonStream(false, w.ToArray()), null);
		Equal((70f, 1f), (rn.hp, An(r).GetFloat("Crouch")));
		Run(0.1f);
		Equal(V(2, 0, -2.5f), r.transform.position);
		Run(0.2f);
		Equal(V(4, 0, 0), r.transform.position);
		True(r.rigidbody.isKinematic && !c.rigidbody.isKinematic && !on.enabled);
	}

	[Fact]
	public void Weapon_PickupClamps_RpcsFireReload() {
		void Fire() => Rpc("Rpc_fire", Vector3.zero, Quaternion.identity);
		Scene();
		Fire();
		c.OnItemSelected("rifle");
		var p = Obj("ammo", V(0, 1, 0), null, typeof(SphereCollider)).AddComponent<Item>();
		p.collider.isTrigger = true;
		p.s = new Item.S { name = "ammo", quantity = 10 };
		Step();
		Equal((30, 10, "You've got 10 ammo"), (c.currentWeapon.shotQuantity, c.s.consumables["ammo"].quantity, JUi.instance.lb_popMsg.text));
		True(p == null);
		Rpc("Rpc_playAni", "Reload", 0.1f, 1);
		Rpc("Rpc_playAni", "Aim", 0.1f, 0, 0.5f, 1f, 0f);
		True(Is("Reload", 1) && Is("Aim") && An(c).GetLayerWeight(1) == 0.5f);
		Fire();
		True(c.currentWeapon.shotQuantity == 29 && FindObjectOfType<Bullet>());
		Rpc("Rpc_reload");
		Run(0.9f);
		True(c.currentWeapon.isReloading);
		Run(0.2f);
		Equal(30, c.currentWeapon.shotQuantity);
	}
}
