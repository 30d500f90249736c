using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Editor tools: the tile clipboard (copy a selection with its props, paste it elsewhere) and the
/// level map image.
/// </summary>
public static class LevelTools
{
	public static List<TileData> clipboardData = new List<TileData>();
	static List<PropData> clipboardProps = new List<PropData>();
	static Vector3 copyPivot;

	public static int tilesInBuffer;
	public static int propsInBuffer;
	// The copied area and its centre relative to the point it was copied from, for the paste
	// preview.
	public static Bounds copySize;
	public static Vector3 centreOffset;

	public static void ClearClipboard()
	{
		clipboardData.Clear();
		clipboardProps.Clear();
		tilesInBuffer = 0;
		propsInBuffer = 0;
		copySize = new Bounds();
		centreOffset = Vector3.zero;
	}

	/// <summary>
	/// Copies the tiles (the editor selection when null) and the props standing on them; pivot is
	/// the grid point the paste position will stand for.
	/// </summary>
	public static void CopyTiles(Vector3 pivot, List<Tile> tiles)
	{
		ClearClipboard();
		if (tiles == null)
		{
			tiles = LevelManager.inst._selectedtiles;
		}
		copyPivot = TileHelper.FindCenter(pivot, false);
		bool first = true;
		foreach (Tile t in tiles)
		{
			if (t == null || t._Type == TileType.Bridge || t._Type == TileType.Steps)
			{
				continue;
			}
			clipboardData.Add(new TileData(t));
			Bounds b = new Bounds((t._centerBottom + t._centerTop) * 0.5f, new Vector3(1f, t._centerTop.y - t._centerBottom.y, 1f));
			if (first)
			{
				copySize = b;
				first = false;
			}
			else
			{
				copySize.Encapsulate(b);
			}
			Prop p = t.AttachedProp;
			if (p != null && p.tile == t)
			{
				clipboardProps.Add(new PropData(p));
			}
		}
		tilesInBuffer = clipboardData.Count;
		propsInBuffer = clipboardProps.Count;
		centreOffset = copySize.center - copyPivot;
	}

	/// <summary>
	/// Builds the copied tiles again with the pivot at pos (snapped to the grid), keeping their
	/// heights and paint, then puts their props back on them.
	/// </summary>
	public static void PasteTiles(Vector3 pos)
	{
		if (clipboardData.Count == 0)
		{
			return;
		}
		LevelManager lm = LevelManager.inst;
		Vector3 delta = TileHelper.FindCenter(pos, false) - copyPivot;
		Dictionary<int, Tile> pasted = new Dictionary<int, Tile>();
		foreach (TileData td in clipboardData)
		{
			TileType tt = (TileType)td.t;
			GameObject prefab = tt == TileType.Water ? lm.tileWaterPrefab : tt == TileType.Lava ? lm.tileLavaPrefab :
				tt == TileType.Toxic ? lm.tileToxicPrefab : tt == TileType.Mud ? lm.tileMudPrefab : tt == TileType.Swamp ? lm.tileSwampPrefab :
				tt == TileType.DarkWater ? lm.tileDarkWaterPrefab : tt == TileType.BrownWater ? lm.tileBrownWaterPrefab : lm.tilePrefab;
			Vector3 at = td.cB + delta;
			Tile t = ((GameObject)Object.Instantiate(prefab, at, Quaternion.identity)).GetComponent<Tile>();
			if (t == null)
			{
				continue;
			}
			t._meshID = td.m;
			t._meshBlockID = td.mb;
			t._textureID = td.tx;
			t._sideType = (TileSideType)td.sd;
			t.CreateFromCopy(at, td.cT.y - td.cB.y, false);
			lm.AddPoints(1);
			pasted[td.id] = t;
		}
		foreach (PropData pd in clipboardProps)
		{
			Tile t;
			if (!pasted.TryGetValue(pd.tID, out t))
			{
				continue;
			}
			Prop p = PropManager.inst.AddProp(pd.a, ((PropType)pd.t).ToString(), t, true, true);
			if (p != null)
			{
				p.transform.position = pd.p + delta;
				if (!p.randomiseAngle)
				{
					p.transform.eulerAngles = pd.r;
				}
				p.SetSelected(false);
			}
		}
		MeshBuilder.inst.BuildMesh();
		AdventureManager.inst.SetUnsaved();
		UIEditorStats.inst.UpdateStats();
	}

	/// <summary>
	/// The level seen from above as a PNG, four pixels a tile: ground shaded by height, liquids in
	/// their colours, the player spawn green and the exit red; null for an empty level. save also
	/// stores it as the adventure's map image (m_{id}.png).
	/// </summary>
	public static byte[] WriteLevelMap(bool save)
	{
		List<Tile> tiles = MeshBuilder.inst._tiles;
		if (tiles.Count == 0)
		{
			return null;
		}
		const int scale = 4;
		float minX = float.MaxValue, minZ = float.MaxValue, maxX = float.MinValue, maxZ = float.MinValue, maxY = 0.5f;
		foreach (Tile t in tiles)
		{
			minX = Mathf.Min(minX, t._centerBottom.x);
			maxX = Mathf.Max(maxX, t._centerBottom.x);
			minZ = Mathf.Min(minZ, t._centerBottom.z);
			maxZ = Mathf.Max(maxZ, t._centerBottom.z);
			maxY = Mathf.Max(maxY, t._centerTop.y);
		}
		int w = (Mathf.RoundToInt(maxX - minX) + 1) * scale;
		int h = (Mathf.RoundToInt(maxZ - minZ) + 1) * scale;
		Color[] px = new Color[w * h];
		foreach (Tile t in tiles)
		{
			Color c;
			Prop p = t.AttachedProp;
			if (p != null && p.isPlayerSpawn)
			{
				c = Color.green;
			}
			else if (p != null && p.name == "PlayerExit")
			{
				c = Color.red;
			}
			else if (t._Type == TileType.Lava)
			{
				c = new Color(1f, 0.4f, 0f);
			}
			else if (t._Type == TileType.Toxic)
			{
				c = new Color(0.4f, 0.9f, 0.2f);
			}
			else if (t._Type == TileType.Mud)
			{
				c = new Color(0.4f, 0.3f, 0.2f);
			}
			else if (t.IsWater())
			{
				c = new Color(0.2f, 0.4f, 0.9f);
			}
			else
			{
				float shade = 0.35f + 0.6f * Mathf.Clamp01(t._centerTop.y / maxY);
				c = new Color(shade, shade, shade);
			}
			int x0 = Mathf.RoundToInt(t._centerBottom.x - minX) * scale;
			int y0 = Mathf.RoundToInt(t._centerBottom.z - minZ) * scale;
			for (int y = 0; y < scale; y++)
			{
				for (int x = 0; x < scale; x++)
				{
					px[(y0 + y) * w + x0 + x] = c;
				}
			}
		}
		Texture2D tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
		tex.SetPixels(px);
		tex.Apply();
		byte[] bytes = tex.EncodeToPNG();
		Object.Destroy(tex);
		if (save && AdventureManager.inst.currentAdventure != null)
		{
			FileIO.SaveBytesPersistent_User(UserManager.master, string.Format("m_{0}.png", AdventureManager.inst.currentAdventure.id), bytes);
		}
		return bytes;
	}
}
