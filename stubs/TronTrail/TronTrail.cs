// Stand-in for TronTrail's trail script: not TronTrail's code.
using UnityEngine;

public class TronTrail : MonoBehaviour
{
	public float alpha
	{
		get { return GetComponent<Renderer>().material.color.a; }
		set { Material m = GetComponent<Renderer>().material; Color c = m.color; c.a = value; m.color = c; }
	}
}
