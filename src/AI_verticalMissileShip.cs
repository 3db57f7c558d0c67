using J;
using UnityEngine;
using FullInspector;

public class AI_verticalMissileShip : MonoBehaviour {



	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
