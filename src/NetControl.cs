using UnityEngine;

/// <summary>
/// Base of the network sync of a unit; Unit.Init tells it whether the view is this client's.
/// </summary>
public class NetControl : MonoBehaviour {
	protected virtual void Awake () {
	}

	public virtual void Init (bool isMine) {
	}
}
