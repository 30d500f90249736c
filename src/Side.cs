using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One of a tile's four side faces. _quads[0] is the upright wall; a bevelled side adds the slope
/// from the inset top edge down to the wall. UpdateVisibility trims the side against its
/// neighbour: Full shows the wall from the given height up to the top, Partial (the neighbour
/// covers the wall) keeps only the bevel, None shows nothing.
/// </summary>
public class Side
{
	public TileSideType _type;
	public bool _visible = true;
	public List<Quad> _quads = new List<Quad>();

	TileFace face;
	Visibility vis = Visibility.Full;
	Vector3 cB;
	float top, low, width, bevel;
	Quad wall, slope;

	public Side(Tile t)
	{
		wall = new Quad(t);
		slope = new Quad(t);
	}

	public Side Create(TileSideType type, TileFace face, Vector3 centerBottom, float topY, float w, float bevelWidth)
	{
		_type = type;
		this.face = face;
		wall.face = slope.face = face;
		low = centerBottom.y;
		Update(centerBottom, topY, w, bevelWidth);
		return this;
	}

	public void Update(Vector3 centerBottom, float topY, float w, float bevelWidth)
	{
		cB = centerBottom;
		top = topY;
		width = w;
		bevel = bevelWidth;
		Rebuild();
	}

	/// <summary>
	/// l is the world height the wall starts from, kept between the tile's bottom and top.
	/// </summary>
	public void UpdateVisibility(Visibility v, TileSideType type, float l)
	{
		vis = v;
		_type = type;
		low = l;
		Rebuild();
	}

	/// <summary>
	/// Sets the bottom edge of quad i to h below its top edge.
	/// </summary>
	public void ReHeightSide2(float h, int i)
	{
		Quad q = _quads[i];
		q.p3.y = q.p4.y = q.p1.y - h;
		q.SetSideUV(cB);
	}

	/// <summary>
	/// Hangs a new face of the given depth under quad i, for the mesh that draws the faces below
	/// the tiles: the menu's (its plain side mesh when toSides is set) in the menu, else the level's.
	/// </summary>
	public void DropBottomSB(int i, float depth, Tile t, bool toSides)
	{
		Quad s = _quads[i];
		Quad q = new Quad(t);
		q.face = s.face;
		q.p1 = s.p4;
		q.p2 = s.p3;
		q.p3 = s.p3 - Vector3.up * depth;
		q.p4 = s.p4 - Vector3.up * depth;
		q.SetSideUV(cB);
		if (GM.inst.state == GameState.Menu) (toSides ? MenuManager.inst.sideQuads : MenuManager.inst.sideQuadsSB).Add(q);
		else LevelManager.inst.sideQuadsSB.Add(q);
	}

	/// <summary>
	/// o points out of the face, a to the right as seen from outside. The wall spans the full
	/// width; the bevel slopes from the top, inset by the bevel width, down to the wall's top edge.
	/// </summary>
	void Rebuild()
	{
		Vector3 o, a;
		switch (face)
		{
			case TileFace.Front: o = Vector3.forward; a = Vector3.left; break;
			case TileFace.Right: o = Vector3.right; a = Vector3.forward; break;
			case TileFace.Back: o = -Vector3.forward; a = Vector3.right; break;
			default: o = Vector3.left; a = -Vector3.forward; break;
		}
		float b = _type == TileSideType.Beveled ? bevel : 0f;
		float wallTop = top - b;
		float y = Mathf.Clamp(low, cB.y, wallTop);
		Vector3 c = new Vector3(cB.x, 0f, cB.z) + o * width;
		Vector3 i = new Vector3(cB.x, top, cB.z) + o * (width - b);
		Set(wall, c - a * width + Vector3.up * wallTop, c + a * width + Vector3.up * wallTop, c + a * width + Vector3.up * y, c - a * width + Vector3.up * y);
		Set(slope, i - a * (width - b), i + a * (width - b), wall.p2, wall.p1);

		_quads.Clear();
		if (vis == Visibility.Full) _quads.Add(wall);
		if (vis != Visibility.None && b > 0f) _quads.Add(slope);
		_visible = _quads.Count > 0;
	}

	void Set(Quad q, Vector3 a, Vector3 b, Vector3 c, Vector3 d)
	{
		q.p1 = a;
		q.p2 = b;
		q.p3 = c;
		q.p4 = d;
		q.SetSideUV(cB);
	}
}
