// The host's part: the scene objects a Unity project keeps in its scenes (managers, UI), built in code
// for the start and the tests. No scene files are written.
using System;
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
