namespace J {

using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// Starts the stage's events: each caster is hooked into its Detectables, which are marked on the HUD.
/// </summary>
public class EventManager : MonoBehaviour {
	public void StartMonitorEvent () {
		foreach (EventCaster_onDestroyed c in FindObjectsOfType<EventCaster_onDestroyed>()) {
			foreach (Detectable d in c.detectables) {
				if (d.eventCasters == null) d.eventCasters = new List<EventCaster_onDestroyed>();
				d.eventCasters.Add(c);
				d.InitByEventCaster();
			}
		}
	}
}

/// <summary>
/// Runs its actions once all its Detectables are destroyed.
/// </summary>
public class EventCaster_onDestroyed : MonoBehaviour {
	public List<Detectable> detectables = new List<Detectable>();
	public UnityEvent actions = new UnityEvent();

	public void OnDestroyDetectabe (Detectable d) {
		if (detectables.Remove(d) && detectables.Count == 0) {
			actions.Invoke();
		}
	}
}

}
