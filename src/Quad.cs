using UnityEngine;

/// <summary>
/// One four-cornered face of a tile. The corners p1 to p4 run clockwise as seen from the front,
/// so the triangles (p1, p2, p3) and (p3, p4, p1) face outwards. The mesh code reads the corners,
/// UVs and colours, and writes into v1 to v4 where each corner landed in its vertex array.
/// </summary>
public class Quad
{
	public TileFace face;
	public Vector3 p1, p2, p3, p4;
	public Vector2 uv1, uv2, uv3, uv4;
	public Color col1 = Color.white, col2 = Color.white, col3 = Color.white, col4 = Color.white;
	public int v1, v2, v3, v4;
	Tile tile;

	public Quad(Tile t)
	{
		tile = t;
	}

	public Vector3 normal
	{
		get { return Vector3.Cross(p2 - p1, p3 - p1).normalized; }
	}

	/// <summary>
	/// Maps x and z into the tile block's UV rectangle. Each tile takes its cell of the block's
	/// xRepeat by yRepeat pattern from its grid position, so neighbouring tiles carry the texture on.
	/// </summary>
	public void SetTopUV(Vector3 centerBottom)
	{
		uv1 = UV(p1.x - centerBottom.x, p1.z - centerBottom.z, centerBottom.x, centerBottom.z);
		uv2 = UV(p2.x - centerBottom.x, p2.z - centerBottom.z, centerBottom.x, centerBottom.z);
		uv3 = UV(p3.x - centerBottom.x, p3.z - centerBottom.z, centerBottom.x, centerBottom.z);
		uv4 = UV(p4.x - centerBottom.x, p4.z - centerBottom.z, centerBottom.x, centerBottom.z);
	}

	/// <summary>
	/// Side faces run u along the face (x for front and back, z for left and right) and v up the
	/// world height.
	/// </summary>
	public void SetSideUV(Vector3 centerBottom)
	{
		bool alongX = face == TileFace.Front || face == TileFace.Back;
		float c = alongX ? centerBottom.x : centerBottom.z;
		uv1 = UV((alongX ? p1.x : p1.z) - c, p1.y - 0.5f, c, 0f);
		uv2 = UV((alongX ? p2.x : p2.z) - c, p2.y - 0.5f, c, 0f);
		uv3 = UV((alongX ? p3.x : p3.z) - c, p3.y - 0.5f, c, 0f);
		uv4 = UV((alongX ? p4.x : p4.z) - c, p4.y - 0.5f, c, 0f);
	}

	/// <summary>
	/// uvBounds is the block's rectangle in the texture: x and y its corner, z and w its size.
	/// </summary>
	Vector2 UV(float x, float y, float cellX, float cellY)
	{
		Block b = tile != null ? tile._block : null;
		Vector4 r = b != null ? b.uvBounds : new Vector4(0f, 0f, 1f, 1f);
		float xr = b != null ? Mathf.Max(1f, b.xRepeat) : 1f;
		float yr = b != null ? Mathf.Max(1f, b.yRepeat) : 1f;
		float u = (Mathf.Repeat(Mathf.Round(cellX), xr) + 0.5f + x) / xr;
		float v = (Mathf.Repeat(Mathf.Round(cellY), yr) + 0.5f + y) / yr;
		return new Vector2(r.x + u * r.z, r.y + v * r.w);
	}
}
