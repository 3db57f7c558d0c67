/*
 * Builds AI ships that carry a MissileLauncher or Vulcan weapon inside an offline Photon room,
 * then drives simulated time with Step and Run to check shot counts, homing, lock-on bookkeeping,
 * particle state and description text. The constructor resets the engine before each test, and
 * Dispose checks the log afterwards. Ship stores its detector in the shared det field, which Fire,
 * Launcher and Gun then use, so each test builds exactly one ship before firing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wos;
using Xunit;
using static UnityEngine.Engine;
using static Xunit.Assert;

public class WosWeaponTests : System.IDisposable {
	J.Detector det;
	AudioClip clip = AudioClip.Create("fire", 100, 1, 1000, false, false);
	public WosWeaponTests() {
		Reset(); Scenes.Base();
		new GameObject("pool", typeof(PoolManager));
		PhotonNetwork.offlineMode = true; PhotonNetwork.CreateRoom("x"); Step();
	}
	/// <summary>
	/// Runs after every test and fails it if any log line starts with Exception or Error, even when
	/// every assertion passed.
	/// </summary>
	public void Dispose() { DoesNotContain(Debug.logs, l => l.StartsWith("Exception") || l.StartsWith("Error")); }

	/// <summary>
	/// Used as the shot count, because the launcher's audio.clip and the Vulcan's aClip_fire are
	/// both set to the shared clip.
	/// </summary>
	static int Played => AudioSource.played.Count;
	static int Live<T>() where T : Object => Object.FindObjectsOfType<T>().Length;

	static GameObject Child(string n, Component pa, params System.Type[] c) {
		var go = new GameObject(n, c);
		go.transform.parent = pa.transform;
		return go;
	}

	static GameObject Prefab<T>() where T : Component {
		var p = new GameObject("shot", typeof(T));
		Resources.Add(null, p);
		return p;
	}

	// an AI ship holding weapon "gun" and a detector, inited as enemies are
	T Ship<T>(int lv) where T : Weapon {
		var ship = new GameObject("ship", typeof(PhotonView), typeof(SpaceShip), typeof(AI), typeof(UserInputControl), typeof(NetControl), typeof(J.Destroyable));
		ship.GetComponent<Unit>().s = new Unit.S();
		// Replaces det, so a second Ship call in the same test would leave the earlier weapon's
		// detector unreachable from Fire.
		det = Child("det", ship.transform, typeof(SphereCollider), typeof(J.Detector)).GetComponent<J.Detector>();
		det.detectedObjs = new List<GameObject>();
		var w = Child("gun", ship.transform, typeof(AudioSource), typeof(T)).GetComponent<T>();
		// pow is set to 1 here, yet the tests expect 1.4 at level 3 after Arm, so Init must derive
		// the final power from the level.
		w.s.lv = lv; w.pow = 1;
		return w;
	}

	/// <summary>
	/// Called last in Launcher and Gun, after every prefab, root and detector field on the weapon
	/// is set.
	/// </summary>
	static void Arm(Weapon w) => w.GetComponentInParent<Unit>().Init("red", false, true, false);

	static J.Detectable Target(Vector3 at) {
		var go = new GameObject("target", typeof(PhotonView), typeof(Unit), typeof(J.Detectable));
		go.transform.position = at;
		return go.GetComponent<J.Detectable>();
	}

	J.Detectable Fire(Weapon w) {
		// The target sits 3000 units straight up, so Homing can pick out missiles aimed at it by
		// angle alone.
		var t = Target(Vector3.up * 3000);
		det.detectedObjs.Add(t.gameObject);
		Step(); w.StartFire(); Run(1);
		return t;
	}

	/// <summary>
	/// For example, a missile at the origin facing up makes a 0° angle with a target at up*3000 and
	/// is counted; only angles under 5° count.
	/// </summary>
	static int Homing(JMissile[] ms, Component t) => ms.Count(m => Vector3.Angle(m.transform.forward, t.transform.position - m.transform.position) < 5);

	MissileLauncher Launcher(bool auto, int ammo, int lv = 1) {
		var ml = Ship<MissileLauncher>(lv);
		ml.isAutoFire = auto; ml.shotQuantity = ammo; ml.shotInterval = 0.05f; ml.detectTime_forLockOn = 2;
		ml.p_missile = Prefab<JMissile>();
		ml.fireRoot = Child("root", ml).transform;
		ml.detector = det;
		ml.audio.clip = clip;
		Arm(ml);
		return ml;
	}

	[Fact]
	public void W04_MissileLauncher_ManualFireSpreadsOverLockedTargets() {
		var ml = Launcher(false, 20, 3);
		Equal(1.4f, ml.pow, 4);
		Equal("Power : 1.4\nShot a Round : 12\nCapacity : 22", ml.GetDescription());
		var ts = new[] { Vector3.right, -Vector3.right, Vector3.up, Vector3.down, Vector3.forward }.Select(d => Target(d * 3000)).ToArray();
		Step();
		foreach (var t in ts) t.isLockedOn = t.isOnLockOn = true;
		det.lockedOnObjs.AddRange(ts);
		ml.StartFire(); Run(1.2f);
		var ms = Object.FindObjectsOfType<JMissile>();
		// Twelve missiles matches the "Shot a Round : 12" line of the level-3 description, and
		// each missile plays the clip once.
		Equal((12, 12, 10), (ms.Length, Played, ml.shotQuantity));
		// The twelve missiles are spread three per target over the first four locks, while the
		// fifth target gets none and stays in lockedOnObjs.
		Equal(new[] { 3, 3, 3, 3, 0 }, ts.Select(t => Homing(ms, t)));
		Equal(new[] { ts[4] }, det.lockedOnObjs);
		True(!ts[0].isLockedOn && !ts[0].isOnLockOn && ts[4].isLockedOn);
		Equal(2, det.detectTime_forLockOn);
	}

	[Theory]
	[InlineData(0, 20, 0, 0)]
	[InlineData(2, 0, 0, 2)]
	[InlineData(2, 4, 4, 1)]
	public void W04_ManualFire_NeedsLockAndAmmo_StopsWhenAmmoEnds(int locked, int ammo, int missiles, int leftLocked) {
		var ml = Launcher(false, ammo);
		det.lockedOnObjs.AddRange(Enumerable.Range(0, locked).Select(i => Target(Vector3.forward * 3000)));
		Step(); ml.StartFire(); Run(1);
		Equal((missiles, leftLocked), (Live<JMissile>(), det.lockedOnObjs.Count));
	}

	[Fact]
	public void W04_AutoFire_VolleyAtDetectedObject_PausesWhileNothingDetected() {
		var t = Fire(Launcher(true, 20));
		var ms = Object.FindObjectsOfType<JMissile>();
		Equal((3, 3), (ms.Length, Homing(ms, t)));
		// Six seconds is enough for the first volley to leave no live missiles, and no new volley
		// starts while the detector list is empty.
		det.detectedObjs.Clear(); Run(6);
		Equal(0, Live<JMissile>());
		det.detectedObjs.Add(t.gameObject); Run(5);
		Equal(3, Live<JMissile>());
	}

	Vulcan Gun(int lv) {
		var v = Ship<Vulcan>(lv);
		v.shotInterval = 0.1f; v.aClip_fire = clip; v.detector = det;
		v.p_bulletValcan = Prefab<Bullet>();
		v.root_fire = Child("root", v).transform;
		v.ptc_vulcanFire = Child("fx", v, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		v.halo_forVulcan = Child("halo", v);
		Arm(v);
		return v;
	}

	[Fact]
	public void W05_Vulcan_FiresWhileOwnerDetectsThenStops() {
		var v = Gun(3);
		Equal(1.4f, v.pow, 4);
		Equal("Power : 1.4\nShot a Min : 606", v.GetDescription());
		Equal(0, v.ptc_vulcanFire.emissionRate);
		Fire(v);
		// A 0.1 s interval over one second of simulated time gives 7 or 8 shots, depending on
		// frame boundaries.
		InRange(Played, 7, 8);
		InRange(Live<Bullet>(), 7, 8);
		Equal(50, v.ptc_vulcanFire.emissionRate);
		det.detectedObjs.Clear(); Run(0.3f);
		int n = Played;
		True(v.ptc_vulcanFire.emissionRate == 0 && !v.halo_forVulcan.activeSelf);
		Run(1); Equal(n, Played);
	}

	[Fact]
	public void W05_Vulcan_RoundPauseAndIntervalFloor() {
		var v = Gun(200);
		Equal("Power : 40.8\nShot a Min : 1,200", v.GetDescription());
		v.shotsPerRound = 3; v.delayBetweenRound = 1;
		Fire(v); Equal(3, Played);
		Run(0.4f); Equal(5, Played);
	}

	[Fact]
	public void W05_RemoteCopy_FiresUntilOwnersStopFire() {
		var v = Gun(1);
		Step();
		// Assigning the view to another player makes this weapon a remote copy, so firing has to
		// come from the named RPCs.
		v.pView.ownerId = PhotonNetwork.room.AddPlayer("owner").ID;
		v.pView.RPC("StartFire", PhotonTargets.All, "gun");
		Run(1); InRange(Played, 7, 8);
		v.pView.RPC("StopFire", PhotonTargets.All, "gun");
		int n = Played;
		Run(1); Equal((n, 0f), (Played, v.ptc_vulcanFire.emissionRate));
	}
}
