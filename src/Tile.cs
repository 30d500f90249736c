/*
 * Holds one editable level tile: its height span (`_centerBottom` to `_centerTop`), type and
 * paint, the top quad and four `Side` objects whose quads `MeshBuilder` turns into the level mesh,
 * the eight neighbour links, its pathfinding node and whatever prop, marker or logic object sits
 * on it. A new tile goes through `Create` (or `Load` when restored), then `PaintTile`,
 * `BuildQuads` and neighbour discovery, then `CullSides`, and is finally registered with
 * `MeshBuilder.AddTile`. Sculpting (`GrowHeight`, `Lift`, `Lower`) moves the span, refreshes quads
 * and culling, drags attached objects along and marks the path scan and adventure as dirty.
 * Neighbour slots are shared both ways: a tile that finds a neighbour also writes itself into that
 * neighbour's opposite slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Tile : MonoBehaviour
{
    public Prop AttachedProp
    {
        // The tile's own prop wins over a prop that only blocks it; null when neither is set.
        get
        {
            if (_props != null) return _props;
            if (_blockedByProp != null) return _blockedByProp;
            return null;
        }
    }

    public bool showTileSeams
    {
        // Seams show by default; only a blocking prop can turn them off, through its `tileSeams`
        // flag.
        get
        {
            if (_blockedByProp == null) return true;
            return _blockedByProp.tileSeams;
        }
    }

    public bool IsOpen
    {
        // True only when every occupant reference is empty: own prop, blocking prop, trigger,
        // marker, and each logic and node slot checked below.
        get
        {

            if (_props != null) return false;
            if (_blockedByProp != null) return false;
            if (_trigger != null) return false;
            if (_marker != null) return false;
            if (_logicBlock != null) return false;
            if (_logicSwitch != null) return false;
            if (_notificationNode != null) return false;
            if (_goToNode != null) return false;
            if (_logicRandom != null) return false;
            if (_logicCameraShake != null) return false;
            if (_logicAudioClip != null) return false;
            if (_logicVFX != null) return false;
            return true;
        }
    }

    public TileGeoType _geoType;
    public MeshType _meshType;
    public bool _noTop;
    public bool _noSides;
    public bool _isDirty;

    public int _ID;
    public int _layer;
    public bool _layerOff;
    public TileType _Type;
    public TileMenuProp _menuProp;
    public bool _obscure;
    public int _textureID;
    /// <summary>
    /// Cached in `Awake` and used throughout instead of `transform`; the `Instantiate` and `Load`
    /// paths read it, so `Awake` must run before them.
    /// </summary>
    public Transform _transform;
    public Collider _collider;
    public Transform _attatchement;
    public Prop _props;
    public Prop _blockedByProp;
    /// <summary>
    /// Slot 0 is shown when the tile is blocked or unwalkable, and slot 1 when it is open (see
    /// `ShowNavVisuals`); both slots must exist if the array is non-empty.
    /// </summary>
    public GameObject[] _navpointVisuals;
    /// <summary>
    /// Lazily cached nearest pathfinding node; the `Check*` and `SetNode*` helpers fill it on first
    /// use and `ClearNoJump` resets it to null.
    /// </summary>
    public FeatherPath.Node _node;
    public Marker _marker;
    public LevelTrigger _trigger;
    public LogicBlock _logicBlock;
    public LogicSwitch _logicSwitch;
    public NotificationNode _notificationNode;
    public GoToNode _goToNode;
    public LogicRandom _logicRandom;
    public LogicCameraShake _logicCameraShake;
    public LogicVFX _logicVFX;
    public LogicAudioClip _logicAudioClip;


    public float _height;
    public Renderer _mask;
    public Renderer _highlight;
    public Renderer _selected;

    public Transform _navpoint;
    public Transform _makerPlayerSpawn;

    public bool _blockJump;
    public TileSideType _sideType = TileSideType.Beveled;

    public MeshMaterial _meshMaterial;
    public Block _block;
    public int _meshID;
    public int _meshBlockID;


    public List<Quad> _quads = new List<Quad>();

    /// <summary>
    /// Side slots in the order Front, Right, Back, Left, as `BuildQuads` fills them. Side `i` faces
    /// neighbour slot `i*2`. Slots stay null for non-Level tiles, for tiles with `_noSides`, and
    /// for blocks that are top-only.
    /// </summary>
    public Side[] _sides = new Side[4];

    public float _diffCostBase_Enemy;
    public float _diffCostExtra_Enemy;
    public float _diffCostBase_Trap;
    public float _diffCostExtra_Trap;

    /// <summary>
    /// Half-width of the top face. It starts at 0.5 and becomes 0.45 (0.5 − 0.05) after a beveled
    /// `BuildQuads`; `UpdateQuads` reuses whatever value is current.
    /// </summary>
    private float topWidth = 0.5f;
    private float width = 0.5f;
    private float bevelWidth = 0.05f;
    private LayerMask tileMask = 32;

    public bool _visible = true;

    /// <summary>
    /// Static ID source shared by all tiles; each `Create`, `CreateFromCopy` and `CreateStepsTile`
    /// takes the next value for `_ID` and for the GameObject name.
    /// </summary>
    public static int _counter = 0;

    public Vector3 _centerBottom = Vector3.zero;
    public Vector3 _centerTop = Vector3.zero;

    public bool canNav = true;
    /// <summary>
    /// Only values above zero are pushed to the node by `UpdatePenalty`; the default of -1 leaves
    /// the node's penalty untouched.
    /// </summary>
    public float navPenalty = -1f;

    /// <summary>
    /// Eight neighbour slots. Even slots 0, 2, 4 and 6 are edge neighbours matching sides 0 to 3.
    /// The opposite slot is `(i + 4) mod 8`: a tile found in slot 6 records this tile in its slot
    /// 2.
    /// </summary>
    public Tile[] _neighbours = new Tile[8];
    /// <summary>
    /// Serialized form of `_neighbours`: `-1` for empty, otherwise the neighbour's `_ID`, which
    /// `SetNeighbours` uses as an index into `MeshBuilder.inst._tiles`.
    /// </summary>
    public int[] _neighbourIDs = new int[8];

    /// <summary>
    /// Per-slot flag for a neighbour that is water or lava, set by `ScanWaterNeighbours`;
    /// `BuildQuads` bevels the non-beveled side facing such a slot.
    /// </summary>
    public bool[] _neighboursWater = new bool[8];

    /// <summary>
    /// Per-slot flag, set both ways by `FindNoJumpNeighbours`, for a same-layer tile surface near
    /// this tile's top; `CheckJump` refuses a jump in a flagged slot.
    /// </summary>
    public bool[] _noJump = new bool[8];

    [HideInInspector]
    public bool hasCarryObject;

    private int _meshSideID = -1;

    /// <summary>
    /// Seven shades from white to black, indexed by `SetQuadWaterColour`, so a valid depth index is
    /// 0 to 6.
    /// </summary>
    Color[] waterDepthColors = { Color.white, new Color(0.85f,0.85f,0.85f), new Color(0.6f, 0.6f, 0.6f), new Color(0.45f, 0.45f, 0.45f), new Color(0.3f, 0.3f, 0.3f), new Color(0.15f, 0.15f, 0.15f), Color.black };

    void Awake()
    {
        // Bridge and Steps tiles keep their own parent and layer; all other tiles are moved under
        // the builder's tile root and adopt the currently edited mesh layer.
        _transform = transform;
        if (_Type != TileType.Bridge && _Type != TileType.Steps && MeshBuilder.inst != null)
        {
            _transform.parent = MeshBuilder.inst._tilesRoot;
            _layer = MeshBuilder.inst.currentMeshLayer;
        }

        // A fresh eight-slot array replaces any serialized one before `ClearNoJump` resets it;
        // that call also drops the cached node. The highlight is not touched here; callers hide it
        // later through `ShowHighlight`.
        _noJump = new bool[8];
        ClearNoJump();
        _mask.enabled = false;

        ShowSelected(false);
    }

    /// <summary>
    /// Chooses the starting height by type: Level tiles use the sculpt height but at least 0.5, so
    /// a sculpt height of 0.25 still gives 0.5. Lava, Toxic and Mud use 0.25, water uses 1 in the
    /// menu state and 0.35 otherwise, and Bridge/Steps skip `Create` for the flat steps setup.
    /// Nothing happens without a `LevelManager`.
    /// </summary>
    public void Instantiate(bool rebuild = true)
    {
        if (LevelManager.inst != null)
        {
            if (_Type == TileType.Level)
            {
                Create(_transform.position, Mathf.Max(LevelManager.inst.sculptHeight, 0.5f), rebuild);
            }
            else if (_Type == TileType.Lava || _Type == TileType.Toxic || _Type == TileType.Mud)
            {
                Create(_transform.position, 0.25f, rebuild);
            }
            else if (IsWater())
            {
                if (GM.inst.state == GameState.Menu) Create(_transform.position, 1f, rebuild);
                else Create(_transform.position, 0.35f, rebuild);
            }
            else if (_Type == TileType.Bridge || _Type == TileType.Steps)
            {
                CreateStepsTile(_transform.position);
            }
            ShowHighlight(false);
        }

    }

    public void InstantiateCopy(Tile fromTile)
    {

        if (LevelManager.inst != null)
        {

            // Mesh IDs are copied before `CreateFromCopy`, because its `PaintTile` call repaints
            // with this tile's own `_meshID` and `_meshBlockID`.
            _meshID = fromTile._meshID;
            _meshBlockID = fromTile._meshBlockID;

            // The height is the source tile's span, top minus bottom. `rebuild` is false, so
            // `AddTile` is asked not to rebuild the mesh for this tile.
            CreateFromCopy(_transform.position, fromTile._centerTop.y - fromTile._centerBottom.y, false);
            ShowHighlight(false);
        }

    }

    /// <summary>
    /// Restores a tile whose fields were already filled from saved data. The scale comes from the
    /// stored span, and paint is applied with `isNewTile` true so loading does not mark the
    /// adventure unsaved. The tile is then registered and scores one point. Neighbours are not
    /// resolved here; `CullAfterLoad` does that once all tiles exist.
    /// </summary>
    public void Load(bool rebuild = true)
    {
        name = string.Format("Tile_{0}_{1}", _Type, _ID);
        ShowHighlight(false);
        _transform.localScale = new Vector3(1f, _height, 1f);
        _transform.localScale = new Vector3(1f, _centerTop.y - _centerBottom.y, 1f);
        // The navpoint sits 0.02 above the top. Its y scale divides by the tile's y scale so it
        // stays 0.1 world units tall: a tile 2 high gives a local 0.05, and 0.05 × 2 = 0.1.
        _navpoint.position = _centerTop + new Vector3(0f, 0.02f, 0f);
        _navpoint.localScale = new Vector3(0.1f, 0.1f / _transform.localScale.y, 0.1f);
        _isDirty = true;
        _sides = new Side[4];

        if (_Type == TileType.Level)
        {
            PaintTile(_meshID, _meshBlockID, true);
        }
        else if (_Type == TileType.Lava)
        {
            PaintTile(MeshBuilder.inst.lavaMeshID, 0, true);
        }
        else if (_Type == TileType.Toxic)
        {
            PaintTile(MeshBuilder.inst.toxicMeshID, 0, true);
        }
        else if (_Type==TileType.Mud)
        {
            PaintTile(MeshBuilder.inst.mudMeshID, 0, true);
        }
        else if (IsWater())
        {
            if (_Type == TileType.Water)
            {
                PaintTile(MeshBuilder.inst.waterMeshID, 0, true);
            }
            else if (_Type == TileType.DarkWater)
            {
                PaintTile(MeshBuilder.inst.darkWaterMeshID, 0, true);
            }
            else if (_Type == TileType.Swamp)
            {
                PaintTile(MeshBuilder.inst.swampMeshID, 0, true);
            }
            else if (_Type == TileType.BrownWater)
            {
                PaintTile(MeshBuilder.inst.brownWaterMeshID, 0, true);
            }

            // Water tiles get their box collider centred on the transform origin, here and again
            // in `Create`.
            BoxCollider c = GetComponent<BoxCollider>();
            if (c!=null)
            {
                c.center = new Vector3(0f, 0f, 0f);
            }
        }

        if (!canNav)
        {
            // Removing the tag keeps the navpoint out of whatever searches for tagged navpoints;
            // the node itself is left as is.
            _navpoint.gameObject.tag = "Untagged";
        }
        // Quads must exist before `AddTile`, since the builder works from `_quads`.
        BuildQuads();
        MeshBuilder.inst.AddTile(this, rebuild);
        if (LevelManager.inst != null)
        {
            LevelManager.inst.AddPoints(1);
        }
    }

    public bool IsWater()
    {
        if (_Type == TileType.Water || _Type == TileType.DarkWater || _Type == TileType.Swamp || _Type == TileType.BrownWater)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Lava tiles never change walkability. The node is looked up lazily from the navpoint. The
    /// trailing `false` is passed through to `SetNodeWalkable` unchanged.
    /// </summary>
    public void SetWalkable(bool canWalk)
    {
        if (_Type == TileType.Lava) return;
        if (_node == null)
        {
            _node = FeatherPath.inst.GetNearest(_navpoint.position);
        }
        if (_node != null)
        {
            FeatherPath.inst.SetNodeWalkable(_node, canWalk, false);
        }
    }

    /// <summary>
    /// Whichever of `CheckNode`, `CheckNodeSpecial` and `CheckNodeSpecial2` runs first decides
    /// which lookup fills `_node`. Later calls of any of them return the cached node until
    /// `ClearNoJump` resets it.
    /// </summary>
    public bool CheckNode()
    {
        if (_node == null)
        {
            _node = FeatherPath.inst.GetNearest(_navpoint.position);
        }
        return (_node != null);
    }

    public bool CheckNodeSpecial()
    {
        if (_node == null)
        {
            _node = FeatherPath.inst.GetNearestSpecial(_navpoint.position);
        }
        return (_node != null);
    }

    public bool CheckNodeSpecial2()
    {
        if (_node == null)
        {
            _node = FeatherPath.inst.GetNearestSpecial2(_navpoint.position);
        }
        return (_node != null);
    }

    /// <summary>
    /// Moves the cached (or nearest) node onto the navpoint after the tile height changes, so
    /// pathfinding follows the new top.
    /// </summary>
    public void RepositionNode()
    {
        if (_node == null)
        {
            _node = FeatherPath.inst.GetNearest(_navpoint.position);
        }
        if (_node != null)
        {
            _node.position = _navpoint.position;
        }
    }

    public void SetNodePenalty(float penalty)
    {
        if (_node == null)
        {
            _node = FeatherPath.inst.GetNearest(_navpoint.position);
        }
        if (_node != null)
        {
            _node.penalty = penalty;
        }
    }

    public void UpdatePenalty()
    {
        if (navPenalty > 0)
        {
            SetNodePenalty(navPenalty);
        }
    }

    public void ShowNavVisuals(bool state)
    {
        // An empty array is allowed and silences both methods. A non-empty array must have at
        // least two entries, since slots 0 and 1 are used directly.
        if (_navpointVisuals.Length == 0) return;

        if (state)
        {
            // A prop that blocks pathfinding takes precedence. Otherwise an unwalkable cached node
            // also shows the blocked visual, and a missing node counts as open.
            if (_blockedByProp != null && _blockedByProp.blocksPathfinding)
            {
                _navpointVisuals[0].SetActive(true);
                _navpointVisuals[1].SetActive(false);
            }
            else if (_node != null && _node.walkable == false)
            {
                _navpointVisuals[0].SetActive(true);
                _navpointVisuals[1].SetActive(false);
            }
            else
            {
                _navpointVisuals[0].SetActive(false);
                _navpointVisuals[1].SetActive(true);
            }
        }
        else
        {
            _navpointVisuals[0].SetActive(false);
            _navpointVisuals[1].SetActive(false);
        }
    }

    /// <summary>
    /// Ignores the tile's real state: `true` shows the open visual and `false` the blocked one,
    /// unlike `ShowNavVisuals`, where `false` hides both.
    /// </summary>
    public void ShowNavVisualsOverride(bool state)
    {
        if (_navpointVisuals.Length == 0) return;

        if (state)
        {
            _navpointVisuals[0].SetActive(false);
            _navpointVisuals[1].SetActive(true);
        }
        else
        {
            _navpointVisuals[0].SetActive(true);
            _navpointVisuals[1].SetActive(false);
        }
    }

    /// <summary>
    /// Order matters here: `SetNeighbours` rebuilds `_neighbours` from saved IDs, which `CullSides`
    /// reads, and `UpdateQuads` then gathers the quads of the sides that remain visible.
    /// </summary>
    public void CullAfterLoad()
    {
        SetNeighbours();
        CullSides();
        UpdateQuads();

        // In the menu, or while an adventure is waiting to load, outer edges (no edge neighbour
        // across side `i`) get their sides re-heighted and dropped. When an adventure is being
        // loaded, raised tiles (bottom above 0) skip this entirely.
        if (GM.inst.state == GameState.Menu || GM.inst.adventureToLoad.Length > 0)
        {
            if (_centerBottom.y > 0f && GM.inst.adventureToLoad.Length > 0)
            {
                return;
            }
            for (int i = 0; i<_sides.Length; i++)
            {
                if (_neighbours[i*2]==null && _sides[i] != null)
                {
                    _sides[i].ReHeightSide2(1f, 0);
                    _sides[i].DropBottomSB(0, 2.1f, this, false);
                }
            }
        }
    }

    /// <summary>
    /// Sets which mesh and block the tile draws with. Editor repaints pass `isNewTile` false, so
    /// the adventure is marked unsaved and the mesh it is leaving is queued for rebuild; creation
    /// and load pass true to skip that.
    /// </summary>
    public void PaintTile(int mID, int bID, bool isNewTile=false)
    {
        if (!isNewTile)
        {
            AdventureManager.inst.SetUnsaved();
            // The old `_meshID` is queued before it is overwritten, so the mesh that loses this
            // tile is rebuilt as well.
            MeshBuilder.inst.dirtyMeshes.Add(_meshID);
            if (_meshID < 3) MeshBuilder.inst.dirtyMeshes.Add(MeshBuilder.inst.dirtSidesMeshID);
        }

        if (_Type == TileType.Level)
        {
            // The mesh ID is clamped into the current theme's material list: with 5 materials, a
            // request of 9 becomes 4 and -1 becomes 0.
            _meshID = Mathf.Clamp(mID, 0, ThemeManager.inst.currentTheme.meshMaterials.Count - 1);
            _meshBlockID = Mathf.Clamp(bID, 0, _meshMaterial.blocks.Count - 1);
            _meshBlockID = 0;
            _meshMaterial = ThemeManager.inst.currentTheme.meshMaterials[_meshID];
            _block = _meshMaterial.blocks[_meshBlockID];
            // Grass materials record the index of the theme's default dirt material in
            // `_meshSideID`.
            if (_meshMaterial.category == MaterialCategories.Grass)
            {
                _meshSideID = ThemeManager.inst.currentTheme.meshMaterials.IndexOf(ThemeManager.inst.currentTheme.defaultDirt);
            }
        }
        else
        {
            _meshID = mID;
            _meshBlockID = 0;
        }
        _isDirty = true;
    }

    public void ShowHighlight(bool state)
    {
        if (_highlight != null)
        {
            _highlight.enabled = state;
        }
    }

    public void ShowSelected(bool state)
    {
        if (_selected != null)
        {
            _selected.enabled = state;
        }
    }

    /// <summary>
    /// Bridge and Steps tiles have a fixed height of 0.15, and their top is taken from the
    /// navpoint's position rather than from the height. They unlink from old neighbours without
    /// re-culling them and start with an empty neighbour array; neighbour searches elsewhere never
    /// link to these types.
    /// </summary>
    public void CreateStepsTile(Vector3 pos)
    {
        _ID = _counter++;
        _centerBottom = pos;
        _height = 0.15f;
        _centerTop = _navpoint.transform.position;
        ClearNeighbours(false);
        _neighbours = new Tile[8];

        SetWalkable(true);
        LevelManager.inst.dirtyPathScan = true;
    }

    /// <summary>
    /// Re-reads the span from the current transform and navpoint after a bridge is moved, and
    /// unlinks it from old neighbours, this time re-culling their sides.
    /// </summary>
    public void AdjustBridgeTile()
    {
        _centerBottom = _transform.position;
        _centerTop = _navpoint.transform.position;
        ClearNeighbours(true);
        _neighbours = new Tile[8];
    }

    /// <summary>
    /// Builds a fresh tile at `pos`: a new ID, a span of `height`, a y scale equal to the height,
    /// and empty neighbour and side arrays. Type-based paint follows, with Level tiles using the
    /// editor's current mesh selection. Quads, and so sides, are built before `FindNeighbours`,
    /// because that method culls the sides and hands the tile to `MeshBuilder`.
    /// </summary>
    public void Create(Vector3 pos, float height, bool rebuild = true)
    {
        _ID = _counter++;
        _centerBottom = pos;
        _height = height;
        _centerTop = new Vector3(_centerBottom.x, _centerBottom.y + height, _centerBottom.z);
        _transform.localScale = new Vector3(1f, height, 1f);
        _neighbours = new Tile[8];
        _sides = new Side[4];

        if (_Type == TileType.Level)
        {
            PaintTile(LevelManager.inst.currentMeshID, LevelManager.inst.currentMeshBlockID, true);
        }
        else if (_Type == TileType.Lava)
        {
            PaintTile(MeshBuilder.inst.lavaMeshID, 0, true);
        }
        else if (_Type == TileType.Toxic)
        {
            PaintTile(MeshBuilder.inst.toxicMeshID, 0, true);
        }
        else if (_Type == TileType.Mud)
        {
            PaintTile(MeshBuilder.inst.mudMeshID, 0, true);
        }
        else if (IsWater())
        {
            if (_Type == TileType.Water)
            {
                PaintTile(MeshBuilder.inst.waterMeshID, 0, true);
            }
            else if (_Type == TileType.DarkWater)
            {
                PaintTile(MeshBuilder.inst.darkWaterMeshID, 0, true);
            }
            else if (_Type == TileType.Swamp)
            {
                PaintTile(MeshBuilder.inst.swampMeshID, 0, true);
            }
            else if (_Type == TileType.BrownWater)
            {
                PaintTile(MeshBuilder.inst.brownWaterMeshID, 0, true);
            }

            BoxCollider c = GetComponent<BoxCollider>();
            if (c != null)
            {
                c.center = new Vector3(0f, 0f, 0f);
            }
        }
        name = string.Format("Tile_{0}_{1}", _Type, _ID);

        BuildQuads();
        FindNeighbours(rebuild);
        // Any new tile invalidates the path graph and the saved state, and refreshes the editor
        // stats.
        LevelManager.inst.dirtyPathScan = true;
        AdventureManager.inst.SetUnsaved();
        UIEditorStats.inst.UpdateStats();
    }

    /// <summary>
    /// Like `Create`, but it keeps the mesh IDs already copied from the source and paints with
    /// `isNewTile` false. That marks the adventure unsaved and queues this tile's mesh as dirty.
    /// </summary>
    public void CreateFromCopy(Vector3 pos, float height, bool rebuild = true)
    {
        _ID = _counter++;
        _centerBottom = pos;
        _height = height;
        _centerTop = new Vector3(_centerBottom.x, _centerBottom.y + height, _centerBottom.z);
        _transform.localScale = new Vector3(1f, height, 1f);
        _neighbours = new Tile[8];
        _sides = new Side[4];
        PaintTile(_meshID, _meshBlockID);
        name = string.Format("Tile_{0}_{1}", _Type, _ID);
        BuildQuads();

        FindNeighbours(rebuild);
        LevelManager.inst.dirtyPathScan = true;
        AdventureManager.inst.SetUnsaved();
    }

    /// <summary>
    /// Rebuilds `_quads` from scratch: the top quad first, then, for Level tiles, four new `Side`
    /// objects, then the quads of every visible side. Only `TileGeoType.Cube` produces geometry;
    /// any other geometry type ends with just the quads of existing visible sides. Calling it
    /// replaces the side objects, so side visibility set earlier by culling is lost until
    /// `CullSides` runs again.
    /// </summary>
    public void BuildQuads()
    {
        _quads = new List<Quad>();
        Quad q;
        switch (_geoType)
        {
            case TileGeoType.Cube:
                if (_sideType == TileSideType.Beveled)
                {
                    // The beveled top is inset by the bevel, so its corners sit ±0.45 from the
                    // centre instead of ±0.5.
                    topWidth = width - bevelWidth;
                    q = new Quad(this);
                    q.p1 = _centerTop + new Vector3(-topWidth, 0f, topWidth);
                    q.p2 = _centerTop + new Vector3(topWidth, 0f, topWidth);
                    q.p3 = _centerTop + new Vector3(topWidth, 0f, -topWidth);
                    q.p4 = _centerTop + new Vector3(-topWidth, 0f, -topWidth);
                    q.face = TileFace.Top;
                    _quads.Add(q);
                    q.SetTopUV(_centerBottom);

                    if (!_block.justTop && !_noSides)
                    {
                        if (_Type == TileType.Level)
                        {
                            Side fs = new Side(this);
                            _sides[0] = fs.Create(TileSideType.Beveled, TileFace.Front, _centerBottom, _centerTop.y, width, bevelWidth);
                            Side rs = new Side(this);
                            _sides[1] = rs.Create(TileSideType.Beveled, TileFace.Right, _centerBottom, _centerTop.y, width, bevelWidth);
                            Side bs = new Side(this);
                            _sides[2] = bs.Create(TileSideType.Beveled, TileFace.Back, _centerBottom, _centerTop.y, width, bevelWidth);
                            Side ls = new Side(this);
                            _sides[3] = ls.Create(TileSideType.Beveled, TileFace.Left, _centerBottom, _centerTop.y, width, bevelWidth);
                        }
                    }

                }
                else
                {
                    q = new Quad(this);
                    q.p1 = _centerTop + new Vector3(-topWidth, 0f, topWidth);
                    q.p2 = _centerTop + new Vector3(topWidth, 0f, topWidth);
                    q.p3 = _centerTop + new Vector3(topWidth, 0f, -topWidth);
                    q.p4 = _centerTop + new Vector3(-topWidth, 0f, -topWidth);
                    q.face = TileFace.Top;
                    _quads.Add(q);
                    q.SetTopUV(_centerBottom);

                    if (!_block.justTop && !_noSides)
                    {
                        if (_Type == TileType.Level)
                        {
                            Side fs = new Side(this);
                            // On a non-beveled tile, each side is beveled only where the edge
                            // neighbour in slot 0, 2, 4 or 6 is water or lava, according to
                            // `_neighboursWater`.
                            _sides[0] = fs.Create((_neighboursWater[0] ? TileSideType.Beveled : TileSideType.Normal), TileFace.Front, _centerBottom, _height, width, bevelWidth);
                            Side rs = new Side(this);
                            _sides[1] = rs.Create((_neighboursWater[2] ? TileSideType.Beveled : TileSideType.Normal), TileFace.Right, _centerBottom, _height, width, bevelWidth);
                            Side bs = new Side(this);
                            _sides[2] = bs.Create((_neighboursWater[4] ? TileSideType.Beveled : TileSideType.Normal), TileFace.Back, _centerBottom, _height, width, bevelWidth);
                            Side ls = new Side(this);
                            _sides[3] = ls.Create((_neighboursWater[6] ? TileSideType.Beveled : TileSideType.Normal), TileFace.Left, _centerBottom, _height, width, bevelWidth);
                        }
                    }
                }
                break;
        }
        Side s = null;
        // Only sides marked visible contribute quads, so culled sides drop out of the mesh.
        for (int i = 0; i<_sides.Length; i++)
        {
            s = _sides[i];
            if (s != null)
            {
                if (s._visible)
                {
                    for (int qs = 0; qs<s._quads.Count; qs++)
                    {
                        _quads.Add(s._quads[qs]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lighter refresh used after height changes. It recreates the top quad unless `_noTop` is set,
    /// and updates the existing `Side` objects in place to the new span instead of recreating them,
    /// so their type and visibility survive. Null sides are skipped.
    /// </summary>
    public void UpdateQuads()
    {
        _quads = new List<Quad>();

        switch (_geoType)
        {
            case TileGeoType.Cube:
                if (!_noTop)
                {
                    Quad q;
                    
                    q = new Quad(this);
                    q.p1 = _centerTop + new Vector3(-topWidth, 0f, topWidth);
                    q.p2 = _centerTop + new Vector3(topWidth, 0f, topWidth);
                    q.p3 = _centerTop + new Vector3(topWidth, 0f, -topWidth);
                    q.p4 = _centerTop + new Vector3(-topWidth, 0f, -topWidth);
                    q.face = TileFace.Top; q.SetTopUV(_centerBottom);
                    _quads.Add(q);
                    
                }
                
                if (_sides[0] != null) _sides[0].Update(_centerBottom, _centerTop.y, width, bevelWidth);
                if (_sides[1] != null) _sides[1].Update(_centerBottom, _centerTop.y, width, bevelWidth);
                if (_sides[2] != null) _sides[2].Update(_centerBottom, _centerTop.y, width, bevelWidth);
                if (_sides[3] != null) _sides[3].Update(_centerBottom, _centerTop.y, width, bevelWidth);
               
                break;
        }
        foreach (Side s in _sides)
        {
            
            if (s != null)
            {
                if (s._visible)
                {
                    foreach (Quad qs in s._quads)
                    {
                        _quads.Add(qs);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Restores neighbour links from `_neighbourIDs` after load. An ID of
    /// `MeshBuilder._tiles.Count` or more flags the adventure's neighbour error and leaves the slot
    /// empty.
    /// </summary>
    public void SetNeighbours()
    {

        _neighbours = new Tile[8];
        int lowN = 0;
        for (int i = 0; i < _neighbourIDs.Length; i++)
        {
            if (_neighbourIDs[i] > -1)
            {
                if (_neighbourIDs[i] < MeshBuilder.inst._tiles.Count)
                {
                    _neighbours[i] = MeshBuilder.inst._tiles[_neighbourIDs[i]];
                    // Counts Level neighbours whose top is no more than 0.5 below this top. For
                    // example, with this top at 2, a neighbour at 1.5 counts and one at 1.4 does
                    // not.
                    if (_neighbours[i]._Type == TileType.Level && _neighbours[i]._centerTop.y - _centerTop.y >= -0.5f)
                    {
                        lowN++;
                    }
                }
                else AdventureManager.inst.errorNeighbours = true;
            }
        }
        // `_blockJump` is set only when all eight slots hold such a neighbour.
        _blockJump = (lowN==8);
    }

    /// <summary>
    /// Recomputes `_neighboursWater` for Level tiles from the current links, treating lava like
    /// water. When any slot is flagged it retypes sides and calls `BuildQuads`, which recreates the
    /// sides from the flags.
    /// </summary>
    public void ScanWaterNeighbours()
    {
        // Check if any neighbours are water

        if (_Type != TileType.Level)
        {
            return;
        }
        if (_neighbours.Length < 8) return;
        bool needRebuild = false;
        for (int i = 0; i < 8; i++)
        {

            if (_neighbours[i] != null)
            {
                if (_neighbours[i].IsWater() || _neighbours[i]._Type == TileType.Lava)
                {
                    _neighboursWater[i] = true;
                    needRebuild = true;
                }
                else
                {
                    _neighboursWater[i] = false;
                }
            }
            else
            {
                _neighboursWater[i] = false;
            }
        }

        if (needRebuild)
        {
            // Find the side neighbours and bevel where they face water
            needRebuild = false;
            for (int i = 0; i < 8; i += 2)
            {
                if (_sides.Length > i && _sides[i] != null)
                {
                    if (_neighboursWater[i])
                    {
                        _sides[i]._type = TileSideType.Beveled;
                        needRebuild = true;
                    }
                    else _sides[i]._type = TileSideType.Normal;
                }
                else
                {
                    Debug.Log("No sides for " + _ID + " at id " + i);
                }
            }

            // Rebuild the quads
            if (needRebuild)
            {
                BuildQuads();
            }
        }
    }

    /// <summary>
    /// Finds neighbours by casting eight rays straight down from y = 20, one per
    /// `TileHelper.offsets` entry around the bottom centre. Each ray is 21 long, so it reaches y =
    /// -1. The first Tile-tagged hit on the same layer that is not a Bridge or Steps becomes
    /// neighbour `i` and is told about this tile in slot `(i + 4) mod 8`. Slots with no hit are not
    /// cleared, so callers allocate a fresh array first.
    /// </summary>
    public void FindNeighbours(bool rebuild = true)
    {
        Vector3 p = new Vector3(_centerBottom.x, 20, _centerBottom.z);
        Ray r = new Ray();
        RaycastHit hit;
        int lowN = 0;
        for (int i =0; i<8; i++)
        {
            r.origin = p + TileHelper.offsets[i];
            r.direction = -Vector3.up;
            if (Physics.Raycast(r, out hit, 21f, LevelManager.inst.selectionMaskCraft))
            {
 
                if (hit.collider.CompareTag("Tile"))
                {
                    Tile t = hit.collider.GetComponent<Tile>();
                    if (t != null && t._layer == _layer && t._Type != TileType.Bridge && t._Type != TileType.Steps)
                    {
                        int nid = i + 4;
                        if (nid > 7) nid -= 8;
                        _neighbours[i] = t;
                        t.SetNeighbour(nid, this);

                        if (t._Type == TileType.Level && t._centerTop.y - _centerTop.y >= -0.5f)
                        {
                            lowN++;
                        }
                    }
                    else
                    {
                        uTools.LogWarning("wrong layer?", Color.red);
                    }
                }
            }
            else
            {
                uTools.LogWarning("No neighbours " + _ID, Color.red);
            }
        }
        _blockJump = (lowN==8);
        // For non-bridge tiles, culling runs once the links exist, and then the tile is registered
        // with the builder.
        if (_Type != TileType.Bridge && _Type != TileType.Steps)
        {
            CullSides();
            MeshBuilder.inst.AddTile(this, rebuild);
        }
    }

    /// <summary>
    /// The same ray search as `FindNeighbours`, without culling, registration or the no-hit
    /// warning; it only refreshes links and `_blockJump`.
    /// </summary>
    public void FindNeighboursQuick()
    {
        Vector3 p = new Vector3(_centerBottom.x, 20, _centerBottom.z);
        Ray r = new Ray();
        RaycastHit hit;
        int lowN = 0;
        for (int i = 0; i < 8; i++)
        {
            r.origin = p + TileHelper.offsets[i];
            r.direction = -Vector3.up;
            if (Physics.Raycast(r, out hit, 21f, LevelManager.inst.selectionMaskCraft))
            {

                if (hit.collider.CompareTag("Tile"))
                {
                    Tile t = hit.collider.GetComponent<Tile>();
                    if (t != null && t._layer == _layer && t._Type != TileType.Bridge && t._Type != TileType.Steps)
                    {
                        int nid = i + 4;
                        if (nid > 7) nid -= 8;
                        _neighbours[i] = t;
                        t.SetNeighbour(nid, this);
                        if (t._Type == TileType.Level && t._centerTop.y - _centerTop.y >= -0.5f)
                        {
                            lowN++;
                        }
                    }
                    else
                    {
                        uTools.LogWarning("wrong layer?", Color.red);
                    }
                }
            }
        }
        _blockJump = (lowN==8);
    }

    /// <summary>
    /// Alternative search: every collider within 1 unit of the top centre is considered, and the
    /// slot comes from `TileHelper.GetNeighbourID` on the two top centres rather than from a fixed
    /// offset. The result needs more than one collider, and this tile's own `_collider` is skipped
    /// in the loop. Unlike the ray versions, it leaves `_blockJump` unchanged.
    /// </summary>
    public void FindNeighboursSphere(bool rebuild = true)
    {
        int found = 0;
        Collider[] results = Physics.OverlapSphere(_centerTop, 1f, LevelManager.inst.selectionMaskCraft);
        if (results.Length > 1)
        {
            foreach (Collider c in results)
            {
                if (_collider != c && c.CompareTag("Tile"))
                {
                    Tile t = c.GetComponent<Tile>();
                    if (t != null && t._layer == _layer && t._Type != TileType.Bridge && t._Type != TileType.Steps)
                    {
                        // found a neighbour...work out direction
                        int n = TileHelper.GetNeighbourID(_centerTop, t._centerTop);
                        int nid = n + 4;
                        if (nid > 7) nid -= 8;
                        _neighbours[n] = t;
                        t.SetNeighbour(nid, this);
                        found++;
                    }
                    else
                    {
                        uTools.LogWarning("wrong layer?", Color.red);
                    }

                }
            }
        }
        else
        {
            uTools.LogWarning("No neighbours " + _ID + " - " + results.Length, Color.red);
        }

        if (_Type != TileType.Bridge && _Type != TileType.Steps)
        {
            CullSides();
            MeshBuilder.inst.AddTile(this, rebuild);
        }
    }

    /// <summary>
    /// Rays start 0.5 above the top and run 1 unit down, so they find surfaces within ±0.5 of this
    /// tile's top. Each same-layer hit sets the flag in this slot and in the hit tile's opposite
    /// slot; Bridge and Steps tiles are not excluded here. All eight flags of this tile are cleared
    /// first.
    /// </summary>
    public void FindNoJumpNeighbours()
    {
        Vector3 p = new Vector3(_centerTop.x, _centerTop.y+0.5f, _centerTop.z);
        Ray r = new Ray();
        RaycastHit hit;
        for (int i = 0; i < 8; i++)
        {
            _noJump[i] = false;
            r.origin = p + TileHelper.offsets[i];
            r.direction = -Vector3.up;
            if (Physics.Raycast(r, out hit, 1f, LevelManager.inst.selectionMaskCraft))
            {

                if (hit.collider.CompareTag("Tile"))
                {
                    Tile t = hit.collider.GetComponent<Tile>();
                    if (t != null)
                    {
                        if (t._layer == _layer)
                        {
                            int nid = i + 4;
                            if (nid > 7) nid -= 8;
                            _noJump[i] = true;
                            t._noJump[nid] = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts linked neighbours that are solid ground, excluding lava, water, toxic and mud tiles.
    /// </summary>
    public int GetNeighbourCount()
    {
        int n = 0;
        for (int i = 0; i < _neighbours.Length; i++)
        {
            if (_neighbours[i] != null && _neighbours[i]._Type != TileType.Lava && !_neighbours[i].IsWater() && _neighbours[i]._Type != TileType.Toxic && _neighbours[i]._Type != TileType.Mud)
            {
                n++;
            }
        }
        return n;
    }

    public void SetVisibilityByLayer()
    {

        //  turn off the tile if it's not on the current layer
        if (_layer != MeshBuilder.inst.currentMeshLayer)
        {
            _collider.enabled = false;
            _selected.enabled = false;
            _highlight.enabled = false;
            _layerOff = true;
            if (_props != null) _props.gameObject.SetActive(false);
            if (_marker != null) _marker.gameObject.SetActive(false);
        }
        //  make sure the collider is turned back on
        else
        {
            if (_collider.enabled == false)
            {
                _collider.enabled = true;
                _layerOff = false;
                if (_props != null) _props.gameObject.SetActive(true);
                if (_marker != null) _marker.gameObject.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Writes a single slot without touching the other tile; the search methods use it to make
    /// links two-way.
    /// </summary>
    public void SetNeighbour(int id, Tile t)
    {
        _neighbours[id] = t;
    }

    /// <summary>
    /// Same culling rules as `CullSides`, except that it never marks a neighbour dirty and it logs
    /// rather than errors on a short neighbour array.
    /// </summary>
    public void CullSidesOld()
    {
        if (_sides.Length == 0) return;
        for (int i = 0; i < 4; i++)
        {
            if (_sides[i] == null) continue;
            if (_neighbours.Length < 8)
            {
                Debug.Log(name + " has only " + _neighbours.Length + " neighbours!!!");
                return;
            }
            if (_neighbours[i * 2] != null)
            {
                int ns = -1;
                if (i >= 2) ns = i - 2;
                else if (i == 0) ns = 2;
                else ns = 3;


                if (_neighbours[i * 2]._sides[ns] == null) continue;

                if (_centerBottom.y < 0.01f && _neighbours[i * 2]._centerBottom.y < 0.01f)
                {
                    if (_centerBottom.y == _neighbours[i * 2]._centerBottom.y && _centerTop.y == _neighbours[i * 2]._centerTop.y)
                    {
                        if (_sides[i] != null)
                        {
                            _sides[i].UpdateVisibility(Visibility.Partial, _sideType, _centerBottom.y);
                            if (_neighbours[i * 2]._sides[ns] != null) _neighbours[i * 2]._sides[ns].UpdateVisibility(Visibility.Partial, _neighbours[i * 2]._sideType, _centerBottom.y);
                        }
                        else
                        {
                            Debug.Log(string.Format("ERROR: i {0}, i*2 {1}, sides {2}", i, i * 2, _sides.Length));
                        }
                    }
                    else if (_centerBottom.y >= _neighbours[i * 2]._centerBottom.y && _centerTop.y <= _neighbours[i * 2]._centerTop.y)
                    {
                        float l = 0f;
                        if (_centerTop.y < _neighbours[i * 2]._centerTop.y) l = _centerTop.y;
                        _sides[i].UpdateVisibility(Visibility.Partial, _sideType, _centerBottom.y);
                        if (_neighbours[i * 2]._sides[ns] != null) _neighbours[i * 2]._sides[ns].UpdateVisibility(Visibility.Full, _neighbours[i * 2]._sideType, l);
                    }
                    else if (_centerBottom.y <= _neighbours[i * 2]._centerBottom.y && _centerTop.y >= _neighbours[i * 2]._centerTop.y)
                    {
                        float l = 0f;
                        if (_centerTop.y > _neighbours[i * 2]._centerTop.y) l = _neighbours[i * 2]._centerTop.y;
                        _sides[i].UpdateVisibility(Visibility.Full, _sideType, l);
                        if (_neighbours[i * 2]._sides[ns] != null) _neighbours[i * 2]._sides[ns].UpdateVisibility(Visibility.Partial, _neighbours[i * 2]._sideType, _centerBottom.y);
                    }
                }
                else
                {
                    _sides[i].UpdateVisibility(Visibility.Full, _sideType, _centerBottom.y);
                    _neighbours[i * 2]._sides[ns].UpdateVisibility(Visibility.Full, _neighbours[i * 2]._sideType, _neighbours[i * 2]._centerBottom.y);
                }
            }
            else
            {
                _sides[i].UpdateVisibility(Visibility.Full, _sideType, _centerBottom.y);
            }
        }
    }

    /// <summary>
    /// Decides how much of each side is shown, comparing this tile's span with the edge neighbour
    /// across it. The pairing is side `i` with neighbour slot `i*2` and that neighbour's side `(i +
    /// 2) mod 4`. When both bottoms are below 0.01 and one span contains the other, the covered
    /// side becomes Partial and the outer side Full. When either tile is raised, both sides are
    /// Full from their own bottoms. A missing neighbour gives Full, and a neighbour without a
    /// facing side is skipped.
    /// </summary>
    public void CullSides()
    {
        if (_sides.Length == 0) return;

        Tile t = null;
        Side s = null;
        Side ns = null;
        for (int i = 0; i < 4; i++)
        {
            if (_sides[i] == null) continue;
            if (_neighbours.Length < 8)
            {
                Debug.LogError(name + " has only " + _neighbours.Length + " neighbours!!!");
                return;
            }

            t = _neighbours[i * 2];
            s = _sides[i];
            if (t != null)
            {
                int n = -1;
                // This maps side 0 to 2, 1 to 3, 2 to 0 and 3 to 1: for example, this tile's Right
                // side (1) meets the neighbour's Left side (3).
                if (i >= 2) n = i - 2;
                else if (i == 0) n = 2;
                else n = 3;
                ns = t._sides[n];

                if (ns == null) continue;

                if (_centerBottom.y < 0.01f && t._centerBottom.y < 0.01f)
                {

                    // Identical spans are tested first, because they also satisfy the containment
                    // test below. Spans that only partly overlap match none of the three branches
                    // and keep their earlier visibility.
                    if (_centerBottom.y == t._centerBottom.y && _centerTop.y == t._centerTop.y)
                    {
                        s.UpdateVisibility(Visibility.Partial, _sideType, _centerBottom.y);
                        ns.UpdateVisibility(Visibility.Partial, t._sideType, _centerBottom.y);

                    }
                    else if (_centerBottom.y >= t._centerBottom.y && _centerTop.y <= t._centerTop.y)
                    {
                        // The third argument stays 0 unless this tile is strictly shorter, in
                        // which case it is this tile's top. For example, this tile spans 0 to 1
                        // and the neighbour spans 0 to 2: this side is Partial, the neighbour's
                        // side is Full with level 1, and the neighbour is marked dirty if its mesh
                        // differs.
                        float l = 0f;
                        if (_centerTop.y < t._centerTop.y)
                        {
                            l = _centerTop.y;
                            if(t._meshID != _meshID)
                            {
                                t._isDirty = true;
                            }
                        }
                        s.UpdateVisibility(Visibility.Partial, _sideType, _centerBottom.y);
                        ns.UpdateVisibility(Visibility.Full, t._sideType, l);
                    }
                    else if (_centerBottom.y <= t._centerBottom.y && _centerTop.y >= t._centerTop.y)
                    {
                        float l = 0f;
                        if (_centerTop.y > t._centerTop.y) l = t._centerTop.y;
                        s.UpdateVisibility(Visibility.Full, _sideType, l);
                        ns.UpdateVisibility(Visibility.Partial, t._sideType, _centerBottom.y);
                    }

                }
                else
                {
                    s.UpdateVisibility(Visibility.Full, _sideType, _centerBottom.y);
                    ns.UpdateVisibility(Visibility.Full, t._sideType, t._centerBottom.y);
                }
            }
            else
            {
                s.UpdateVisibility(Visibility.Full, _sideType, _centerBottom.y);
            }
        }
    }

    /// <summary>
    /// Forces every edge neighbour's facing side back to Full from that neighbour's bottom, without
    /// changing this tile's own sides.
    /// </summary>
    public void TurnOnNeighbourSides()
    {
        for (int i = 0; i < 4; i++)
        {
            if (_sides[i] == null) continue;
            if (_neighbours.Length < 8)
            {
                Debug.Log(name + " has only " + _neighbours.Length + " neighbours!!!");
                return;
            }
            if (_neighbours[i * 2] != null)
            {
                int ns = -1;
                if (i >= 2) ns = i - 2;
                else if (i == 0) ns = 2;
                else ns = 3;

                if (_neighbours[i * 2]._sides[ns] == null) continue;

                _neighbours[i * 2]._sides[ns].UpdateVisibility(Visibility.Full, _neighbours[i * 2]._sideType, _neighbours[i * 2]._centerBottom.y);
            }
        }
    }

    /// <summary>
    /// Editor sculpt step for Level tiles, applied with limits. Tiles carrying bridge, steps or
    /// traversable props may not drop below a span of 1. A prop with a required height stops
    /// further shrinking once the span is at or below it. Growth is capped so the top reaches at
    /// most 5: a top of 4.8 with delta 0.5 gives a delta of 0.2.
    /// </summary>
    public void GrowHeight(float delta, bool rebuild=true)
    {
        if (_Type != TileType.Level) return;

        // special case for staircase made of steps 
        if (_props != null) {  
            if (_props.type == PropType.BRIDGE || _props.type == PropType.STEPS || _props.type == PropType.TRAVERSABLE)
            {
                if(_centerTop.y + delta - _centerBottom.y < 1)
                {
                    return;
                }
            }
         }

        // if this is a prop that has a required height, ensure we don't drop below it
        if (delta<0f && _props!=null && _props.requiredHeight>0f && _centerTop.y - _centerBottom.y <= _props.requiredHeight)
        {
            return;
        }

        // lock to max height
        if (delta > 0f && (_centerTop.y + delta) > 5f)
        {
            delta -= (_centerTop.y + delta) - 5f;
        }

        // When shrinking would leave less than 0.5, check is the thickness that would remain. For a
        // positive remainder its shortfall from 0.5 is added back, which stops the shrink at 0.5,
        // and a remainder of zero or less replaces delta.
        if (delta<0f && (_centerTop.y-_centerBottom.y + delta) < 0.5f)
        {
            // Worked case: a span of 1 with delta -0.75 gives check 0.25, so delta becomes -0.5
            // and the span ends at 0.5. A span of 1 with delta -1.2 gives check -0.2, so delta
            // becomes -0.2 and the span ends at 0.8.
            float check = (_centerTop.y - _centerBottom.y + delta);
            if (check > 0)
            {
                delta += 0.5f - check;
            }
            else delta = check;
        }

        // A final guard requires the new top to stay above the bottom and under 5.15, and a shrink
        // to leave more than 0.4 of span.
        if (_centerTop.y+delta>_centerBottom.y && _centerTop.y+delta<5.15f)
        {
            if ((delta > 0f && _centerTop.y + delta < 5.15f) || (delta<0f && _centerTop.y - _centerBottom.y + delta > 0.4f))
            {
                _centerTop += new Vector3(0f, delta, 0f);

                // After the span changes, the scale, quads, side culling and navpoint are
                // refreshed in that order; `CullSides` needs the updated tops.
                _transform.localScale = new Vector3(1f, _centerTop.y - _centerBottom.y, 1f);
                UpdateQuads();
                CullSides();
                _isDirty = true;
                _navpoint.position = _centerTop + new Vector3(0f, 0.02f, 0f);
                _navpoint.localScale = new Vector3(0.1f, 0.1f / _transform.localScale.y, 0.1f);
                // A top below 0.01 hands the tile to `RemoveTile` instead of rebuilding and moving
                // attachments.
                if (_centerTop.y < 0.01f)
                {
                    MeshBuilder.inst.RemoveTile(this, true, true);
                }
                else
                {
                    if(rebuild) MeshBuilder.inst.BuildMesh();
                    AdjustProps(delta);
                    if (_trigger != null) _trigger._transform.position = _centerTop;
                }
                RepositionNode();
                LevelManager.inst.dirtyPathScan = true;
                AdventureManager.inst.SetUnsaved();
            }
        }
    }

    /// <summary>
    /// Variant used for continuous sculpting. There is no max clamp or minimum-thickness snapping,
    /// just a single bound that keeps the top above the bottom and under 5.5. It never calls
    /// `AdjustProps` or `SetUnsaved`. When called from a wall, the rebuild is deferred by adding to
    /// `rebuildTimer` rather than building immediately, and the path-scan flag is optional.
    /// </summary>
    public void GrowHeightRealtime(float delta, bool rebuild = true, bool markPathDirty = true, bool fromWall = false)
    {
        if (_Type != TileType.Level) return;

        // special case for staircase made of steps 
        if (_props != null)
        {
            if (_props.type == PropType.BRIDGE || _props.type == PropType.STEPS || _props.type == PropType.TRAVERSABLE)
            {
                if (_centerTop.y + delta - _centerBottom.y < 1)
                {
                    return;
                }
            }
        }

        // if this is a prop that has a required height, ensure we don't drop below it
        if (delta < 0f && _props != null && _props.requiredHeight > 0f && _centerTop.y - _centerBottom.y <= _props.requiredHeight)
        {
            return;
        }

        if (_centerTop.y + delta > _centerBottom.y && _centerTop.y + delta < 5.5f)
        {

            _centerTop += new Vector3(0f, delta, 0f);

            _transform.localScale = new Vector3(1f, _centerTop.y - _centerBottom.y, 1f);
            UpdateQuads();
            CullSides();
            _isDirty = true;
            _navpoint.position = _centerTop + new Vector3(0f, 0.02f, 0f);
            _navpoint.localScale = new Vector3(0.1f, 0.1f / _transform.localScale.y, 0.1f);
            if (_centerTop.y < 0.01f)
            {
                MeshBuilder.inst.RemoveTile(this, true, true);
            }
            else
            {
                if (rebuild)
                {
                    if (!fromWall)
                    {
                        MeshBuilder.inst.BuildMesh();
                    }
                    else MeshBuilder.inst.rebuildTimer += 0.01f;
                }
            }

            RepositionNode();
            if(markPathDirty) LevelManager.inst.dirtyPathScan = true;
        }
    }

    /// <summary>
    /// Breadth-first flood over neighbour links, collecting every tile reachable through tiles of
    /// the same `_Type` as `t`, including `t` itself. `pre` is the current ring, `next` the one
    /// being gathered, and `connected` the result. The `Contains` checks stop revisits, so the loop
    /// ends when a ring adds nothing new.
    /// </summary>
    private List<Tile> GetConnectedTiles(Tile t)
    {
        Tile nt = null;
        List<Tile> connected = new List<Tile>();
        List<Tile> next = new List<Tile>();
        List<Tile> pre = new List<Tile>();
        connected.Add(t);

        bool look = false;

        for (int i=0; i<t._neighbours.Length ; i++)
        {
            nt = t._neighbours[i];
            if(nt!=null && nt._Type == t._Type)
            {
                pre.Add(nt);
                look = true;
            }
        }
        
        
        while (look)
        {
            look = false;
            if (pre.Count > 0)
            {
                for (int i = 0; i < pre.Count; i++)
                {
                    for (int j = 0; j < pre[i]._neighbours.Length; j++)
                    {
                        nt = pre[i]._neighbours[j];
                        if(nt!=null && nt._Type == t._Type && !pre.Contains(nt) && !connected.Contains(nt) && !next.Contains(nt))
                        {
                            next.Add(nt);
                        }
                    }
                }

                for (int i=0; i<pre.Count; i++)
                {
                    connected.Add(pre[i]);
                }

                pre.Clear();
                if (next.Count > 0)
                {
                    for (int i = 0; i < next.Count; i++)
                    {
                        pre.Add(next[i]);
                    }
                    next.Clear();
                    look = true;
                }
            }
        }

        return connected;
    }

    /// <summary>
    /// Raises the tile by the current sculpt height, moving bottom, top and transform together so
    /// the thickness is kept. Level tiles must stay under 5.25 and have nothing selectable within
    /// 1.5 above their top. Other types, such as water, raise their whole connected same-type
    /// region instead.
    /// </summary>
    public void Lift(bool rebuild = true)
    {
        if (_Type == TileType.Level)
        {
            if (_centerTop.y + LevelManager.inst.currentSculptHeight < 5.25f)
            {
                RaycastHit hit;
                if (!Physics.Raycast(_centerTop, Vector3.up, out hit, 1.5f, LevelManager.inst.selectionMaskCraft))
                {
                    Vector3 pos = new Vector3(0f, LevelManager.inst.currentSculptHeight, 0f);
                    _centerBottom += pos;
                    _centerTop += pos;
                    _transform.position += pos;
                    UpdateQuads();
                    CullSides();
                    _isDirty = true;
                    if (rebuild) MeshBuilder.inst.BuildMesh();
                    AdjustProps(LevelManager.inst.currentSculptHeight);
                    RepositionNode();
                    LevelManager.inst.dirtyPathScan = true;
                    AdventureManager.inst.SetUnsaved();
                }
                else UIEditorErrorPanel.inst.AddError("CANNOT RAISE TILE FURTHER");
            }
        }
        else
        {
            // attempt to find other tiles of the same type
            if (_centerTop.y + LevelManager.inst.currentSculptHeight < 5.25f)
            {
                Vector3 pos = new Vector3(0f, LevelManager.inst.currentSculptHeight, 0f);
                List<Tile> related = GetConnectedTiles(this);
                Tile nt = null;
                related.Remove(this);
                _centerBottom += pos;
                _centerTop += pos;
                _transform.position += pos;
                UpdateQuads();
                AdjustProps(LevelManager.inst.currentSculptHeight);
                for (int i=0; i<related.Count; i++)
                {
                    nt = related[i];
                    if (nt != null)
                    {
                        // `diff` is measured after this tile moved, so each connected tile's props
                        // shift by the gap to the new level. For example, this tile goes from 1.0
                        // to 1.5: a neighbour at 1.0 moves its props by 0.5, and one at 0.75 by
                        // 0.75.
                        float diff = _centerTop.y - nt._centerTop.y;
                        // Connected tiles are snapped to this tile's new bottom and top, not
                        // offset, so the whole region ends at one level. Their sides are not
                        // re-culled here.
                        nt._centerBottom = new Vector3(nt._centerBottom.x, _centerBottom.y, nt._centerBottom.z);
                        nt._centerTop = new Vector3(nt._centerTop.x, _centerTop.y, nt._centerTop.z);
                        nt._transform.position = new Vector3(nt._transform.position.x, _transform.position.y, nt._transform.position.z);
                        nt.UpdateQuads();
                        nt.AdjustProps(diff);
                    }
                }

                _isDirty = true;
                if (rebuild) MeshBuilder.inst.BuildMesh();
                RepositionNode();
                LevelManager.inst.dirtyPathScan = true;
                AdventureManager.inst.SetUnsaved();
            }
        }
    }

    /// <summary>
    /// Lowers by the sculpt height, but never below 0. A bottom of 0.25 with a sculpt height of 0.5
    /// moves down only 0.25, ending at 0. Level tiles lower only if the ray from 0.1 under the
    /// bottom finds nothing within 1.5, or finds only Ground. Other types lower their connected
    /// region without that check.
    /// </summary>
    public void Lower(bool rebuild = true)
    {
        if (_Type == TileType.Level)
        {

            if (_centerBottom.y > 0f)
            {
                RaycastHit hit;
                Vector3 p = _centerBottom; p.y -= 0.1f;
                // `hit` is read only in the failure branch, where the ray did hit something that
                // is not Ground.
                if (!Physics.Raycast(p, -Vector3.up, out hit, 1.5f, LevelManager.inst.selectionMaskCraft) || hit.collider.CompareTag("Ground"))
                {
                    Vector3 pos = new Vector3(0f, LevelManager.inst.currentSculptHeight, 0f);
                    if (_centerBottom.y - pos.y < 0f)
                    {
                        pos.y = _centerBottom.y;
                    }
                    _centerBottom -= pos;
                    _centerTop -= pos;
                    _transform.position -= pos;
                    UpdateQuads();
                    CullSides();
                    _isDirty = true;
                    if (rebuild) MeshBuilder.inst.BuildMesh();
                    AdjustProps(-pos.y);
                    RepositionNode();
                    LevelManager.inst.dirtyPathScan = true;
                    AdventureManager.inst.SetUnsaved();
                }
                else
                {
                    UIEditorErrorPanel.inst.AddError("CANNOT LOWER TILE FURTHER");
                    uTools.Log("Hit " + hit.collider.name + " at " + hit.distance, Color.red);
                }
            }
            
        }
        else
        {
            // attempt to find other tiles of the same type
            if (_centerBottom.y > 0f)
            {
                Vector3 p = _centerBottom; p.y -= 0.1f;

                Vector3 pos = new Vector3(0f, LevelManager.inst.currentSculptHeight, 0f);
                if (_centerBottom.y - pos.y < 0f)
                {
                    pos.y = _centerBottom.y;
                }
                List<Tile> related = GetConnectedTiles(this);
                Tile nt = null;
                related.Remove(this);

                _centerBottom -= pos;
                _centerTop -= pos;
                _transform.position -= pos;
                UpdateQuads();
                AdjustProps(-pos.y);

                for(int i=0; i<related.Count; i++)
                {
                    nt = related[i];
                    if (nt != null)
                    {
                        nt._centerBottom = new Vector3(nt._centerBottom.x, _centerBottom.y, nt._centerBottom.z);
                        nt._centerTop = new Vector3(nt._centerTop.x, _centerTop.y, nt._centerTop.z);
                        nt._transform.position = new Vector3(nt._transform.position.x, _transform.position.y, nt._transform.position.z);
                        nt.UpdateQuads();
                        // Unlike `Lift`, every connected tile shifts its props by the same amount
                        // this tile moved, not by its own height difference.
                        nt.AdjustProps(-pos.y);
                    }
                }
                _isDirty = true;
                if (rebuild) MeshBuilder.inst.BuildMesh();
                RepositionNode();
                LevelManager.inst.dirtyPathScan = true;
                AdventureManager.inst.SetUnsaved();
            }
        }
    }

    /// <summary>
    /// Removes this tile from each neighbour's slots and marks those neighbours dirty, optionally
    /// re-culling them so sides that were hidden against this tile reappear. This tile's own array
    /// is left as is; callers replace it.
    /// </summary>
    public void ClearNeighbours(bool cullSides=true)
    {
        for (int i = 0; i<_neighbours.Length; i++)
        {
            if (_neighbours[i] != null)
            {
                for (int j = 0; j<_neighbours[i]._neighbours.Length; j++)
                {
                    if (_neighbours[i]._neighbours[j] == this)
                    {
                        _neighbours[i]._neighbours[j] = null;
                        _neighbours[i]._isDirty = true;
                        if(cullSides) _neighbours[i].CullSides();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only empties this tile's own slots; neighbours keep their references back to it.
    /// </summary>
    public void ClearTileNeighboursOnError()
    {
        for (int i = 0; i < _neighbours.Length; i++)
        {
            _neighbours[i] = null;
        }
    }

    public bool CheckGroundTile()
    {
        // A ground tile starts within 0.1 of zero and tops out below 0.6, so a default 0.5-high
        // tile at ground level qualifies.
        if (_centerBottom.y<0.1f && _centerTop.y < 0.6f) return true;
        return false;
    }

    /// <summary>
    /// Decides whether a jump through slot `slot` (0 to 7) is allowed. A no-jump flag always
    /// forbids it. An empty slot allows it, as does a neighbour more than 1 lower: a top of 3
    /// against 1.5 gives 1.5, which passes. From solid ground, a lava, water, toxic or mud
    /// neighbour also allows it.
    /// </summary>
    public bool CheckJump(int slot)
    {
        if (_noJump[slot]) return false;

        if (_neighbours[slot] == null) return true;
        if (_neighbours[slot]._centerTop.y < _centerTop.y && _centerTop.y - _neighbours[slot]._centerTop.y > 1f) return true;

        if (_Type != TileType.Lava && !IsWater() && _Type != TileType.Toxic && _Type != TileType.Mud)
        {
            if (_neighbours[slot]._Type == TileType.Lava || _neighbours[slot].IsWater() || _neighbours[slot]._Type == TileType.Toxic || _neighbours[slot]._Type == TileType.Mud) return true;
        }
        return false;
    }

    /// <summary>
    /// Reallocates the flags if fewer than eight survived serialization, clears them, and drops the
    /// cached node so the next lookup finds it again.
    /// </summary>
    public void ClearNoJump()
    {
        if (_noJump.Length < 8) _noJump = new bool[8];
        for (int i = 0; i < _noJump.Length; i++)
        {
            _noJump[i] = false;
        }
        _node = null;
    }

    /// <summary>
    /// Only the first prop attaches; while `_props` is set, later calls are ignored. Any accepted
    /// prop dirties the path scan, and only non-new ones mark the adventure unsaved.
    /// </summary>
    public void AttatchProp(Prop item, bool isNew=true)
    {
        if (_props == null)
        {
            _props = item;
            if (LevelManager.inst != null) LevelManager.inst.dirtyPathScan = true;
            if (!isNew)
            {
                AdventureManager.inst.SetUnsaved();
            }
        }
    }

    /// <summary>
    /// Replaces any existing marker and gives the new one a back-reference to this tile. `item`
    /// must be non-null.
    /// </summary>
    public void AttachMarker(Marker item, bool isNew=true)
    {
        _marker = item;
        _marker.tile = this;
        if (!isNew)
        {
            AdventureManager.inst.SetUnsaved();
        }
    }

    public void RemoveMarker()
    {
        _marker = null;
        AdventureManager.inst.SetUnsaved();
    }

    public void RemoveEnemyMarker()
    {
        _marker = null;
        AdventureManager.inst.SetUnsaved();
    }

    /// <summary>
    /// Colours all four corners of every current quad, so it must run after the quads are built.
    /// `height` indexes the seven-entry shade table and must be 0 to 6.
    /// </summary>
    public void SetQuadWaterColour(int height)
    {
        for (int i = 0; i < _quads.Count; i++)
        {
            _quads[i].col1 = waterDepthColors[height];
            _quads[i].col2 = waterDepthColors[height];
            _quads[i].col3 = waterDepthColors[height];
            _quads[i].col4 = waterDepthColors[height];
        }
    }

    /// <summary>
    /// Clears the prop only when `item` is the attached one, so removing some other prop leaves
    /// this tile unchanged.
    /// </summary>
    public void RemoveProp(Prop item)
    {
        if (_props == item)
        {
            _props = null;
            LevelManager.inst.dirtyPathScan = true;
            AdventureManager.inst.SetUnsaved();
        }
    }

    /// <summary>
    /// Adjusts any props the tile has. Called by GrowHeight, Lift and Lower functions
    /// </summary>
    /// <param name="amount">The amount the tile has been already adjusted by</param>
    private void AdjustProps(float amount)
    {
        if (_props!=null)
        {
            if (!_props.forceGrounded)
            {
                // A free prop follows the tile only if its new y stays within the span (above the
                // bottom, at or below the top); otherwise it stays where it is. A grounded prop is
                // instead re-placed at the bottom plus its `idealPosYFromTop` offset.
                float newProp = _props.transform.position.y + amount;
                if (newProp > _centerBottom.y && newProp <= _centerTop.y)
                {
                    _props.transform.position += new Vector3(0f, amount, 0f);
                }
            }
            else
            {
                _props.transform.position = _centerBottom + new Vector3(0f, _props.idealPosYFromTop, 0f);
            }
            if (_props != null)
            {
                if (_props.onTileChange != null) EventDelegate.Execute(_props.onTileChange);
            }
        }
        // The marker shifts by the same amount, while notification nodes, switches and logic
        // blocks snap to the new top. `_logicBlock` is tested with Unity's object truthiness, so a
        // destroyed block also counts as absent.
        if (_marker != null)
        {
            _marker.transform.position += new Vector3(0f, amount, 0f);
        }
        if (_notificationNode != null)
        {
            _notificationNode.transform.position = _centerTop;
        }
        if (_logicSwitch != null)
        {
            _logicSwitch.transform.position = _centerTop;
        }
        if (_logicBlock)
        {
            _logicBlock.transform.position = _centerTop;
        }
        LevelManager.inst.dirtyPathScan = true;
        AdventureManager.inst.SetUnsaved();
    }

    /// <summary>
    /// Pushes out the first quad of each side that has no edge neighbour: 0.05 outward along its
    /// axis, 0.05 down at `p1`/`p2`, and each end adjusted by ±0.05 according to the slots on
    /// either side. The side for each empty edge slot must exist and have at least one quad.
    /// </summary>
    public void Expando()
    {
        float offset = 0.05f;

        float off1 = 0f;
        float off2 = 0f;
        float off3 = 0f;
       
        if (_neighbours[0] == null)
        {
            off1 = offset;
            off2 = 0f;
            off3 = 0f;
            // For the front edge: with slots 7 and 6 both empty, the `p2`/`p3` end moves -0.05 in
            // x. With slot 7 filled it moves +0.05, and with only slot 6 filled it stays put.
            if (_neighbours[7] == null && _neighbours[6]==null) off2 = -offset;
            else if (_neighbours[7] != null) off2 = offset;
            if (_neighbours[1] == null && _neighbours[2] == null) off3 = offset;
            else if (_neighbours[1] != null) off3 = -offset;

            _sides[0]._quads[0].p1.z += off1;
            _sides[0]._quads[0].p2.z += off1;
            _sides[0]._quads[0].p3.z += off1;
            _sides[0]._quads[0].p4.z += off1;

            _sides[0]._quads[0].p1.y -= off1;
            _sides[0]._quads[0].p2.y -= off1;

            _sides[0]._quads[0].p2.x += off2;
            _sides[0]._quads[0].p3.x += off2;

            _sides[0]._quads[0].p1.x += off3;
            _sides[0]._quads[0].p4.x += off3;
        }

        if (_neighbours[2] == null)
        {
            off1 = offset;
            off2 = 0f;
            off3 = 0f;
            if (_neighbours[1] == null && _neighbours[0] == null) off2 = -offset;
            else if (_neighbours[1] != null) off2 = offset;
            if (_neighbours[3] == null && _neighbours[4] == null) off3 = offset;
            else if (_neighbours[3] != null) off3 = -offset;

            _sides[1]._quads[0].p1.x += off1;
            _sides[1]._quads[0].p2.x += off1;
            _sides[1]._quads[0].p3.x += off1;
            _sides[1]._quads[0].p4.x += off1;

            _sides[1]._quads[0].p1.y -= off1;
            _sides[1]._quads[0].p2.y -= off1;

            _sides[1]._quads[0].p2.z -= off2;
            _sides[1]._quads[0].p3.z -= off2;

            _sides[1]._quads[0].p1.z -= off3;
            _sides[1]._quads[0].p4.z -= off3;

        }

        if (_neighbours[4] == null)
        {
            off1 = offset;
            off2 = 0f;
            off3 = 0f;
            if (_neighbours[3] == null && _neighbours[2] == null) off2 = -offset;
            else if (_neighbours[3] != null) off2 = offset;
            if (_neighbours[5] == null && _neighbours[6] == null) off3 = offset;
            else if (_neighbours[5] != null) off3 = -offset;

            _sides[2]._quads[0].p1.z -= off1;
            _sides[2]._quads[0].p2.z -= off1;
            _sides[2]._quads[0].p3.z -= off1;
            _sides[2]._quads[0].p4.z -= off1;

            _sides[2]._quads[0].p1.y -= off1;
            _sides[2]._quads[0].p2.y -= off1;

            _sides[2]._quads[0].p2.x -= off2;
            _sides[2]._quads[0].p3.x -= off2;

            _sides[2]._quads[0].p1.x -= off3;
            _sides[2]._quads[0].p4.x -= off3;
        }

        if (_neighbours[6] == null)
        {
            off1 = offset;
            off2 = 0f;
            off3 = 0f;
            if (_neighbours[7] == null && _neighbours[0] == null) off2 = -offset;
            else if (_neighbours[7] != null) off2 = offset;
            if (_neighbours[5] == null && _neighbours[4] == null) off3 = offset;
            else if (_neighbours[5] != null) off3 = -offset;

            _sides[3]._quads[0].p1.x -= off1;
            _sides[3]._quads[0].p2.x -= off1;
            _sides[3]._quads[0].p3.x -= off1;
            _sides[3]._quads[0].p4.x -= off1;

            _sides[3]._quads[0].p1.y -= off1;
            _sides[3]._quads[0].p2.y -= off1;

            _sides[3]._quads[0].p2.z -= off2;
            _sides[3]._quads[0].p3.z -= off2;

            _sides[3]._quads[0].p1.z -= off3;
            _sides[3]._quads[0].p4.z -= off3;
        }
    }

    /// <summary>
    /// Pairs with `SetNeighboursFromIDs` for saving: empty slots become -1, others store the
    /// neighbour's `_ID`.
    /// </summary>
    public void SetNeighbourIDs()
    {
        _neighbourIDs = new int[_neighbours.Length];
        for (int i=0; i<_neighbours.Length; i++)
        {
            if (_neighbours[i] != null)
            {
                _neighbourIDs[i] = _neighbours[i]._ID;
            }
            else _neighbourIDs[i] = -1;
        }

    }

    /// <summary>
    /// Resolves each non-negative ID directly as an index into `MeshBuilder._tiles`. This only
    /// restores the right tiles when a tile's `_ID` equals its list position, and, without the
    /// range check that `SetNeighbours` has, every stored ID must be in range.
    /// </summary>
    public void SetNeighboursFromIDs()
    {
        _neighbours = new Tile[_neighbourIDs.Length];
        for (int i=0; i<_neighbourIDs.Length; i++)
        {
            if (_neighbourIDs[i] > -1)
            {
                _neighbours[i] = MeshBuilder.inst._tiles[_neighbourIDs[i]];
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        // Editor gizmo for a selected tile: a green or red sphere for a walkable or blocked node,
        // and lines to each node connection. Nothing is drawn before a node is cached.
        if (_node == null) return;
        Gizmos.color = _node.walkable ? Color.green : Color.red;
        Gizmos.DrawSphere(_centerTop, 0.1f);
        Gizmos.color = new Color(0, 0, 1, 0.9f);
        for (int i = 0; i < _node.connections.Count; i++)
        {
            Gizmos.DrawLine(_node.position, _node.connections[i].position);
        }
    }

}
