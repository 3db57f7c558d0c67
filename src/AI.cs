using UnityEngine;

/// <summary>
/// Base of the AI brains; Unit.Init enables it on AI units only.
/// </summary>
public class AI : MonoBehaviour {
}
