/*
 * Represents a placeable level object for the editor and the game. It applies its colour and scale
 * look, tracks the grid Tile it sits on and the tiles it blocks, and lets the editor select,
 * rotate, move and recolour it. CheckTileExtents decides whether a tile can hold the prop, along
 * with any neighbours its tileBlockArea bounds overlap for multi-tile props. SetupTileExtents then
 * records the blocked tiles both in blockedTiles and on each Tile's _blockedByProp, and
 * ClearBlockedTileList undoes both. The static currentProp holds the one selected prop. Changing
 * the tile, rotation or height fires the onTileChange delegates.
 */
using UnityEngine;
using System.Collections.Generic;

public class Prop : MonoBehaviour
{
    #region Fields
    public int id;
    public Tile tile;
    
    public Prop[] variations;
    public int variationIndex = -1;
	
	public string tileSize = "1x1";
    public string description = string.Empty;
	public string internalName = string.Empty;

    public bool canRename = false;
    [HideInInspector] public List<EventDelegate> onTileChange = new List<EventDelegate>();

    public bool restrictSide = false;
    public bool forceGrounded = false;
    /// <summary>
    /// Minimum distance between a tile's bottom and top centres for it to hold the prop. With
    /// forceGrounded it is also the least rise of every other footprint height above the lowest
    /// one. 0 turns off the first check.
    /// </summary>
    public float requiredHeight = 0;
    /// <summary>
    /// -1 skips the multi-tile footprint checks in CheckTileExtents and makes Rotate turn without
    /// any checks. Values of 1 or less make SetupTileExtents block only the central tile.
    /// </summary>
    public int requiredTileCount = -1;
    public int requiredPoints = 5;
    public int requiredLevel = 1;

    public bool canRotate = false;
    public bool canMove = false;
    public bool restrictFloorTiles = false;
    public float idealPosYFromTop = 0;

    public bool randomiseAngle = false;
    public bool randomiseScale = false;

    /// <summary>
    /// Move keeps the prop at least x above the tile's bottom centre and at least y below its top
    /// centre.
    /// </summary>
    public Vector2 clampMove = new Vector2(0.5f, 0.5f);
    public float minRandomScale = 0.9f;
    public float maxRandomScale = 1.1f;

	public PropType type;
	public PropCategory category;

    public bool blocksTile = true;
    public bool blocksPathfinding = true;
    public bool tileSeams = true;
    public bool blocksBarrelPlacement = true;
    public bool blocksClimb = true;
    public bool canSeeThrough = true;

    public List<Tile> blockedTiles = new List<Tile>();

    public Renderer selectedVisual;
    public Renderer tileBlockArea;
    public Transform itemToScale;
    public Renderer itemToColor;
    public Light lightToColor;
    /// <summary>
    /// Index into PropManager.inst.propColors. Below 0, Awake leaves the light and renderer colours
    /// unset.
    /// </summary>
    public int colorLookup;
    public bool staticBatch;

    public bool keepCentralTileUnblocked;
    public bool allowWater = true;
    public Renderer overridePathBlocker;

    public Collider _collider;
    public Transform _transform;
    public Transform lookAtPos;
    /// <summary>
    /// Shared by every Prop, so selecting one prop deselects whichever prop was selected before.
    /// </summary>
    public static Prop currentProp = null;

    public int bridgeLength = 0;
    public int defaultSwitchState = 0;
    public LogicGate logicGate;

    public Ladder _ladder;
    public Door _door;
    public Gate _gate;
    public Sliding _sliding;
    public bool lockThumbnail = false;

    public bool isPreview = false;

    public bool isPlayerSpawn = false;
    public KeyProp attackedKey;
    public Chest attachedChest;
    public Breakable attachedBreakable;
    public Teleporter attachedTeleporter;
    public MarkerHealerSpawn attachedHealerMarker;
    public EnemySpawner attachedEnemySpawner;

    private UIEditorNameDisplay editorNameDisplay;

    #endregion

    #region Init

    void Awake()
    {
        _transform = this.transform;

        // Falls back to the prop's own transform so lookAtPos is never null after Awake.
        if (lookAtPos == null)
        {
            lookAtPos = _transform;
        }

        // Reparenting only happens when a PropManager exists. Static-batched props prefer the
        // level's batch root and fall back to the menu's; if neither root exists, they keep their
        // parent.
        if (PropManager.inst != null)
        {
            if (staticBatch)
            {
                if (LevelManager.inst != null && LevelManager.inst.staticBatchRoot != null)
                {
                    _transform.parent = LevelManager.inst.staticBatchRoot.transform;
                }
                else if (MenuManager.inst != null && MenuManager.inst.staticBatchRoot != null)
                {
                    _transform.parent = MenuManager.inst.staticBatchRoot.transform;
                }
            }   
            else
            {
                _transform.parent = PropManager.inst.transform;
            }         
        }

        if (lightToColor != null && colorLookup > -1)
        {
            lightToColor.color = PropManager.inst.propColors[colorLookup];

            // Ground decals get a light pushed 0.3 back along local z with fixed intensity and
            // range, and wall glyphs get their own fixed values. Other props with a scalable item
            // use its x scale as the light range, e.g. a scale of 2 gives range 2.
            if (category == PropCategory.Decals)
            {
                if (type == PropType.GROUNDDECAL)
                {
                    lightToColor.transform.localPosition = new Vector3(0f, 0f, -0.3f);
                    lightToColor.intensity = 2f;
                    lightToColor.range = 1.5f;
                }
                else if (type == PropType.WALLGLYPH)
                {
                    lightToColor.intensity = 2.5f;
                    lightToColor.range = 2f;
                }
            }
            else if (itemToScale != null)
            {
                lightToColor.range = itemToScale.localScale.x;
            }
        }

        if (itemToColor != null && colorLookup > -1)
        {
            itemToColor.material.SetColor("_Color", PropManager.inst.propColors[colorLookup]);
        }

        // Shadows are turned off on the selection and block-area renderers, so only the prop's own
        // mesh casts or receives them.
        if (selectedVisual != null)
        {
            selectedVisual.castShadows = false;
            selectedVisual.receiveShadows = false;
        }

        if (tileBlockArea != null)
        {
            tileBlockArea.castShadows = false;
            tileBlockArea.receiveShadows = false;
        }
    }

    void Start()
    {
        // Name labels are shown only in the editor state; OnEnterGameplay and OnEnterCraft hide
        // and show them later.
        if (canRename && GM.inst.state == GameState.Editor)
        {
            ShowNameDisplay();
        }     
    }

    #endregion

    #region Tile

    public void AssignTile(Tile theTile)
    {
        tile = theTile;    

        // Listeners run after the new tile is stored, so they can read it.
        if (onTileChange != null) EventDelegate.Execute(onTileChange);
    }

    public void SetVisibility(bool state)
    {
        if (_collider != null) _collider.enabled = state;
        // Sent to every component on this GameObject. DontRequireReceiver lets props without a
        // ChangeVisualState handler ignore it.
        SendMessage("ChangeVisualState", state, SendMessageOptions.DontRequireReceiver);
    }

	public void SetSelected(bool state)
	{
        // Selection is ignored entirely in the menu state.
        if (GM.inst != null && GM.inst.state == GameState.Menu)
        {
            return;
        }

		// When this prop is already current, only its own visual and currentProp change.
		if (currentProp == this)
		{
            if (selectedVisual != null) selectedVisual.enabled = state;
            currentProp = state ? this : null;
		}
		else
		{
			// Deselecting the previous prop calls SetSelected(false) on it, which clears
			// currentProp. Calling SetSelected(false) on a prop that is not current therefore
			// still deselects the current one.
			if (currentProp != null) currentProp.SetSelected(false);

            if (selectedVisual != null) selectedVisual.enabled = state;
            currentProp = state ? this : null;
		}

        // The control panel refreshes after every change except for spawners or while teleporter
        // connections are being edited.
        if (UIPropControlManager.inst != null && type != PropType.SPAWNER && LevelManager.inst.currentEditSubMode != EditSubModes.TeleporterConnection)
        {
            UIPropControlManager.inst.Refresh();
        }
	}

	public void Rotate( int dir, bool reset = true)
	{
        // Callers pass reset true. The recursive retries below pass false so that rotateCounter
        // keeps counting.
        if (reset) rotateCounter = 0;

		// rotateCounter caps the retries at six attempts. If none fits, the prop keeps the last
		// orientation tried and blockedTiles stays cleared.
		if (canRotate && tile != null && rotateCounter < 6)
        {
            // Angles become quarter-turn steps 0–3. For example, 270° gives 3; with dir +1 that is
            // 4, which FixRotationID wraps to 0.
            int current = Mathf.RoundToInt(Mathf.Abs(transform.localEulerAngles.y) / 90);
            int next = FixRotationID(current + dir);

            rotateCounter++;

            if (requiredTileCount > -1)
            {
                // The prop's own blocks are released first. CheckTileExtents fails any tile whose
                // _blockedByProp is set, including one set by this prop.
                ClearBlockedTileList();
                transform.localEulerAngles = new Vector3(0f, 90 * next, 0f);

                if (!CheckTileExtents(tile))
                {
                    // If the new orientation does not fit, the turn continues in the same
                    // direction from it.
                    Rotate(dir, false);
                }
                else
                {
                    SetupTileExtents();
                }

            }
            else
            {
                transform.localEulerAngles = new Vector3(0f, 90 * next, 0f);
            }

            // This also runs once for each retry that passes the guard.
            if (onTileChange != null) EventDelegate.Execute(onTileChange);
        }
	}

    /// <summary>
    /// Turns in quarter steps without tile checks, blocking updates or onTileChange.
    /// </summary>
    public void RotateWithoutTile(int dir)
    {
        if (canRotate)
        {
            int current = Mathf.RoundToInt(Mathf.Abs(transform.localEulerAngles.y) / 90);
            int next = FixRotationID(current + dir);

            transform.localEulerAngles = new Vector3(0f, 90 * next, 0f);
        }
    }

    /// <summary>
    /// Uses 45° steps as the index into the old tile's neighbours, e.g. 90° looks at
    /// _neighbours[2]. The rotation passes when there is no old tile, or when the faced neighbour
    /// is missing or is not a Level tile.
    /// </summary>
    public bool CheckRotationOk()
    {
        bool isAvailable = true;

        int next = Mathf.RoundToInt(Mathf.Abs(transform.localEulerAngles.y) / 45);
        Tile t = LevelManager.inst.OldTile;
        if (t == null) return true;

        if (t._neighbours[next] == null || t._neighbours[next]._Type != TileType.Level)
        {
            isAvailable = true;
        }
        else
        {
            isAvailable = false;
        }

        return isAvailable;
    }

    public void Move(int dir)
    {
        if (canMove && tile != null)
        {
            // Movement happens only when the allowed band is non-empty. For example, with bottom
            // 0, top 3 and clampMove (0.5, 0.5) the band is 0.5–2.5, and a prop at 2.4 moving up
            // by 0.25 stops at 2.5.
            if (tile._centerBottom.y + clampMove.x < tile._centerTop.y - clampMove.y)
            {
                Vector3 pos = transform.position;

                pos.y = Mathf.Clamp(transform.position.y + (dir * 0.25f), tile._centerBottom.y + clampMove.x, tile._centerTop.y - clampMove.y);

                transform.position = pos;
            }

            // Fires even when the band is empty and nothing moved.
            if (onTileChange != null) EventDelegate.Execute(onTileChange);
        }
    }

    #endregion

    #region Misc

    public void CheckProp()
    {
    }

    /// <summary>
    /// Anything below 0 becomes 3 and anything above 3 becomes 0, which wraps a single step of ±1.
    /// </summary>
    private int FixRotationID( int id)
    {
        if (id < 0)
        {
            return 3;
        }
        else if (id > 3)
        {
            return 0;
        }

        return id;
    }

    public void OnEnterGameplay()
    {
        if (canRename)
        {
            HideNameDisplay();
        }
    }

    public void OnEnterCraft()
    {
        if (canRename)
        {
            ShowNameDisplay();
        }
    }

    public void ClearBlockedTileList()
    {
        if (blockedTiles.Count > 0)
        {
            foreach (Tile t in blockedTiles)
            {
                // A tile is released only if it still points at this prop, so blocks that another
                // prop has since claimed are left in place.
                if (t != null && t._blockedByProp == this)
                {
                    t._blockedByProp = null;
                }
            }
            blockedTiles.Clear();
        }
    }

    public void SetupTileExtents()
    {
        // Needs both tile and tileBlockArea set. Expand grows the block box's height by 0.2 so it
        // reaches neighbours at slightly different heights.
        ClearBlockedTileList();

        Bounds b = tileBlockArea.bounds;
        b.Expand(Vector3.up * 0.2f);

        if (!keepCentralTileUnblocked)
        {
            tile._blockedByProp = this;

            if (!blockedTiles.Contains(tile))
            {
                blockedTiles.Add(tile);
            }
        }

        // Most non destructible things do not require additional tile blocks
        if (requiredTileCount <= 1) return;

        // Blocks every neighbour whose collider bounds touch the expanded box.
        for (int n = 0; n < tile._neighbours.Length; n++)
        {
            if (tile._neighbours[n] != null && b.Intersects(tile._neighbours[n]._collider.bounds))
            {
                tile._neighbours[n]._blockedByProp = this;

                if (!blockedTiles.Contains(tile._neighbours[n]))
                {
                    blockedTiles.Add(tile._neighbours[n]);
                }
            }
        }
    }

    public bool CheckTileExtents(Tile t, bool checkPoints = false)
    {
        bool returnVal = true;

        // Checks run in order and return false at the first failure: floor height, tile height
        // span, water, destructible tile type, and then occupancy.
        if (restrictFloorTiles && t._centerTop.y < 0.9f)
        {
            return false;
        }

        if (requiredHeight > 0 && t._centerTop.y - t._centerBottom.y < requiredHeight)
        {
            return false;
        }

        if (t.IsWater() && !allowWater)
        {
            return false;
        }

        if (type == PropType.DESTROY && category == PropCategory.Destructible && t._Type != TileType.Level)
        {
            return false;
        }

        // Is this tile already occupied by us?
        if (t._props == this || t._blockedByProp == this)
        {

        }
        // Is it occupied by another prop?
        else if (!t.IsOpen)
        {
            return false;
        }

        // Multi-tile footprint checks apply only to props that block tiles and have a
        // requiredTileCount.
        if (blocksTile && requiredTileCount != -1)
        {
            Bounds b = tileBlockArea.bounds;
            b.Expand(Vector3.up * 0.2f);

            // Have we checked all tiles required
            int valCount = 0;

            // Occupied on our tile
            if (t._blockedByProp != null)
            {
                return false;
            }

            // Is it a bridge over anything but a water tile
            if (PropManager.inst.spawnedPropPreview != null)
            {
                // While a bridge is being previewed, the tile's height span must be at least 1.
                if (PropManager.inst.spawnedPropPreview.type == PropType.BRIDGE && (t._centerTop.y - t._centerBottom.y) < 1f)
                {
                    return false;
                }
            }

            // Counts how many footprint tiles share each top height. It is used only when
            // forceGrounded allows uneven ground.
            Dictionary<float, int> heightTracker = new Dictionary<float, int>();

            for (int n = 0; n < t._neighbours.Length; n++)
            {
                if (t._neighbours[n] != null && b.Intersects(t._neighbours[n]._collider.bounds))
                {
                    if (!t._neighbours[n].IsOpen)
                    {
                        returnVal = false;
                    }

                    if (forceGrounded)
                    {
                        if (!heightTracker.ContainsKey(t._neighbours[n]._centerTop.y))
                        {
                            heightTracker.Add(t._neighbours[n]._centerTop.y, 1);
                        }
                        else
                        {
                            heightTracker[t._neighbours[n]._centerTop.y]++;
                        }
                    }
                    else if (t._centerTop.y != t._neighbours[n]._centerTop.y)
                    {
                        returnVal = false;
                    }

                    valCount++;
                }
            }

            // The central tile counts as one, so a 4-tile prop needs exactly 3 overlapped
            // neighbours.
            if (valCount != requiredTileCount - 1)
            {
                returnVal = false;
            }

            // The lowest height must not be the centre's and must hold exactly half the footprint
            // (integer division). Every other height must be at least requiredHeight above it. For
            // example, with 4 tiles and requiredHeight 1, a centre at 2 and neighbours at 2, 1 and
            // 1 give {2:2, 1:2}, and this passes.
            if (forceGrounded && returnVal)
            {
                if (heightTracker.ContainsKey(t._centerTop.y))
                {
                    heightTracker[t._centerTop.y]++;
                }
                else
                {
                    heightTracker.Add(t._centerTop.y, 1);
                }


                // first check the center tile, if this is the lowest no good
                float lowest = 99f;

                foreach (KeyValuePair<float, int> val in heightTracker)
                {
                    if (val.Key < lowest)
                    {
                        lowest = val.Key;
                    }
                }

                if (lowest == t._centerTop.y || heightTracker[lowest] != requiredTileCount / 2)
                {
                    returnVal = false;
                }

                if (returnVal)
                {
                    foreach (KeyValuePair<float, int> val in heightTracker)
                    {
                        if (lowest != val.Key)
                        {
                            if (val.Key - lowest < requiredHeight)
                            {
                                returnVal = false;
                            }
                        }
                    }
                }
            }
        }

        // The point budget is checked last, and only when asked for and every earlier check
        // passed.
        if (checkPoints && returnVal)
        {
            if (LevelManager.inst != null)
            {
                returnVal = LevelManager.inst.CanAdd(requiredPoints);
            }
        }

        return returnVal;
    }

    #endregion

    #region Props

    public void CycleColor()
    {
        // Steps to the next palette entry and wraps to 0 past the last one. The colour tweens over
        // 0.25 s.
        colorLookup++;

        if (colorLookup == PropManager.inst.propColors.Length)
        {
            colorLookup = 0;
        }

        if (itemToColor != null)
        {
            GoKitTweenExtensions.colorTo(itemToColor.material, 0.25f, PropManager.inst.propColors[colorLookup], "_Color");
        }

        if (lightToColor != null)
        {
            lightToColor.color = PropManager.inst.propColors[colorLookup];

            // Temp fix for selection aura's
            if (itemToScale != null)
            {
                lightToColor.range = itemToScale.localScale.x;
            }
        }
    }

    public void CycleColor(int col)
    {
        // Jumps straight to the given palette index without a tween.
        colorLookup = col;

        if (itemToColor != null)
        {
            itemToColor.material.SetColor("_Color", PropManager.inst.propColors[colorLookup]);
        }

        if (lightToColor != null)
        {
            lightToColor.color = PropManager.inst.propColors[colorLookup];

            // Temp fix for selection aura's
            if (itemToScale != null)
            {
                lightToColor.range = itemToScale.localScale.x;
            }
        }
    }

    public void CycleScale()
    {
        if (itemToScale != null)
        {
            // Toggles between uniform scale 2 and 1, and the light range follows it.
            if (itemToScale.localScale.x < 2f)
            {
                itemToScale.localScale = new Vector3(2f, 2f, 2f);
            }
            else
            {
                itemToScale.localScale = Vector3.one;
            }

            if (lightToColor != null)
            {
                if (colorLookup > -1) lightToColor.color = PropManager.inst.propColors[colorLookup];

                // Temp fix for selection aura's
                lightToColor.range = itemToScale.localScale.x;
            }
        }
    }

    private void ShowNameDisplay()
    {
        // The label is created once and reused. It stays hidden while internalName is empty.
        if (editorNameDisplay == null)
        {
            editorNameDisplay = UIManager.inst.DeployEditorNameDisplay(_transform);
            editorNameDisplay.nameLabel.text = internalName;
        }

        if (editorNameDisplay != null)
        {
            if (string.IsNullOrEmpty(internalName))
            {
                editorNameDisplay.Toggle(false);
            }
            else
            {
                editorNameDisplay.Toggle(true);
            }
        }
    }

    private void HideNameDisplay()
    {
        if (editorNameDisplay != null)
        {
            editorNameDisplay.Toggle(false);
        }
    }

    public void SetCustomName( string n)
    {
        internalName = n;

        // Updates and shows an existing label, even when the new name is empty.
        if (editorNameDisplay != null)
        {
            editorNameDisplay.nameLabel.text = internalName;
            editorNameDisplay.Toggle(true);
        }
    }

    private void OnDestroy()
    {
        // The label is a separate object, so it is destroyed along with the prop.
        if (editorNameDisplay != null)
        {
            Destroy(editorNameDisplay.gameObject);
        }
    }

    /// <summary>
    /// Counts the turn attempts in one Rotate call and is reset by Rotate when reset is true.
    /// </summary>
    private int rotateCounter;

    #endregion
}
