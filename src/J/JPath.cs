namespace J {

using UnityEngine;
using System.Collections.Generic;

/// <summary>A path of waypoints, in order.</summary>
public class JPath : MonoBehaviour {
	public List<JWaypoint> wps = new List<JWaypoint>();
}

}
