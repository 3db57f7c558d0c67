using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wos;
using Xunit;

public class WosWeaponTests {
	J.Detector det;
	AudioClip clip = AudioClip.Create("fire", 100, 1, 1000, false, false);
	public WosWeaponTests() {
		Engine.Reset();
		Scenes.Base();
		new GameObject("pool", typeof(PoolManager));
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom("x");
		Engine.Step();
	}

	static GameObject Child(string n, Component parent, params System.Type[] c) {
		GameObject go = new GameObject(n, c);
		go.transform.parent = parent.transform;
		return go;
	}

	static GameObject Prefab<T>() where T : Component {
		GameObject p = new GameObject("shot", typeof(T));
		Resources.Add(null, p);
		return p;
	}

	// an AI ship holding weapon "gun" and a detector; Arm inits it as enemies are inited
	T Ship<T>() where T : Weapon {
		GameObject ship = new GameObject("ship", typeof(PhotonView), typeof(SpaceShip), typeof(AI), typeof(UserInputControl), typeof(NetControl), typeof(J.Destroyable));
		ship.GetComponent<Unit>().s = new Unit.S();
		det = Child("det", ship.transform, typeof(SphereCollider), typeof(J.Detector)).GetComponent<J.Detector>();
		det.detectedObjs = new List<GameObject>();
		return Child("gun", ship.transform, typeof(AudioSource), typeof(T)).GetComponent<T>();
	}

	static void Arm(Weapon w) { w.GetComponentInParent<Unit>().Init("red", false, true, false); }

	static J.Detectable Target(Vector3 at) {
		GameObject go = new GameObject("target", typeof(PhotonView), typeof(Unit), typeof(J.Detectable));
		go.transform.position = at;
		return go.GetComponent<J.Detectable>();
	}

	static int Homing(JMissile[] ms, Component t) {
		return ms.Count(m => Vector3.Angle(m.transform.forward, t.transform.position - m.transform.position) < 5);
	}

	MissileLauncher Launcher(bool auto, int ammo) {
		MissileLauncher ml = Ship<MissileLauncher>();
		ml.isAutoFire = auto;
		ml.pow = 1;
		ml.shotQuantity = ammo;
		ml.shotInterval = 0.05f;
		ml.p_missile = Prefab<JMissile>();
		ml.fireRoot = Child("root", ml).transform;
		ml.detector = det;
		ml.audio.clip = clip;
		return ml;
	}

	[Fact]
	public void W04_MissileLauncher_ManualFireSpreadsOverLockedTargets() {
		MissileLauncher ml = Launcher(false, 20);
		ml.s.lv = 3;
		ml.detectTime_forLockOn = 2;
		Arm(ml);
		Assert.Equal(1.4f, ml.pow, 4);
		Assert.Equal(22, ml.shotQuantity);
		Assert.Equal("Power : 1.4\nShot a Round : 12\nCapacity : 22", ml.GetDescription());

		J.Detectable[] ts = new[] { Vector3.right, -Vector3.right, Vector3.up, -Vector3.up, Vector3.forward }.Select(d => Target(d * 3000)).ToArray();
		Engine.Step();
		foreach (J.Detectable t in ts) t.isLockedOn = t.isOnLockOn = true;
		det.lockedOnObjs.AddRange(ts);
		ml.StartFire();
		Engine.Run(1.2f);
		JMissile[] ms = Object.FindObjectsOfType<JMissile>();
		Assert.Equal(12, ms.Length);
		Assert.Equal(12, AudioSource.played.Count);
		Assert.Equal(new[] { 3, 3, 3, 3, 0 }, ts.Select(t => Homing(ms, t)));
		Assert.Equal(10, ml.shotQuantity);
		Assert.Equal(new[] { ts[4] }, det.lockedOnObjs);
		Assert.False(ts[0].isLockedOn || ts[0].isOnLockOn);
		Assert.True(ts[4].isLockedOn);
		Assert.Equal(2, det.detectTime_forLockOn);
		Assert.DoesNotContain(Debug.logs, l => l.Contains("Exception"));
	}

	[Theory]
	[InlineData(0, 20, 0, 0)]
	[InlineData(2, 0, 0, 2)]
	[InlineData(2, 4, 4, 1)]
	public void W04_ManualFire_NeedsLockAndAmmo_StopsWhenAmmoEnds(int locked, int ammo, int missiles, int leftLocked) {
		MissileLauncher ml = Launcher(false, ammo);
		Arm(ml);
		det.lockedOnObjs.AddRange(Enumerable.Range(0, locked).Select(i => Target(Vector3.forward * 3000)));
		Engine.Step();
		ml.StartFire();
		Engine.Run(1);
		Assert.Equal(missiles, Object.FindObjectsOfType<JMissile>().Length);
		Assert.Equal(leftLocked, det.lockedOnObjs.Count);
	}

	[Fact]
	public void W04_AutoFire_VolleyAtDetectedObject_PausesWhileNothingDetected() {
		MissileLauncher ml = Launcher(true, 20);
		Arm(ml);
		J.Detectable t = Target(Vector3.up * 3000);
		det.detectedObjs.Add(t.gameObject);
		Engine.Step();
		ml.StartFire();
		Engine.Run(1);
		JMissile[] ms = Object.FindObjectsOfType<JMissile>();
		Assert.Equal(3, ms.Length);
		Assert.Equal(3, Homing(ms, t));
		det.detectedObjs.Clear();
		Engine.Run(6);
		Assert.Empty(Object.FindObjectsOfType<JMissile>());
		det.detectedObjs.Add(t.gameObject);
		Engine.Run(5);
		Assert.Equal(3, Object.FindObjectsOfType<JMissile>().Length);
	}

	Vulcan Gun(int lv) {
		Vulcan v = Ship<Vulcan>();
		v.s.lv = lv;
		v.pow = 1;
		v.shotInterval = 0.1f;
		v.aClip_fire = clip;
		v.detector = det;
		v.p_bulletValcan = Prefab<Bullet>();
		v.root_fire = Child("root", v).transform;
		v.ptc_vulcanFire = Child("fx", v, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		v.halo_forVulcan = Child("halo", v);
		Arm(v);
		return v;
	}

	[Fact]
	public void W05_Vulcan_FiresWhileOwnerDetectsThenStops() {
		Vulcan v = Gun(3);
		Assert.Equal(1.4f, v.pow, 4);
		Assert.Equal(0.099f, v.shotInterval, 5);
		Assert.Equal("Power : 1.4\nShot a Min : 606", v.GetDescription());
		Assert.Equal(0, v.ptc_vulcanFire.emissionRate);
		det.detectedObjs.Add(Target(Vector3.up * 3000).gameObject);
		Engine.Step();
		v.StartFire();
		Engine.Run(1);
		Assert.InRange(AudioSource.played.Count, 7, 8);
		Assert.Equal(50, v.ptc_vulcanFire.emissionRate);
		Assert.InRange(Object.FindObjectsOfType<Bullet>().Length, 7, 8);
		det.detectedObjs.Clear();
		Engine.Run(0.3f);
		int n = AudioSource.played.Count;
		Assert.Equal(0, v.ptc_vulcanFire.emissionRate);
		Assert.False(v.halo_forVulcan.activeSelf);
		Engine.Run(1);
		Assert.Equal(n, AudioSource.played.Count);
		Assert.DoesNotContain(Debug.logs, l => l.Contains("Exception"));
	}

	[Fact]
	public void W05_Vulcan_RoundPauseAndIntervalFloor() {
		Vulcan v = Gun(200);
		Assert.Equal(0.05f, v.shotInterval, 5);
		Assert.Equal("Power : 40.8\nShot a Min : 1,200", v.GetDescription());
		v.shotsPerRound = 3;
		v.delayBetweenRound = 1;
		det.detectedObjs.Add(Target(Vector3.up * 3000).gameObject);
		Engine.Step();
		v.StartFire();
		Engine.Run(1);
		Assert.Equal(3, AudioSource.played.Count);
		Engine.Run(0.4f);
		Assert.Equal(5, AudioSource.played.Count);
	}

	[Fact]
	public void W05_RemoteCopy_FiresUntilOwnersStopFire() {
		Vulcan v = Gun(1);
		Engine.Step();
		v.pView.ownerId = PhotonNetwork.room.AddPlayer("owner").ID;
		v.pView.RPC("StartFire", PhotonTargets.All, "gun");
		Engine.Run(1);
		Assert.InRange(AudioSource.played.Count, 7, 8);
		v.pView.RPC("StopFire", PhotonTargets.All, "gun");
		int n = AudioSource.played.Count;
		Engine.Run(1);
		Assert.Equal(n, AudioSource.played.Count);
		Assert.Equal(0, v.ptc_vulcanFire.emissionRate);
	}
}
