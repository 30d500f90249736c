/*
 * Indexes prop templates by category at startup, places and removes prop instances on tiles in a
 * level editor, and drives a single placement preview. Awake starts LoadAllProps, which copies the
 * public cached lists into _allPropObjects keyed by PropType name, sorts each list, then sets
 * propsReady and loads the setup level. AddProp looks up a template by category and name, clones
 * it onto a tile and records it in _props and the editor counters, and RemoveProp undoes each of
 * those steps. UpdatePreviewProp keeps one preview clone on the hovered tile, CacheMaterials and
 * UpdatePreviewMaterials swap its materials to show whether placement is valid, and
 * DetachPreviewProp turns it into a real prop through AddProp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class PropManager : MonoBehaviour
{
	/// <summary>
	/// Singleton assigned in Awake; DetachPreviewProp reaches its own state through it.
	/// </summary>
	public static PropManager inst;

	/// <summary>
	/// False until LoadAllProps has indexed and sorted every category; it is set true just before
	/// the next level is loaded.
	/// </summary>
	public bool propsReady;

	public List<Prop> _cachedStatic = new List<Prop>();

	public List<Prop> _cachedStatic2 = new List<Prop>();

	public List<Prop> _cachedStatic3 = new List<Prop>();

	public List<Prop> _cachedTraps = new List<Prop>();

	public List<Prop> _cachedDecals = new List<Prop>();

	public List<Prop> _cachedEffects = new List<Prop>();

	public List<Prop> _traps = new List<Prop>();

	/// <summary>
	/// Live placed instances. AddProp appends, RemoveProp and RemovePropIgnorePropArray remove,
	/// DestroyAllProps clears. Entries can be destroyed objects, so several loops null-check them.
	/// </summary>
	public List<Prop> _props = new List<Prop>();

	/// <summary>
	/// Category name (the PropType enum name) to its templates, sorted by SortByLevelFirst. The cat
	/// string passed to AddProp or UpdatePreviewProp must match one of these keys exactly.
	/// </summary>
	public SortedDictionary<string, List<Prop>> _allPropObjects = new SortedDictionary<string, List<Prop>>();

	public Color[] propColors;

	public Material _previewMaterial;

	public Material _invalidMaterial;

	/// <summary>
	/// Single reusable preview clone; UpdatePreviewProp replaces it only when a template with a
	/// different name is requested.
	/// </summary>
	public Prop spawnedPropPreview;

	public Material lootGlowMaterial;

	/// <summary>
	/// Original material of each preview renderer, so RestoreMaterials can undo the preview and
	/// invalid tints.
	/// </summary>
	private Dictionary<Renderer, Material> _tempMaterials = new Dictionary<Renderer, Material>();

	private void Awake()
	{
		inst = this;
		this.propsReady = false;
		// Keeps the manager and its template index alive across the LoadLevel call at the end of
		// loading.
		UnityEngine.Object.DontDestroyOnLoad(this);
		base.StartCoroutine(this.LoadAllProps());
	}

	private IEnumerator LoadAllProps()
	{
		int modeCounter = 4;
		Stopwatch sw = new Stopwatch();
		sw.Start();
		// Each ForceRotate plus yield pair spreads indexing over frames so the loading icon keeps
		// animating.
		LoadingIcon.inst.ForceRotate();
		yield return null;
		Prop p = null;
		string category = string.Empty;
		if (this._cachedDecals.Count > 0)
		{
			for (int i = 0; i < this._cachedDecals.Count; i++)
			{
				p = this._cachedDecals[i];
				// Every indexed template is reset to level 0, so SortByLevelFirst ends up ordering
				// these lists by name alone.
				p.requiredLevel = 0;
				// Key is the enum name, e.g. a prop of type TRAP is filed under "TRAP".
				category = p.type.ToString();
				if (!this._allPropObjects.ContainsKey(category))
				{
					this._allPropObjects.Add(category, new List<Prop>());
				}
				this._allPropObjects[category].Add(p);
			}
		}
		LoadingIcon.inst.ForceRotate();
		yield return null;
		if (this._cachedStatic.Count > 0)
		{
			for (int i = 0; i < this._cachedStatic.Count; i++)
			{
				p = this._cachedStatic[i];
				p.requiredLevel = 0;
				category = p.type.ToString();
				if (!this._allPropObjects.ContainsKey(category))
				{
					this._allPropObjects.Add(category, new List<Prop>());
				}
				this._allPropObjects[category].Add(p);
				// A prop of type NONE is still indexed, under "NONE", but reported as an error.
				if (p.type == PropType.NONE)
				{
					Debug.LogError(" *** NO TYPE OR CAT - " + p.name + " to " + category);
				}
			}
		}
		LoadingIcon.inst.ForceRotate();
		yield return null;
		if (this._cachedStatic2.Count > 0)
		{
			for (int i = 0; i < this._cachedStatic2.Count; i++)
			{
				p = this._cachedStatic2[i];
				p.requiredLevel = 0;
				category = p.type.ToString();
				if (!this._allPropObjects.ContainsKey(category))
				{
					this._allPropObjects.Add(category, new List<Prop>());
				}
				this._allPropObjects[category].Add(p);
				if (p.type == PropType.NONE)
				{
					Debug.LogError(" *** NO TYPE OR CAT - " + p.name + " to " + category);
				}
			}
		}
		LoadingIcon.inst.ForceRotate();
		yield return null;
		if (this._cachedStatic3.Count > 0)
		{
			for (int i = 0; i < this._cachedStatic3.Count; i++)
			{
				p = this._cachedStatic3[i];
				p.requiredLevel = 0;
				category = p.type.ToString();
				if (!this._allPropObjects.ContainsKey(category))
				{
					this._allPropObjects.Add(category, new List<Prop>());
				}
				this._allPropObjects[category].Add(p);
				if (p.type == PropType.NONE)
				{
					Debug.LogError(" *** NO TYPE OR CAT - " + p.name + " to " + category);
				}
			}
		}
		LoadingIcon.inst.ForceRotate();
		yield return null;
		if (this._cachedTraps.Count > 0)
		{
			for (int i = 0; i < this._cachedTraps.Count; i++)
			{
				p = this._cachedTraps[i];
				p.requiredLevel = 0;
				category = p.type.ToString();
				if (!this._allPropObjects.ContainsKey(category))
				{
					this._allPropObjects.Add(category, new List<Prop>());
				}
				this._allPropObjects[category].Add(p);
			}
		}
		LoadingIcon.inst.ForceRotate();
		yield return null;
		if (this._cachedEffects.Count > 0)
		{
			for (int i = 0; i < this._cachedEffects.Count; i++)
			{
				p = this._cachedEffects[i];
				p.requiredLevel = 0;
				category = p.type.ToString();
				if (!this._allPropObjects.ContainsKey(category))
				{
					this._allPropObjects.Add(category, new List<Prop>());
				}
				this._allPropObjects[category].Add(p);
			}
		}
		yield return null;
		// Templates stay referenced from _allPropObjects, so clearing the source lists loses
		// nothing that lookups need.
		this._cachedStatic.Clear();
		this._cachedStatic2.Clear();
		this._cachedStatic3.Clear();
		this._cachedTraps.Clear();
		this._cachedDecals.Clear();
		using (SortedDictionary<string, List<Prop>>.Enumerator enumerator = this._allPropObjects.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<string, List<Prop>> pr = enumerator.Current;
				// One category is sorted per frame; SortedDictionary enumerates categories in key
				// order.
				pr.Value.Sort(new Comparison<Prop>(this.SortByLevelFirst));
				yield return null;
			}
		}
		sw.Stop();
		// Elapsed seconds, e.g. 1500 ms is logged as 1.5.
		Debug.LogError("Props: " + (float)sw.ElapsedMilliseconds / 1000f);
		sw = null;
		LoadingIcon.inst.ForceRotate();
		yield return null;
		// Set before LoadLevel so code in the next scene sees the index as ready.
		this.propsReady = true;
		GM.inst.LoadLevel("__Setup03", 0f);
		Item.LoadItemVisuals();
		yield break;
	}

	public void SetCurrentProp(Prop item)
	{
		item.SetSelected(true);
	}

	/// <summary>
	/// Returns null when there is no master user, settings or character, when the category is
	/// missing, or when no template has that name; otherwise returns the clone, already registered,
	/// positioned and counted.
	/// </summary>
	public Prop AddProp(string propname, string cat, Tile theTile, bool isNew = true, bool setupExtents = true)
	{
		if (UserManager.master == null || UserManager.master.s == null || GM.theCharacter == null)
		{
			Debug.LogError(" *** No Master User - Add prop");
			return null;
		}
		// These names override whatever cat the caller passed, and "MineFrame" is also renamed to
		// "MineFrame_01" before lookup.
		if (propname == "FirePit03" || propname == "FirePit04")
		{
			cat = "DECORATION";
		}
		else if (propname == "WallHanging01" || propname == "WallHanging02" || propname.Contains("Sign0"))
		{
			cat = "HANGING";
		}
		else if (propname == "MineFrame")
		{
			propname = "MineFrame_01";
			cat = "MINES";
		}
		else if (propname.StartsWith("Gate0"))
		{
			cat = "GATE";
		}
		else if (propname == "FogWBig")
		{
			cat = "HIDDEN";
		}
		// In a loaded adventure with blood display off, "Blood" in the name becomes "Dirt"; the
		// renamed template must exist in the same category or the lookup fails.
		if (!string.IsNullOrEmpty(GM.inst.adventureToLoad) && !UserManager.master.s.showblood && propname.Contains("Blood"))
		{
			propname = propname.Replace("Blood", "Dirt");
		}
		if (this._allPropObjects.ContainsKey(cat))
		{
			// First template in the category whose name matches exactly; the search is linear.
			Prop template = this._allPropObjects[cat].Find((Prop x) => x.name == propname);
			if (template != null)
			{
				// Starts at the tile's transform position; only Level tiles are repositioned
				// below.
				Prop prop = UnityEngine.Object.Instantiate(template, theTile._transform.position, Quaternion.identity) as Prop;
				if (prop != null)
				{
					if (isNew)
					{
						this.SetCurrentProp(prop);
					}
					prop.AssignTile(theTile);
					prop.type = template.type;
					// On Level tiles grounded props sit idealPosYFromTop above the tile's bottom
					// centre, others hang that far below its top centre.
					if (theTile._Type == TileType.Level)
					{
						if (prop.forceGrounded)
						{
							prop.transform.position = theTile._centerBottom + new Vector3(0f, prop.idealPosYFromTop, 0f);
						}
						else
						{
							prop.transform.position = theTile._centerTop - new Vector3(0f, prop.idealPosYFromTop, 0f);
						}
					}
					// Instantiate names the clone "Name(Clone)"; restoring the template name keeps
					// name checks such as "HealingPortal" and DetachPreviewProp's lookup working.
					prop.name = template.name;
					this._props.Add(prop);
					theTile.AttatchProp(prop, isNew);
					if (prop.onTileChange != null)
					{
						EventDelegate.Execute(prop.onTileChange);
					}
					// Uniform random scale between the prop's min and max; both randomisations
					// need itemToScale.
					if (prop.randomiseScale && prop.itemToScale != null)
					{
						float scale = UnityEngine.Random.Range(prop.minRandomScale, prop.maxRandomScale);
						prop.itemToScale.localScale = new Vector3(scale, scale, scale);
					}
					if (prop.randomiseAngle && prop.itemToScale != null)
					{
						float yangle = UnityEngine.Random.Range(0f, 360f);
						prop.itemToScale.localEulerAngles = new Vector3(0f, yangle, 0f);
					}
					// Building points and editor stats are counted here and taken back in
					// RemoveProp with RemovePoints and -1.
					if (LevelManager.inst != null)
					{
						LevelManager.inst.AddPoints(prop.requiredPoints);
						if (UIEditorStats.inst != null)
						{
							if (prop.attachedChest != null)
							{
								UIEditorStats.inst.SetChestValue(prop.attachedChest.chestType, 1);
							}
							else if (prop.type == PropType.TRAP)
							{
								UIEditorStats.inst.SetTrapValue(1);
							}
						}
					}
					prop.gameObject.SendMessage("OnPlaced", SendMessageOptions.DontRequireReceiver);
					// Callers that reposition the prop afterwards pass false and call
					// SetupTileExtents themselves, as DetachPreviewProp does.
					if (setupExtents)
					{
						prop.SetupTileExtents();
					}
				}
				return prop;
			}
			else
			{
				Debug.LogError("Failed to fetch prop of type: " + propname);
			}
		}
		else
		{
			Debug.LogError("Prop Category " + cat + " does not exist!");
		}
		return null;
	}

	/// <summary>
	/// Ascending requiredLevel, ties broken by name. Example: ("Crate", 1) comes before ("Barrel",
	/// 2); two level-0 props order "Barrel" before "Crate".
	/// </summary>
	public int SortByLevelFirst(Prop x, Prop y)
	{
		if (x.requiredLevel == y.requiredLevel)
		{
			return x.name.CompareTo(y.name);
		}
		return x.requiredLevel.CompareTo(y.requiredLevel);
	}

	/// <summary>
	/// Does nothing for null. Otherwise detaches from the tile, drops from _props, clears blocked
	/// tiles, reverses the counters AddProp added, then destroys the object.
	/// </summary>
	public void RemoveProp(Prop p)
	{
		if (p != null)
		{
			if (p.tile != null)
			{
				p.tile.RemoveProp(p);
			}
			if (this._props.Contains(p))
			{
				this._props.Remove(p);
			}
			// Clears the tile's prop only when it is this prop, so another prop keeps its link.
			if (p.tile != null && p.tile._props == p)
			{
				p.tile._props = null;
			}
			p.ClearBlockedTileList();
			if (LevelManager.inst != null)
			{
				// A HealingPortal also refreshes the editor ratio here, as DetachPreviewProp does
				// when one is placed.
				LevelManager.inst.RemovePoints(p.requiredPoints);
				if (UIEditorStats.inst != null)
				{
					if (p.attachedChest != null)
					{
						UIEditorStats.inst.SetChestValue(p.attachedChest.chestType, -1);
					}
					else if (p.type == PropType.TRAP)
					{
						UIEditorStats.inst.SetTrapValue(-1);
					}
					else if (p.name == "HealingPortal")
					{
						UIEditorStats.inst.UpdateRatio(false);
					}
				}
			}
			// Destroy is deferred to the end of the frame, so receivers of OnRemoveProp still run
			// on a live object.
			p.SendMessage("OnRemoveProp", SendMessageOptions.DontRequireReceiver);
			UnityEngine.Object.Destroy(p.gameObject);
		}
	}

	/// <summary>
	/// Lighter removal: p.tile must be non-null, and no counters, blocked tiles or OnRemoveProp
	/// message are touched.
	/// </summary>
	public void RemovePropIgnorePropArray(Prop p)
	{
		if (p != null)
		{
			p.tile.RemoveProp(p);
			if (this._props.Contains(p))
			{
				this._props.Remove(p);
			}
			UnityEngine.Object.Destroy(p.gameObject);
		}
	}

	/// <summary>
	/// Destroys every tracked prop and then every child of this manager. Destroy is deferred, so
	/// childCount stays stable while the loop indexes children.
	/// </summary>
	public void DestroyAllProps()
	{
		foreach (Prop prop in this._props)
		{
			if (prop != null)
			{
				UnityEngine.Object.Destroy(prop.gameObject);
			}
		}
		this._props.Clear();
		if (base.transform.childCount > 0)
		{
			for (int i = 0; i < base.transform.childCount; i++)
			{
				UnityEngine.Object.Destroy(base.transform.GetChild(i).gameObject);
			}
		}
	}

	public void NotifyPropsCraftModeStart()
	{
		foreach (Prop prop in this._props)
		{
			if (prop != null)
			{
				// BroadcastMessage reaches the prop and all its children; props without a handler
				// are skipped.
				prop.BroadcastMessage("OnEnterCraft", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void NotifyPropsGameModeStart()
	{
		foreach (Prop prop in this._props)
		{
			if (prop != null)
			{
				prop.BroadcastMessage("OnEnterGameplay", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public int ChestCount()
	{
		int chestCount = 0;
		for (int i = 0; i < this._props.Count; i++)
		{
			// Counts by category alone, with no component check.
			if (this._props[i].category == PropCategory.Chests)
			{
				chestCount++;
			}
		}
		return chestCount;
	}

	public int ChestCount(ChestType type)
	{
		int chestCount = 0;
		Chest chest = null;
		for (int i = 0; i < this._props.Count; i++)
		{
			if (this._props[i].category == PropCategory.Chests)
			{
				// A Chests-category prop counts only if it also has a Chest component of the
				// requested type.
				chest = this._props[i].GetComponent<Chest>();
				if (chest != null && chest.chestType == type)
				{
					chestCount++;
				}
			}
		}
		return chestCount;
	}

	public int CheckpointCount()
	{
		int checkpointCount = 0;
		for (int i = 0; i < this._props.Count; i++)
		{
			// A checkpoint needs both the Hidden category and the exact name "HealingPortal".
			if (this._props[i] != null && this._props[i].category == PropCategory.Hidden && this._props[i].name == "HealingPortal")
			{
				checkpointCount++;
			}
		}
		return checkpointCount;
	}

	/// <summary>
	/// Picks the template from the edit sub mode: player marker gives PlayerSpawn, save gives
	/// HealingPortal, end gives PlayerExit; otherwise toolbar 1's cached prop, then its sample.
	/// </summary>
	public void UpdatePreviewProp()
	{
		if (LevelManager.inst.currentEditSubMode == EditSubModes.MarkerPlayer)
		{
			this.UpdatePreviewProp("PlayerSpawn", "HIDDEN");
		}
		else if (LevelManager.inst.currentEditSubMode == EditSubModes.MarkerSave)
		{
			this.UpdatePreviewProp("HealingPortal", "HIDDEN");
		}
		else if (LevelManager.inst.currentEditSubMode != EditSubModes.MarkerEnd)
		{
			if (UIToolbar.toolbars[1].cachedProp != null)
			{
				this.UpdatePreviewProp(UIToolbar.toolbars[1].cachedProp);
			}
			else if (UIToolbar.toolbars[1].cachedPropSample != null)
			{
				this.UpdatePreviewProp(UIToolbar.toolbars[1].cachedPropSample.itemName, UIToolbar.toolbars[1].cachedPropSample.itemCategory);
			}
		}
		else
		{
			this.UpdatePreviewProp("PlayerExit", "HIDDEN");
		}
	}

	/// <summary>
	/// Resolves the template and delegates; when it is missing only a warning is logged and the
	/// current preview stays as it was.
	/// </summary>
	public void UpdatePreviewProp(string propname, string cat)
	{
		if (this._allPropObjects.ContainsKey(cat))
		{
			Prop template = this._allPropObjects[cat].Find((Prop x) => x.name == propname);
			if (template != null)
			{
				this.UpdatePreviewProp(template);
				return;
			}
			else
			{
				Debug.LogWarning("Bad prop: " + propname);
				return;
			}
		}
		else
		{
			Debug.LogWarning("Bad category: " + cat);
			return;
		}
	}

	public void UpdatePreviewProp(Prop resource)
	{
		bool needsNewPreview = false;
		// A new preview is needed when none exists or the name differs; the name is reset to
		// resource.name below, so the comparison stays valid.
		if (this.spawnedPropPreview == null || resource.name != this.spawnedPropPreview.name)
		{
			needsNewPreview = true;
		}
		// Without a hovered tile no new clone is made, though an existing preview is still updated
		// below.
		if (LevelManager.inst.OldTile == null)
		{
			needsNewPreview = false;
		}
		Tile oldTile = LevelManager.inst.OldTile;
		if (needsNewPreview)
		{
			Tile tile = LevelManager.inst.OldTile;
			if (resource != null)
			{
				Prop prop = UnityEngine.Object.Instantiate(resource, tile._transform.position, Quaternion.identity) as Prop;
				if (prop != null)
				{
					this.spawnedPropPreview = prop;
					this.SetCurrentProp(prop);
					// SetCurrentProp selects the clone and the next call deselects it again.
					prop.SetSelected(false);
					prop.type = resource.type;
					if (tile._Type == TileType.Level)
					{
						if (prop.forceGrounded)
						{
							prop.transform.position = tile._centerBottom + new Vector3(0f, prop.idealPosYFromTop, 0f);
						}
						else
						{
							prop.transform.position = tile._centerTop - new Vector3(0f, prop.idealPosYFromTop, 0f);
						}
					}
					else
					{
						// Non-Level tiles sink the preview a further 0.175 units below the top
						// centre.
						prop.transform.position = tile._centerTop - new Vector3(0f, prop.idealPosYFromTop + 0.175f, 0f);
					}
					prop.name = resource.name;
					// Records the clone's original materials and applies the preview or invalid
					// tint.
					this.CacheMaterials(prop, oldTile);
				}
				else
				{
					Debug.LogError("No go : " + resource.name);
				}
			}
			else
			{
				Debug.LogError("Prop preview: Failed to fetch prop of type: " + resource.name);
			}
		}
		if (this.spawnedPropPreview != null)
		{
			// Repositioned on every call so the preview follows the hovered tile.
			if (oldTile != null)
			{
				if (oldTile._Type == TileType.Level)
				{
					if (this.spawnedPropPreview.forceGrounded)
					{
						this.spawnedPropPreview.transform.position = oldTile._centerBottom + new Vector3(0f, this.spawnedPropPreview.idealPosYFromTop, 0f);
					}
					else
					{
						this.spawnedPropPreview.transform.position = oldTile._centerTop - new Vector3(0f, this.spawnedPropPreview.idealPosYFromTop, 0f);
					}
				}
				else
				{
					this.spawnedPropPreview.transform.position = oldTile._centerTop - new Vector3(0f, this.spawnedPropPreview.idealPosYFromTop + 0.175f, 0f);
				}
			}
			// Shown only over a free tile, in props mode or a marker sub mode, with no UI open and
			// outside the connection modes; ground decals and wall glyphs also need an open tile.
			bool showPreview = false;
			if (oldTile == null)
			{
				showPreview = false;
			}
			else if (oldTile != null && oldTile.AttachedProp != null)
			{
				showPreview = false;
			}
			else if ((LevelManager.inst.currentEditMode == EditModes.Props || LevelManager.inst.currentEditSubMode == EditSubModes.MarkerPlayer || LevelManager.inst.currentEditSubMode == EditSubModes.MarkerSave || LevelManager.inst.currentEditSubMode == EditSubModes.MarkerEnd) && (!LevelManager.inst.uiOpen && LevelManager.inst.currentEditSubMode != EditSubModes.PropInteractiveConnection && LevelManager.inst.currentEditSubMode != EditSubModes.TeleporterConnection))
			{
				if ((this.spawnedPropPreview.type == PropType.GROUNDDECAL || this.spawnedPropPreview.type == PropType.WALLGLYPH) && oldTile != null && !oldTile.IsOpen)
				{
					showPreview = false;
				}
				else
				{
					showPreview = true;
				}
			}
			// Right or middle mouse dragging hides the preview whatever the checks above decided.
			if (GM.theCharacter.inputMode == InputMode.Mouse && (CameraManager.inst.isRightMouseDragging || CameraManager.inst.isMiddleMouseDragging))
			{
				showPreview = false;
			}
			if (this.spawnedPropPreview.onTileChange != null)
			{
				EventDelegate.Execute(this.spawnedPropPreview.onTileChange);
			}
			this.spawnedPropPreview.gameObject.SetActive(showPreview);
			// Materials are refreshed only while the preview is visible.
			if (this.spawnedPropPreview.gameObject.activeSelf)
			{
				this.UpdatePreviewMaterials(this.spawnedPropPreview, oldTile);
			}
		}
	}

	/// <summary>
	/// Places a real prop where the preview sits if its extents fit tile t; otherwise flashes the
	/// invalid material, reports an error and returns null.
	/// </summary>
	public Prop DetachPreviewProp(Tile t)
	{
		if (PropManager.inst.spawnedPropPreview != null && PropManager.inst.spawnedPropPreview.CheckTileExtents(t, true))
		{
			// The preview's name and type string are exactly the template name and category key,
			// so AddProp finds the same template. Extents are set up only after copying the
			// preview's transform.
			Prop placedProp = this.AddProp(this.spawnedPropPreview.gameObject.name, this.spawnedPropPreview.type.ToString(), t, true, false);
			if (placedProp != null)
			{
				placedProp.transform.rotation = this.spawnedPropPreview.transform.rotation;
				placedProp.transform.position = this.spawnedPropPreview.transform.position;
				this.spawnedPropPreview.gameObject.SetActive(false);
				placedProp.SetupTileExtents();
				placedProp.gameObject.SendMessage("OnPlaced", SendMessageOptions.DontRequireReceiver);
				if (this.spawnedPropPreview.type == PropType.HIDDEN && this.spawnedPropPreview.gameObject.name == "HealingPortal" && UIEditorStats.inst != null)
				{
					UIEditorStats.inst.UpdateRatio(false);
				}
			}
			else
			{
				Debug.LogError("CAN'T PLACE PROP");
			}
			return placedProp;
		}
		PropManager.inst.FlashMaterial(PropManager.inst._invalidMaterial);
		// If the points are affordable, the location is what blocked placement.
		if (LevelManager.inst.CanAdd(PropManager.inst.spawnedPropPreview.requiredPoints))
		{
			UIEditorErrorPanel.inst.AddError("CANNOT PLACE ITEM HERE");
		}
		else
		{
			UIEditorErrorPanel.inst.AddError("INSUFFICIENT BUILDING POINTS");
		}
		return null;
	}

	/// <summary>
	/// Rebuilds the map from scratch, skipping the helper children named Selected, Mask, NavPoint
	/// and TileArea.
	/// </summary>
	public void CacheMaterials(Prop go, Tile tile)
	{
		this._tempMaterials.Clear();
		Renderer[] componentsInChildren = go.GetComponentsInChildren<Renderer>();
		if ((int)componentsInChildren.Length > 0)
		{
			Renderer renderer = null;
			for (int i = 0; i < (int)componentsInChildren.Length; i++)
			{
				renderer = componentsInChildren[i];
				if (renderer != null && !this._tempMaterials.ContainsKey(renderer) && renderer.gameObject.name != "Selected" && renderer.gameObject.name != "Mask" && renderer.gameObject.name != "NavPoint" && renderer.gameObject.name != "TileArea")
				{
					// Reading renderer.material gives the renderer its own material instance,
					// which is what gets restored later.
					this._tempMaterials.Add(renderer, renderer.material);
				}
			}
			// Applies the tint to spawnedPropPreview, which UpdatePreviewProp has just set to go.
			this.UpdatePreviewMaterials(this.spawnedPropPreview, tile);
		}
		go.isPreview = true;
	}

	public void RestoreMaterials(Prop prop)
	{
		// Decals and glyphs are never tinted, so there is nothing to restore.
		if (this.spawnedPropPreview != null && (this.spawnedPropPreview.type == PropType.GROUNDDECAL || this.spawnedPropPreview.type == PropType.WALLGLYPH))
		{
			return;
		}
		if (this._tempMaterials.Count > 0)
		{
			foreach (Renderer key in this._tempMaterials.Keys)
			{
				if (key != null)
				{
					key.material = this._tempMaterials[key];
				}
				else
				{
					Debug.Log("Missing");
				}
			}
		}
		prop.isPreview = false;
	}

	public void UpdatePreviewMaterials(Prop prop, Tile tile)
	{
		if (this.spawnedPropPreview == null)
		{
			return;
		}
		if (this.spawnedPropPreview.type == PropType.GROUNDDECAL || this.spawnedPropPreview.type == PropType.WALLGLYPH)
		{
			return;
		}
		// Valid only when the extents check passes and, for a non-null tile, the tile is open.
		bool placementValid = this.spawnedPropPreview.CheckTileExtents(tile, true);
		if (placementValid && tile != null && !tile.IsOpen)
		{
			placementValid = false;
		}
		if (this._tempMaterials.Count > 0)
		{
			// Every cached renderer gets the same material, invalid or preview.
			foreach (Renderer key in this._tempMaterials.Keys)
			{
				if (!placementValid)
				{
					key.material = this._invalidMaterial;
				}
				else
				{
					key.material = this._previewMaterial;
				}
			}
		}
	}

	public void FlashMaterial(Material m)
	{
		base.StartCoroutine(this.FlashMaterialNow(m));
	}

	/// <summary>
	/// Any running tween on the material is stopped, the tint is set to red, and after 0.25 s it
	/// tweens over 0.25 s to translucent red (alpha 0.15). Every renderer sharing this material
	/// flashes with it.
	/// </summary>
	private IEnumerator FlashMaterialNow(Material m)
	{
		Go.killAllTweensWithTarget(m);
		Color start = new Color(1f, 0f, 0f, 0.15f);
		m.SetColor("_TintColor", Color.red);
		yield return new WaitForSeconds(0.25f);
		m.colorTo(0.25f, start, "_TintColor");
		yield break;
	}
}
