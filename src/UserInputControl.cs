using UnityEngine;

/// <summary>
/// Base of the local player's input; Unit.Init enables it on the local player only.
/// </summary>
public class UserInputControl : MonoBehaviour {
}
