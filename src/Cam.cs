using UnityEngine;

/// <summary>Marks the game camera.</summary>
public class Cam : MonoBehaviour {
}
