using UnityEngine;
using System.Collections.Generic;

namespace Wos {
	/// <summary>
	/// Breadth-first search over walkable cross neighbours. finalPath runs from the start node to
	/// the end node, both included, and is empty when the end can't be reached.
	/// </summary>
	public class PathFinder : MonoBehaviour {
		[HideInInspector]
		public List<JNode> finalPath = new List<JNode>();

		public void FindPath(JNode start, JNode end) {
			finalPath.Clear();
			var from = new Dictionary<JNode, JNode>();
			var open = new Queue<JNode>();
			from[start] = null;
			open.Enqueue(start);
			while(open.Count > 0) {
				JNode node = open.Dequeue();
				if(node == end) {
					for(; node != null; node = from[node]) finalPath.Insert(0, node);
					return;
				}
				foreach(var next in node.adjacents_cross) {
					if(next.isWalkable && !from.ContainsKey(next)) {
						from[next] = node;
						open.Enqueue(next);
					}
				}
			}
		}
	}
}
