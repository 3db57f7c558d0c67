using UnityEngine;

namespace J {
	/// <summary>Marks a waypoint of a JPath.</summary>
	public class JWaypoint : MonoBehaviour {
	}
}
