using UnityEngine;
using FullInspector;

/// <summary>
/// Data of an item. An Item that no Unit holds is a pickup: the local character touching it gets
/// OnCollideWithItem(s) and the pickup goes.
/// </summary>
public class Item : BaseBehavior<FullSerializerSerializer> {
	public S s = new S();
	[System.Serializable]
	public class S {
		public int lv = 1;
		public string name;
		public int quantity;
	}

	bool isTaken;

	void OnTriggerEnter (Collider col) {
		JCharacter c = col.GetComponentInParent<JCharacter>();
		if (isTaken || !c || !c.isLocalPlayer || GetComponentInParent<Unit>()) return;
		isTaken = true;
		c.SendMessage("OnCollideWithItem", s);
		Destroy(gameObject);
	}
}
