using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses inactive instances of a prefab instead of instantiating new ones.
/// </summary>
public class PoolManager : MonoBehaviour {
	public static PoolManager ins;
	Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

	void Awake() {
		ins = this;
	}

	/// <summary>An inactive instance of prefab, else a new one, placed at pos and rot, active.</summary>
	public GameObject GetObjectFromPool(GameObject prefab, Vector3 pos, Quaternion rot) {
		List<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool)) pools[prefab] = pool = new List<GameObject>();
		pool.RemoveAll(x => !x);
		GameObject go = pool.Find(x => !x.activeSelf);
		if (go) {
			go.transform.position = pos;
			go.transform.rotation = rot;
			go.SetActive(true);
		} else {
			go = Instantiate(prefab, pos, rot) as GameObject;
			pool.Add(go);
		}
		return go;
	}
}
