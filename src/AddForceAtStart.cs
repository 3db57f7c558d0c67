/*
 * Sets a random starting velocity, each axis between minus and plus startSpeed.
 */
using UnityEngine;

public class AddForceAtStart : MonoBehaviour {
  public float startSpeed = 10f;


  // Use this for initialization
  void Start () {

    rigidbody.velocity = new Vector3(Random.Range(-1f, 1), Random.Range(-1f, 1), Random.Range(-1f, 1)) * startSpeed;

  }


}
