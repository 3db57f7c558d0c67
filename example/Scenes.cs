// The host's part: the scene objects a Unity project keeps in its scenes (managers, UI), built in code
// for the start and the tests. No scene files are written.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Scenes {
	/// <summary>App and User, which survive scene loads; made once.</summary>
	public static User Base() {
		if (!App.ins) {
			GameObject go = new GameObject("App");
			go.AddComponent<App>();
			go.AddComponent<User>();
		}
		return User.ins;
	}

	/// <summary>The message UI (JUi) and the popups (JPopup) of a scene, with their labels.</summary>
	public static JPopup Ui() {
		Base();
		GameObject ui = new GameObject("UI");
		Fill(ui.AddComponent<JUi>(), ui.transform);
		JPopup popup = ui.AddComponent<JPopup>();
		popup.r = new JPopup.R();
		Fill(popup.r, ui.transform);
		return popup;
	}

	/// <summary>The match HUD.</summary>
	public static GameUiManager Hud() {
		GameObject hud = new GameObject("Hud");
		GameUiManager um = hud.AddComponent<GameUiManager>();
		Fill(um.r, hud.transform);
		return um;
	}

	// The CS lobby scene: UI and LobbyManager with two maps of the single match scene, 30 s each.
	public static CS.LobbyManager Lobby() {
		Ui();
		new GameObject("OnlineAppData").AddComponent<OnlineAppDataManager>();
		GameObject go = new GameObject("LobbyManager");
		CS.LobbyManager lm = go.AddComponent<CS.LobbyManager>();
		lm.titleSceneName = "CS_1_title";
		lm.stages = new List<Stage>();
		foreach (string map in new[] { "Desert", "Snow" })
			lm.stages.Add(new Stage { mapName = map, timeLimit = 30, s1 = new Stage.S1 { sceneName = "CS_3_single", roundDuration = 300, maxPlayers = 8 } });
		Fill(lm, go.transform);
		Fill(lm.popup_roomList, lm.popup_roomList.transform);
		return lm;
	}

	// The single match scene: HUD, UI, spawn points (blue at z -20, red at z 20 and 25), two red units kept spawned, one wave of two.
	public static SingleGameManager SingleMatch() {
		Hud();
		Ui();
		new GameObject("PoolManager").AddComponent<PoolManager>();
		GameObject go = new GameObject("GameManager");
		go.AddComponent<ScoreManager>();
		SpawnManager spm = go.AddComponent<SpawnManager>();
		spm.blueSpawns = new List<Transform> { Point("blueSpawn", -20) };
		spm.redSpawns = new List<Transform> { Point("redSpawn0", 20), Point("redSpawn1", 25) };
		spm.redUnitPaths = new List<string> { "CS/Units/red", "CS/Units/red" };
		go.AddComponent<WaveManager>().waves.Add(new WaveManager.Wave { unitPaths = new List<string> { "CS/Units/red", "CS/Units/red" } });
		return go.AddComponent<SingleGameManager>();
	}

	static Transform Point(string name, float z) {
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(0, 0, z);
		return go.transform;
	}

	// Registers the player's unit prefab (under User's units[0].path, given one) and the red AI unit "CS/Units/red".
	public static void UnitPrefabs() {
		User u = Base();
		if (u.s.units.Count == 0) u.s.units.Add(new Unit.S { path = "CS/Units/player" });
		UnitPrefab(u.s.units[0].path, 100);
		UnitPrefab("CS/Units/red", 50);
	}

	// The smallest unit: Unit and Destroyable (with what they require) and the AI, input and net parts Unit.Init switches.
	public static GameObject UnitPrefab(string path, float hp) {
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		Resources.Add(path, go);
		go.AddComponent<AI>();
		go.AddComponent<UserInputControl>();
		go.AddComponent<NetControl>();
		J.Destroyable d = go.AddComponent<J.Destroyable>();
		d.hp = hp;
		d.p_explosionMedium = new GameObject("explosion");
		Resources.Add(null, d.p_explosionMedium);
		go.GetComponent<Unit>().s = new Unit.S { lv = 1 };
		return go;
	}

	/// <summary>Gives every empty reference field of r (labels, sliders, popups, objects, arrays of them) an object of its own under parent.</summary>
	public static void Fill(object r, Transform parent) {
		foreach (FieldInfo f in r.GetType().GetFields()) {
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) continue;
			if (f.FieldType.IsArray) {
				Array a = Array.CreateInstance(t, 5);
				for (int i = 0; i < a.Length; i++) a.SetValue(Make(t, f.Name + i, parent), i);
				f.SetValue(r, a);
			} else if (!(f.GetValue(r) as UnityEngine.Object)) {
				f.SetValue(r, Make(t, f.Name, parent));
			}
		}
	}

	static object Make(Type t, string name, Transform parent) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		if (t == typeof(GameObject)) {
			go.SetActive(false);
			return go;
		}
		if (t == typeof(Transform)) return go.transform;
		Component c = go.AddComponent(t);
		if (c is Popup) go.SetActive(false);
		return c;
	}
}
