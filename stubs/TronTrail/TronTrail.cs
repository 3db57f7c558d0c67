// Stand-in for the TronTrail trail script: not its code.
using UnityEngine;

public class TronTrail : MonoBehaviour
{
	public float alpha
	{
		get { return GetComponent<Renderer>().material.color.a; }
		set { Material m = GetComponent<Renderer>().material; Color c = m.color; c.a = value; m.color = c; }
	}
}
