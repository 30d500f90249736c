/*
 * Holds the level editor's selection and input handling on the shared LevelManager: tiles go into
 * and out of `_selectedtiles` with their highlight and the stats panel kept in step, a collider is
 * picked from the `rayHitStack` raycast buffer, and play-only objects are tracked so they can be
 * destroyed together. `OnSelectedNewTile` reads `oldTile` and the current edit mode and sub-mode
 * to set the static "current" object of each kind (prop, enemy marker, trigger, logic block and so
 * on), open or close its inspector, and draw or clear its event connection lines. Door keys live
 * in `doorKeys` and are mirrored to the network when in a Photon room. The Get*Button methods turn
 * each editor action into a controller or mouse/keyboard test based on
 * `GM.theCharacter.inputMode`, sharing the `blockRB` and `justCycledHeight` flags to swallow one
 * press after a button combination.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class LevelManager : MonoBehaviour
{
	public void AddSelected(Tile item)
	{
		// Unity's overloaded == treats destroyed tiles as null too, and the Contains check makes a
		// repeat add do nothing, so a tile never shows up twice in the selection or the count.
		if (!(item == null) && !_selectedtiles.Contains(item))
		{
			_selectedtiles.Add(item);
			item.ShowSelected(true);
			// The stats text shows the tile count from MeshBuilder and the selection count after
			// the add, so selecting a third tile out of 200 shows "200 TOTAL TILES" and "3
			// SELECTED TILES".
			string customString = string.Format("[ffffff]STATS\n[999999]{0} TOTAL TILES\n[999999]{1} SELECTED TILES\n", MeshBuilder.inst._tiles.Count, inst._selectedtiles.Count);
			UIEditorStats.inst.UpdateStats(customString);
		}
	}

	public void RemoveSelected(Tile item)
	{
		// Null or unselected tiles skip the whole block, so the highlight and stats are only
		// touched for tiles that were in the set.
		if (_selectedtiles.Contains(item))
		{
			_selectedtiles.Remove(item);
			item.ShowSelected(false);
			UIEditorStats.inst.UpdateStats();
		}
	}

	public void RemoveAllSelected()
	{
		foreach (Tile selectedtile in _selectedtiles)
		{
			// Entries can have been destroyed since they were selected; those are skipped for the
			// visual reset but still cleared from the list below.
			if (!(selectedtile == null))
			{
				selectedtile.ShowSelected(false);
			}
		}
		_selectedtiles.Clear();
		removeSelectedTimer = 0f;
		// The stats panel is only refreshed when no DragonController instance exists.
		if (DragonController.inst == null)
		{
			UIEditorStats.inst.UpdateStats();
		}
	}

	/// <summary>
	/// Scans every hit in rayHitStack once, starting at index and wrapping to 0, and returns the
	/// first collider tagged "Tile" whose name contains neither "Bridge" nor "Step". With 3 hits
	/// and index 2 the order is 2, 0, 1. In Enemies mode bridge colliders count as tiles. index
	/// must be within the buffer, and when nothing matches (or the buffer is empty) the ground mesh
	/// collider is returned.
	/// </summary>
	public Collider GetTileColliderFromStack(int index)
	{
		Collider collider = null;
		for (int i = 0; i < rayHitStack.Length; i++)
		{
			collider = rayHitStack[index].collider;
			bool isBridge = collider.name.Contains("Bridge");
			bool isStep = collider.name.Contains("Step");
			if (currentEditMode == EditModes.Enemies)
			{
				isBridge = false;
			}
			if (collider.CompareTag("Tile") && !isBridge && !isStep)
			{
				return collider;
			}
			// Cleared here so that, if the last hit checked is rejected, the fallback below takes
			// over instead of returning a rejected collider.
			collider = null;
			index++;
			if (index > rayHitStack.Length - 1)
			{
				index = 0;
			}
		}
		if (collider == null)
		{
			collider = _groundMesh.GetComponent<Collider>();
		}
		return collider;
	}

	public void AddPlayOnlyGameObject(GameObject go)
	{
		playOnlyGameObjects.Add(go);
	}

	/// <summary>
	/// Destroys every tracked play-only object and starts a fresh list, so the next play session
	/// begins with nothing tracked.
	/// </summary>
	public void ClearGameOnlyGameObjects()
	{
		for (int i = 0; i < playOnlyGameObjects.Count; i++)
		{
			if (!(playOnlyGameObjects[i] == null))
			{
				PhotonView photonView = playOnlyGameObjects[i].GetComponent<PhotonView>();
				// Objects with a PhotonView are removed through PhotonNetwork.Destroy only by the
				// master client; other clients, and objects without a view, destroy only their
				// local copy.
				if (photonView != null && PhotonNetwork.isMasterClient)
				{
					PhotonNetwork.Destroy(playOnlyGameObjects[i]);
				}
				else
				{
					Object.Destroy(playOnlyGameObjects[i]);
				}
			}
		}
		playOnlyGameObjects = new List<GameObject>();
	}

	/// <summary>
	/// Called when the tile under the editor cursor changes. Works from oldTile, which can be null,
	/// and sets the static current object for the active sub-mode, showing its inspector and event
	/// lines, or clearing them when the tile holds nothing fitting. The sub-mode blocks below are
	/// separate ifs, not else-ifs, so a Props-mode pass can also run one of them.
	/// </summary>
	public void OnSelectedNewTile()
	{
		if ((currentEditMode == EditModes.Props || currentEditSubMode == EditSubModes.MarkerPlayer || currentEditSubMode == EditSubModes.MarkerSave || currentEditSubMode == EditSubModes.MarkerEnd || currentEditSubMode == EditSubModes.MarkerSave) && currentEditSubMode != EditSubModes.EventReceiverSelection)
		{
			// The previous prop is deselected before the new one is taken from the tile, so at
			// most one prop shows as selected.
			if (Prop.currentProp != null)
			{
				Prop.currentProp.SetSelected(false);
			}
			Prop.currentProp = null;
			if (oldTile != null)
			{
				Prop.currentProp = oldTile.AttachedProp;
			}
			// Decal props (ground decals and wall glyphs) can only be selected in the Decals
			// sub-mode, and in that sub-mode only they can; any other prop there clears the
			// current prop.
			if (currentEditSubMode != EditSubModes.Decals)
			{
				if (Prop.currentProp != null && Prop.currentProp.type != PropType.GROUNDDECAL && Prop.currentProp.type != PropType.WALLGLYPH)
				{
					Prop.currentProp.SetSelected(true);
				}
				else
				{
					Prop.currentProp = null;
				}
			}
			else if (Prop.currentProp != null && (Prop.currentProp.type == PropType.WALLGLYPH || Prop.currentProp.type == PropType.GROUNDDECAL))
			{
				Prop.currentProp.SetSelected(true);
			}
			else
			{
				Prop.currentProp = null;
			}
			// Only the first matching case draws lines, checked in this order: chest, gate,
			// sliding, player spawn, teleporter, healer, then enemy spawner, and the spawner only
			// in the Spawners sub-mode. Without a match, any old lines are cleared below.
			bool pass = false;
			if (Prop.currentProp != null)
			{
				if (Prop.currentProp.attachedChest != null)
				{
					UIEventActionPicker.inst.EnableLines(Prop.currentProp._transform, Prop.currentProp.attachedChest.onChestOpened);
					EventReceiver.DisplayConnections(Prop.currentProp.attachedChest.onChestOpened);
					pass = true;
				}
				else if (Prop.currentProp._gate != null)
				{
					UIEventActionPicker.inst.EnableLines(Prop.currentProp._transform, Prop.currentProp._gate.onOpened, Prop.currentProp._gate.onClosed);
					EventReceiver.DisplayConnections(Prop.currentProp._gate.onOpened, Prop.currentProp._gate.onClosed);
					pass = true;
				}
				else if (Prop.currentProp._sliding != null)
				{
					UIEventActionPicker.inst.EnableLines(Prop.currentProp._transform, Prop.currentProp._sliding.onOpened, Prop.currentProp._sliding.onClosed);
					EventReceiver.DisplayConnections(Prop.currentProp._sliding.onOpened, Prop.currentProp._sliding.onClosed);
					pass = true;
				}
				else if (Prop.currentProp.isPlayerSpawn)
				{
					UIEventActionPicker.inst.EnableLines(Prop.currentProp._transform, MarkerPlayerSpawn.inst.onGameStart, MarkerPlayerSpawn.inst.onRespawn);
					EventReceiver.DisplayConnections(MarkerPlayerSpawn.inst.onGameStart, MarkerPlayerSpawn.inst.onRespawn);
					pass = true;
				}
				else if (Prop.currentProp.attachedTeleporter != null)
				{
					UIEventActionPicker.inst.EnableLines(Prop.currentProp._transform, Prop.currentProp.attachedTeleporter.onTeleported);
					EventReceiver.DisplayConnections(Prop.currentProp.attachedTeleporter.onTeleported);
					pass = true;
				}
				else if (Prop.currentProp.attachedHealerMarker != null)
				{
					UIEventActionPicker.inst.EnableLines(Prop.currentProp._transform, Prop.currentProp.attachedHealerMarker.onAwardedLife, Prop.currentProp.attachedHealerMarker.onRespawned);
					EventReceiver.DisplayConnections(Prop.currentProp.attachedHealerMarker.onAwardedLife, Prop.currentProp.attachedHealerMarker.onRespawned);
					pass = true;
				}
				else if (Prop.currentProp.attachedEnemySpawner != null && currentEditSubMode == EditSubModes.Spawners)
				{
					UIEventActionPicker.inst.EnableLines(Prop.currentProp._transform, Prop.currentProp.attachedEnemySpawner.onKilled);
					EventReceiver.DisplayConnections(Prop.currentProp.attachedEnemySpawner.onKilled);
					pass = true;
				}
			}
			if (!pass)
			{
				UIEventActionPicker.inst.DisableLines();
				EventReceiver.DisableAllConnections();
			}
			PropManager.inst.UpdatePreviewProp();
			// A bridge preview whose rotation check fails flashes the invalid material as a sign
			// it cannot be placed there.
			if (PropManager.inst.spawnedPropPreview != null && PropManager.inst.spawnedPropPreview.type == PropType.BRIDGE && !PropManager.inst.spawnedPropPreview.CheckRotationOk())
			{
				PropManager.inst.FlashMaterial(PropManager.inst._invalidMaterial);
			}
		}
		else if (currentEditSubMode == EditSubModes.Enemies)
		{
			if (EnemyMarker.current != null)
			{
				EnemyMarker.current.SetSelected(false);
			}
			EnemyMarker.current = null;
			// Only markers of type Enemy are cast to EnemyMarker; any other marker leaves
			// EnemyMarker.current null.
			if (oldTile != null && oldTile._marker != null && oldTile._marker.markerType == MarkerType.Enemy)
			{
				EnemyMarker.current = (EnemyMarker)oldTile._marker;
				if (EnemyMarker.current != null)
				{
					EnemyMarker.current.SetSelected(true);
				}
			}
		}
		if (currentEditSubMode == EditSubModes.TriggerPlacement)
		{
			// Triggers and blockers share LevelTrigger.currentTrigger and are told apart by
			// IsBlocker, so this sub-mode ignores blockers and the next one ignores plain
			// triggers.
			if (oldTile != null && oldTile._trigger != null && !oldTile._trigger.IsBlocker)
			{
				LevelTrigger.currentTrigger = oldTile._trigger;
				UITriggerInspector.inst.Show(true);
				UIEventActionPicker.inst.EnableLines(oldTile._trigger.transform, oldTile._trigger.onTriggerEnter, oldTile._trigger.onTriggerExit);
				EventReceiver.DisplayConnections(oldTile._trigger.onTriggerEnter, oldTile._trigger.onTriggerExit);
			}
			else
			{
				// Lines are only cleared when a trigger was current, so lines drawn by some other
				// object are left alone.
				if (LevelTrigger.currentTrigger != null)
				{
					UIEventActionPicker.inst.DisableLines();
					EventReceiver.DisableAllConnections();
				}
				UITriggerInspector.inst.Show(false);
				LevelTrigger.currentTrigger = null;
			}
		}
		if (currentEditSubMode == EditSubModes.BlockerPlacement)
		{
			if (oldTile != null && oldTile._trigger != null && oldTile._trigger.IsBlocker)
			{
				LevelTrigger.currentTrigger = oldTile._trigger;
				UIBlockerInspector.inst.Show(true);
			}
			else
			{
				UIBlockerInspector.inst.Show(false);
				LevelTrigger.currentTrigger = null;
			}
		}
		if (currentEditSubMode == EditSubModes.Spawners)
		{
			// The spawn manager panel opens only for tiles whose attached prop is a SPAWNER.
			if (oldTile != null && oldTile.AttachedProp != null && oldTile.AttachedProp.type == PropType.SPAWNER)
			{
				UIEnemySpawnManager.inst.Show(true);
			}
			else
			{
				UIEnemySpawnManager.inst.Show(false);
			}
		}
		if (currentEditSubMode == EditSubModes.MarkerNPC)
		{
			if (oldTile != null && oldTile._marker != null && oldTile._marker.markerType == MarkerType.NPC)
			{
				// The marker's NPCMarker component is fetched; if it has none, no lines are drawn
				// and old lines stay as they were.
				NPCMarker npcMarker = oldTile._marker.GetComponent<NPCMarker>();
				if (npcMarker != null)
				{
					UIEventActionPicker.inst.EnableLines(oldTile._marker.transform, npcMarker.onFinishedDialog);
					EventReceiver.DisplayConnections(npcMarker.onFinishedDialog);
				}
			}
			else
			{
				UIEventActionPicker.inst.DisableLines();
				EventReceiver.DisableAllConnections();
			}
		}
		if (currentEditSubMode == EditSubModes.LogicBlockPlacement)
		{
			if (oldTile != null && oldTile._logicBlock != null)
			{
				// The logic block and logic switch cases follow the trigger pattern: on a hit set
				// the current object, open its inspector and show its events; on a miss close the
				// inspector, clear lines only if something was current, and null the current
				// object.
				LogicBlock.currentLogicBlock = oldTile._logicBlock;
				UILogicBlockInspector.inst.Show(true);
				UIEventActionPicker.inst.EnableLines(LogicBlock.currentLogicBlock._transform, LogicBlock.currentLogicBlock.onFired);
				EventReceiver.DisplayConnections(LogicBlock.currentLogicBlock.onFired);
			}
			else
			{
				UILogicBlockInspector.inst.Show(false);
				if (LogicBlock.currentLogicBlock != null)
				{
					UIEventActionPicker.inst.DisableLines();
					EventReceiver.DisableAllConnections();
				}
				LogicBlock.currentLogicBlock = null;
			}
		}
		if (currentEditSubMode == EditSubModes.LogicSwitchPlacement)
		{
			if (oldTile != null && oldTile._logicSwitch != null)
			{
				UILogicSwitchInspector.inst.Show(true);
				LogicSwitch.currentLogicSwitch = oldTile._logicSwitch;
				UIEventActionPicker.inst.EnableLines(LogicSwitch.currentLogicSwitch.transform, LogicSwitch.currentLogicSwitch.onPassedConditions, LogicSwitch.currentLogicSwitch.onFailedConditions);
				EventReceiver.DisplayConnections(LogicSwitch.currentLogicSwitch.onPassedConditions, LogicSwitch.currentLogicSwitch.onFailedConditions);
			}
			else
			{
				UILogicSwitchInspector.inst.Show(false);
				if (LogicSwitch.currentLogicSwitch != null)
				{
					UIEventActionPicker.inst.DisableLines();
					EventReceiver.DisableAllConnections();
				}
				LogicSwitch.currentLogicSwitch = null;
			}
		}
		if (currentEditSubMode == EditSubModes.NotificationPlacement)
		{
			if (oldTile != null && oldTile._notificationNode != null)
			{
				NotificationNode.currentNotification = oldTile._notificationNode;
			}
			else
			{
				NotificationNode.currentNotification = null;
			}
		}
		if (currentEditSubMode == EditSubModes.LogicRandomize)
		{
			if (oldTile != null && oldTile._logicRandom != null)
			{
				LogicRandom.currentRandom = oldTile._logicRandom;
				UILogicRandomInspector.inst.Show(true);
				// A random logic node has five output events, and all five are passed so that each
				// option's connections are drawn.
				UIEventActionPicker.inst.EnableLines(LogicRandom.currentRandom._transform, LogicRandom.currentRandom.onFiredOptionOne, LogicRandom.currentRandom.onFiredOptionTwo, LogicRandom.currentRandom.onFiredOptionThree, LogicRandom.currentRandom.onFiredOptionFour, LogicRandom.currentRandom.onFiredOptionFive);
				EventReceiver.DisplayConnections(LogicRandom.currentRandom.onFiredOptionOne, LogicRandom.currentRandom.onFiredOptionTwo, LogicRandom.currentRandom.onFiredOptionThree, LogicRandom.currentRandom.onFiredOptionFour, LogicRandom.currentRandom.onFiredOptionFive);
			}
			else
			{
				UILogicRandomInspector.inst.Show(false);
				// Unlike the logic block and switch cases, a miss here clears lines even when no
				// random node was current.
				UIEventActionPicker.inst.DisableLines();
				EventReceiver.DisableAllConnections();
				LogicRandom.currentRandom = null;
			}
		}
		if (currentEditSubMode == EditSubModes.LogicCamShake)
		{
			if (oldTile != null && oldTile._logicCameraShake != null)
			{
				LogicCameraShake.currentCameraShake = oldTile._logicCameraShake;
				oldTile._logicCameraShake.SetSelected(true);
				UILogicCameraShakeInspector.inst.Show(true);
			}
			else
			{
				// The camera shake, VFX and audio clip cases show selection on the object itself
				// instead of drawing event lines.
				if (LogicCameraShake.currentCameraShake != null)
				{
					LogicCameraShake.currentCameraShake.SetSelected(false);
					LogicCameraShake.currentCameraShake = null;
				}
				UILogicCameraShakeInspector.inst.Show(false);
			}
		}
		if (currentEditSubMode == EditSubModes.LogicVFX)
		{
			if (oldTile != null && oldTile._logicVFX != null)
			{
				LogicVFX.currentLogicVFX = oldTile._logicVFX;
				oldTile._logicVFX.SetSelected(true);
				UILogicVFXInspector.inst.Show(true);
			}
			else
			{
				if (LogicVFX.currentLogicVFX != null)
				{
					LogicVFX.currentLogicVFX.SetSelected(false);
					LogicVFX.currentLogicVFX = null;
				}
				UILogicVFXInspector.inst.Show(false);
			}
		}
		if (currentEditSubMode == EditSubModes.LogicAudioClip)
		{
			if (oldTile != null && oldTile._logicAudioClip != null)
			{
				LogicAudioClip.currentLogicAudio = oldTile._logicAudioClip;
				UILogicAudioClipInspector.inst.Show(true);
				oldTile._logicAudioClip.SetSelected(true);
			}
			else
			{
				UILogicAudioClipInspector.inst.Show(false);
				if (LogicAudioClip.currentLogicAudio != null)
				{
					LogicAudioClip.currentLogicAudio.SetSelected(false);
				}
			}
		}
		// Both this and RemoveAllSelected reset removeSelectedTimer to 0 once the new tile is
		// handled.
		removeSelectedTimer = 0f;
		UpdateEditorControllerDisplay(false);
	}

	public void CheckEventsForID(int id)
	{
		// The null check skips the call when no handler is subscribed, since invoking a null
		// delegate would throw.
		if (onCheckEvents != null)
		{
			onCheckEvents(id);
		}
	}

	public bool CheckUICollision()
	{
		return UICamera.isOverUI;
	}

	/// <summary>
	/// state true hides the indicator, the tile highlight and the prop preview during a drag. state
	/// false brings the indicator and highlight back only when an edit mode and sub-mode are both
	/// set and no UI is open.
	/// </summary>
	public void OnMouseDrag(bool state)
	{
		if (state)
		{
			indicator.gameObject.SetActive(false);
			if (oldTile != null)
			{
				oldTile.ShowHighlight(false);
			}
			if (PropManager.inst.spawnedPropPreview != null && PropManager.inst.spawnedPropPreview.gameObject.activeSelf)
			{
				PropManager.inst.spawnedPropPreview.gameObject.SetActive(false);
			}
		}
		else if (currentEditMode != EditModes.None && currentEditSubMode != EditSubModes.None && !uiOpen)
		{
			indicator.gameObject.SetActive(true);
			if (oldTile != null)
			{
				oldTile.ShowHighlight(true);
			}
			// The preview is not refreshed in the teleporter-connection and
			// event-receiver-selection sub-modes.
			if (PropManager.inst.spawnedPropPreview != null && currentEditSubMode != EditSubModes.TeleporterConnection && currentEditSubMode != EditSubModes.EventReceiverSelection)
			{
				PropManager.inst.UpdatePreviewProp();
			}
		}
	}

	public void Key_Collect(LockKeys key)
	{
		// Only the first pickup of each key records it, with a count of 1, and updates the UI and
		// network; later pickups of the same key do nothing.
		if (!doorKeys.ContainsKey(key))
		{
			doorKeys.Add(key, 1);
			UIKeyManager.inst.SetKeyCollected(key);
			// NM.inst.AddDoorKey is only called inside a Photon room; offline play keeps the key
			// locally.
			if (PhotonNetwork.room != null)
			{
				NM.inst.AddDoorKey(key);
			}
		}
	}

	/// <summary>
	/// Returns true while the key's count is above 0; the count is read and left unchanged. A
	/// failed check flashes the key in the UI only when isPlayer is true.
	/// </summary>
	public bool Key_Use(LockKeys key, bool isPlayer = true)
	{
		if (doorKeys.ContainsKey(key) && doorKeys[key] > 0)
		{
			return true;
		}
		if (isPlayer)
		{
			UIKeyManager.inst.FlashKey(key);
		}
		return false;
	}

	/// <summary>
	/// Every Get*Button method follows one pattern: read GM.theCharacter.inputMode, test the
	/// gamepad through IC for Controller, Unity's Input for Mouse, and return false for any other
	/// mode.
	/// </summary>
	public bool GetOpenMenuButton()
	{
		// While GamepadManager.inst.blockBack is set, the menu button reports nothing in either
		// input mode.
		if (GamepadManager.inst.blockBack)
		{
			return false;
		}
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return IC.inst.GetInputDown(GamePadInput.START);
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKeyUp(KeyCode.Escape);
		}
		return false;
	}

	public bool GetSelectButtonDown()
	{
		// justCycledHeight swallows exactly one select press and is reset on the way out, so the
		// next call reads input normally.
		if (justCycledHeight)
		{
			justCycledHeight = false;
			return false;
		}
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return IC.inst.GetInputDown(GamePadInput.A);
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			// Left-click only counts as select when neither LeftControl nor LeftShift is held,
			// because Ctrl+click is clear and Shift+click is remove.
			return !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftShift) && Input.GetMouseButtonDown(0);
		}
		return false;
	}

	public bool GetCycleSculptButton()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			// Releasing A while RB is held cycles sculpting and sets blockRB, so the RB release
			// that follows is swallowed by GetRightRotateUp instead of rotating.
			bool result = IC.inst.GetInputUp(GamePadInput.A) && IC.inst.GetInput(GamePadInput.RB);
			if (result)
			{
				blockRB = true;
			}
			return result;
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKeyUp(KeyCode.Space);
		}
		return false;
	}

	public bool GetSelectButtonUp()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return IC.inst.GetInputUp(GamePadInput.A);
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftShift) && Input.GetMouseButtonUp(0);
		}
		return false;
	}

	public bool GetClearButtonDown()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return IC.inst.GetInputDown(GamePadInput.X);
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButtonDown(0);
		}
		return false;
	}

	public bool GetLeftRotateDown()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return IC.inst.GetInputDown(GamePadInput.LB);
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKeyDown(KeyCode.Q);
		}
		return false;
	}

	public bool GetRightRotateDown()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return IC.inst.GetInputDown(GamePadInput.RB);
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKeyDown(KeyCode.E) || Input.GetKeyUp(KeyCode.RightArrow);
		}
		return false;
	}

	public bool GetLeftRotateUp()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return IC.inst.GetInputUp(GamePadInput.LB);
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKeyUp(KeyCode.Q) || Input.GetKeyUp(KeyCode.LeftArrow);
		}
		return false;
	}

	public bool GetRightRotateUp()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			bool inputUp = IC.inst.GetInputUp(GamePadInput.RB);
			// Consumes the blockRB flag set by GetCycleSculptButton: that one RB release returns
			// false and clears the flag, and later releases report normally.
			if (inputUp && blockRB)
			{
				blockRB = false;
				return false;
			}
			return inputUp;
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKeyUp(KeyCode.E) || Input.GetKeyUp(KeyCode.RightArrow);
		}
		return false;
	}

	public bool GetClearButtonUp()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return IC.inst.GetInputUp(GamePadInput.X);
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButtonUp(0);
		}
		return false;
	}

	public bool GetRemoveButtonDown()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return IC.inst.GetInputDown(GamePadInput.B);
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKey(KeyCode.LeftShift) && Input.GetMouseButtonDown(0);
		}
		return false;
	}

	public bool GetRemoveButtonUp()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return IC.inst.GetInputUp(GamePadInput.B);
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKey(KeyCode.LeftShift) && Input.GetMouseButtonUp(0);
		}
		return false;
	}

	public bool GetHighlightButton()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			// Any right trigger value above 0 counts as held, so a light squeeze already
			// highlights.
			return IC.inst.GetRightTrigger() > 0f;
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKey(KeyCode.E) && !Input.GetKey(KeyCode.LeftShift);
		}
		return false;
	}

	public bool GetDeselectButton()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return IC.inst.GetLeftTrigger() > 0f;
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKey(KeyCode.Q) && !Input.GetKey(KeyCode.LeftShift);
		}
		return false;
	}

	public bool GetOpenPalletteButtonDown()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return IC.inst.GetInputDown(GamePadInput.Y);
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKeyDown(KeyCode.Tab);
		}
		return false;
	}

	public bool GetEyedropperButtonDown()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return false;
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKeyDown(KeyCode.I);
		}
		if (GM.theCharacter.inputMode == InputMode.Touch)
		{
			return false;
		}
		return false;
	}

	public bool GetToggleModeButtonUp()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			// Only the gamepad matching IC.inst.masterID is read here; the context menu below
			// reads the same BACK release.
			return IC.inst.GetInputUp(IC.inst.masterID, GamePadInput.BACK);
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKeyUp(KeyCode.Space);
		}
		if (GM.theCharacter.inputMode == InputMode.Touch)
		{
			return false;
		}
		return false;
	}

	public bool GetContextMenuButton()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return IC.inst.GetInputUp(IC.inst.masterID, GamePadInput.BACK);
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			// A right-click counts only when released under 0.25 seconds after it was pressed and
			// under 30 pixels from where it was pressed, using the press time and position in
			// CameraManager. Pressed at 1.00 s, released at 1.20 s after moving 10 px gives true;
			// released at 1.30 s gives false.
			return Input.GetMouseButtonUp(1) && Time.time - CameraManager.inst.rmbStartTime < 0.25f && Vector3.Distance(Input.mousePosition, CameraManager.inst.rmbStartPos) < 30f;
		}
		if (GM.theCharacter.inputMode == InputMode.Touch)
		{
			return false;
		}
		return false;
	}

	private bool GetMoveButtonDown()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			// The trigger counts only once Time.time has passed lastTriggerPoll, so holding it
			// does not fire every frame while that time is still ahead.
			return IC.inst.GetLeftTrigger() > 0f && lastTriggerPoll < Time.time;
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKeyUp(KeyCode.DownArrow);
		}
		return false;
	}

	private bool GetMoveUpButton()
	{
		if (GM.theCharacter.inputMode == InputMode.Controller)
		{
			return IC.inst.GetRightTrigger() > 0f && lastTriggerPoll < Time.time;
		}
		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return Input.GetKeyUp(KeyCode.UpArrow);
		}
		return false;
	}

	public int GetTileCap()
	{
		// The Sculpt sub-mode is capped at MAX_TILE_COUNT; every other sub-mode uses
		// MAX_WATER_TILE_COUNT.
		return (inst.currentEditSubMode != EditSubModes.Sculpt) ? MAX_WATER_TILE_COUNT : MAX_TILE_COUNT;
	}
}
