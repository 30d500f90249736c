using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the level's tiles and turns their faces into one mesh per mesh id. A tile's top goes
/// into the mesh of its _meshID and so do its sides, except that ground tiles painted with the
/// first three materials share the dirt-sides mesh for their sides. The liquids have ids of their
/// own after the theme's materials. Only meshes marked dirty are rebuilt.
/// </summary>
public class MeshBuilder : MonoBehaviour
{
	public static MeshBuilder inst;

	public Transform _tilesRoot;
	/// <summary>
	/// Copied for each mesh (a mesh filter with its renderer); without one a bare filter is made.
	/// </summary>
	public MeshFilter meshTemplate;

	public List<Tile> _tiles = new List<Tile>();
	public List<Tile> _waterTiles = new List<Tile>();
	/// <summary>
	/// Number of tiles per mesh id, for the per-material caps.
	/// </summary>
	public Dictionary<int, int> tileCount = new Dictionary<int, int>();
	public HashSet<int> dirtyMeshes = new HashSet<int>();
	public Vector3 centerOfTiles;
	public int currentMeshLayer;

	public int waterMeshID = 100;
	public int darkWaterMeshID = 101;
	public int swampMeshID = 102;
	public int brownWaterMeshID = 103;
	public int lavaMeshID = 104;
	public int toxicMeshID = 105;
	public int mudMeshID = 106;
	public int dirtSidesMeshID = 107;

	public bool ready;
	public bool isBuilding;
	public bool rebuildNow;
	public float rebuildTimer;

	Dictionary<int, MeshFilter> meshes = new Dictionary<int, MeshFilter>();
	Dictionary<MaterialCategories, MeshFilter> seams = new Dictionary<MaterialCategories, MeshFilter>();
	MeshFilter waterDirt;

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(this);
		if (_tilesRoot == null)
		{
			_tilesRoot = new GameObject("Tiles").transform;
			_tilesRoot.parent = transform;
		}
	}

	void Start()
	{
		ready = true;
	}

	/// <summary>
	/// rebuildTimer delays a rebuild while many small changes come in; rebuildNow asks for one on
	/// this frame.
	/// </summary>
	void Update()
	{
		if (rebuildTimer > 0f)
		{
			rebuildTimer -= Time.deltaTime;
			if (rebuildTimer <= 0f)
			{
				rebuildTimer = 0f;
				rebuildNow = true;
			}
		}
		if (rebuildNow)
		{
			rebuildNow = false;
			BuildMesh();
		}
	}

	public void AddTile(Tile t, bool rebuild)
	{
		if (!_tiles.Contains(t))
		{
			_tiles.Add(t);
			if (t.IsWater()) _waterTiles.Add(t);
			Count(t._meshID, 1);
		}
		t._isDirty = true;
		if (rebuild) BuildMesh();
	}

	/// <summary>
	/// Takes the tile out of the level and destroys it. clearNeighbours also unlinks it from the
	/// tiles around it, which then show the faces it covered.
	/// </summary>
	public void RemoveTile(Tile t, bool rebuild, bool clearNeighbours)
	{
		if (clearNeighbours) t.ClearNeighbours(true);
		if (_tiles.Remove(t)) Count(t._meshID, -1);
		_waterTiles.Remove(t);
		MarkDirty(t);
		Destroy(t.gameObject);
		if (LevelManager.inst != null) LevelManager.inst.dirtyPathScan = true;
		if (rebuild) BuildMesh();
	}

	/// <summary>
	/// Rebuilds the meshes of dirty tiles and of ids marked in dirtyMeshes, and recounts the tiles
	/// per id. Hidden tiles give no faces, and a tile with _noTop gives no top.
	/// </summary>
	public void BuildMesh()
	{
		isBuilding = true;
		tileCount.Clear();
		foreach (Tile t in _tiles)
		{
			if (t == null) continue;
			Count(t._meshID, 1);
			if (t._isDirty)
			{
				MarkDirty(t);
				t._isDirty = false;
			}
		}

		Dictionary<int, List<Quad>> faces = new Dictionary<int, List<Quad>>();
		foreach (int id in dirtyMeshes) faces[id] = new List<Quad>();
		List<Quad> l;
		foreach (Tile t in _tiles)
		{
			if (t == null || !t._visible) continue;
			if (!t._noTop && faces.TryGetValue(t._meshID, out l))
			{
				foreach (Quad q in t._quads) if (q.face == TileFace.Top) l.Add(q);
			}
			if (faces.TryGetValue(SideMeshID(t), out l))
			{
				foreach (Side s in t._sides) if (s != null && s._visible) l.AddRange(s._quads);
			}
		}
		foreach (KeyValuePair<int, List<Quad>> f in faces)
		{
			MeshFilter m;
			if (!meshes.TryGetValue(f.Key, out m)) meshes[f.Key] = m = Make("Mesh_" + f.Key);
			Fill(m, f.Value, MaterialOf(f.Key));
		}
		dirtyMeshes.Clear();
		isBuilding = false;
	}

	/// <summary>
	/// After a theme change: ground tiles take the new theme's materials, and every mesh is rebuilt.
	/// </summary>
	public void BuildDynamicMeshes()
	{
		foreach (Tile t in _tiles)
		{
			if (t == null) continue;
			if (t._Type == TileType.Level)
			{
				t.PaintTile(t._meshID, t._meshBlockID, true);
				t.UpdateQuads();
			}
			t._isDirty = true;
		}
		foreach (int id in meshes.Keys) dirtyMeshes.Add(id);
		BuildMesh();
	}

	/// <summary>
	/// Joins the tops of neighbouring bevelled ground tiles of one material category at the same
	/// height: a strip covers the bevel groove between them, and a square the corner where four
	/// meet. A prop whose tileSeams is off keeps the grooves on its tiles.
	/// </summary>
	public void FindSeams(MaterialCategories cat)
	{
		List<Quad> quads = new List<Quad>();
		Material mat = null;
		float g = 0.05f, w = 0.5f;
		foreach (Tile t in _tiles)
		{
			if (!Seamed(t, cat)) continue;
			if (mat == null) mat = t._meshMaterial.material;
			bool front = Joins(t, 0, cat), right = Joins(t, 2, cat);
			if (front) Strip(quads, t, -w + g, w - g, w - g, w + g);
			if (right) Strip(quads, t, w - g, w + g, -w + g, w - g);
			if (front && right && Joins(t, 1, cat)) Strip(quads, t, w - g, w + g, w - g, w + g);
		}
		MeshFilter m;
		if (!seams.TryGetValue(cat, out m)) seams[cat] = m = Make("Seams_" + cat);
		Fill(m, quads, mat);
	}

	public void ClearSeams()
	{
		foreach (MeshFilter m in seams.Values) m.mesh.Clear();
	}

	/// <summary>
	/// The dirt floor under the water tiles, shown only while the level has water.
	/// </summary>
	public void SetWaterDirtLayer(bool on)
	{
		if (waterDirt == null) waterDirt = Make("WaterDirt");
		List<Quad> quads = new List<Quad>();
		if (on)
		{
			foreach (Tile t in _waterTiles)
			{
				if (t == null) continue;
				Quad q = new Quad(t);
				q.face = TileFace.Top;
				q.p1 = t._centerBottom + new Vector3(-0.5f, 0f, 0.5f);
				q.p2 = t._centerBottom + new Vector3(0.5f, 0f, 0.5f);
				q.p3 = t._centerBottom + new Vector3(0.5f, 0f, -0.5f);
				q.p4 = t._centerBottom + new Vector3(-0.5f, 0f, -0.5f);
				q.SetTopUV(t._centerBottom);
				quads.Add(q);
			}
		}
		Fill(waterDirt, quads, MaterialOf(dirtSidesMeshID));
		waterDirt.gameObject.SetActive(on);
	}

	/// <summary>
	/// Empties the level: the tiles (destroyed when destroyTiles is set), their counts, meshes,
	/// seams and the faces queued below them, and restarts the tile ids.
	/// </summary>
	public void ClearLevelData(bool destroyTiles)
	{
		if (destroyTiles)
		{
			foreach (Tile t in _tiles) if (t != null) Destroy(t.gameObject);
		}
		_tiles.Clear();
		_waterTiles.Clear();
		tileCount.Clear();
		dirtyMeshes.Clear();
		foreach (MeshFilter m in meshes.Values) m.mesh.Clear();
		ClearSeams();
		if (waterDirt != null) waterDirt.gameObject.SetActive(false);
		centerOfTiles = Vector3.zero;
		Tile._counter = 0;
		if (LevelManager.inst != null) LevelManager.inst.sideQuadsSB.Clear();
		if (MenuManager.inst != null)
		{
			MenuManager.inst.sideQuads.Clear();
			MenuManager.inst.sideQuadsSB.Clear();
		}
	}

	/// <summary>
	/// For play: merges the vertices each mesh repeats (same place, normal, UV and colour) and
	/// drops the triangles that collapse to nothing.
	/// </summary>
	public void OptimiseMeshes()
	{
		foreach (MeshFilter f in meshes.Values)
		{
			Mesh m = f.mesh;
			Vector3[] v = m.vertices;
			Vector3[] n = m.normals;
			Vector2[] uv = m.uv;
			Color32[] c = m.colors32;
			int[] tri = m.triangles;
			Dictionary<(Vector3, Vector3, Vector2, Color32), int> seen = new Dictionary<(Vector3, Vector3, Vector2, Color32), int>();
			List<int> keep = new List<int>();
			int[] map = new int[v.Length];
			for (int i = 0; i < v.Length; i++)
			{
				var key = (v[i], n[i], uv[i], c[i]);
				if (!seen.TryGetValue(key, out map[i]))
				{
					map[i] = seen[key] = keep.Count;
					keep.Add(i);
				}
			}
			List<int> t = new List<int>();
			for (int i = 0; i < tri.Length; i += 3)
			{
				int a = map[tri[i]], b = map[tri[i + 1]], d = map[tri[i + 2]];
				if (a != b && b != d && a != d) t.AddRange(new int[] { a, b, d });
			}
			m.Clear();
			m.vertices = keep.ConvertAll(i => v[i]).ToArray();
			m.triangles = t.ToArray();
			m.normals = keep.ConvertAll(i => n[i]).ToArray();
			m.uv = keep.ConvertAll(i => uv[i]).ToArray();
			m.colors32 = keep.ConvertAll(i => c[i]).ToArray();
		}
	}

	/// <summary>
	/// Tiles are matched on x and z only, whatever their height.
	/// </summary>
	public List<Tile> GetTilesWithinBounds(Bounds b)
	{
		List<Tile> found = new List<Tile>();
		foreach (Tile t in _tiles)
		{
			if (t != null && b.Contains(new Vector3(t._centerBottom.x, b.center.y, t._centerBottom.z))) found.Add(t);
		}
		return found;
	}

	public int GetNumberOfTilesWithinBounds(Bounds b)
	{
		return GetTilesWithinBounds(b).Count;
	}

	/// <summary>
	/// The grid positions (y 0) of the tiles within the bounds.
	/// </summary>
	public List<Vector3> GetTilePositionsWithinBounds(Bounds b)
	{
		return GetTilesWithinBounds(b).ConvertAll(t => new Vector3(t._centerBottom.x, 0f, t._centerBottom.z));
	}

	int SideMeshID(Tile t)
	{
		return t._Type == TileType.Level && t._meshID < 3 ? dirtSidesMeshID : t._meshID;
	}

	void MarkDirty(Tile t)
	{
		dirtyMeshes.Add(t._meshID);
		dirtyMeshes.Add(SideMeshID(t));
	}

	void Count(int id, int d)
	{
		int n;
		tileCount.TryGetValue(id, out n);
		tileCount[id] = n + d;
	}

	bool Seamed(Tile t, MaterialCategories cat)
	{
		return t != null && t._Type == TileType.Level && t._visible && !t._noTop && t._sideType == TileSideType.Beveled && t.showTileSeams && t._meshMaterial != null && t._meshMaterial.category == cat;
	}

	bool Joins(Tile t, int slot, MaterialCategories cat)
	{
		Tile n = t._neighbours.Length > slot ? t._neighbours[slot] : null;
		return Seamed(n, cat) && Mathf.Abs(n._centerTop.y - t._centerTop.y) < 0.01f;
	}

	void Strip(List<Quad> quads, Tile t, float x0, float x1, float z0, float z1)
	{
		Vector3 c = t._centerTop;
		Quad q = new Quad(t);
		q.face = TileFace.Top;
		q.p1 = c + new Vector3(x0, 0f, z1);
		q.p2 = c + new Vector3(x1, 0f, z1);
		q.p3 = c + new Vector3(x1, 0f, z0);
		q.p4 = c + new Vector3(x0, 0f, z0);
		q.SetTopUV(t._centerBottom);
		quads.Add(q);
	}

	/// <summary>
	/// The dirt sides take the theme's default dirt; any other mesh the material of its tiles.
	/// </summary>
	Material MaterialOf(int id)
	{
		if (id == dirtSidesMeshID)
		{
			Theme th = ThemeManager.inst != null ? ThemeManager.inst.currentTheme : null;
			return th != null && th.defaultDirt != null ? th.defaultDirt.material : null;
		}
		foreach (Tile t in _tiles)
		{
			if (t != null && t._meshID == id && t._meshMaterial != null) return t._meshMaterial.material;
		}
		return null;
	}

	MeshFilter Make(string n)
	{
		MeshFilter f = meshTemplate != null ? (MeshFilter)Instantiate(meshTemplate) : new GameObject(n).AddComponent<MeshFilter>();
		f.gameObject.name = n;
		f.transform.parent = transform;
		f.transform.localPosition = Vector3.zero;
		f.transform.localRotation = Quaternion.identity;
		f.transform.localScale = Vector3.one;
		f.mesh = new Mesh();
		return f;
	}

	/// <summary>
	/// Four vertices per quad, in world space, and the triangles (p1, p2, p3) and (p3, p4, p1).
	/// </summary>
	void Fill(MeshFilter f, List<Quad> quads, Material mat)
	{
		int n = quads.Count * 4;
		Vector3[] v = new Vector3[n];
		Vector3[] nr = new Vector3[n];
		Vector2[] uv = new Vector2[n];
		Color32[] c = new Color32[n];
		int[] tri = new int[quads.Count * 6];
		for (int i = 0; i < quads.Count; i++)
		{
			Quad q = quads[i];
			int k = i * 4, j = i * 6;
			v[k] = q.p1; v[k + 1] = q.p2; v[k + 2] = q.p3; v[k + 3] = q.p4;
			uv[k] = q.uv1; uv[k + 1] = q.uv2; uv[k + 2] = q.uv3; uv[k + 3] = q.uv4;
			c[k] = q.col1; c[k + 1] = q.col2; c[k + 2] = q.col3; c[k + 3] = q.col4;
			nr[k] = nr[k + 1] = nr[k + 2] = nr[k + 3] = q.normal;
			tri[j] = k; tri[j + 1] = k + 1; tri[j + 2] = k + 2;
			tri[j + 3] = k + 2; tri[j + 4] = k + 3; tri[j + 5] = k;
		}
		Mesh m = f.mesh;
		m.Clear();
		m.vertices = v;
		m.triangles = tri;
		m.normals = nr;
		m.uv = uv;
		m.colors32 = c;
		Renderer r = f.GetComponent<Renderer>();
		if (r != null && mat != null) r.sharedMaterial = mat;
	}
}
