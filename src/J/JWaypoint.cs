namespace J {

using UnityEngine;

/// <summary>Marks a waypoint of a JPath.</summary>
public class JWaypoint : MonoBehaviour {
}

}
