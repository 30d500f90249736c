/*
 * Handles the level editor's build-mode input. Input_Craft stops when the pointer is over UI,
 * calls ProcessTileRay for a world point, and may open the context menu. It then hands control to
 * exactly one handler chosen by currentEditSubMode. Input_Sculpt places paint tiles, starts and
 * commits drag selections, and raises, lowers or deletes tiles. When a tile is part of a
 * multi-tile prop, these edits reach the prop's whole footprint. The marker handlers place or move
 * the player spawn, save and exit markers through PropManager. The handlers share oldTile,
 * rayHitCollider, _selectedtiles, nextClick and the drag fields, and they read them as
 * ProcessTileRay left them earlier in the same call.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public partial class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Hides the drag marquee and puts it back under the indicator with a fixed local scale and
	/// offset, so the next drag starts from the cursor. The stats refresh and the lastDragMoveTime
	/// reset run even when the marquee was already hidden.
	/// </summary>
	public void TurnOffMarquee()
	{
		if (marqueeVisual.enabled)
		{
			marqueeVisual.enabled = false;
			marquee.localScale = new Vector3(1.4f, 0.1f, 1.4f);
			marquee.parent = indicator;
			marquee.localPosition = new Vector3(0f, 2.5f, 0f);
		}
        UIEditorStats.inst.UpdateStats();
		lastDragMoveTime = 0f;
	}

	/// <summary>
	/// Only acts when the tile holds a prop whose requiredTileCount is not -1. It adds the prop's
	/// anchor tile and each blocked tile to _selectedtiles, skipping duplicates, then highlights
	/// every selected tile, not just the new ones. Input_Sculpt calls this while walking
	/// _selectedtiles by index, so tiles appended here are visited later in the same loop.
	/// </summary>
	void SelectAllPropTiles(Tile tile)
	{
		Prop prop = null;
		prop = tile.AttachedProp;

		if (prop != null && prop.requiredTileCount != -1)
		{
			if(!_selectedtiles.Contains(prop.tile))
				_selectedtiles.Add(prop.tile);
			for(int i = 0; i < prop.blockedTiles.Count; i++)
			{
				if(!_selectedtiles.Contains(prop.blockedTiles[i]))
					_selectedtiles.Add(prop.blockedTiles[i]);
			}

			foreach(var t in _selectedtiles)
			{
				t.ShowSelected(true);
			}
		}

	}

	/// <summary>
	/// Builds a new list instead of changing the selection, and highlights nothing. Example: tile A
	/// holds a prop anchored at A that blocks B and C; the result is [A, B, C], because A is not
	/// added twice. A tile with no prop, or with a prop whose requiredTileCount is -1, gives just
	/// [A].
	/// </summary>
	void FindAllPropTiles(Tile tile, out List<Tile> found)
	{
		found = new List<Tile>();
		if(tile != null)
			found.Add(tile);
		Prop prop = null;
		prop = tile.AttachedProp;

		if (prop != null && prop.requiredTileCount != -1)
		{
			if(!found.Contains(prop.tile))
				found.Add(prop.tile);
			for(int i = 0; i < prop.blockedTiles.Count; i++)
			{
				if(!found.Contains(prop.blockedTiles[i]))
					found.Add(prop.blockedTiles[i]);
			}
		}

	}

	public void ResetTestLevel()
	{
		minEnemyKills = false;
		canFinishAdventure = false;
	}

	void Input_Craft()
	{
		if (GM.theCharacter == null)
			return;
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			// In mouse mode, a UI hit reported by the camera ends the call before any raycast.
			if(CameraManager.inst.CheckUICollision())
			{
				return;
			}
		}
		// hit is the world point under the cursor; only Input_Sculpt uses it.
		Vector3 hit = ProcessTileRay();

		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			// Mouse mode also stops when the ray hit nothing or when LevelManager's own UI check
			// fires. Controller mode skips both checks.
			if (rayHitCollider == null)
			{
				return;
			}
			if (CheckUICollision())
			{
				return;
			}
		}


		// The context menu opens in every sub-mode except the two connection editors. Any prop
		// preview is destroyed first, and gamepad focus moves to the menu. The sub-mode dispatch
		// below still runs in the same call.
		if (GetContextMenuButton() && currentEditSubMode != EditSubModes.EnemyPathing && currentEditSubMode != EditSubModes.PropInteractiveConnection)
		{
			if (PropManager.inst.spawnedPropPreview != null)
			{
				Destroy(PropManager.inst.spawnedPropPreview.gameObject);
			}
			UIContextMenu.inst.ToggleContextMenu(true);
			GamepadManager.inst.SetUIContainer(UIContextMenu.inst.container);
		}


		// All eight sculpt paints share Input_Sculpt, and the ten prop-like modes share
		// Input_Props. PublishScreenshot, and any mode not listed here, does nothing in this
		// switch.
		switch (currentEditSubMode)
		{
		case EditSubModes.PublishScreenshot:
			break;
		case EditSubModes.Sculpt:
		case EditSubModes.SculptWater:
		case EditSubModes.SculptLava:
		case EditSubModes.SculptToxic:
		case EditSubModes.SculptMud:
		case EditSubModes.SculptDarkWater:
		case EditSubModes.SculptSwamp:
		case EditSubModes.SculptBrownWater:
			Input_Sculpt(hit);
			break;
		case EditSubModes.Paste:
			Input_Paste();
			break;
        case EditSubModes.MarkerPlayer:
            Input_MarkerPlayer();
            break;
        case EditSubModes.MarkerSave:
            Input_MarkerSave();
            break;
        case EditSubModes.MarkerEnd:
            Input_MarkerEnd();
            break;
		case EditSubModes.Traps:
		case EditSubModes.Decals:
		case EditSubModes.Effects:
		case EditSubModes.PropStatic:
		case EditSubModes.PropInteractive:
		case EditSubModes.PropDestructible:
		case EditSubModes.PropLoot:
		case EditSubModes.PropBridge:
		case EditSubModes.PropSteps:
		case EditSubModes.Spawners:
			Input_Props();
			break;
		case EditSubModes.TeleporterConnection:
			Input_TeleporterConnection();
			break;
		case EditSubModes.PropInteractiveConnection:
			Input_PropInteractiveConnection();
			break;
		case EditSubModes.Enemies:
			Input_Enemies();
			break;
		case EditSubModes.EnemyPathing:
			Input_EnemyPathing();
			break;
		case EditSubModes.SelectedTile:
			Input_SelectedTile();
			break;
		case EditSubModes.Paint:
			Input_Paint();
			break;
		case EditSubModes.MarkerNPC:
		case EditSubModes.MarkerSignPost:
		case EditSubModes.MarkerLectern:
		case EditSubModes.MarkerBook:
		case EditSubModes.MarkerInvisibleNPC:
			Input_MarkerNPCStatic();
			break;
		case EditSubModes.TriggerPlacement:
		case EditSubModes.BlockerPlacement:
			Input_TriggerPlacement();
			break;
		case EditSubModes.EventReceiverSelection:
			Input_EventReceiverSelection();
			break;
		case EditSubModes.LogicBlockPlacement:
			Input_LogicBlockPlacement();
			break;
		case EditSubModes.LogicSwitchPlacement:
			Input_LogicSwitchPlacement();
			break;
		case EditSubModes.NotificationPlacement:
			Input_NotificationPlacement();
			break;
		case EditSubModes.GoToNodePlacement:
			Input_GoToNodePlacement();
			break;
		case EditSubModes.GoToNodeConnection:
			Input_GoToNodeConnection();
			break;
		case EditSubModes.LogicRandomize:
			Input_LogicRandomPlacement();
			break;
		case EditSubModes.LogicCamShake:
			Input_LogicCameraShake();
			break;
		case EditSubModes.LogicAudioClip:
			Input_LogicAudioClip();
			break;
		case EditSubModes.LogicVFX:
			Input_LogicVFX();
			break;
		}

		// Runs after the dispatch in every sub-mode, unless an early return above has ended the
		// call.
		DoTempKeyboardStuff();


	}

	/// <summary>
	/// The branches form one if/else chain, so at most one action runs per call. Priority order:
	/// eyedropper, height cycle (plain Sculpt only), select press, select release, remove, clear,
	/// palette, rotate left, rotate right.
	/// </summary>
	void Input_Sculpt(Vector3 hit)
	{
		if (GetEyedropperButtonDown())
		{
			TriggerEyeDropper();
		} else if (currentEditSubMode == EditSubModes.Sculpt && GetCycleSculptButton())
		{
			CycleSculptHeight();
		} else if (GetSelectButtonDown())
		{
			// A select press on ground or on a known tile arms a possible drag. It records the
			// start point, sets dragCheckTime 0.05 s ahead and lastDragMoveTime 1.5 s ahead.
			// draggedOnEmpty records whether the drag began on ground rather than on a tile. A
			// press on anything else arms nothing.
			if (rayHitCollider.CompareTag("Ground"))
			{
				dragSelecting = true;
				startDragPos = indicator.position;
				dragCheckTime = Time.time + 0.05f;
				lastDragMoveTime = Time.time + 1.5f;
				draggedOnEmpty = true;
			} else if (rayHitCollider.CompareTag("Tile") && oldTile != null)
			{
				dragSelecting = true;
				startDragPos = indicator.position;
				dragCheckTime = Time.time + 0.05f;
				lastDragMoveTime = Time.time + 1.5f;
				draggedOnEmpty = false;
			}
		} else if (GetSelectButtonUp())
		{
			// The release counts as a drag only if the indicator moved more than 0.9 units.
			// Example: press at (0,0,0) and release at (1,0,0) gives distance 1, so DeployDrag
			// runs; a release at (0.5,0,0) is handled as a click.
			if (Vector3.Distance(startDragPos, indicator.position) > .9f && dragSelecting)
			{
				StartCoroutine(DeployDrag());
				dragSelecting = false;
			} else
			{
				startDragPos = indicator.position;
				TurnOffMarquee();
				// A pending cancelledDrag uses up this release and nothing is placed.
				if (cancelledDrag)
				{
					cancelledDrag = false;
					return;
				}
				if (rayHitCollider.CompareTag("Ground"))
				{
					// Placing a tile on ground passes three gates in order: the per-paint tile
					// count, a clear column (controller mode only), and building points. Each
					// failed gate posts its own error.
					if (CheckMaterialTileCount())
					{
						bool goodToGo = false;
						if (GM.theCharacter.inputMode == InputMode.Mouse)
						{
							goodToGo = true;
						} else
						{
							RaycastHit ohit;
							// Casts 10 units straight down from y=10 at the hit's x/z. The column
							// passes if the ray hits ground first or hits nothing; a tile in the
							// column blocks placement.
							if (Physics.Raycast(new Vector3(hit.x, 10f, hit.z), -Vector3.up, out ohit, 10f, selectionMaskCraft))
							{
								if (ohit.collider.gameObject.CompareTag("Ground"))
								{
									goodToGo = true;
								}
							} else
							{
								goodToGo = true;
							}
						}
						if (goodToGo)
						{
							if (CanAdd(1))
							{
								
								GameObject go = null;
								// Each of the eight sculpt sub-modes sent here picks its own
								// prefab.
								if (currentEditSubMode == EditSubModes.Sculpt)
								{
									go = (GameObject)Instantiate(tilePrefab, hit, Quaternion.identity);
								} else if (currentEditSubMode == EditSubModes.SculptWater)
								{
									go = (GameObject)Instantiate(tileWaterPrefab, hit, Quaternion.identity);
								} else if (currentEditSubMode == EditSubModes.SculptDarkWater)					{
									go = (GameObject)Instantiate(tileDarkWaterPrefab, hit, Quaternion.identity);
								} else if (currentEditSubMode == EditSubModes.SculptSwamp)					{
									go = (GameObject)Instantiate(tileSwampPrefab, hit, Quaternion.identity);
								} else if (currentEditSubMode == EditSubModes.SculptBrownWater)					{
									go = (GameObject)Instantiate(tileBrownWaterPrefab, hit, Quaternion.identity);
								} else if (currentEditSubMode == EditSubModes.SculptLava)
								{
									go = (GameObject)Instantiate(tileLavaPrefab, hit, Quaternion.identity);
								} else if (currentEditSubMode == EditSubModes.SculptToxic)
								{
									go = (GameObject)Instantiate(tileToxicPrefab, hit, Quaternion.identity);
								} else if (currentEditSubMode == EditSubModes.SculptMud)				{
									go = (GameObject)Instantiate(tileMudPrefab, hit, Quaternion.identity);
								}
								// rayHitCollider now points at the new tile's collider for the
								// rest of this call. oldCollider is set here but cleared a few
								// steps later.
								oldCollider = rayHitCollider = go.GetComponent<Collider>();
								lastAddedTile = go.GetComponent<Tile>();
								if (lastAddedTile != null)
								{
									lastAddedTile.Instantiate(true);
								}
								// Pushes nextClick a quarter second ahead, as every sculpt edit in
								// this method does.
								nextClick = Time.time + 0.25f;
								oldCollider = null;
								if (GM.theCharacter.inputMode == InputMode.Mouse)
								{
									Vector3 hitpos = go.transform.position;
									// Only in mouse mode: if the new tile sits exactly on a min or
									// max x/z edge of the ground renderer's bounds, the base mesh
									// grows by one on that side. The edges are tested with exact
									// float equality, and only the first matching edge is used.
									if (_groundRenderer.bounds.min.x == hitpos.x)
									{
										AdjustBaseMesh("X", -1f);
									} else if (_groundRenderer.bounds.max.x == hitpos.x)
									{
										AdjustBaseMesh("X", 1f);
									} else if (_groundRenderer.bounds.min.z == hitpos.z)
									{
										AdjustBaseMesh("Z", -1f);
									} else if (_groundRenderer.bounds.max.z == hitpos.z)
									{
										AdjustBaseMesh("Z", 1f);
									}
								}
                                UIEditorStats.inst.UpdateStats();
								// One point is charged only after placement; CanAdd(1) was checked
								// before the tile was created.
								AddPoints(1);
							} else
							{
								UIEditorErrorPanel.inst.AddError("INSUFFICIENT BUILDING POINTS");
							}
						} else
						{
							UIEditorErrorPanel.inst.AddError("MULTI-LEVEL SCULPTING NOT SUPPORTED");
						}
					} else
					{
						UIEditorErrorPanel.inst.AddError("TOO MANY TILES WITH THIS PAINT, PICK ANOTHER PAINT");
					}
				} else if (rayHitCollider.CompareTag("Tile") && oldTile != null && currentEditSubMode == EditSubModes.Sculpt)
				{
					List<Tile> found = new List<Tile>();
					// SELECT ALL PROP TILES
					if (!_selectedtiles.Contains(oldTile))
					{
						FindAllPropTiles(oldTile, out found);
					}
					else
					{
						for(int i = 0; i < _selectedtiles.Count; i++)
						{
							SelectAllPropTiles(_selectedtiles[i]);
						}
						found = _selectedtiles;
					}
					if (found.Count > 0)
					{
						foreach(var f in found)
						{
							// Every target grows by currentSculptHeight, then the mesh is rebuilt
							// once.
							f.GrowHeight(currentSculptHeight, false);
						}
						nextClick = Time.time + 0.25f;
						MeshBuilder.inst.BuildMesh();
					}
				}
			}
		} else if (GetRemoveButtonDown())
		{
			// Works like the click-raise above with -currentSculptHeight and the same target rule,
			// and only in plain Sculpt.
			if (rayHitCollider.CompareTag("Tile") && currentEditSubMode == EditSubModes.Sculpt && oldTile != null)
			{
				List<Tile> found = new List<Tile>();
				// SELECT ALL PROP TILES
				if (!_selectedtiles.Contains(oldTile))
				{
					FindAllPropTiles(oldTile, out found);
				}
				else
				{
					for(int i = 0; i < _selectedtiles.Count; i++)
					{
						SelectAllPropTiles(_selectedtiles[i]);
					}
					found = _selectedtiles;
				}

				if(found.Count > 0)
				{
					foreach(var f in found)
					{
						f.GrowHeight(-currentSculptHeight, false);
					}
					MeshBuilder.inst.BuildMesh();
					nextClick = Time.time + 0.25f;
				}
			}
		} else if (GetClearButtonDown())
		{
			if (rayHitCollider.CompareTag("Tile"))
			{
				{
					// && binds tighter than ||, so this reads as (oldTile set and neither bridge
					// nor steps) or a non-empty selection. A selection therefore allows clearing
					// even while pointing at a bridge tile.
					if (oldTile != null && (oldTile._Type != TileType.Bridge && oldTile._Type != TileType.Steps) || _selectedtiles.Count > 0)
					{
						// If the hovered tile is blocked by a prop, the whole clear stops, even
						// when a selection exists.
						if (oldTile != null && oldTile._blockedByProp != null)
						{
							UIEditorErrorPanel.inst.AddError(string.Format("CAN'T DELETE TILE - REQUIRED BY PROP {0}", oldTile._blockedByProp.name.ToUpper()));
							uTools.Log("Blocked tile deletion, relying on a prop", Color.yellow);
							return;
						}
						// A hovered tile outside the selection is removed on its own, with its
						// neighbours cleared and one point refunded. The batch path below passes
						// false flags to RemoveTile and rebuilds the mesh once at the end.
						if(oldTile != null && !_selectedtiles.Contains(oldTile))
						{
							oldTile.ClearNeighbours(true);
							MeshBuilder.inst.RemoveTile(oldTile, true, true);
							nextClick = Time.time + 0.25f;
							RemovePoints(1);
							UIEditorStats.inst.UpdateStats();
						}
						else
						{
							// First pass: each selected tile that no prop blocks is removed and
							// refunded one point; blocked tiles are held in returnList.
							List<Tile> returnList = new List<Tile>();
							for(int i = 0; i < _selectedtiles.Count; i++)
							{
								Tile t = _selectedtiles[i];
								if(t._blockedByProp == null)
								{
									t.ClearNeighbours(true);
									MeshBuilder.inst.RemoveTile (t, false, false);
									RemovePoints(1);
								}
								else
								{
									returnList.Add(t);
								}
							}

							// Second pass: a held-back tile is removed only if its _blockedByProp
							// is now null. Tiles still blocked stay in the list.
							for(int i = 0; i < returnList.Count; i++)
							{
								Tile t = returnList[i];
								if(t._blockedByProp == null)
								{
									_selectedtiles.Remove(t);
									t.ClearNeighbours(true);
									MeshBuilder.inst.RemoveTile (t, false, false);
									RemovePoints(1);
								}
							}
							Debug.Log("Selected TIles: " + _selectedtiles.Count);
							RemoveAllSelected();
							MeshBuilder.inst.BuildMesh();
							UIEditorStats.inst.UpdateStats();
						}

					}
				}
			}
		} else if (GetOpenPalletteButtonDown())
		{
			// The palette opens only in plain Sculpt. Gamepad focus and uiOpen are set only if the
			// toggle left the palette open.
			if (currentEditSubMode == EditSubModes.Sculpt)
			{
				UIToolbar.current.TogglePaletteDisplay();
				if(UIToolbar.current.paletteOpen)
				{
					GamepadManager.inst.SetUIContainer(UIToolbar.current.container);
					uiOpen = true;
				}
			}
		} else if (GetLeftRotateUp())
		{
			if (oldTile != null)
			{
				// In mouse mode, lowering a hovered tile needs LeftShift held; without it the
				// release does nothing.
				if(GM.theCharacter.inputMode == InputMode.Mouse && !Input.GetKey(KeyCode.LeftShift))
				{
				} else
				{
					// Plain Sculpt lowers the same target set as the click-raise. The other paint
					// modes lower only the hovered tile.
					if (currentEditSubMode == EditSubModes.Sculpt)
					{
						List<Tile> found = new List<Tile>();
						// SELECT ALL PROP TILES
						if (!_selectedtiles.Contains(oldTile))
						{
							FindAllPropTiles(oldTile, out found);
						}
						else
						{
							for(int i = 0; i < _selectedtiles.Count; i++)
							{
								SelectAllPropTiles(_selectedtiles[i]);
							}
							found = _selectedtiles;
						}
						if (found.Count > 0)
						{

							foreach(var f in found)
							{
								f.Lower(false);
							}
							MeshBuilder.inst.BuildMesh();
							nextClick = Time.time + 0.25f;
						}
					} else
					{
						oldTile.Lower(false);
						MeshBuilder.inst.BuildMesh();
						nextClick = Time.time + 0.25f;
					}

				}
			} else
			{
				// With no hovered tile, the preview height shrinks instead, clamped between
				// max(0.5, currentSculptHeight) and 5. Example: 2 − 0.5 = 1.5, so the preview's y
				// scale becomes 15.
				sculptHeight = Mathf.Clamp(sculptHeight - currentSculptHeight, Mathf.Max(0.5f, currentSculptHeight), 5f);
				indicatorPreviewT.localScale = new Vector3(indicatorPreviewT.localScale.x, (sculptHeight * 10f), indicatorPreviewT.localScale.z);
			}
		} else if (GetRightRotateUp())
		{
			// While justCycledHeight is set, one right-rotate release only clears the flag and
			// lifts nothing.
			if (justCycledHeight)
			{
				justCycledHeight = false;
				return;
			}
			if (oldTile != null)
			{
				if(GM.theCharacter.inputMode == InputMode.Mouse && !Input.GetKey(KeyCode.LeftShift))
				{
				} else
				{
					if (currentEditSubMode == EditSubModes.Sculpt)
					{
						List<Tile> found = new List<Tile>();
						// SELECT ALL PROP TILES
						if (!_selectedtiles.Contains(oldTile))
						{
							FindAllPropTiles(oldTile, out found);
						}
						else
						{
							for(int i = 0; i < _selectedtiles.Count; i++)
							{
								SelectAllPropTiles(_selectedtiles[i]);
							}
							found = _selectedtiles;
						}

						if (found.Count > 0)
						{


							foreach(var f in found)
							{
								f.Lift(false);
							}
							MeshBuilder.inst.BuildMesh();
							nextClick = Time.time + 0.25f;
						}
					} else
					{
						oldTile.Lift(false);
						MeshBuilder.inst.BuildMesh();
						nextClick = Time.time + 0.25f;
					}

				}
			} else
			{
				// Example: 4.8 + 0.5 = 5.3 clamps to 5, so the y scale becomes 50.
				sculptHeight = Mathf.Clamp(sculptHeight + currentSculptHeight, Mathf.Max(0.5f, currentSculptHeight), 5f);
				indicatorPreviewT.localScale = new Vector3(indicatorPreviewT.localScale.x, (sculptHeight*10f), indicatorPreviewT.localScale.z);
			}
		}
	}

	void Input_Paste()
	{
		// The preview follows the indicator every call. The overlap test and tint are recomputed
		// only when the indicator has moved, and canPaste requires zero existing tiles inside the
		// preview bounds.
		pastePreview.localPosition = indicator.position;
		if (indicator.position != lastePastePosition)
		{
			lastePastePosition = indicator.position;
			canPaste = MeshBuilder.inst.GetNumberOfTilesWithinBounds(pasteRenderer.bounds) == 0;

			pasteRenderer.sharedMaterial.SetColor("_TintColor", canPaste ? pasteOkColor : pasteErrorColor);
		}


		if (GetSelectButtonUp())
		{
			if(canPaste)
			{
				// The cap depends on the current sub-mode: the liquid sculpt modes use
				// MAX_WATER_TILE_COUNT, and every other mode uses MAX_TILE_COUNT.
				int max = (currentEditSubMode == EditSubModes.SculptWater
					|| currentEditSubMode == EditSubModes.SculptLava
					|| currentEditSubMode == EditSubModes.SculptToxic
					|| currentEditSubMode == EditSubModes.SculptMud
					|| currentEditSubMode == EditSubModes.SculptDarkWater
					|| currentEditSubMode == EditSubModes.SculptSwamp
					|| currentEditSubMode == EditSubModes.SculptBrownWater) ? MAX_WATER_TILE_COUNT : MAX_TILE_COUNT;

				// Free slots are |cap − tiles already using currentMeshID| − 1. Example: a cap of
				// 500 with 200 used gives 299, so a 299-tile clipboard fits and a 300-tile one
				// does not.
				int available = Mathf.Abs(max - (MeshBuilder.inst.tileCount.ContainsKey(currentMeshID) ? MeshBuilder.inst.tileCount[currentMeshID] : 0)) - 1;
				if(available >= LevelTools.clipboardData.Count)
				{
					LevelTools.PasteTiles(inst.indicator.position);
				} else
				{
					UIEditorErrorPanel.inst.AddError("CANNOT PASTE TILES - WOULD RESULT IN TOO MANY TILE OF SPECIFIC PAINT");
				}
				// Once the area is clear, paste mode ends and the editor returns to Sculpt whether
				// or not the paste happened. An overlap error keeps paste mode active.
				pastePreview.gameObject.SetActive(false);
				canPaste = false;
				currentEditSubMode = EditSubModes.Sculpt;
			}
			else
			{
				UIEditorErrorPanel.inst.AddError("CANNOT PASTE TILES - PASTE AREA IS INTERSECTING OTHER TILES");
			}
		}
	}

    void Input_MarkerPlayer()
    {
        if (GetSelectButtonUp())
        {
            // A release on a Level tile that already holds the spawn opens the prop panel and
            // gives it gamepad focus. With no marker yet, the preview prop is placed.
            if (OldTile != null && OldTile._Type == TileType.Level)
            {
                if (OldTile.AttachedProp != null && OldTile.AttachedProp.isPlayerSpawn)
                {
                    if (!UIPropControlManager.inst.root.activeSelf)
                    {
                        UIPropControlManager.inst.Show(true);
                    }
                    GamepadManager.inst.SetUIContainer(UIPropControlManager.inst.container);
                    uiOpen = true;
                }
                else if (MarkerPlayerSpawn.currentMarker == null)
                {
                    Prop detached = PropManager.inst.DetachPreviewProp(oldTile);
                    if (detached != null)
                        detached.SetSelected(false);
                }
                else
                {
                    // Moving the spawn copies the old marker's onGameStart and onRespawn lists
                    // before detaching. After the old prop is removed, the copies are assigned to
                    // whatever currentMarker then refers to. If nothing detaches, nothing changes.
                    Prop currentProp = MarkerPlayerSpawn.currentProp;
                    List<EventReference> onGameStart = new List<EventReference>(MarkerPlayerSpawn.currentMarker.spawnReference.onGameStart);
                    List<EventReference> onRespawn = new List<EventReference>(MarkerPlayerSpawn.currentMarker.spawnReference.onRespawn);
                    Prop detached = PropManager.inst.DetachPreviewProp(oldTile);
                    if (detached != null)
                    {
                        detached.SetSelected(false);
                        PropManager.inst.RemoveProp(currentProp);
                        MarkerPlayerSpawn.currentMarker.spawnReference.onGameStart = new List<EventReference>(onGameStart);
                        MarkerPlayerSpawn.currentMarker.spawnReference.onRespawn = new List<EventReference>(onRespawn);
                        OnSelectedNewTile();
                    }
                }
            }
        }
        else if (GM.theCharacter.inputMode == InputMode.Mouse)
        {
            if (Prop.currentProp != null && Prop.currentProp.isPlayerSpawn)
            {
                // Mouse rotation: with Shift held the arrow keys turn arrow 1, otherwise arrow 0,
                // by ±45° per key release.
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    if (Input.GetKeyUp(KeyCode.LeftArrow))
                    {
                        MarkerPlayerSpawn.inst.RotateArrow(1, -45f);
                    }
                    else if (Input.GetKeyUp(KeyCode.RightArrow))
                    {
                        MarkerPlayerSpawn.inst.RotateArrow(1, 45f);
                    }
                }
                else
                {
                    if (Input.GetKeyUp(KeyCode.LeftArrow))
                    {
                        MarkerPlayerSpawn.inst.RotateArrow(0, -45f);
                    }
                    else if (Input.GetKeyUp(KeyCode.RightArrow))
                    {
                        MarkerPlayerSpawn.inst.RotateArrow(0, 45f);
                    }
                }
            }
        }
        else if (GM.theCharacter.inputMode == InputMode.Controller)
        {
            if (Prop.currentProp != null && Prop.currentProp.isPlayerSpawn)
            {
                // Controller rotation: the rotate buttons turn arrow 1. The move buttons turn
                // arrow 0 and push lastTriggerPoll half a second ahead.
                if (GetLeftRotateUp())
                {
                    MarkerPlayerSpawn.inst.RotateArrow(1, -45f);
                }
                else if(GetRightRotateUp())
                {
                    MarkerPlayerSpawn.inst.RotateArrow(1, 45f);
                }
                else if (GetMoveButtonDown())
                {
                    MarkerPlayerSpawn.inst.RotateArrow(0, -45f);
                    lastTriggerPoll = Time.time + 0.5f;
                }
				else if (GetMoveUpButton())
                {
                    MarkerPlayerSpawn.inst.RotateArrow(0, 45f);
                    lastTriggerPoll = Time.time + 0.5f;
                }
            }
        }


    }

    void Input_MarkerSave()
    {
        // A release on a Level tile that already has a healer marker opens the prop panel.
        // Otherwise the preview prop is placed and, unlike the other markers, left selected.
        if (GetSelectButtonUp() && OldTile != null && OldTile._Type == TileType.Level)
        {
            if (OldTile.AttachedProp != null && OldTile.AttachedProp.attachedHealerMarker != null)
            {
                if (!UIPropControlManager.inst.root.activeSelf)
                {
                    UIPropControlManager.inst.Show(true);
                }
                GamepadManager.inst.SetUIContainer(UIPropControlManager.inst.container);
                uiOpen = true;
            }
            else
            {
                Prop detached = PropManager.inst.DetachPreviewProp(OldTile);
                if (detached != null)
                    detached.SetSelected(true);
            }
        }
        else if (GetClearButtonUp())
        {
			// A clear release removes the prop only if it is HIDDEN and named "HealingPortal". The
			// panel is hidden first if it is showing.
			if (OldTile != null && OldTile.AttachedProp != null && OldTile.AttachedProp.type == PropType.HIDDEN && OldTile.AttachedProp.name == "HealingPortal")
            {
                if (UIPropControlManager.inst.root.activeSelf)
                {
                    UIPropControlManager.inst.Show(false);
                }
                PropManager.inst.RemoveProp(oldTile.AttachedProp);
				UpdateEditorControllerDisplay(true);
            }
        }
    }

    void Input_MarkerEnd()
    {
        // This handler acts on the select press, not the release. The old exit prop is removed
        // only if the new one actually detached, so at most one exit stays in place.
        if (GetSelectButtonDown())
        {
            if (OldTile != null && OldTile._Type == TileType.Level)
            {
                if (MarkerPlayerExit.currentProp == null)
                {
                    Prop detached = PropManager.inst.DetachPreviewProp(OldTile);
                    if (detached != null)
                        detached.SetSelected(false);
                }
                else
                {
                    Prop currentProp = MarkerPlayerExit.currentProp;
                    Prop detached = PropManager.inst.DetachPreviewProp(OldTile);
                    if (detached != null)
                    {
                        detached.SetSelected(false);
                        PropManager.inst.RemoveProp(currentProp);
                    }
                }
            }
        }
    }

}
