// Stand-in for the A* Pathfinding Project's paths on an open flat graph: not the A* Pathfinding Project's code.
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;
	public Vector2 size = new Vector2(1000f, 1000f); // stand-in: x and z extent of the open flat graph

	void Awake() { active = this; }

	public static void StartPath(Path p)
	{
		if (active == null) { Debug.LogError("There is no AstarPath object in the scene"); return; }
		Engine.NextFrame(() => {
			if (active == null) return;
			p.Calculate(active);
			if (p.callback != null) p.callback(p);
		});
	}

	public NNInfo GetNearest(Vector3 position)
	{
		Vector3 c = transform.position;
		return new NNInfo { clampedPosition = new Vector3(Mathf.Clamp(position.x, c.x - size.x / 2, c.x + size.x / 2), c.y,
			Mathf.Clamp(position.z, c.z - size.y / 2, c.z + size.y / 2)) };
	}
}

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	public struct NNInfo
	{
		public Vector3 clampedPosition;
	}

	public abstract class Path
	{
		public List<Vector3> vectorPath;
		public bool error;
		internal OnPathDelegate callback;
		internal abstract void Calculate(AstarPath graph);
	}

	public class ABPath : Path
	{
		internal Vector3 startPoint, endPoint;

		/// <summary>
		/// A path here is just its two ends clamped to a flat square with no obstacles, unlike the
		/// A* Pathfinding Project, which searches its graph around obstacles.
		/// </summary>
		internal override void Calculate(AstarPath graph)
		{
			vectorPath = new List<Vector3> { graph.GetNearest(startPoint).clampedPosition, graph.GetNearest(End()).clampedPosition };
		}

		internal virtual Vector3 End() { return endPoint; }
	}

	public class RandomPath : ABPath
	{
		int searchLength;
		int spread = 5000;

		public static RandomPath Construct(Vector3 start, int length, OnPathDelegate callback = null)
		{
			return new RandomPath { startPoint = start, searchLength = length, callback = callback };
		}

		/// <summary>
		/// The end here is a random point in a random direction, not the end of a graph search.
		/// </summary>
		internal override Vector3 End()
		{
			float a = Random.Range(0f, 2f * Mathf.PI);
			return startPoint + new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a)) * ((searchLength + Random.Range(0, spread)) / 1000f);
		}
	}

	public class Seeker : MonoBehaviour
	{
		Path last;

		public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null)
		{
			ABPath p = new ABPath { startPoint = start, endPoint = end };
			p.callback = q => { if (this != null && q == last && callback != null) callback(q); };
			last = p;
			AstarPath.StartPath(p);
			return p;
		}
	}
}
