using UnityEngine;

/// <summary>
/// Save form of a Tile. cB/cT are the bottom and top centres, t the TileType as an int (0 ground,
/// 1 water, 2 lava...), mp the home level's TileMenuProp, nIDs/nj the neighbour ids and no-jump marks.
/// </summary>
public class TileData
{
	public int id;
	public int t;
	public Vector3 cB = Vector3.zero;
	public Vector3 cT = Vector3.zero;
	public float h = 1f;
	public int g;
	public int mt;
	public int m;
	public int mb;
	public int tx;
	public int l;
	public bool lo;
	public int sd = (int)TileSideType.Beveled;
	public int mp;
	public bool ob;
	public bool nt;
	public bool ns;
	public bool bj;
	public bool cn = true;
	public float np = -1f;
	public int[] nIDs = new int[8];
	public bool[] nj = new bool[8];
	public bool[] nw = new bool[8];

	public TileData()
	{
	}

	public TileData(Tile from)
	{
		// The ids are taken now, after the save has renumbered the tiles.
		from.SetNeighbourIDs();
		id = from._ID;
		t = (int)from._Type;
		cB = from._centerBottom;
		cT = from._centerTop;
		h = from._height;
		g = (int)from._geoType;
		mt = (int)from._meshType;
		m = from._meshID;
		mb = from._meshBlockID;
		tx = from._textureID;
		l = from._layer;
		lo = from._layerOff;
		sd = (int)from._sideType;
		mp = (int)from._menuProp;
		ob = from._obscure;
		nt = from._noTop;
		ns = from._noSides;
		bj = from._blockJump;
		cn = from.canNav;
		np = from.navPenalty;
		nIDs = (int[])from._neighbourIDs.Clone();
		nj = (bool[])from._noJump.Clone();
		nw = (bool[])from._neighboursWater.Clone();
	}

	/// <summary>
	/// Restores the saved values onto a tile placed at cB; the caller then runs Tile.Load.
	/// </summary>
	public void GetTileFromData(ref Tile to)
	{
		to._ID = id;
		to._Type = (TileType)t;
		to._centerBottom = cB;
		to._centerTop = cT;
		to._height = h;
		to._geoType = (TileGeoType)g;
		to._meshType = (MeshType)mt;
		to._meshID = m;
		to._meshBlockID = mb;
		to._textureID = tx;
		to._layer = l;
		to._layerOff = lo;
		to._sideType = (TileSideType)sd;
		to._menuProp = (TileMenuProp)mp;
		to._obscure = ob;
		to._noTop = nt;
		to._noSides = ns;
		to._blockJump = bj;
		to.canNav = cn;
		to.navPenalty = np;
		if (nIDs != null && nIDs.Length == 8)
		{
			to._neighbourIDs = (int[])nIDs.Clone();
		}
		if (nj != null && nj.Length == 8)
		{
			to._noJump = (bool[])nj.Clone();
		}
		if (nw != null && nw.Length == 8)
		{
			to._neighboursWater = (bool[])nw.Clone();
		}
	}
}
