/*
 * Tests for world objects, run frame by frame through Engine: body-part damage and ragdolls, the
 * soldier AI's targeting and weapon choice, button-operated doors, water lift and splashes, turret
 * volleys and coin pickup. Each test builds its scene from the static helpers here and then
 * advances time with Step or Run before asserting on the resulting state. The damage and AI tests
 * start with Match, which sets up the room, pool, score and HUD that hits and kills reach. Every
 * test begins with Engine.Reset and ends by failing if any exception or error was logged, so a
 * test can fail even when all its assertions pass.
 */
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class WorldTests : System.IDisposable {
	public WorldTests() { Engine.Reset(); }
	public void Dispose() { Assert.DoesNotContain(Debug.logs, l => l.StartsWith("Exception") || l.StartsWith("Error")); }

	/// <summary>
	/// Registers the new object in Resources under path; callers pass null for prefabs that are
	/// handed over directly through a field.
	/// </summary>
	static GameObject Prefab(string path, string name) { GameObject g = new GameObject(name); Resources.Add(path, g); return g; }
	/// <summary>
	/// Matches by name prefix, so spawned copies such as "loop(Clone)" are counted; the match is
	/// case-sensitive, so Count("splash") does not include "poolSplash".
	/// </summary>
	static int Count(string name) { return Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith(name)); }

	// A room, the pool, the score and the HUD that a hit or a kill reaches.
	static void Match() {
		Scenes.Base(); Scenes.Hud();
		new GameObject("pool").AddComponent<PoolManager>();
		new GameObject("score").AddComponent<ScoreManager>();
		// Offline mode lets CreateRoom run locally, and the step puts the room in place before the
		// tests read PhotonNetwork.player or room.
		PhotonNetwork.offlineMode = true; PhotonNetwork.CreateRoom("x"); Engine.Step();
	}

	// A human with a 0.1 head (ratio 2.5) and a 0.5 arm (no ratio), its root a 1×2×1 trigger on the layer given.
	static DestroyableHuman Human(Vector3 pos, int layer, string team = "blue", bool alive = true) {
		GameObject g = new GameObject("human"); g.transform.position = pos; g.layer = layer;
		// Raising the centre by one unit makes the 2-high box span y 0 to 2 above pos.
		BoxCollider box = g.AddComponent<BoxCollider>(); box.isTrigger = true; box.size = new Vector3(1, 2, 1); box.center = Vector3.up;
		foreach (string n in new[] { "head", "arm" }) {
			GameObject p = new GameObject(n); p.transform.parent = g.transform; p.transform.localPosition = Vector3.zero;
			// Each part is a child at the root's origin with its own collider, Rigidbody and
			// DamageReceiver; damage applied to a part lowers the human's hp, as the tests show.
			p.AddComponent<SphereCollider>().radius = n == "head" ? 0.1f : 0.5f; p.AddComponent<Rigidbody>(); p.AddComponent<DamageReceiver>();
		}
		DestroyableHuman h = g.AddComponent<DestroyableHuman>();
		h.dmgRatios["head"] = 2.5f; h.isAlive = alive; h.p_explosionMedium = Prefab(null, "boom");
		// Init runs after the parts and the head ratio exist; by the time Human returns, C22 finds
		// the head collider already resized and its body kinematic.
		h.Init(team);
		return h;
	}
	/// <summary>
	/// Searches only direct children, which is where Human puts the parts.
	/// </summary>
	static DamageReceiver Part(Component h, string n) { return h.transform.Find(n).GetComponent<DamageReceiver>(); }

	[Fact]
	public void C22_BodyParts_HeadshotScaledByRatio_RagdollsOnDeath() {
		// hp starts at 100: the arm's 40 with ratio 1 leaves 60, then the head's 24 × 2.5 = 60
		// brings it to 0 and kills the human.
		Match();
		DestroyableHuman h = Human(Vector3.zero, 0);
		DamageReceiver head = Part(h, "head"), arm = Part(h, "arm");
		PhotonView gun = new GameObject("gun").AddComponent<PhotonView>();
		// While alive, the head collider is 1.5 times its built radius of 0.1 and its body is
		// kinematic; death restores 0.1, moves the part to layer 13 and frees the body as a
		// ragdoll.
		Assert.Equal(0.15f, head.GetComponent<SphereCollider>().radius, 4);
		Assert.True(head.rigidbody.isKinematic);
		Assert.Equal(1f, arm.applyDmgRatio);
		arm.ApplyDmg(new J.DamageInfo(gun, 40, Vector3.forward));
		Assert.Equal(60f, h.hp);
		head.ApplyDmg(new J.DamageInfo(gun, 24, Vector3.forward));
		Assert.False(h.isAlive);
		Assert.Equal(0.1f, head.GetComponent<SphereCollider>().radius, 4);
		Assert.Equal(13, head.gameObject.layer);
		Assert.False(head.rigidbody.isKinematic);
		Engine.Step();
		// Unity's overloaded == treats a destroyed object as null, which Assert.Null would not
		// detect; one step after death the human is gone.
		Assert.True(h == null);
	}

	[Theory]
	[InlineData("blue", true, 20)]
	[InlineData("red", true, 21)]
	[InlineData("red", false, 15)]
	public void DamageReceiver_PartLayerByTeamAndLife(string team, bool alive, int layer) {
		// Rows: a live blue human puts its parts on layer 20, a live red one on 21 and a dead red
		// one on 15.
		Match();
		DestroyableHuman h = Human(Vector3.zero, 0, team, alive);
		Assert.Equal(layer, Part(h, "arm").gameObject.layer);
	}

	[Theory]
	[InlineData(true, 10, 11, 50f)]
	[InlineData(true, 11, 10, 50f)]
	[InlineData(false, 10, 11, 100f)]
	[InlineData(true, 10, 10, 100f)]
	public void DamageReceiver_MeleeOnlyFromAttackersOwnerBetweenLayers10And11(bool ownAttacker, int attackerLayer, int layer, float hp) {
		// The 20-point melee hit lands on the head, so 20 × 2.5 takes hp from 100 to 50; it counts
		// only when the local player owns the attacker and the two layers are 10 and 11 in either
		// order, and a foreign-owned or same-layer hit leaves 100.
		Match();
		DestroyableHuman h = Human(Vector3.zero, layer);
		GameObject a = new GameObject("attacker"); a.layer = attackerLayer;
		// The other owner is a second player added to the room, so ownership is the only
		// difference between the first and third rows.
		a.AddComponent<PhotonView>().ownerId = ownAttacker ? PhotonNetwork.player.ID : PhotonNetwork.room.AddPlayer("bob").ID;
		Part(h, "head").ApplyMeleeDmg(a, 20, "head");
		Assert.Equal(hp, h.hp);
	}

	static PortableWeapon Weapon(string name, PortableWeapon.Type type, int shots) {
		// The prefab is registered in Resources under CS/items/ plus its name, and the same name
		// goes into w.s.name, which the out-of-shots test compares against.
		GameObject g = Prefab("CS/items/" + name, name);
		PortableWeapon w = g.AddComponent<PortableWeapon>();
		w.s.name = name; w.type = type; w.pow = 5; w.meleeRange = 3; w.shotQuantity = w.maxShotQuantity = shots; w.shotInterval = 0.2f;
		// The bullet prefab carries a Bullet, so fired shots can be counted with
		// FindObjectsOfType<Bullet>.
		w.root_fire = g.transform; w.p_bullet = Prefab(null, "bullet"); w.p_bullet.AddComponent<Bullet>();
		return w;
	}

	// A red AI soldier (root layer 11, a scene object as SpawnManager makes it) on a 20×20 graph over flat ground; its weapon is picked from the five listed.
	static JCharacter Soldier(params PortableWeapon[] ws) {
		// A fixed seed keeps random choices repeatable from run to run.
		Random.seed = 7;
		new GameObject("graph").AddComponent<AstarPath>().size = new Vector2(20, 20);
		// The 1 m thick ground is centred at y = -0.5, so its top lies at y = 0, where the soldier
		// and the humans stand.
		GameObject ground = new GameObject("ground"); ground.transform.position = Vector3.down * 0.5f;
		ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
		GameObject g = new GameObject("soldier"); g.layer = 11;
		GameObject d = new GameObject("detector"); d.transform.parent = g.transform; d.AddComponent<SphereCollider>().isTrigger = true;
		// The detected list starts empty; the knife test adds entries to it directly.
		J.Detector det = d.AddComponent<J.Detector>(); det.detectingRadius = 30; det.detectedObjs = new List<GameObject>();
		det.actions_enemyDetected = new UnityEvent(); det.acitons_enemyNotDetected = new UnityEvent();
		g.AddComponent<PhotonView>();
		g.AddComponent<Rigidbody>().useGravity = false;
		g.AddComponent<TpsAniControl>(); g.AddComponent<JCharacterMovement>();
		JCharacter c = g.AddComponent<JCharacter>();
		c.s = new Unit.S(); c.weapons = new List<Weapon>(ws); c.equipmentRootR = g.transform;
		g.AddComponent<J.Destroyable>(); g.AddComponent<UserInputControl>(); g.AddComponent<CharacterNetControl>(); g.AddComponent<Seeker>();
		// A mask of -1 has every bit set, so detection considers all layers.
		g.AddComponent<SoldierAi>().detectionLayerMask = -1;
		c.Init("red", false, true, false);
		return c;
	}

	[Fact]
	public void C23_SoldierAi_WandersTargetsTheClosestAndShootsEnemies() {
		Match();
		PortableWeapon gun = Weapon("gun", PortableWeapon.Type.Gun, 100);
		// Five copies of one gun make the weapon pick irrelevant to the result.
		JCharacter c = Soldier(gun, gun, gun, gun, gun);
		SoldierAi ai = c.GetComponent<SoldierAi>();
		Engine.Run(0.5f);
		Assert.True(c.transform.position.magnitude > 0.1f);
		Assert.Null(ai.target);
		// The humans appear 12 m and 6 m from the origin after the soldier has wandered for 0.5 s
		// without a target; within 1.1 s it picks the one at 6 m.
		DestroyableHuman far = Human(new Vector3(0, 0, -12), 8), near = Human(new Vector3(6, 0, 0), 8);
		Engine.Run(1.1f);
		Assert.Same(near, ai.target);
		Engine.Run(25);
		Assert.True(near.hp <= 0 && far.hp <= 0);
		// Assert.False relies on Unity's bool conversion, which is false once the target object
		// has been destroyed.
		Assert.False(ai.target);
	}

	[Fact]
	public void SoldierAi_KnifeStrikesTheTargetInMeleeRange() {
		Match();
		PortableWeapon knife = Weapon("knife", PortableWeapon.Type.Knife, 0);
		JCharacter c = Soldier(knife, knife, knife, knife, knife);
		// At x = 1.8 the human is within the knife's meleeRange of 3; a knife with no shots has to
		// hurt by striking, and no bullet may ever be spawned.
		DestroyableHuman h = Human(new Vector3(1.8f, 0, 0), 10);
		GameObject gone = new GameObject("gone");
		// The object is destroyed and stepped before it is listed, so the detector's list holds a
		// dead reference ahead of the live human and the AI has to pass over it.
		Object.Destroy(gone);
		Engine.Step();
		c.GetComponentInChildren<J.Detector>().detectedObjs.AddRange(new[] { gone, h.gameObject }); // a destroyed entry first
		Engine.Run(30);
		Assert.True(h.hp < 100);
		Assert.Empty(Object.FindObjectsOfType<Bullet>());
	}

	[Fact]
	public void SoldierAi_ChangedToTheKnife_StopsTheRangedFire() {
		Match();
		// The gun's 1000 shots do not run out and the target's 1000 hp keeps it standing, so the
		// weapon is the only thing that changes.
		PortableWeapon gun = Weapon("gun", PortableWeapon.Type.Gun, 1000), knife = Weapon("knife", PortableWeapon.Type.Knife, 1);
		// The knife's swing clip is recorded in AudioSource.played, which is how swings are
		// counted below.
		knife.gameObject.AddComponent<AudioSource>();
		knife.aClip_fire = AudioClip.Create("swing", 1, 1, 1000, false, false);
		JCharacter c = Soldier(gun, gun, gun, gun, gun);
		Human(new Vector3(8, 0, 0), 8).hp = 1000;
		while (Object.FindObjectsOfType<Bullet>().Length == 0) Engine.Step();
		c.OnItemSelected("knife");
		Engine.Run(4);
		System.Func<int> swings = () => AudioSource.played.Count(a => a == knife.aClip_fire);
		// Swings are counted after 4 s, and none may be added in the next 2 s while the soldier
		// walks toward the target at x = 8.
		int n = swings();
		Engine.Run(2); // walking to the target, still beyond the knife's reach
		Assert.Equal(n, swings());
	}

	[Fact]
	public void SoldierAi_OutOfShotsChangesToAWeaponWithShots() {
		Match();
		PortableWeapon gun = Weapon("gun", PortableWeapon.Type.Gun, 2);
		JCharacter c = Soldier(gun, gun, gun, gun, gun);
		// One frame runs with five two-shot guns before slot 4 is replaced by a 50-shot pistol;
		// the guns empty quickly, and the AI must end on the pistol and have fired from it.
		Engine.Step();
		c.weapons[4] = Weapon("pistol", PortableWeapon.Type.Gun, 50);
		Human(new Vector3(6, 0, 0), 8);
		Engine.Run(20);
		Assert.Equal("pistol", c.currentWeapon.s.name);
		Assert.True(c.currentWeapon.shotQuantity < 50);
	}

	static JDoor Door() {
		GameObject g = new GameObject("door"); g.AddComponent<MeshRenderer>(); g.AddComponent<HingeJoint>();
		g.AddComponent<Rigidbody>().isKinematic = true;
		// The door starts locked, with separate materials for its locked and unlocked looks.
		JDoor d = g.AddComponent<JDoor>(); d.isLock = true; d.mat_forLock = new Material("lock"); d.mat_forUnlock = new Material("open");
		// After one frame the locked material is on the renderer, which C24 asserts first.
		Engine.Step();
		return d;
	}

	[Fact]
	public void C24_ButtonUnlocksDoor_DoorRelocksOnceSettled_ClosesAndSleeps() {
		JDoor d = Door();
		JButton b = new GameObject("button").AddComponent<JButton>(); b.gameObject.AddComponent<MeshRenderer>();
		// The button targets the door and releases itself 3 s after being pressed.
		b.mat_pressed = new Material("on"); b.mat_notPressed = new Material("off"); b.targets = new[] { d.gameObject }; b.delay_forDeactivate = 3;
		Assert.Same(d.mat_forLock, d.renderer.sharedMaterial);
		b.OnPressed(true);
		Assert.True(b.isPressed);
		Assert.False(d.isLock);
		Assert.Same(d.mat_forUnlock, d.renderer.sharedMaterial);
		// The door is freed and swung to 60°, so when the button lets go after 3.1 s the door is
		// too far open to relock.
		d.rigidbody.isKinematic = false; d.rigidbody.useGravity = false;
		d.transform.rotation = Quaternion.Euler(0, 60, 0);
		Engine.Run(3.1f);
		Assert.False(b.isPressed);
		Assert.Same(b.mat_notPressed, b.renderer.sharedMaterial);
		Assert.False(d.isLock);
		// CloseAndSleep turns on the hinge spring and keeps the body non-kinematic; once the door
		// is back within 2° and still, it relocks within 0.4 s, turns kinematic and snaps back to
		// its start rotation.
		d.CloseAndSleep();
		Engine.Run(1);
		Assert.True(d.GetComponent<HingeJoint>().useSpring);
		Assert.False(d.rigidbody.isKinematic);
		d.transform.rotation = Quaternion.Euler(0, 2, 0);
		Engine.Run(0.4f);
		Assert.True(d.isLock);
		Assert.Same(d.mat_forLock, d.renderer.sharedMaterial);
		Assert.True(d.rigidbody.isKinematic);
		Assert.Equal(Quaternion.identity, d.transform.localRotation);
	}

	[Theory]
	[InlineData(40f, 0f, false)]
	[InlineData(0f, 1f, false)]
	[InlineData(2f, 0f, true)]
	public void JDoor_DeactivateRelocksOnlyWhenStillAndNearItsStartRotation(float angle, float spin, bool locks) {
		// Rows: still at 40° stays unlocked, at 0° but spinning at 1 rad/s stays unlocked, and
		// still at 2° relocks.
		JDoor d = Door();
		d.SendMessage("Activate");
		d.transform.rotation = Quaternion.Euler(0, angle, 0); d.rigidbody.angularVelocity = Vector3.up * spin;
		d.SendMessage("Deactivate");
		Engine.Run(1);
		Assert.Equal(locks, d.isLock);
	}

	// Water on layer 4 whose surface is y = 0, 10 deep, and a 0.5 ball with its splash clips at depth y.
	static JWaterObject Water(float y) {
		new GameObject("pool").AddComponent<PoolManager>();
		GameObject w = new GameObject("water"); w.layer = 4; w.transform.position = Vector3.down * 5;
		// The 10-high box is centred at y = -5, so the water spans y -10 to 0 with its surface at
		// 0.
		BoxCollider box = w.AddComponent<BoxCollider>(); box.isTrigger = true; box.size = new Vector3(20, 10, 20);
		w.AddComponent<JWater>().p_ptcWaterSplash = Prefab(null, "poolSplash");
		GameObject g = new GameObject("ball"); g.transform.position = Vector3.up * y;
		g.AddComponent<SphereCollider>(); g.AddComponent<Rigidbody>(); g.AddComponent<AudioSource>();
		JWaterObject o = g.AddComponent<JWaterObject>();
		o.p_ptcWaterSplash = Prefab(null, "splash"); o.p_ptcWaterSplashLoop = Prefab(null, "loop");
		// 44100 samples at 44100 Hz make a one-second clip.
		o.audip_splashBig = AudioClip.Create("big", 44100, 1, 44100, false, false);
		return o;
	}

	[Fact]
	public void C25_Water_SplashesOnEntryAndExit_LiftsDeep_GravityBackOnLeaving() {
		JWaterObject o = Water(-5);
		o.tag = "Player"; Animator anim = o.gameObject.AddComponent<Animator>();
		// The probe is a second trigger at the ball's starting point, so the ball begins inside
		// both the water and the probe.
		GameObject probe = new GameObject("probe"); probe.transform.position = Vector3.down * 5;
		probe.AddComponent<SphereCollider>().isTrigger = true; probe.AddComponent<Rigidbody>().isKinematic = true;
		// One step in, the ball is treated as in water: gravity off, drag 1, one pool splash and
		// one splash of its own, the big splash sound, JumpFall on the Player's animator and the
		// looping effect attached as a child.
		Engine.Step();
		Assert.False(o.rigidbody.useGravity);
		Assert.Equal(1f, o.rigidbody.drag);
		Assert.Equal(1, Count("poolSplash"));
		Assert.Equal(1, Count("splash"));
		Assert.Contains(o.audip_splashBig, AudioSource.played);
		Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("JumpFall"));
		Assert.NotNull(o.transform.Find("loop(Clone)"));
		Engine.Run(0.5f);
		Assert.InRange(o.rigidbody.velocity.y, 1f, 1.1f); // lifted once, though inside the probe too
		// At y = -9 the probe is 4 m from the ball, so the ball leaves the probe but stays
		// underwater.
		probe.transform.position = Vector3.down * 9;
		Engine.Step();
		Assert.Equal(1f, o.rigidbody.drag); // leaving another trigger keeps the water state
		// The loop clip is assigned only now, just before the ball moves up to y = -2.
		o.audio_waterSplahsLoop = o.audip_splashBig;
		o.transform.position = Vector3.down * 2;
		Engine.Step();
		Assert.True(o.audio.isPlaying);
		// At y = 3 the ball is clear of the surface: the loop stops, gravity and zero drag return,
		// and a second pool splash appears; the looping child is gone one frame later.
		o.transform.position = Vector3.up * 3;
		Engine.Step();
		Assert.False(o.audio.isPlaying);
		Assert.True(o.rigidbody.useGravity);
		Assert.Equal(0f, o.rigidbody.drag);
		Assert.Equal(2, Count("poolSplash"));
		Engine.Step();
		Assert.Equal(0, Count("loop"));
	}

	[Theory]
	[InlineData(-5f, 3f, false)]
	[InlineData(-2f, 0.5f, false)]
	[InlineData(-0.8f, -9.81f, true)]
	public void JWaterObject_LiftByDepthBelowTheSurface(float y, float accel, bool gravity) {
		// Rows give the vertical acceleration by depth: 3 at y = -5, 0.5 at y = -2, and plain
		// gravity at y = -0.8 with useGravity back on.
		Rigidbody r = Water(y).rigidbody;
		Engine.Run(0.06f);
		float v = r.velocity.y;
		Engine.Step();
		Assert.Equal(gravity, r.useGravity);
		// Velocity is compared across one step taken as 0.02 s; the new value is multiplied by
		// 1.02 to offset a 2% per-step shrink before the difference is divided by the step.
		Assert.Equal(accel, (r.velocity.y * 1.02f - v) / 0.02f, 2);
	}

	static JTurret Turret(JTurret.Type type, int roots) {
		JTurret t = new GameObject("turret").AddComponent<JTurret>();
		t.type = type; t.pView = t.gameObject.AddComponent<PhotonView>();
		t.p_shot = Prefab(null, "shot"); t.p_shot.AddComponent<Bullet>();
		t.fireRoots = new Transform[roots];
		for (int i = 0; i < roots; i++) {
			t.fireRoots[i] = new GameObject("root" + i).transform; t.fireRoots[i].parent = t.transform;
			// Root i sits i metres along x and is turned 30·i degrees about y, so each root aims
			// in a different direction.
			t.fireRoots[i].localPosition = Vector3.right * i; t.fireRoots[i].localRotation = Quaternion.Euler(0, 30 * i, 0);
		}
		return t;
	}

	[Fact]
	public void C26_Turret_NormalFire_OneShotPerRootThenPause() {
		// Normal fire: within 0.25 s there is one bullet per root, each along that root's forward;
		// none is added by 0.45 s, and a fourth appears by 0.55 s.
		JTurret t = Turret(JTurret.Type.Normal, 3);
		Engine.Run(0.25f);
		Bullet[] b = Object.FindObjectsOfType<Bullet>();
		Assert.Equal(3, b.Length);
		for (int i = 0; i < 3; i++) Assert.Contains(b, x => Vector3.Angle(x.transform.forward, t.fireRoots[i].forward) < 0.01f);
		Engine.Run(0.2f);
		Assert.Equal(3, Object.FindObjectsOfType<Bullet>().Length);
		Engine.Run(0.1f);
		Assert.Equal(4, Object.FindObjectsOfType<Bullet>().Length);
	}

	[Fact]
	public void JTurret_CircleFire_TwelveShotsFiveDegreesOffTheAxisAllRound() {
		// Circle fire from one unturned root gives a ring of 12 bullets, each 5° off forward;
		// their directions sum back to forward, and their 12 angles around the axis, rounded to
		// whole degrees, all differ. Another ring follows within a second.
		Turret(JTurret.Type.Circle, 1);
		Engine.Step();
		Vector3[] f = Object.FindObjectsOfType<Bullet>().Select(x => x.transform.forward).ToArray();
		Assert.Equal(12, f.Length);
		Assert.All(f, x => Assert.Equal(5f, Vector3.Angle(x, Vector3.forward), 2));
		Vector3 sum = f.Aggregate(Vector3.zero, (a, x) => a + x);
		Assert.Equal(0f, Vector3.Angle(sum, Vector3.forward), 2);
		Assert.Equal(12, f.Select(x => Mathf.Round(Mathf.Atan2(x.y, x.x) * Mathf.Rad2Deg)).Distinct().Count());
		Engine.Run(1);
		Assert.Equal(24, Object.FindObjectsOfType<Bullet>().Length);
	}

	// A player unit (root tagged as given) with a collider on the layer given, 3 m from a coin.
	static Collectable Coin(int layer, string tag, out GameObject unit) {
		Scenes.Ui(); Scenes.Hud().aClip_collectItem = AudioClip.Create("coin", 100, 1, 100, false, false);
		new GameObject("score").AddComponent<ScoreManager>();
		GameObject g = new GameObject("coin");
		SphereCollider c = g.AddComponent<SphereCollider>(); c.isTrigger = true;
		Collectable k = g.AddComponent<Collectable>(); k.collectTrigger = c;
		k.itemNames = new List<JLangData> { new JLangData(App.Locale.Eng, "Coin"), new JLangData(App.Locale.Kor, "코인") };
		unit = new GameObject("unit"); unit.tag = tag; unit.transform.position = Vector3.right * 3; unit.AddComponent<Rigidbody>().useGravity = false;
		// The collider sits on a child body, so the pickup has to reach from it to the tagged
		// root.
		GameObject body = new GameObject("body"); body.layer = layer; body.transform.parent = unit.transform; body.transform.localPosition = Vector3.zero;
		body.AddComponent<SphereCollider>();
		// The unit starts 3 m away, so nothing overlaps the coin until a test moves the unit onto
		// it.
		Engine.Step();
		return k;
	}

	[Fact]
	public void C27_Collectable_PlayerTouchingItGetsGoldAndAMessage_ItGoes() {
		GameObject unit;
		// Touching the coin adds 1 gold to the user and to the score's goldEarning, shows the
		// English name followed by " collected" and plays the HUD's collect clip; the coin is
		// destroyed one frame later.
		Collectable k = Coin(8, "Player", out unit);
		Assert.Equal(0, User.ins.s.gold);
		unit.transform.position = Vector3.zero;
		Engine.Step();
		Assert.Equal(1, User.ins.s.gold);
		Assert.Equal(1, Object.FindObjectOfType<ScoreManager>().goldEarning);
		Assert.Equal("Coin collected", JUi.instance.lb_textList.text);
		Assert.Contains(Object.FindObjectOfType<GameUiManager>().aClip_collectItem, AudioSource.played);
		Engine.Step();
		Assert.True(k == null);
	}

	[Theory]
	[InlineData(9, "Player", 1)]
	[InlineData(8, "Untagged", 0)]
	[InlineData(0, "Player", 0)]
	public void Collectable_OnlyAPlayerRootOnUnitLayers8Or9Collects(int layer, string tag, int gold) {
		GameObject unit;
		// Rows: a Player-tagged unit on layer 9 collects; an untagged one on layer 8 and a tagged
		// one on layer 0 do not, and an uncollected coin stays.
		Collectable k = Coin(layer, tag, out unit);
		unit.transform.position = Vector3.zero;
		Engine.Run(0.1f);
		Assert.Equal(gold, User.ins.s.gold);
		Assert.Equal(gold == 0, k != null);
	}
}
