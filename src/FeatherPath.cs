using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level's path graph: a node on the navpoint of each tile that can be navigated, linked to
/// the nodes of the neighbouring tiles at most half a unit higher or lower (a diagonal only
/// between two tiles). Steps get no node of their own; bridges, which have no neighbours, link to
/// the nodes around them. FindPath runs A* over the walkable nodes.
/// </summary>
public class FeatherPath : MonoBehaviour
{
	public static FeatherPath inst;

	public class Node
	{
		public Vector3 position;
		public bool walkable = true;
		/// <summary>
		/// Extra cost of stepping onto this node.
		/// </summary>
		public float penalty;
		public List<Node> connections = new List<Node>();

		public void AddConnection(Node n)
		{
			if (!connections.Contains(n)) connections.Add(n);
		}

		public void RemoveConnection(Node n)
		{
			connections.Remove(n);
		}
	}

	const float step = 0.51f;
	List<Node> nodes = new List<Node>();

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// Builds the graph anew from the mesh builder's tiles. Lava is never walkable.
	/// </summary>
	public void Scan()
	{
		nodes.Clear();
		List<Tile> tiles = MeshBuilder.inst._tiles;
		foreach (Tile t in tiles)
		{
			if (t == null) continue;
			t._node = null;
			if (!t.canNav || t._Type == TileType.Steps) continue;
			t._node = new Node();
			t._node.position = t._navpoint.position;
			t._node.walkable = t._Type != TileType.Lava;
			nodes.Add(t._node);
		}
		foreach (Tile t in tiles)
		{
			if (t == null || t._node == null) continue;
			for (int i = 0; i < t._neighbours.Length; i++)
			{
				Tile n = t._neighbours[i];
				if (n == null || n._node == null || Mathf.Abs(n._node.position.y - t._node.position.y) > step) continue;
				if (i % 2 == 1 && (t._neighbours[i - 1] == null || t._neighbours[(i + 1) % 8] == null)) continue;
				t._node.AddConnection(n._node);
			}
			if (t._Type == TileType.Bridge)
			{
				foreach (Node n in nodes)
				{
					Vector3 d = n.position - t._node.position;
					if (n == t._node || Mathf.Abs(d.y) > step) continue;
					d.y = 0f;
					if (d.sqrMagnitude > 2.1f) continue;
					t._node.AddConnection(n);
					n.AddConnection(t._node);
				}
			}
		}
	}

	public Node GetNearest(Vector3 p)
	{
		return Nearest(p, 1f, false);
	}

	/// <summary>
	/// Nearest by x and z only, for objects standing above or below their tile's navpoint.
	/// </summary>
	public Node GetNearestSpecial(Vector3 p)
	{
		return Nearest(p, 0.75f, true);
	}

	/// <summary>
	/// A wider search, for pieces that sit beside the graph, such as steps.
	/// </summary>
	public Node GetNearestSpecial2(Vector3 p)
	{
		return Nearest(p, 2f, false);
	}

	/// <summary>
	/// updateVisuals also refreshes the editor's tile navigation markers.
	/// </summary>
	public void SetNodeWalkable(Node n, bool walkable, bool updateVisuals = false)
	{
		n.walkable = walkable;
		if (updateVisuals && LevelManager.inst != null) LevelManager.inst.UpdateTileNavVisuals();
	}

	/// <summary>
	/// The node positions from the node at from to the node at to, both included (the same node
	/// twice when both points are on one tile), or null when there is no way. With partial set, a
	/// goal that cannot be reached gives the way to the reached node nearest to it.
	/// </summary>
	public List<Vector3> FindPath(Vector3 from, Vector3 to, bool partial = false)
	{
		Node s = Nearest(from, 1.5f, false);
		Node e = Nearest(to, 1.5f, false);
		if (s == null || (e == null && !partial)) return null;
		if (s == e) return new List<Vector3> { s.position, s.position };
		Vector3 goal = e != null ? e.position : to;

		Dictionary<Node, Node> came = new Dictionary<Node, Node>();
		Dictionary<Node, float> cost = new Dictionary<Node, float>();
		cost[s] = 0f;
		List<Node> open = new List<Node> { s };
		Node best = s;
		float bestDist = Vector3.Distance(s.position, goal);
		while (open.Count > 0)
		{
			int bi = 0;
			float bf = float.MaxValue;
			for (int i = 0; i < open.Count; i++)
			{
				float f = cost[open[i]] + Vector3.Distance(open[i].position, goal);
				if (f < bf)
				{
					bf = f;
					bi = i;
				}
			}
			Node c = open[bi];
			open.RemoveAt(bi);
			if (c == e) return Trace(came, c);
			float dist = Vector3.Distance(c.position, goal);
			if (dist < bestDist)
			{
				bestDist = dist;
				best = c;
			}
			foreach (Node n in c.connections)
			{
				if (!n.walkable) continue;
				float g = cost[c] + Vector3.Distance(c.position, n.position) + n.penalty;
				float old;
				if (cost.TryGetValue(n, out old) && old <= g) continue;
				cost[n] = g;
				came[n] = c;
				if (!open.Contains(n)) open.Add(n);
			}
		}
		return partial && best != s ? Trace(came, best) : null;
	}

	/// <summary>
	/// A way to a point about distance away (give or take spread) in a random direction.
	/// </summary>
	public List<Vector3> RandomPath(Vector3 from, float distance, float spread)
	{
		Vector2 d = Random.insideUnitCircle.normalized * (distance + Random.Range(-spread, spread));
		return FindPath(from, from + new Vector3(d.x, 0f, d.y), true);
	}

	/// <summary>
	/// A way about distance away from the point to avoid, swung up to spread to either side.
	/// </summary>
	public List<Vector3> Avoid(Vector3 from, Vector3 avoid, float distance, float spread)
	{
		Vector3 away = from - avoid;
		away.y = 0f;
		away = away.normalized;
		Vector3 target = from + away * distance + Vector3.Cross(Vector3.up, away) * Random.Range(-spread, spread);
		return FindPath(from, target, true);
	}

	Node Nearest(Vector3 p, float max, bool flat)
	{
		Node best = null;
		float d = max * max;
		foreach (Node n in nodes)
		{
			Vector3 v = n.position - p;
			if (flat) v.y = 0f;
			if (v.sqrMagnitude <= d)
			{
				d = v.sqrMagnitude;
				best = n;
			}
		}
		return best;
	}

	List<Vector3> Trace(Dictionary<Node, Node> came, Node n)
	{
		List<Vector3> path = new List<Vector3> { n.position };
		while (came.TryGetValue(n, out n)) path.Add(n.position);
		path.Reverse();
		return path;
	}
}
