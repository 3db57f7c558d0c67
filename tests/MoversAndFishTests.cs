using System.Collections.Generic;
using System.Linq;
using J;
using UnityEngine;
using Xunit;

public class MoversAndFishTests {
	public MoversAndFishTests() { Engine.Reset(); Random.seed = 7; }

	// A script of the attacker's or the victim's root that answers the bite messages.
	class Got : MonoBehaviour {
		public List<string> m = new List<string>();
		void Attack() { m.Add("Attack"); }
		void Attacked() { m.Add("Attacked"); }
		void Die() { m.Add("Die"); }
		void FreeMove() { m.Add("FreeMove"); }
		void Eat(GameObject g) { m.Add("Eat " + g.name); }
		void DestroySomething(GameObject g) { m.Add("Destroy " + g.name); }
	}

	static Transform Node(string n, float x, float y, float z, Transform parent = null) {
		Transform t = new GameObject(n).transform;
		t.parent = parent; t.position = new Vector3(x, y, z);
		return t;
	}
	static Rigidbody Body(string n, float x, float y, float z) {
		Rigidbody r = Node(n, x, y, z).gameObject.AddComponent<Rigidbody>();
		r.useGravity = false; return r;
	}
	static void Near(Vector3 e, Vector3 a, float tol = 0.01f) { Assert.True((e - a).magnitude < tol, e + " != " + a); }
	static float Yaw(Transform t) { return t.forward.x / t.forward.z; }

	[Fact]
	public void W06_Aiming_LeadsTheDetectedTargetUntilStopped() {
		Rigidbody ship = Body("ship", 0, 0, 0);
		Transform det = Node("det", 0, 0, 0, ship.transform);
		det.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		Detector d = det.gameObject.AddComponent<Detector>();
		d.detectingRadius = 2000; d.detectedObjs = new List<GameObject>(); d.actions_enemyDetected = new UnityEngine.Events.UnityEvent(); d.Init("blue");
		Wos.AI_aim aim = Node("aim", 0, 0, 0, ship.transform).gameObject.AddComponent<Wos.AI_aim>();
		aim.detector = d;
		Ai_turret tur = ship.gameObject.AddComponent<Ai_turret>();
		tur.rootRotateY = Node("y", 0, 5, 0, ship.transform); tur.rootRoteteX = Node("x", 0, -10, 0, ship.transform);
		d.actions_enemyDetected.AddListener(aim.StartLookAt); d.actions_enemyDetected.AddListener(tur.StartLookAt);
		AI_lookAt look = Node("look", 0, 0, -50).gameObject.AddComponent<AI_lookAt>();
		look.transform.rotation = Quaternion.Euler(0, 90, 0); look.axis = Vector3.forward; look.target = Node("pt", 0, 0, 0);
		Rigidbody t = Body("target", 0, 0, 1000);
		t.gameObject.layer = 9; t.gameObject.AddComponent<SphereCollider>(); t.velocity = new Vector3(50, 0, 0);
		Engine.Step();
		// target at x 1: the aim leads 50*1000*0.0012 = 60 units, the turret 50*1000*0.0008*0.5 = 20
		Assert.InRange(Yaw(aim.transform), 0.0605f, 0.0615f);
		Assert.InRange(Yaw(tur.rootRotateY), 0.0205f, 0.0215f);
		Assert.Equal(0f, tur.rootRotateY.forward.y, 4);
		Assert.InRange(tur.rootRoteteX.forward.y, 0.009f, 0.011f);
		Near(new Vector3(0.1f, 0, -50), look.target.position);
		look.target.position = new Vector3(0, 10, -40);
		Engine.Run(1);
		Assert.InRange(Yaw(aim.transform), 0.1105f, 0.1115f);
		Near(new Vector3(0, 1, 1).normalized, look.transform.forward);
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
		Ai_spaceShip_freeFlight ff = free.gameObject.AddComponent<Ai_spaceShip_freeFlight>(); ff.layerMask = 1 << 3;
		Transform rock = Node("rock", 5053, 0, 300); rock.gameObject.layer = 3; rock.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 30;
		ff.Start_freeFlight();
		Rigidbody hunter = Body("hunter", 0, 5000, 0);
		Transform foe = hunter.gameObject.AddComponent<JSpaceshipAi>().target = Node("foe", 300, 5000, 1000);
		Rigidbody legs = Body("legs", 0, -5000, 0);
		Wos.AI_8legs l8 = legs.gameObject.AddComponent<Wos.AI_8legs>();
		l8.core = Node("core", 0, -5000, 0, legs.transform); l8.shell = Node("shell", 0, -5000, 0, legs.transform);
		Engine.Run(1);
		Near(new Vector3(0, 0, 50), dog.velocity, 0.1f); // pull 5 × speedFactor scaled by mass: 50 u/s² at mass 4
		System.Console.WriteLine("ANG "+Vector3.Angle(hunter.transform.forward, foe.position - hunter.position)+" "+hunter.position+hunter.transform.forward);
		Assert.True(Vector3.Angle(hunter.transform.forward, foe.position - hunter.position) < 3);
		Assert.Equal(100f, l8.core.localEulerAngles.y, 2); Assert.Equal(210f, l8.shell.localEulerAngles.y, 2);
		Assert.True(Mathf.Abs(legs.position.z) < 1e-3f && (legs.position - new Vector3(0, -5000, 0)).magnitude > 50);
		Engine.Run(4.5f);
		// the right probe hit the rock 5 times (-50°), applied once wandering starts at 5 s
		Assert.Equal(100f, free.velocity.magnitude, 2); Assert.True(free.transform.forward.x < -0.5f);
	}

	[Fact]
	public void W07_DogFight_AboveHeightLimitDivesAndClimbsOffTheGround() {
		Rigidbody dog = Body("dog", 0, 3000, 0);
		dog.transform.rotation = Quaternion.Euler(-45, 0, 0);
		Ai_dogFight df = dog.gameObject.AddComponent<Ai_dogFight>();
		df.target = Node("up", 0, 9000, 100); df.followObj = Node("cam", 0, 0, 0);
		Engine.Run(1);
		Assert.True(dog.velocity.y < -1 && dog.transform.forward.y < 0); // no pull toward the target above
		Rigidbody low = Body("low", 0, 3, 0);
		low.transform.rotation = Quaternion.Euler(45, 0, 0); low.velocity = new Vector3(0, -50, 50); low.gameObject.AddComponent<SphereCollider>();
		df = low.gameObject.AddComponent<Ai_dogFight>(); df.target = Node("far", 0, 3, 5000); df.followObj = Node("cam2", 0, 0, 0);
		Node("ground", 0, -5, 0).gameObject.AddComponent<BoxCollider>().size = new Vector3(100, 10, 100);
		Engine.Run(0.3f);
		Near(Vector3.up, low.transform.forward); // the reflected heading keeps only its vertical part
		Assert.True(low.velocity.y > 10);
	}

	[Fact]
	public void W07_Patrol_NearestWaypointFirstThenWrapsToTheStart() {
		JPath path = Node("path", 0, 0, 0).gameObject.AddComponent<JPath>();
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
}
