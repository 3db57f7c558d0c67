using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Team spawn points, and the stage's red AI units kept spawned: one that is destroyed comes back
/// on a red spawn point at the next check. They are scene objects: no player owns them, the
/// master client runs them.
/// </summary>
public class SpawnManager : MonoBehaviour {
	public List<Transform> blueSpawns;
	public List<Transform> redSpawns;
	public List<string> redUnitPaths = new List<string>(); // Resources paths of the stage's red AI units
	public float checkInterval = 5f;

	public IEnumerator IEnum_doSpawn () {
		GameObject[] ins = new GameObject[redUnitPaths.Count];
		WaitForSeconds wait = new WaitForSeconds(checkInterval);
		while (true) {
			for (int i = 0; i < ins.Length; i++) {
				if (!ins[i]) ins[i] = SpawnRed(redUnitPaths[i]);
			}
			yield return wait;
		}
	}

	public GameObject SpawnRed (string path) {
		Transform sp = redSpawns[Random.Range(0, redSpawns.Count)];
		GameObject obj = PhotonNetwork.InstantiateSceneObject(path, sp.position, sp.rotation, 0, null);
		obj.GetComponent<Unit>().Init("red", false, true, true);
		return obj;
	}
}
