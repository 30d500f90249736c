using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Editor tool that blocks or frees movement over a range of tiles: the first click sets one
/// corner, the mouse shows the range, the second click applies it.
/// </summary>
public class UIMovementBlocker : MonoBehaviour
{
	public static UIMovementBlocker inst;

	public MovementBlockerType type = MovementBlockerType.ModByRange;
	/// <summary>
	/// 0 waits for the first corner, 1 holds it and waits for the second.
	/// </summary>
	public int blockerSelectionState;
	public bool isSettingRange;

	private Tile rangeStart;
	private List<Tile> highlighted = new List<Tile>();

	void Awake()
	{
		inst = this;
	}

	/// <summary>
	/// The range takes the opposite of the first corner's state, so a range started on a walkable
	/// tile blocks every tile in it and one started on a blocked tile frees them.
	/// </summary>
	public void AddRangeDown(Tile t)
	{
		if (blockerSelectionState == 0)
		{
			rangeStart = t;
			blockerSelectionState = 1;
			isSettingRange = true;
			OnMouseOverNewTile(t);
			return;
		}

		bool walkable = !rangeStart.canNav;
		foreach (Tile r in GetRange(rangeStart, t))
		{
			r.canNav = walkable;
			r.SetWalkable(walkable);
		}
		ClearHighlight();
		rangeStart = null;
		blockerSelectionState = 0;
		isSettingRange = false;
	}

	public void OnMouseOverNewTile(Tile t)
	{
		ClearHighlight();
		highlighted.AddRange(isSettingRange ? GetRange(rangeStart, t) : new List<Tile> { t });
		foreach (Tile h in highlighted)
			h.ShowHighlight(true);
	}

	List<Tile> GetRange(Tile from, Tile to)
	{
		Bounds b = new Bounds(from._centerBottom, Vector3.zero);
		b.Encapsulate(to._centerBottom);
		b.Expand(new Vector3(0.5f, 100f, 0.5f));
		return MeshBuilder.inst.GetTilesWithinBounds(b);
	}

	void ClearHighlight()
	{
		foreach (Tile h in highlighted)
			if (h != null) h.ShowHighlight(false);
		highlighted.Clear();
	}
}
