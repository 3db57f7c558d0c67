using System.Collections.Generic;
using UnityEngine;

namespace J {
	/// <summary>A path of waypoints, in order.</summary>
	public class JPath : MonoBehaviour {
		public List<JWaypoint> wps = new List<JWaypoint>();
	}
}
