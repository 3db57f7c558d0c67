/*
 * Launches the body with a random velocity, each axis up to initSpeed either way.
 */
using J;
using UnityEngine;
using FullInspector;

public class JFloatingObj : MonoBehaviour {

	public float initSpeed = 30;

	void Start () {
		rigidbody.velocity = new Vector3(Random.Range(-1f,1), Random.Range(-1f,1), Random.Range(-1f,1)) * initSpeed;
	}
}
