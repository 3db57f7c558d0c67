/*
 * Drives the game's AI movers, turrets, fish, bite damage and boat buoyancy through a stepped
 * engine, then checks positions, velocities, states and received messages. Each test builds its
 * scene from the Node and Body helpers, advances time with Engine.Step or Engine.Run, and asserts
 * on transforms and rigidbodies. The constructor resets the engine and fixes Random.seed before
 * every test. Dispose fails a test when any logged line starts with Exception or Error. Fish tests
 * go through ObjSpawner with a prefab made by Fish, and bite tests use Jaws to build a shark, its
 * trigger mouth and a prey, with Bite pushing the mouth through the prey and back out.
 */
using System.Collections.Generic;
using System.Linq;
using J;
using UnityEngine;
using Xunit;

public class MoversAndFishTests : System.IDisposable {
	/// <summary>
	/// Runs after every test, so an exception or error logged during any step fails the test even
	/// when all its asserts passed.
	/// </summary>
	public void Dispose() { Assert.DoesNotContain(Debug.logs, l => l.StartsWith("Exception") || l.StartsWith("Error")); }
	/// <summary>
	/// A fixed seed keeps spawn spots, wander headings and random forces the same on each run, and
	/// the narrow ranges asserted below rely on that.
	/// </summary>
	public MoversAndFishTests() { Engine.Reset(); Random.seed = 7; }

	// A script of the attacker's or the victim's root that answers the bite messages.
	class Got : MonoBehaviour {
		/// <summary>
		/// Each message received is appended in order, and Eat and DestroySomething add the
		/// object's name, so a test can compare the space-joined list with one expected string.
		/// </summary>
		public List<string> m = new List<string>();
		void Attack() { m.Add("Attack"); }
		void Attacked() { m.Add("Attacked"); }
		void Die() { m.Add("Die"); }
		void FreeMove() { m.Add("FreeMove"); }
		void Eat(GameObject g) { m.Add("Eat " + g.name); }
		void DestroySomething(GameObject g) { m.Add("Destroy " + g.name); }
	}

	/// <summary>
	/// The position is assigned after parenting and is in world space, so callers give world
	/// coordinates even for child nodes.
	/// </summary>
	static Transform Node(string n, float x, float y, float z, Transform parent = null) {
		Transform t = new GameObject(n).transform;
		t.parent = parent; t.position = new Vector3(x, y, z);
		return t;
	}
	/// <summary>
	/// Gravity is off so that only the AI's own forces move the body, which lets velocities be
	/// compared with exact expected values.
	/// </summary>
	static Rigidbody Body(string n, float x, float y, float z) {
		Rigidbody r = Node(n, x, y, z).gameObject.AddComponent<Rigidbody>();
		r.useGravity = false; return r;
	}
	/// <summary>
	/// Compares by the length of the difference, so tol bounds the whole vector error, and the
	/// failure message prints both vectors.
	/// </summary>
	static void Near(Vector3 e, Vector3 a, float tol = 0.01f) { Assert.True((e - a).magnitude < tol, e + " != " + a); }
	/// <summary>
	/// Heading as forward.x over forward.z, the tangent of the turn about y; it only makes sense
	/// while forward.z is nonzero, as for targets placed along +z.
	/// </summary>
	static float Yaw(Transform t) { return t.forward.x / t.forward.z; }

	[Fact]
	public void W06_Aiming_LeadsTheDetectedTargetUntilStopped() {
		Rigidbody ship = Body("ship", 0, 0, 0); ship.velocity = new Vector3(-10, 0, 0);
		Transform det = Node("det", 0, 0, 0, ship.transform);
		det.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		Detector d = det.gameObject.AddComponent<Detector>();
		// The fields are filled before Init; the enemyDetected event wired below is what starts
		// both the aim and the turret.
		d.detectingRadius = 2000; d.detectedObjs = new List<GameObject>(); d.actions_enemyDetected = new UnityEngine.Events.UnityEvent(); d.Init("blue");
		Wos.AI_aim aim = Node("aim", 0, 0, 0, ship.transform).gameObject.AddComponent<Wos.AI_aim>();
		aim.detector = d;
		Ai_turret tur = ship.gameObject.AddComponent<Ai_turret>();
		// The yaw node sits 5 above the ship and must stay level, while the pitch node sits 10
		// below it and so tilts up by about 10/1000 = 0.01 toward the target at height 0.
		tur.rootRotateY = Node("y", 0, 5, 0, ship.transform); tur.rootRoteteX = Node("x", 0, -10, 0, ship.transform);
		d.actions_enemyDetected.AddListener(aim.StartLookAt); d.actions_enemyDetected.AddListener(tur.StartLookAt);
		AI_lookAt look = Node("look", 0, 0, -50).gameObject.AddComponent<AI_lookAt>();
		look.transform.rotation = Quaternion.Euler(0, 90, 0); look.axis = Vector3.forward; look.target = Node("pt", 0, 0, 0);
		Rigidbody t = Body("target", 0, 0, 1000);
		t.gameObject.layer = 9; t.gameObject.AddComponent<SphereCollider>(); t.velocity = new Vector3(50, 0, 0);
		Engine.Step();
		// target 1.2 to the side: the aim leads by the relative speed 60*1000*0.0012 = 72, the turret by 50*1000*0.0008*0.5 = 20
		Assert.InRange(Yaw(aim.transform), 0.0727f, 0.0737f);
		Assert.InRange(Yaw(tur.rootRotateY), 0.0207f, 0.0217f);
		Assert.Equal(0f, tur.rootRotateY.forward.y, 4);
		Assert.InRange(tur.rootRoteteX.forward.y, 0.009f, 0.011f);
		Near(new Vector3(0.1f, 0, -50), look.target.position);
		// Seen from the look node at (0,0,-50), this point is 10 up and 10 ahead, so after a
		// second the node faces (0,1,1) normalized.
		look.target.position = new Vector3(0, 10, -40);
		Engine.Run(1);
		// A second later the target has moved further sideways, so the aim's lead grows from about
		// 0.073 to about 0.133.
		Assert.InRange(Yaw(aim.transform), 0.1328f, 0.1338f);
		Near(new Vector3(0, 1, 1).normalized, look.transform.forward);
		// After StopLookAt neither the aim nor the turret's pitch node turns any more, even though
		// the target keeps moving and stays detected.
		aim.StopLookAt(); tur.StopLookAt();
		Vector3 f = aim.transform.forward, g = tur.rootRoteteX.forward;
		Engine.Run(1);
		Near(f, aim.transform.forward, 1e-5f); Near(g, tur.rootRoteteX.forward, 1e-5f);
	}

	[Fact]
	public void W07_ShipFlightAis_ChaseProbeFightPatrolDrift() {
		Rigidbody dog = Body("dog", 0, 0, 0); dog.mass = 4;
		Ai_dogFight df = dog.gameObject.AddComponent<Ai_dogFight>();
		df.target = Body("prey", 0, 0, 1000).transform; df.followObj = Node("cam", 0, 0, 0);
		Rigidbody free = Body("free", 5000, 0, 0);
		// The probes only see layer 3, the rock's layer; the rock lies 53 to the right and 300
		// ahead of the free flyer, large enough at size 30 to be hit.
		Ai_spaceShip_freeFlight ff = free.gameObject.AddComponent<Ai_spaceShip_freeFlight>(); ff.layerMask = 1 << 3;
		Transform rock = Node("rock", 5053, 0, 300); rock.gameObject.layer = 3; rock.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 30;
		// Free flight is started by this call; the heading stays at identity until wandering
		// begins, as the check after one second shows.
		ff.Start_freeFlight();
		Rigidbody hunter = Body("hunter", 0, 5000, 0);
		// The foe is 300 to the side and 1000 ahead, so atan(0.3) puts it 16.7° off the hunter's
		// nose at the start.
		Transform foe = hunter.gameObject.AddComponent<JSpaceshipAi>().target = Node("foe", 300, 5000, 1000);
		Rigidbody legs = Body("legs", 0, -5000, 0);
		Wos.AI_8legs l8 = legs.gameObject.AddComponent<Wos.AI_8legs>();
		l8.core = Node("core", 0, -5000, 0, legs.transform); l8.shell = Node("shell", 0, -5000, 0, legs.transform);
		JPath path = Node("path", 0, 0, 0).gameObject.AddComponent<JPath>();
		// Waypoint b is listed first but lies 3000 away, while a is about 1000 away, so the
		// nearest-first rule sends the patrol along +x.
		path.wps.Add(Node("b", 0, -9000, -3000).gameObject.AddComponent<JWaypoint>());
		path.wps.Add(Node("a", 1000, -9000, 0).gameObject.AddComponent<JWaypoint>());
		Rigidbody pat = Body("patrol", 0, -9000, 0); pat.gameObject.AddComponent<JSpaceshipAi>().path = path;
		Engine.Run(1);
		Near(new Vector3(0, 0, 50), dog.velocity, 0.1f); // pull 5 × speedFactor scaled by mass: 50 u/s² at mass 4
		Assert.True(Vector3.Angle(hunter.transform.forward, foe.position - hunter.position) < 6); // from 16.7°
		// Both spin rates are read after exactly one second with two-decimal precision, so a
		// change in either rate or in the step length breaks this check.
		Assert.Equal(100f, l8.core.localEulerAngles.y, 2); Assert.Equal(210f, l8.shell.localEulerAngles.y, 2);
		Assert.True(Mathf.Abs(legs.position.z) < 1e-3f && (legs.position - new Vector3(0, -5000, 0)).magnitude > 50);
		Assert.True(free.rotation == Quaternion.identity); // a valid heading (x and y at 0) before wandering starts
		Engine.Run(4.5f);
		// the right probe hit the rock 5 times (-50°), applied once wandering starts at 5 s
		Assert.Equal(100f, free.velocity.magnitude, 2); Assert.True(free.transform.forward.x < -0.5f);
		Assert.True(pat.transform.forward.x > 0.9f); // turned toward the nearest waypoint, not the first
		Transform foe2 = pat.GetComponent<JSpaceshipAi>().target = Node("foe2", 1250, -9000, 1300);
		Engine.Run(1);
		Assert.True(Vector3.Angle(pat.transform.forward, foe2.position - pat.position) < 20); // a target set later starts the fight
	}

	[Fact]
	public void W07_DogFight_AboveHeightLimitDivesAndClimbsOffTheGround() {
		Rigidbody dog = Body("dog", 0, 0, 0);
		// Pitch -45 tilts the nose up, toward the target placed 9000 above.
		dog.transform.rotation = Quaternion.Euler(-45, 0, 0);
		Ai_dogFight df = dog.gameObject.AddComponent<Ai_dogFight>();
		df.target = Body("up", 0, 9000, 100).transform; df.followObj = Node("cam", 0, 0, 0);
		// Moving the dog to y 3000 after the first step puts it above the dog fight's height limit
		// as this test uses it, and the next second must turn the climb into a dive.
		Engine.Step(); dog.transform.position = new Vector3(0, 3000, 0); df.StartAttack(); // the attack keeps the height check
		Engine.Run(1);
		// the nose flips down and the push bends the dive steeper; the chase (pull toward the target above) is stopped
		Assert.True(dog.transform.forward.y < -0.7f && dog.velocity.magnitude < 70);
		Rigidbody low = Body("low", 0, 3, 0);
		// The ground box below has its top at y 0, so the low ship, 3 above it, pitched 45° down
		// and moving (0,-50,50), meets the ground well within the 0.3 s run.
		low.transform.rotation = Quaternion.Euler(45, 0, 0); low.velocity = new Vector3(0, -50, 50); low.gameObject.AddComponent<SphereCollider>();
		df = low.gameObject.AddComponent<Ai_dogFight>(); df.target = Body("far", 0, 3, 5000).transform; df.followObj = Node("cam2", 0, 0, 0);
		Node("ground", 0, -5, 0).gameObject.AddComponent<BoxCollider>().size = new Vector3(100, 10, 100);
		Engine.Run(0.3f);
		Near(new Vector3(0, 0.1f, 1).normalized, low.transform.forward, 0.05f); // the reflected heading keeps a tenth of its vertical part
		Assert.True(low.velocity.y > 1 && low.velocity.z > 50);
	}

	[Fact]
	public void W07_Patrol_NearestWaypointFirstThenWrapsToTheStart() {
		JPath path = Node("path", 0, 0, 0).gameObject.AddComponent<JPath>();
		// p1 lies 64 from the ship and p0 about 90.5, so the ship flies +z to p1 first, then wraps
		// past the end of the list to p0 (+x), then heads back to p1 (-x).
		path.wps.Add(Node("p0", 64, 0, 64).gameObject.AddComponent<JWaypoint>());
		path.wps.Add(Node("p1", 0, 0, 64).gameObject.AddComponent<JWaypoint>());
		Rigidbody ship = Body("ship", 0, 0, 0);
		ship.gameObject.AddComponent<Ai_patrol>().path = path;
		Engine.Run(0.3f);
		Near(new Vector3(0, 0, 160), ship.velocity);
		Engine.Run(0.4f);
		Assert.True(ship.velocity.x > 150);
		Engine.Run(0.4f);
		Assert.True(ship.velocity.x < -150);
	}

	[Fact]
	public void W08_Movers_EachMovesItsBody() {
		Rigidbody fo = Body("follower", 0, 0, 0);
		// The mark is a child of the follower, yet after the step it is expected still at x 100
		// rather than carried along with its parent.
		Ai_follow f = fo.gameObject.AddComponent<Ai_follow>(); f.targetPos = Node("mark", 100, 0, 0, fo.transform);
		Rigidbody orb = Body("orbiter", 1010, 0, 0); orb.mass = 2;
		// The orbiter starts exactly dist from the center on +x, and mass 2 doubles the push.
		Ai_orbit o = orb.gameObject.AddComponent<Ai_orbit>(); o.center = Node("c", 1000, 0, 0); o.dist = 10;
		Rigidbody fl = Body("floater", 2000, 0, 0); fl.gameObject.AddComponent<Ai_floating>();
		Rigidbody lin = Body("linear", 3000, 0, 0);
		Ai_linearMove lm = lin.gameObject.AddComponent<Ai_linearMove>(); lm.initVel = new Vector3(10, 0, 0); lm.velRevertInterval = 1;
		Rigidbody rot = Body("rot", 4000, 0, 0);
		// A flat curve of 1 times rotateSpeedFactor 2 gives a constant factor, which is why the
		// angular velocity divided by 2 must stay within ±1 on each axis below.
		Ai_rotate ar = rot.gameObject.AddComponent<Ai_rotate>(); ar.curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1)); ar.rotateSpeedFactor = 2;
		Rigidbody fm = Body("freeMove", 5000, 0, 0); fm.gameObject.AddComponent<Ai_freeMove>().speedFactor = 20;
		Rigidbody add = Body("add", 6000, 0, 0); add.gameObject.AddComponent<AddForceAtStart>();
		Rigidbody jf = Body("jfloat", 7000, 0, 0); jf.gameObject.AddComponent<JFloatingObj>();
		// From forward (0,0,1) with velocity along +x, one step blends 0.2 toward the velocity
		// direction, giving (0.2,0,0.8) normalized; many steps later the body faces +x.
		Rigidbody face = Body("face", 8000, 0, 0); face.gameObject.AddComponent<FaceToVelocityDir>(); face.velocity = Vector3.right;
		Engine.Step();
		Near(new Vector3(2, 0, 0), fo.position); Near(new Vector3(100, 0, 0), f.targetPos.position); // closes 0.02 of the gap; the mark stays
		Near(Vector3.forward, orb.transform.forward); Near(new Vector3(0, 0, -2), orb.velocity); // tangent, pushed by 100 × mass
		Assert.InRange(fm.velocity.magnitude, 10f, 20f); Near(fm.velocity.normalized, fm.transform.forward, 1e-4f);
		// Dividing by 10, 30 and 2 checks that each random vector is nonzero and at most that size
		// on every axis for add, jfloat and rot.
		foreach (Vector3 v in new[] { add.velocity / 10, jf.velocity / 30, rot.angularVelocity / 2 })
			Assert.True(v != Vector3.zero && Mathf.Abs(v.x) <= 1 && Mathf.Abs(v.y) <= 1 && Mathf.Abs(v.z) <= 1, v.ToString());
		Assert.True(Quaternion.Angle(Quaternion.identity, rot.rotation) > 0);
		Near(new Vector3(0.2f, 0, 0.8f).normalized, face.transform.forward);
		float far = 0;
		// far keeps the floater's largest distance from its start over all steps, so a single
		// excursion outside the cube is enough to be seen.
		for (int i = 0; i < 24; i++) { Engine.Step(); far = Mathf.Max(far, Vector3.Distance(fl.position, new Vector3(2000, 0, 0))); }
		Near(new Vector3(3005, 0, 0), lin.position, 0.3f); // 0.5 s out at 10 u/s
		Engine.Run(1);
		Near(new Vector3(2995, 0, 0), lin.position, 0.3f); // then 1 s back
		for (int i = 0; i < 400; i++) { Engine.Step(); far = Mathf.Max(far, Vector3.Distance(fl.position, new Vector3(2000, 0, 0))); }
		Assert.InRange(far, 5f, 20.5f); // heads back into the ±10 cube, checked every 0.1 s at up to 30 u/s
		Near(Vector3.right, face.transform.forward);
	}

	[Fact]
	public void W08_PreciseFollowReplaysTheMarkQCountStepsLate() {
		Rigidbody fo = Body("follower", 0, 0, 0);
		Ai_follow f = fo.gameObject.AddComponent<Ai_follow>();
		// With qCount 2, the follower's position and the gun's rotation copy the mark's pose from
		// a queue, so a change made after the first step is not seen right away and appears one
		// step after the short run.
		f.isPreciseFollow = f.isPreciseRotate = true; f.qCount = 2;
		f.targetPos = Node("mark", 0, 0, 0); f.targetRot = f.targetPos; f.objToBeRotated = Node("gun", 0, 0, 0, fo.transform);
		Engine.Step();
		f.targetPos.position = new Vector3(10, 0, 0); f.targetRot.rotation = Quaternion.Euler(0, 90, 0);
		Engine.Run(0.04f);
		Near(Vector3.zero, fo.position); Near(Vector3.forward, f.objToBeRotated.forward);
		Engine.Step();
		Near(new Vector3(10, 0, 0), fo.position); Near(Vector3.right, f.objToBeRotated.forward);
	}

	[Fact]
	public void W08_FreeMove_AboveMaxHeightTurnsDown() {
		// This test takes y 2000 as above the free mover's height limit, and a single step must
		// already give a downward velocity of at least 0.5.
		Rigidbody fm = Body("freeMove", 0, 2000, 0);
		fm.transform.rotation = Quaternion.Euler(-80, 0, 0); // any new heading within 60° still climbs
		fm.gameObject.AddComponent<Ai_freeMove>();
		Engine.Step();
		Assert.True(fm.velocity.y < 0 && fm.velocity.magnitude >= 0.5f);
	}

	[Fact]
	public void W09_EffectsAndCulling() {
		// The object stays inactive while its AudioSource and AudioControl are set up, so
		// activating it applies the volume and pitch ranges and plays the clip exactly once.
		GameObject a = new GameObject("sfx"); a.SetActive(false);
		a.AddComponent<AudioSource>().clip = AudioClip.Create("boom", 100, 1, 100, false, false);
		AudioControl ac = a.AddComponent<AudioControl>();
		ac.volume = new MinMax { min = 0.2f, max = 0.4f }; ac.pitch = new MinMax { min = 1.5f, max = 2 };
		a.SetActive(true);
		Assert.InRange(a.audio.volume, 0.2f, 0.4f); Assert.InRange(a.audio.pitch, 1.5f, 2f); Assert.Equal("boom", AudioSource.played.Single().name);
		// speedFactor 0.3 must show up as the alpha of both trails after one step.
		TrailControl tc = new GameObject("trails").AddComponent<TrailControl>(); tc.speedFactor = 0.3f;
		TronTrail[] tr = new TronTrail[2];
		for (int i = 0; i < 2; i++) { GameObject g = new GameObject("trail"); g.AddComponent<MeshRenderer>().sharedMaterial = new Material(""); tr[i] = g.AddComponent<TronTrail>(); }
		tc.trailL = tr[0]; tc.trailR = tr[1];
		new GameObject("cam").AddComponent<Camera>();
		// The camera sits at the origin facing +z, so front at z 10 is in view and back at z -10
		// is not; isVisible is true while front is in view and false once both are behind.
		MeshRenderer front = Node("front", 0, 0, 10).gameObject.AddComponent<MeshRenderer>();
		CullingChecker cc = new GameObject("cull").AddComponent<CullingChecker>();
		cc.renderers = new Renderer[] { Node("back", 0, 0, -10).gameObject.AddComponent<MeshRenderer>(), front };
		Transform player = Node("player", 0, 0, 0);
		GameObject junk = Node("junk", 0, 0, 200).gameObject; junk.AddComponent<AutoDestroyFarObj>();
		Engine.Step();
		Assert.Equal(0.3f, tr[0].alpha, 4); Assert.Equal(0.3f, tr[1].alpha, 4);
		Assert.True(cc.isVisible); Assert.True(junk);
		front.transform.position = new Vector3(0, 0, -20); player.position = new Vector3(0, 0, -60);
		Engine.Run(0.5f);
		Assert.False(cc.isVisible); Assert.False(junk); // 260 > 250 away, seen at the next 0.5 s check
	}

	/// <summary>
	/// hp decides how a hostile fish reacts (under 10 it flees), and speed 10 is the base that the
	/// flee speed of 15 to 30 is checked against.
	/// </summary>
	static GameObject Fish(FishAi.Type type, float hp) {
		GameObject g = new GameObject("fish");
		Node("body", 0, 0, 0, g.transform).gameObject.AddComponent<Animation>();
		g.AddComponent<Rigidbody>(); g.AddComponent<SphereCollider>();
		Resources.Add(null, g);
		BasicStat st = g.AddComponent<BasicStat>(); st.mass = 1; st.hp = hp; st.speed = 10; st.dex = 50;
		FishAi ai = g.AddComponent<FishAi>(); ai.swimAniName = "swim"; ai.type = type;
		return g;
	}

	[Fact]
	public void F01_Fish_SpawnedUpToTheCountFleeTheSeenPlayerAndDie() {
		Transform player = Node("player", 0, 10, 0); player.tag = "Player";
		ObjSpawner sp = new GameObject("spawner").AddComponent<ObjSpawner>();
		// The spawner is limited to 2 fish; after 3 s exactly two exist, and totalObjCount tracks
		// that number.
		sp.p_objs = new[] { Fish(FishAi.Type.Eatable, 20) }; sp.maxObjCount = 2;
		Engine.Run(3);
		FishAi[] fish = Object.FindObjectsOfType<FishAi>();
		Assert.Equal(2, fish.Length); Assert.Equal(2, sp.totalObjCount);
		// Placed 20 ahead along the fish's own forward, the player is in front of fish[0] and in
		// its sight.
		player.position = fish[0].transform.position + fish[0].transform.forward * 20;
		Engine.Run(0.4f);
		Assert.Equal(FishAi.State.Flee, fish[0].state); Assert.InRange(fish[0].speed, 15f, 30f);
		fish[1].SendMessage("Die");
		// Die stops the body from being simulated, turns its collider into a trigger and stops the
		// swim animation.
		Assert.True(fish[1].rigidbody.isKinematic && fish[1].collider.isTrigger);
		Assert.Equal(0f, fish[1].GetComponentInChildren<Animation>()["swim"].speed);
		Object.Destroy(fish[1].gameObject);
		Engine.Step();
		// Destroying a fish lowers the count after one step, and within a second the spawner fills
		// the empty slot again.
		Assert.Equal(1, sp.totalObjCount);
		Engine.Run(1);
		Assert.Equal(2, sp.totalObjCount); Assert.Equal(2, Object.FindObjectsOfType<FishAi>().Length);
	}

	[Theory]
	[InlineData(FishAi.Type.Hostile, 20, 20, FishAi.State.Chase)]
	[InlineData(FishAi.Type.Hostile, 5, 20, FishAi.State.Flee)] // hp under 10
	[InlineData(FishAi.Type.Uneatable, 20, 20, FishAi.State.FreeMove)]
	[InlineData(FishAi.Type.Eatable, 20, -20, FishAi.State.FreeMove)] // player behind
	public void F01_FishSeeingThePlayer_ActsByType(FishAi.Type type, float hp, float playerAhead, FishAi.State state) {
		Transform player = Node("player", 0, 0, 0);
		player.tag = "Player";
		ObjSpawner sp = new GameObject("spawner").AddComponent<ObjSpawner>();
		sp.p_objs = new[] { Fish(type, hp) };
		sp.maxObjCount = 1;
		Engine.Step();
		FishAi f = Object.FindObjectOfType<FishAi>();
		// The player is placed along the fish's own forward, so the sign of playerAhead alone
		// decides whether it is in front or behind.
		player.position = f.transform.position + f.transform.forward * playerAhead;
		Engine.Run(0.4f);
		Assert.Equal(state, f.state);
		// The "FreeMove" that DamageSender sends after a kill, with the player out of sight.
		player.position = f.transform.position - f.transform.forward * 20;
		// Sent by SendMessage the same way DamageSender sends it; the state must end as FreeMove
		// whatever it was before.
		f.SendMessage("FreeMove");
		Assert.Equal(FishAi.State.FreeMove, f.state);
	}

	/// <summary>
	/// Builds a shark with attack power 15 and a trigger mouth carrying DamageSender, parked 100
	/// above, plus a kinematic prey at z 50 with the given tag and current hp; a Got on each
	/// records their messages.
	/// </summary>
	static Transform Jaws(string tag, float hp, out Got shark, out Got prey) {
		Rigidbody s = Body("shark", 0, 0, 0), p = Body("prey", 0, 0, 50);
		s.gameObject.AddComponent<BasicStat>().attackPower = 15; shark = s.gameObject.AddComponent<Got>();
		Transform mouth = Node("mouth", 0, 100, 0, s.transform);
		mouth.gameObject.AddComponent<SphereCollider>().isTrigger = true; mouth.gameObject.AddComponent<DamageSender>();
		p.isKinematic = true; p.tag = tag; p.gameObject.AddComponent<SphereCollider>();
		p.gameObject.AddComponent<BasicStat>().currentHp = hp; p.gameObject.AddComponent<DamageController>(); prey = p.gameObject.AddComponent<Got>();
		return mouth;
	}
	/// <summary>
	/// One step with the mouth inside the prey and one with it back out, so each call makes a
	/// single enter and exit of the mouth's trigger.
	/// </summary>
	static void Bite(Transform mouth) {
		mouth.position = new Vector3(0, 0, 50); Engine.Step();
		mouth.position = new Vector3(0, 100, 0); Engine.Step();
	}

	[Fact]
	public void F02_Bites_TakeAttackPowerUntilDieIsSentOnce() {
		Got shark, prey;
		Transform mouth = Jaws("Eatable", 20, out shark, out prey);
		BasicStat st = prey.GetComponent<BasicStat>();
		Bite(mouth);
		// The first bite takes 20 down to 5 with attack power 15.
		Assert.Equal(5f, st.currentHp);
		Bite(mouth); // inside the 1 s untouchable window
		Assert.Equal(5f, st.currentHp);
		Engine.Run(1);
		// The third bite takes 5 down to -10 and kills; the fourth, after the window has passed,
		// leaves hp at -10 and no second Die reaches the prey.
		Bite(mouth); Engine.Run(1.2f); Bite(mouth);
		Assert.Equal(-10f, st.currentHp);
		Assert.Equal("Attacked Die", string.Join(" ", prey.m));
		Assert.Equal("Attack Attack Eat prey Eat prey", string.Join(" ", shark.m));
	}

	[Theory]
	[InlineData("Attackable", 10, "Destroy prey")]
	[InlineData("Attackable", 30, "Attack Destroy prey")]
	[InlineData("PlayerHitBox", 30, "Attack FreeMove")]
	public void F02_BiteByTag_TellsTheAttacker(string tag, float hp, string got) {
		Got shark, prey;
		Transform mouth = Jaws(tag, hp, out shark, out prey);
		Bite(mouth); Engine.Run(1.2f); Bite(mouth);
		Assert.Equal(got, string.Join(" ", shark.m));
	}

	[Fact]
	public void F03_Boat_LiftsBelowTheWaterLineAndRightsItself() {
		// The boat stays inactive while its components, mass 3 and a 30° pitch with 45° yaw are
		// set, so BoatAi starts with all of them in place.
		GameObject g = Node("boat", 0, -3, 0).gameObject; g.SetActive(false);
		Rigidbody r = g.AddComponent<Rigidbody>(); g.AddComponent<BasicStat>().mass = 3; g.AddComponent<BoatAi>();
		g.transform.rotation = Quaternion.Euler(30, 45, 0);
		g.SetActive(true);
		Engine.Run(1);
		Assert.True(r.velocity.y > 2 && r.drag == 0.5f && r.angularDrag == 0.1f); // 700 × mass × dt lifts more than gravity
		// The yaw of 45 is kept while the 30° pitch is righted to within 1° of upright.
		Assert.Equal(45f, g.transform.eulerAngles.y, 1);
		Assert.True(Vector3.Angle(Vector3.up, g.transform.up) < 1);
		// Lifted to y 5, above the water line, the next step switches to the lower drag values.
		r.position = new Vector3(0, 5, 0); Engine.Step();
		Assert.True(r.drag == 0.05f && r.angularDrag == 0.02f);
	}
}
