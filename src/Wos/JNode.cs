using UnityEngine;
using System.Collections.Generic;

namespace Wos {
	/// <summary>
	/// Grid node of a lobby tile. Tiles lie on the XZ plane, tileSize apart.
	/// </summary>
	public class JNode : MonoBehaviour {
		public float tileSize = 1;
		public bool isWalkable;
		[HideInInspector]
		public List<JNode> adjacents_cross = new List<JNode>();

		public Vector2 tileCordinate {
			get { return new Vector2(Mathf.Round(transform.position.x / tileSize), Mathf.Round(transform.position.z / tileSize)); }
		}

		void Start() {
			foreach(var node in FindObjectsOfType<JNode>()) {
				if((node.tileCordinate - tileCordinate).sqrMagnitude == 1) adjacents_cross.Add(node);
			}
		}
	}
}
