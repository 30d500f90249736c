/*
 * Handles one frame of level-editor input for whichever edit mode is active: props and decals,
 * teleporter and switch-to-logic linking, enemy markers and their paths, painting, NPC markers and
 * trigger or blocker tiles. Each method checks the button helpers in an if/else-if chain, so at
 * most one action of that chain runs per call. The methods share the hovered tile (oldTile, or
 * OldTile in the placement path), currentEditSubMode, the selected Prop.currentProp or
 * EnemyMarker.current, and uiOpen. Whenever a panel should take input, gamepad focus is handed to
 * that panel's container and uiOpen is set to true.
 */
using UnityEngine;

public partial class LevelManager : MonoBehaviour {

	/// <summary>
	/// Input priority is eyedropper, then select release, rotate left, rotate right, clear, remove,
	/// palette, move down and move up. A select release either places the active preview, opens a
	/// settings panel for the selected prop, or swaps the prop for its next variant.
	/// </summary>
	private void Input_Props() {
		if (UIToolbar.current != null && UIToolbar.current.type == ToolbarType.Prop) {
			// Only in the Prop toolbar does the eyedropper take the frame; the return stops any
			// other prop action on the same press.
			if (GetEyedropperButtonDown()) {
				TriggerEyeDropper();
				return;
			}
		}

		if (GetSelectButtonUp()) {
			if (OldTile != null) {
				// An active preview object means the user is placing a new prop, not editing the
				// selected one.
				if (PropManager.inst.spawnedPropPreview != null && PropManager.inst.spawnedPropPreview.gameObject.activeSelf) {
					// Decals may only be placed on Level tiles; in every other sub-mode the tile
					// type is not checked here.
					if ((currentEditSubMode == EditSubModes.Decals && OldTile._Type == TileType.Level) || currentEditSubMode != EditSubModes.Decals) {
						// When the preview is treasure, the prop attached to the existing treasure
						// chest instance is removed before the new one is placed.
						if (Chest_Treasure.inst != null && PropManager.inst.spawnedPropPreview.type == PropType.TREASURE) {
							PropManager.inst.RemoveProp(Chest_Treasure.inst.attachedProp);
						}

						// Decal scale is read from the preview before DetachPreviewProp runs, and
						// it is copied onto the placed prop afterwards.
						int color = 0;
						Vector3 scale = Vector3.zero;
						if (currentEditSubMode == EditSubModes.Decals) {
							color = PropManager.inst.spawnedPropPreview.colorLookup;
							if (PropManager.inst.spawnedPropPreview.itemToScale != null) {
								scale = PropManager.inst.spawnedPropPreview.itemToScale.localScale;
							}
						}
						Prop prop = PropManager.inst.DetachPreviewProp(OldTile);

						UpdateEditorControllerDisplay(false);

						if (currentEditSubMode == EditSubModes.Decals && prop != null && prop.itemToScale != null) {
							prop.itemToScale.localScale = scale;
						}

						// After a spawner is placed, the editor stats ratio is updated and the
						// tile selection is refreshed through OnSelectedNewTile.
						if (currentEditSubMode == EditSubModes.Spawners) {
							UIEditorStats.inst.UpdateRatio(false);
							OnSelectedNewTile();
						}
					}
				} else if (Prop.currentProp != null && (Prop.currentProp.category == PropCategory.Interactive || Prop.currentProp.type == PropType.SPAWNER)) {
					// Non-spawner interactive props get the prop control panel only if they have a
					// logic gate or are a switch, door or teleporter. Spawners get the enemy spawn
					// panel, but only in the Spawners sub-mode.
					if (Prop.currentProp.type != PropType.SPAWNER) {
						if (Prop.currentProp.logicGate != null || Prop.currentProp.type == PropType.SWITCH || Prop.currentProp.type == PropType.DOOR || Prop.currentProp.type == PropType.TELEPORTER) {
							if (UIPropControlManager.inst != null) {
								// Show is called only when the panel root is inactive. Focus and
								// uiOpen are set either way.
								if (!UIPropControlManager.inst.root.activeSelf) {
									UIPropControlManager.inst.Show();
								}
								GamepadManager.inst.SetUIContainer(UIPropControlManager.inst.container);
								uiOpen = true;
							}
						}
					} else {
						if (currentEditSubMode == EditSubModes.Spawners) {
							if (UIEnemySpawnManager.inst != null) {
								GamepadManager.inst.SetUIContainer(UIEnemySpawnManager.inst.container);
								uiOpen = true;
							}
						}
					}
				} else if (Prop.currentProp != null && Prop.currentProp.attachedChest != null) {
					// Props with a chest, props that are the player spawn and props with a
					// teleporter all open the same prop control panel as interactive props.
					if (UIPropControlManager.inst != null) {
						if (!UIPropControlManager.inst.root.activeSelf) {
							UIPropControlManager.inst.Show();
						}
						GamepadManager.inst.SetUIContainer(UIPropControlManager.inst.container);
						uiOpen = true;
					}
				} else if (Prop.currentProp != null && Prop.currentProp.isPlayerSpawn) {
					if (UIPropControlManager.inst != null) {
						if (!UIPropControlManager.inst.root.activeSelf) {
							UIPropControlManager.inst.Show();
						}
						GamepadManager.inst.SetUIContainer(UIPropControlManager.inst.container);
						uiOpen = true;
					}
				} else if (Prop.currentProp != null && Prop.currentProp.attachedTeleporter != null) {
					if (UIPropControlManager.inst != null) {
						if (!UIPropControlManager.inst.root.activeSelf) {
							UIPropControlManager.inst.Show();
						}
						GamepadManager.inst.SetUIContainer(UIPropControlManager.inst.container);
						uiOpen = true;
					}
				} else if (Prop.currentProp != null && Prop.currentProp.variationIndex != -1 && Prop.currentProp.variations.Length > 0) {
					// The next variant wraps around. For example, variationIndex 2 with 3
					// variations gives i = 3, which resets to 0.
					int i = Prop.currentProp.variationIndex;
					i++;
					if (i >= Prop.currentProp.variations.Length) {
						i = 0;
					}
					// Rotation, local position and tile are saved before the current prop is
					// removed, so the replacement can take the same place.
					Quaternion rotate = Prop.currentProp._transform.rotation;
					Vector3 pos = Prop.currentProp._transform.localPosition;
					Tile tile = Prop.currentProp.tile;
					// A null entry in variations leaves the current prop untouched.
					if (Prop.currentProp.variations[i] != null) {
						Prop tmpProp = Prop.currentProp.variations[i];
						PropManager.inst.RemoveProp(Prop.currentProp);
						// The replacement is created by name, with its PropType turned into a
						// string by concatenation, on the saved tile. It then gets the old
						// transform, and SetupTileExtents recomputes which tiles it covers.
						tmpProp = PropManager.inst.AddProp(tmpProp.name, ""+tmpProp.type, tile);
						tmpProp._transform.rotation = rotate;
						tmpProp._transform.localPosition = pos;
						tmpProp.SetupTileExtents();
						UIPropControlManager.inst.Refresh();
					}
				} else {
					// This error also appears when no prop is selected, because every earlier
					// branch needs Prop.currentProp.
					UIEditorErrorPanel.inst.AddError("THIS PROP HAS NO VARIANTS!");
				}
			}
		} else if (GetLeftRotateUp()) {
			// Left rotation is -1 and right rotation is +1. An active preview rotates without a
			// tile and then UpdatePreviewProp refreshes it. Otherwise the selected prop rotates,
			// except that the Decals sub-mode rotates only ground decals and wall glyphs.
			if (PropManager.inst.spawnedPropPreview != null && PropManager.inst.spawnedPropPreview.gameObject.activeSelf) {
				PropManager.inst.spawnedPropPreview.RotateWithoutTile(-1);
				PropManager.inst.UpdatePreviewProp();
			} else if (Prop.currentProp != null) {
				if (currentEditSubMode == EditSubModes.Decals) {
					if (Prop.currentProp.type == PropType.GROUNDDECAL ||
						Prop.currentProp.type == PropType.WALLGLYPH) {
						Prop.currentProp.Rotate(-1);
					}
				} else {
					Prop.currentProp.Rotate(-1);
				}
			}
		} else if (GetRightRotateUp()) {
			if (PropManager.inst.spawnedPropPreview != null && PropManager.inst.spawnedPropPreview.gameObject.activeSelf) {
				PropManager.inst.spawnedPropPreview.RotateWithoutTile(1);
				PropManager.inst.UpdatePreviewProp();
			} else if (Prop.currentProp != null) {
				if (currentEditSubMode == EditSubModes.Decals) {
					if (Prop.currentProp.type == PropType.GROUNDDECAL ||
						Prop.currentProp.type == PropType.WALLGLYPH) {
						Prop.currentProp.Rotate(1);
					}
				} else {
					Prop.currentProp.Rotate(1);
				}
			}
		} else if (GetClearButtonUp()) {
			// In the Decals sub-mode, clear removes only wall glyphs and ground decals. In every
			// other sub-mode it removes any prop except HIDDEN ones. The selection is refreshed
			// after each removal.
			if (Prop.currentProp != null) {
				if (currentEditSubMode == EditSubModes.Decals) {
					if (Prop.currentProp.type == PropType.WALLGLYPH || Prop.currentProp.type == PropType.GROUNDDECAL) {
						PropManager.inst.RemoveProp(Prop.currentProp);
						OnSelectedNewTile();
					}
				} else {
					if (Prop.currentProp.type != PropType.HIDDEN) {
						PropManager.inst.RemoveProp(Prop.currentProp);
						OnSelectedNewTile();
					}
				}
			}
		} else if (GetRemoveButtonUp()) {
		} else if (GetOpenPalletteButtonDown()) {
			// Focus moves to the palette and the selected prop is deselected only when the toggle
			// leaves the palette open.
			if (UIToolbar.current != null) {
				UIToolbar.current.TogglePaletteDisplay();
				if (UIToolbar.current.paletteOpen) {
					GamepadManager.inst.SetUIContainer(UIToolbar.current.container);
					uiOpen = true;
					if (Prop.currentProp != null) {
						Prop.currentProp.SetSelected(false);
					}
				}
			}
		} else if (GetMoveButtonDown()) {
			// Move down applies to the selected prop. In the Decals sub-mode, wall glyphs move and
			// every other decal cycles its scale instead.
			if (Prop.currentProp != null) {
				if (currentEditSubMode == EditSubModes.Decals) {
					if (Prop.currentProp.type == PropType.WALLGLYPH) {
						Prop.currentProp.Move(-1);
					} else {
						Prop.currentProp.CycleScale();
					}
				} else {
					Prop.currentProp.Move(-1);
				}
				// lastTriggerPoll is set half a second past now; for example, Time.time 10 gives
				// 10.5.
				lastTriggerPoll = Time.time + 0.5f;
			}
		} else if (GetMoveUpButton()) {
			// Move up needs a selected prop even when it acts on the preview. In the Decals
			// sub-mode, an active preview takes the move or scale change instead of the selected
			// prop.
			if (Prop.currentProp != null) {
				if (currentEditSubMode == EditSubModes.Decals) {
					if (Prop.currentProp.type == PropType.WALLGLYPH) {
						if (PropManager.inst.spawnedPropPreview != null && PropManager.inst.spawnedPropPreview.gameObject.activeSelf) {
							PropManager.inst.spawnedPropPreview.Move(1);
						} else {
							Prop.currentProp.Move(1);
						}
					} else if (Prop.currentProp.type != PropType.WALLGLYPH) {
						if (PropManager.inst.spawnedPropPreview != null && PropManager.inst.spawnedPropPreview.gameObject.activeSelf) {
							PropManager.inst.spawnedPropPreview.CycleScale();
						} else {
							Prop.currentProp.CycleScale();
						}
					}
					lastTriggerPoll = Time.time + 0.5f;
				} else {
					Prop.currentProp.Move(1);
					lastTriggerPoll = Time.time + 0.5f;
				}
			}
		}
	}

	/// <summary>
	/// Linking mode for the teleporter in UIPropControlManager.editingTeleporter. A select release
	/// connects it to the hovered tile's teleporter only if that teleporter is a different one, is
	/// not already its connection and has the same teleportType.
	/// </summary>
	private void Input_TeleporterConnection() {
		if (GetSelectButtonUp()) {
			if (oldTile != null) {
				if (oldTile.AttachedProp != null) {
					if (oldTile.AttachedProp.attachedTeleporter) {
						if (oldTile.AttachedProp.attachedTeleporter != UIPropControlManager.inst.editingTeleporter) {
							if (UIPropControlManager.inst.editingTeleporter.connection != oldTile.AttachedProp.attachedTeleporter) {
								// Only a teleportType mismatch shows an error; the other rejected
								// cases do nothing.
								if (UIPropControlManager.inst.editingTeleporter.teleportType == oldTile.AttachedProp.attachedTeleporter.teleportType) {
									UIPropControlManager.inst.editingTeleporter.ConnectTo(oldTile.AttachedProp.attachedTeleporter, true);
									if (oldTile != null) {
										oldTile.ShowHighlight(false);
										if (oldTile.AttachedProp != null) {
											oldTile.AttachedProp.SetSelected(false);
										}
									}
									// The hovered tile is unhighlighted and its prop deselected
									// before linking mode is left.
									CancelTeleporterConnection();
								} else {
									UIEditorErrorPanel.inst.AddError("YOUR TELEPORTER CANNOT CONNECT TO THIS TELEPORTER");
								}
							}
						}
					}
				}
			}
		} else if (GetRemoveButtonUp() || (GM.theCharacter.inputMode == InputMode.Mouse && Input.GetKeyUp(KeyCode.Escape))) {
			// The remove button, or Escape in mouse mode, leaves linking mode without connecting.
			CancelTeleporterConnection();
		}
	}

	/// <summary>
	/// Links UIPropControlManager.editingSwitch to a logic gate. The gate comes from the hovered
	/// tile's prop, or else from the tile's own logic switch.
	/// </summary>
	private void Input_PropInteractiveConnection() {
		if (GetSelectButtonUp()) {
			LogicGate targetGate = null;
			if (oldTile != null) {
				if (oldTile.AttachedProp != null) {
					if (oldTile.AttachedProp.logicGate != null) {
						// A gate accepts at most three inputs. For example, 2 inputs pass and
						// become 3, while 3 inputs are rejected.
						if (oldTile.AttachedProp.logicGate.inputs.Count < 3) {
							if (!oldTile.AttachedProp.logicGate.inputs.Contains(UIPropControlManager.inst.editingSwitch)) {
								targetGate = oldTile.AttachedProp.logicGate;
							} else {
								UIEditorErrorPanel.inst.AddError("SWITCH IS ALREADY CONNECTED TO THIS PROP");
							}
						} else {
							UIEditorErrorPanel.inst.AddError("PROP CANNOT HAVE MORE THAN THREE CONNECTIONS");
						}
					} else {
						UIEditorErrorPanel.inst.AddError("PROP MUST HAVE LOGIC");
					}
				} else if (oldTile._logicSwitch != null) {
					// A gate reached through the tile's logic switch is not checked for a
					// duplicate switch, and it gives no error when rejected.
					if (oldTile._logicSwitch.gate != null && oldTile._logicSwitch.gate.inputs.Count < 3) {
						targetGate = oldTile._logicSwitch.gate;
					}
				} else {
					UIEditorErrorPanel.inst.AddError("NO VALID PROP");
				}
			} else {
				UIEditorErrorPanel.inst.AddError("NO VALID PROP");
			}

			// The link is recorded on both sides: the gate object goes into the switch's targets,
			// and the switch goes into the gate's inputs. RebuildConnections is then called on the
			// gate.
			if (targetGate != null) {
				Switch s = UIPropControlManager.inst.editingSwitch;
				s.targets.Add(targetGate.gameObject);
				targetGate.inputs.Add(s);
				targetGate.RebuildConnections();
				uTools.Log(string.Format("Successfully added connection between {0} and {1}", s.gameObject.name, targetGate.gameObject.name), Color.cyan);
				// After linking, the editor returns to the PropInteractive sub-mode with the
				// switch's prop selected and its panel refreshed and shown.
				currentEditSubMode = EditSubModes.PropInteractive;
				if (oldTile != null) {
					oldTile.ShowHighlight(false);
					if (oldTile.AttachedProp != null) {
						oldTile.AttachedProp.SetSelected(false);
					}
				}

				Prop.currentProp = s.linkedProp;
				UIPropControlManager.inst.Refresh();
				UIPropControlManager.inst.Show();
				// The indicator is placed one unit above the prop's tile, and its rigidbody is
				// moved to the tile position, which is the indicator position minus up.
				inst.indicator.position = s.linkedProp.tile._transform.position + Vector3.up;
				indicatorRB.MovePosition(indicator.position - Vector3.up);
				if (GM.theCharacter.inputMode == InputMode.Mouse) {
					// In mouse mode the camera glides to the indicator over 0.5 seconds, keeping
					// its height.
					CameraManager.inst._transform[0].positionTo(0.5f, new Vector3(indicator.position.x, CameraManager.inst._transform[0].position.y, indicator.position.z));
				}
				uiOpen = true;
				GamepadManager.inst.SetUIContainer(UIPropControlManager.inst.container);

				uiOpen = true;
			}
		} else if (GetRemoveButtonUp() || (GM.theCharacter.inputMode == InputMode.Mouse && Input.GetKeyUp(KeyCode.Escape))) {
			CancelLogicConnection();
		}
	}

	/// <summary>
	/// Nothing happens without an EnemyManager instance.
	/// </summary>
	private void Input_Enemies() {
		if (EnemyManager.inst == null) { return; }
		if (GetSelectButtonUp()) {
			// Enemies cannot be placed on water, lava or toxic tiles.
			if (oldTile != null && !oldTile.IsWater() && oldTile._Type != TileType.Lava && oldTile._Type != TileType.Toxic) {
				if (EnemyManager.inst.spawnedEnemyPreview != null) {
					uTools.LogWarning("This shouldn't be called!");
				} else {
					// An open tile with no marker and no blocking prop gets a new enemy marker. A
					// tile that already has an enemy marker opens the enemy control panel instead.
					if (oldTile._marker == null && oldTile.IsOpen) {
						if (oldTile._blockedByProp == null) {
							EnemyManager.inst.AddEnemyMarker(oldTile, null, true);
							UpdateEditorControllerDisplay(true);
						}
					} else {
						if (oldTile._marker != null && oldTile._marker.markerType == MarkerType.Enemy) {
							uiOpen = true;
							GamepadManager.inst.SetUIContainer(UIEnemyControlManager.inst.container);
							UIEnemyControlManager.inst.OnPanelSelected();
						}
					}
				}
			}
		} else if (GetClearButtonUp()) {
			// Clear removes the selected enemy marker, wherever the cursor is, and then refreshes
			// the selection.
			if (EnemyMarker.current != null) {
				EnemyManager.inst.RemoveEnemyMarker(EnemyMarker.current);
				Debug.Log("Removed Enemy Marker from tile");
				OnSelectedNewTile();
			}
		} else if (GetOpenPalletteButtonDown() && UIToolbar.current != null) {
			UIToolbar.current.TogglePaletteDisplay();
			if (UIToolbar.current.paletteOpen) {
				GamepadManager.inst.SetUIContainer(UIToolbar.current.container);
				uiOpen = true;
				if (EnemyMarker.current != null) {
					EnemyMarker.current.SetSelected(false);
				}
			}
		} else if (GetRemoveButtonUp()) {
		} else if (GetRightRotateUp()) {
			if (EnemyMarker.current != null) {
				// Facing can be rotated only for markers whose enemy data has Defend behaviour.
				if (EnemyMarker.current.enemyData != null && EnemyMarker.current.enemyData.behaviourType == BehaviourType.Defend) {
					EnemyMarker.current.RotateDirection(1);
				}
			}
		} else if (GetLeftRotateUp()) {
			if (EnemyMarker.current != null) {
				if (EnemyMarker.current.enemyData != null && EnemyMarker.current.enemyData.behaviourType == BehaviourType.Defend) {
					EnemyMarker.current.RotateDirection(-1);
				}
			}
		}
	}

	/// <summary>
	/// Path editing for the selected enemy marker. Points are the top centres of the hovered tiles.
	/// </summary>
	private void Input_EnemyPathing() {
		if (GetSelectButtonUp()) {
			// Each guard logs an error and returns, so no point is added without a marker, its
			// data and a hovered tile.
			if (EnemyMarker.current == null) { Debug.LogError("Bad marker!"); return; }
			if (EnemyMarker.current.enemyData == null) { Debug.LogError("Bad data!"); return; }
			if (oldTile == null) {Debug.LogError("Bad tile!");return;}
			EnemyMarker.current.AddPathPosition(oldTile._centerTop);
		} else if (GetClearButtonUp()) {
			EnemyMarker.current.RemovePathPosition(oldTile._centerTop);
		} else if (GetRemoveButtonUp() || (GM.theCharacter.inputMode == InputMode.Mouse && Input.GetKeyUp(KeyCode.Escape))) {
			// Leaving path editing reopens the enemy control panel and moves the indicator and
			// camera back over the marker's tile, in the same way as the switch-link path.
			UIEnemyControlManager.inst.Show();
			GamepadManager.inst.SetUIContainer(UIEnemyControlManager.inst.container);
			indicator.position = EnemyMarker.current.tile._transform.position + Vector3.up;
			indicatorRB.MovePosition(indicator.position - Vector3.up);
			UIEnemyControlManager.inst.OnPanelSelected();
			uiOpen = true;
			if (GM.theCharacter.inputMode == InputMode.Mouse) {
				CameraManager.inst._transform[0].positionTo(0.5f, new Vector3(indicator.position.x, CameraManager.inst._transform[0].position.y, indicator.position.z));
			}
		}	
	}

	private void Input_SelectedTile() {
		// The B release is read directly from IC, not through the button helpers.
		if (IC.inst.GetInputUp(GamePadInput.B)) {
			SetCurrentEditMode(EditModes.Props, EditSubModes.Props, true);
			ToggleEditorMenu(false);
		}
	}

	/// <summary>
	/// A press starts a possible drag. A release either deploys the drag or paints as a single
	/// click.
	/// </summary>
	private void Input_Paint() {
		if (GetEyedropperButtonDown()) {
			TriggerEyeDropper();
		} else if (GetSelectButtonDown()) {
			dragSelecting = true;
			startDragPos = indicator.position;
			// The drag timers are set 0.05 and 1.5 seconds ahead of the press.
			dragCheckTime = Time.time + 0.05f;
			lastDragMoveTime = Time.time + 1.5f;
			draggedOnEmpty = false;
		} else if (GetSelectButtonUp()) {
			// The release counts as a drag only if the indicator moved more than 0.9 units from
			// where the press started.
			if (Vector3.Distance(startDragPos, indicator.position) > 0.9f && dragSelecting) {
				StartCoroutine(DeployDrag());
				dragSelecting = false;
				return;
			} else {
				startDragPos = indicator.position;
				TurnOffMarquee();
				// A cancelled drag uses up this release, and the flag is cleared so that the next
				// click paints normally.
				if (cancelledDrag) {
					cancelledDrag = false;
					return;
				}
				if (oldTile != null && oldTile._Type == TileType.Level) {
					// A Level tile outside the current selection is painted alone, if
					// CheckMaterialTileCount allows it.
					if (!_selectedtiles.Contains(oldTile)) {
						if (CheckMaterialTileCount()) {
							oldTile.PaintTile(currentMeshID, currentMeshBlockID);
							MeshBuilder.inst.BuildMesh();
						} else {
							UIEditorErrorPanel.inst.AddError("TOO MANY TILES WITH THIS PAINT, PICK ANOTHER PAINT");
						}
					} else {
						// Only Level tiles in the selection get painted, so only those count
						// toward this paint's limit.
						int tmpCounter = 0;
						for (int i = 0; i < _selectedtiles.Count; i++) {
							if (_selectedtiles[i]._Type == TileType.Level) {
								++tmpCounter;
							}
						}

						// The check fails when the total would reach MAX_TILE_COUNT. For example,
						// 90 existing tiles plus 10 selected against a limit of 100 gives 100 >=
						// 100, so nothing is painted.
						if (MeshBuilder.inst.tileCount.ContainsKey(currentMeshID) && MeshBuilder.inst.tileCount[currentMeshID] + tmpCounter >= MAX_TILE_COUNT) {
							UIEditorErrorPanel.inst.AddError("TOO MANY TILES WITH THIS PAINT, PICK ANOTHER PAINT");
						} else {
							foreach (Tile tmp in _selectedtiles) {
								if (tmp._Type == TileType.Level) {
									tmp.PaintTile(currentMeshID, currentMeshBlockID);
								}
							}
							// The mesh is rebuilt once after every selected tile has been painted.
							MeshBuilder.inst.BuildMesh();
						}
					}
				}
			}
		}

		// The palette and remove checks are separate ifs, so they run even when the chain above
		// acted on this frame.
		if (GetOpenPalletteButtonDown()) {
			UIToolbar.current.TogglePaletteDisplay();
			if (UIToolbar.current.paletteOpen) {
				GamepadManager.inst.SetUIContainer(UIToolbar.current.container);
				uiOpen = true;
			}
		}
		if (GetRemoveButtonUp()) {
			Debug.Log("1");
			// The remove button closes the palette and hands input back to the editor by clearing
			// uiOpen.
			UIToolbar.current.TogglePaletteDisplay(false);
			uiOpen = false;
		}
	}

	private void Input_MarkerNPCStatic() {
		if (GetSelectButtonUp()) {
			// NPC markers need an open, Level tile with no marker. The sub-mode decides which NPC
			// prefab is added.
			if (oldTile != null && oldTile._marker == null && NPCManager.inst != null && oldTile._Type == TileType.Level && oldTile.IsOpen) {
				if (currentEditSubMode == EditSubModes.MarkerNPC) {
					// Only the NPC sub-mode sets an animator, and only when AddNPC returned a
					// marker.
					NPCMarker m = NPCManager.inst.AddNPC("NPC_Male_01", oldTile, true);
					if (m != null) {
						m.SetCurrentAnimator(m.npcType);
					}
				} else if (currentEditSubMode == EditSubModes.MarkerSignPost) {
					NPCManager.inst.AddNPC("NPC_Sign_Post", oldTile, true);
				} else if (currentEditSubMode == EditSubModes.MarkerLectern) {
					NPCManager.inst.AddNPC("NPC_Lectern", oldTile, true);
				} else if (currentEditSubMode == EditSubModes.MarkerBook) {
					NPCManager.inst.AddNPC("NPC_Book", oldTile, true);
				} else if (currentEditSubMode == EditSubModes.MarkerInvisibleNPC) {
					NPCManager.inst.AddNPC("NPC_Invisible", oldTile, true);
				}
				// The controller display is updated after the check passes, even when no NPC
				// sub-mode matched.
				UpdateEditorControllerDisplay(false);
			} else {
				// Selecting an existing NPC marker makes it current and opens an inspector by
				// npcType. A value of -1 opens the sign-post inspector, -2, -3 or an invisible
				// marker opens the book inspector, and any other value opens the NPC inspector.
				if (oldTile != null && oldTile._marker != null && oldTile._marker.markerType == MarkerType.NPC) {
					NPCMarker.current = (NPCMarker)oldTile._marker;
					if (NPCMarker.current != null && NPCMarker.current.npcType == -1) {
						UISignPostInspector.inst.Toggle(true);
					} else if (NPCMarker.current != null && NPCMarker.current.npcType == -2 ||
						NPCMarker.current.npcType == -3 || NPCMarker.current.isInvisible) {
						UIBookInspector.inst.Toggle(true);
					} else {
						UINPCInspector.inst.Toggle(true);
					}
				}
			}
		} else if (GetClearButtonUp()) {
			if (oldTile != null && oldTile._marker != null && oldTile._marker.markerType == MarkerType.NPC) {
				// Clear removes only NPC markers; other marker types on the tile are left alone.
				NPCManager.inst.RemoveNPC((NPCMarker)oldTile._marker);
				UpdateEditorControllerDisplay(false);
			}
		} else if (GetMoveButtonDown() && oldTile != null && oldTile._marker != null && oldTile._marker.markerType == MarkerType.NPC && oldTile._marker._NPCMarker.isInvisible) {
			// Move down and move up apply only to invisible NPC markers, lowering or raising them.
			oldTile._marker._NPCMarker.Lower();
			lastTriggerPoll = Time.time + 0.5f;
		} else if (GetMoveUpButton() && oldTile != null && oldTile._marker != null && oldTile._marker.markerType == MarkerType.NPC && oldTile._marker._NPCMarker.isInvisible) {
			oldTile._marker._NPCMarker.Raise();
			lastTriggerPoll = Time.time + 0.5f;
		} else if (GetRightRotateUp()) {
			if (oldTile != null && oldTile._marker != null && oldTile._marker.markerType == MarkerType.NPC) {
				// Right rotation is +1 and left rotation is -1 on the hovered NPC marker.
				oldTile._marker.Rotate(1);
			}
		} else if (GetLeftRotateUp()) {
			if (oldTile != null && oldTile._marker != null && oldTile._marker.markerType == MarkerType.NPC) {
				oldTile._marker.Rotate(-1);
			}
		}
	}

	private void Input_TriggerPlacement() {
		if (GetSelectButtonUp()) {
			// An existing trigger opens its inspector only when the sub-mode matches its kind. A
			// blocker in the TriggerPlacement sub-mode, or a trigger in BlockerPlacement, does
			// nothing.
			if (oldTile != null && oldTile._trigger != null) {
				if (currentEditSubMode == EditSubModes.TriggerPlacement && !oldTile._trigger.IsBlocker) {
					UITriggerInspector.inst.Toggle(true);
				} else if (currentEditSubMode == EditSubModes.BlockerPlacement && oldTile._trigger.IsBlocker) {
					UIBlockerInspector.inst.Toggle(true);
				}
			} else if (oldTile != null && oldTile._Type == TileType.Level && oldTile.IsOpen) {
				// On an open Level tile, the TriggerPlacement sub-mode adds a trigger and any
				// other sub-mode adds a blocker.
				if (currentEditSubMode == EditSubModes.TriggerPlacement) {
					LevelTriggerManager.inst.AddTrigger(oldTile, true);
				} else {
					LevelTriggerManager.inst.AddBlocker(oldTile, true);
				}
				OnSelectedNewTile();
			}
		} else if (GetClearButtonUp()) {
			if (oldTile != null && oldTile._trigger != null) {
				// Clear removes a trigger or a blocker from the tile, whatever the sub-mode.
				LevelTriggerManager.inst.RemoveTrigger(oldTile._trigger);
				OnSelectedNewTile();
			}
		}
	}
}
