using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Waves of red AI units one after another: a wave spawns on SpawnManager's red points, and the
/// next comes a pause after the last unit of the previous one is destroyed.
/// </summary>
[RequireComponent (typeof (SpawnManager))]
public class WaveManager : MonoBehaviour {
	[System.Serializable]
	public class Wave {
		public List<string> unitPaths;
	}
	public List<Wave> waves = new List<Wave>();
	public float waveInterval = 5f;

	public IEnumerator IEnum_startWave () {
		SpawnManager spm = GetComponent<SpawnManager>();
		WaitForSeconds wait = new WaitForSeconds(0.5f);
		foreach (Wave w in waves) {
			yield return new WaitForSeconds(waveInterval);
			List<GameObject> units = new List<GameObject>();
			foreach (string path in w.unitPaths) {
				units.Add(spm.SpawnRed(path));
			}
			while (units.Exists(u => u != null)) {
				yield return wait;
			}
		}
	}
}
