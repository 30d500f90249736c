/*
 * Switches a built level from editing into play and handles the end of a run, plus a few editor
 * helpers. PlayLevelNow is a coroutine that waits for mesh building, resets per-run state, batches
 * mask tiles, assigns water depth layers, rescans pathfinding and tells level objects that play
 * has started. It then waits for the continue input before spawning the master player. GameOver
 * and GameOverViaNetwork each set the shared gameOver and completedSuccessfully flags once and
 * start GameOverNow. GameOverNow awards stats, achievements and dragon tickets in Game state, and
 * clears players and edit modes otherwise. The remaining methods track the level point budget and
 * tile limits, resize the ground mesh, toggle the editor menu and delay pausing.
 */
using RPG;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Steps run in a fixed order across several frames: tiles need neighbours before water
	/// layering, the pathfinding scan must finish before stairs are rebuilt, and players spawn only
	/// after the continue input is released.
	/// </summary>
	IEnumerator PlayLevelNow()
	{
		while (MeshBuilder.inst.isBuilding) yield return null;

		// Starts a scan that is not awaited; the awaited ScanTheLevel further down does the full
		// work only if dirtyPathScan is still set when it begins.
		PreScanTheLevel();
		doorKeys.Clear();

		DayNightManager.inst.currentHour = AdventureManager.inst.currentAdventure.timeOfDayCached;

		MeshBuilder.inst.OptimiseMeshes();
		GM.inst.state = GameState.Game;
		BuildSidesSB();
		ClearCharacters();
		GM.theCharacters.Clear();
		PoolManager.inst.StackTheQueues();

		// Each tutorial flag is true only for one fixed adventure id combined with the matching
		// playedTutorials count (1 or 2); GameOverNow uses both to withhold FLAWLESS.
		tutorialStage1 = (AdventureManager.inst.currentAdventure.id == "d7e455c85cdb6937-22f1d8965f3f5c08" && UserManager.master.s.playedTutorials == 1);
		tutorialStage2 = (AdventureManager.inst.currentAdventure.id == "7e61c7e9c4e49328-25ce3b17ce40c3e2" && UserManager.master.s.playedTutorials == 2);

		// Hint and loot flags are cleared so a replayed level starts with no hints marked as
		// shown.
		firstLootDropped = false;
		combatHintShown = false;
		potionHintShown = false;
		checkpointHintShown = false;

		yield return null;
		yield return null;

		CameraManager.inst.SetSingleScreen();

		foreach (LogicGate gate in LogicGate.activeGates)
		{
			gate.SetConnections(false);
		}

		MeshBuilder.inst.FindSeams(MaterialCategories.Snow);
		MeshBuilder.inst.FindSeams(MaterialCategories.Desert);
		MeshBuilder.inst.FindSeams(MaterialCategories.Stone);
		MeshBuilder.inst.FindSeams(MaterialCategories.Dirt);
		MeshBuilder.inst.FindSeams(MaterialCategories.Grass);

		// Null tile entries are skipped; this runs before ProcessWaterTiles, which reads each
		// water tile's _neighbours array.
		for (int i = 0; i < MeshBuilder.inst._tiles.Count; ++i)
		{
			if (MeshBuilder.inst._tiles[i] != null) MeshBuilder.inst._tiles[i].FindNeighboursQuick();
		}

		//NEW WATER COLLIDER STACKING	
		ProcessWaterTiles();

		UIToolbar.SetVisibility(false);

		// Mask tiles are reparented under staticBatchRoot so StaticBatchingUtility.Combine merges
		// them; Combine runs only when the root has children.
		Transform staticBatchTransform = staticBatchRoot.transform;

		if (_maskTiles.Count > 0)
		{
			for (int i = 0; i < _maskTiles.Count; ++i)
			{
				_maskTiles[i].transform.parent = staticBatchTransform;
			}
		}

		if (staticBatchRoot.transform.childCount > 0) StaticBatchingUtility.Combine(staticBatchRoot);

		// Only the master client closes the analytics view and starts a new Playthrough record.
		if (PhotonNetwork.isMasterClient)
		{
			AnalyticsManager.inst.CloseView();
			AnalyticsManager.inst.playthrough = new RPG.Playthrough();
		}

		AdventureManager.inst.currentAdventure.CacheEnvironmentalEffects();

		// Characters not on the master controller get controllerID -1, and every other slot in
		// availableIDs is marked free; the master slot is left as it was.
		foreach (Character c in UserManager.master.characters)
			if (c.controllerID != IC.inst.masterID) c.controllerID = -1;

		for (int i = 0; i < IC.inst.availableIDs.Length; ++i)
		{
			if (i != IC.inst.masterID) IC.inst.availableIDs[i] = true;
		}

		if (!toolbarPaintLight.IsNull()) toolbarPaintLight.enabled = false;

		SetACKLights(true);

		// In the _DragonLair scene fog of war is switched off and mask tiles and the "GET READY!"
		// message are skipped.
		if (Application.loadedLevelName != "_DragonLair")
		{
			ResetMaskTiles(true);
			CameraManager.inst.SwitchFOW(true);
			GM.inst.ShowMessage("GET READY!", 0, 0f, false);
		}
		else
		{
			CameraManager.inst.SwitchFOW(false);
		}

		// Stair-like items get ReAdd before the scan and Rebuild after it, both through
		// SendMessage on _itemsToRebuild.
		ReAddStairs();

		yield return StartCoroutine(ScanTheLevel());

		RebuildStairs();

		Vector3 spawnPos = GetLevelSpawnPos();

		// Network message processing resumes only once the scan has finished.
		PhotonNetwork.isMessageQueueRunning = true;

		yield return null;

		// onInitialiseEvents fires before level objects get their game-mode-start notices;
		// onPostInitialiseEvents fires later, after editor selection and UI are cleared.
		if (onInitialiseEvents != null) onInitialiseEvents();

		if (!LevelTriggerManager.inst.IsNull()) LevelTriggerManager.inst.NotifyTriggersGameModeStart();
		MarkerManager.inst.NotifyMarkersGameModeStart();
		PropManager.inst.NotifyPropsGameModeStart();
		EnemyManager.inst.NotifyMarkersGameModeStart();
		NPCManager.inst.NotifyMarkersGameModeStart();

		foreach (AudioController ac in audioControllers)
			ac.OnEnterGameplay();

		LogicBlock.NotifyBlocksGameModeStart();
		LogicRandom.NotifyBlocksGameModeStart();
		LogicAudioClip.NotifyBlocksGameModeStart();
		LogicVFX.NotifyBlocksGameModeStart();
		LogicCameraShake.NotifyBlocksGameModeStart();
		LogicSwitch.NotifySwitchesGameModeStart();

		NotificationNode.NotifyNotificationsGameModeStart();
		GoToNode.NotifyGoToNodesGameModeStart();

		UIManager.inst.editorStatusPanel.Toggle(false);
		RemoveAllSelected();

		yield return null;

		CameraManager.inst.SetGameCamera(0);

		// The editor ground mesh is hidden, and any selected prop or enemy marker is deselected
		// and its static reference cleared, so editor selection does not carry into play.
		_groundMeshG.SetActive(false);
		if (Prop.currentProp != null)
		{
			Prop.currentProp.SetSelected(false);
			Prop.currentProp = null;
		}

		if (EnemyMarker.current != null)
		{
			EnemyMarker.current.SetSelected(false);
			EnemyMarker.current = null;
		}

		ShowEditorIndicators(false);
		if (oldTile != null) oldTile.ShowSelected(false);

		if (UIKeyManager.inst != null)
		{
			UIKeyManager.inst.Reset();
			UIKeyManager.inst.Show(true);
		}


		if (onPostInitialiseEvents != null) onPostInitialiseEvents();

		ResetLootValues();

		GM.inst.CloseMessage();
		// After the continue button opens, the coroutine polls every frame until
		// GM.inst.waitForInput is false.
		GM.inst.OpenContinueButton();

		while (GM.inst.waitForInput) yield return null;

		//NOW SPAWN THE PLAYERS
		if (MarkerPlayerSpawn.inst != null) MarkerPlayerSpawn.inst.OnGameStarted();
		// Only the master controller's player is spawned here; the spawn coroutine is not awaited.
		StartCoroutine(SpawnPlayer(IC.inst.masterID, false));

		// uiOpen takes the result of closing the main menu.
		if (menuMain != null)
			uiOpen = menuMain.Toggle(false);
	}

	/// <summary>
	/// Sets lootPoints to 5, zeroes the running totals and builds a fresh dropRates map with an
	/// entry of 0 for every listed rarity, so lookups by these rarities find a key. The coin
	/// multiplier returns to 1.
	/// </summary>
	void ResetLootValues()
	{
		lootPoints = 5f;
		pTotalLootPoints = 0f;
		dropRates = new Dictionary<Rarity, int>();
		dropRates.Add(Rarity.Junk, 0);
		dropRates.Add(Rarity.Common, 0);
		dropRates.Add(Rarity.Rare, 0);
		dropRates.Add(Rarity.Extraordinary, 0);
		dropRates.Add(Rarity.Legendary, 0);
		lootItemsDropped = 0;

		EnemyManager.inst.coinMultiplier = 1.0f;
	}

	/// <summary>
	/// Local end of a run. The gameOver flag makes repeat calls no-ops and is not cleared in this
	/// method. In online games the result goes to the other clients by RPC, and on success the
	/// local character's stats are sent too. GameOverViaNetwork repeats the same steps without the
	/// RPC, the stats send or the cursor unlock.
	/// </summary>
	public void GameOver(bool completeState)
	{
		if (gameOver) return;

		if (NM.inst.isOnlineGame)
		{
			NM.inst._pview.RPC("Network_GameOver", PhotonTargets.Others, completeState);

			if (completeState)
			{
				GM.theCharacter.controller.SendStatsToOthers();
			}
		}

		gameOver = true;
		completedSuccessfully = completeState;

		uTools.Log("Game Over!", Color.cyan);

		uTools.Log("Level successfully completed: " + completedSuccessfully, Color.cyan);

		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}

		// Only in Game state: each character is marked not ready, a success clears its
		// backupCharacter, and local characters have the pickup and item panels hidden for their
		// cameraID.
		if (GM.inst.state == GameState.Game)
		{
			for (int c = 0; c < _characters.Count; c++)
			{
				_characters[c].isReady = false;
				if (completedSuccessfully) _characters[c].rpgCharacter.backupCharacter = String.Empty;

				if (_characters[c].rpgCharacter.isLocal)
				{
					UIItemPickupPanel.inst[_characters[c].rpgCharacter.cameraID].Toggle(false);
					UIItemDisplay.inst(_characters[c].rpgCharacter.cameraID).Show(false);
				}
			}

			UIAlertBox.inst.Close();
		}

		StartCoroutine(GameOverNow());
	}

	/// <summary>
	/// Same bookkeeping as GameOver for a result that came from the network; it sends nothing back.
	/// </summary>
	public void GameOverViaNetwork(bool completeState)
	{
		if (gameOver) return;

		gameOver = true;
		completedSuccessfully = completeState;

		uTools.Log("Game Over!", Color.cyan);

		uTools.Log("Level successfully completed: " + completedSuccessfully, Color.cyan);

		if (GM.inst.state == GameState.Game)
		{
			for (int c = 0; c < _characters.Count; c++)
			{
				_characters[c].isReady = false;
				if (completedSuccessfully) _characters[c].rpgCharacter.backupCharacter = String.Empty;

				if (_characters[c].rpgCharacter.isLocal)
				{
                    UIItemPickupPanel.inst[_characters[c].rpgCharacter.cameraID].Toggle(false);
                    UIItemDisplay.inst(_characters[c].rpgCharacter.cameraID).Show(false);
                }
			}

			UIAlertBox.inst.Close();
		}

		StartCoroutine(GameOverNow());
	}

	/// <summary>
	/// Waits 2 seconds first when a dragon controller exists or the game is online.
	/// </summary>
	IEnumerator GameOverNow()
	{
		if (DragonController.inst != null || NM.inst.isOnlineGame) yield return new WaitForSeconds(2);

		if (UIHintManager.inst != null) UIHintManager.inst.Shutdown();
		// No-lives displays at indices 0 and 1 are hidden.
		if (UINoLivesDisplay.inst[0] != null) UINoLivesDisplay.inst[0].Toggle(false);
		if (UINoLivesDisplay.inst[1] != null) UINoLivesDisplay.inst[1].Toggle(false);
		if (GM.theCharacter.inputMode == InputMode.Mouse) Cursor.visible = true;

		if (GM.inst.state == GameState.Game)
		{
			// The rewards flag is consumed on success: it is set false, and the adventure id is
			// added to playedDailies and settings saved only if it is not already there.
			if (completedSuccessfully && AdventureManager.inst.currentAdventure.rewards)
			{
				AdventureManager.inst.currentAdventure.rewards = false;

				if (!UserManager.master.s.playedDailies.Contains(AdventureManager.inst.currentAdventure.id))
				{
					Debug.LogWarning(String.Format("Adding Adventure {0} - {1} to the played dailies", AdventureManager.inst.currentAdventure.name, AdventureManager.inst.currentAdventure.id));
					UserManager.master.s.playedDailies.Add(AdventureManager.inst.currentAdventure.id);
					UserManager.master.SaveSettings();
				}
			}

			// Without a dragon, the coroutine waits each frame until the game over panel reports
			// isReady; with a dragon, the dragon panel opens and FIRSTMANY is awarded if missing.
			if (DragonController.inst == null)
			{
				UIGameOverPanel.inst.Toggle(true);
				if (UIGameOverPanel.inst != null) while (!UIGameOverPanel.inst.isReady) yield return null;
			}
			else
			{
				UIDragonGameOver.inst.Toggle(true);
				if (!UserManager.master.Awarded("FIRSTMANY")) UserManager.master.Award("FIRSTMANY");
			}

			uiOpen = true;

			// The master's global adventuresComplete is incremented and synced before the
			// per-character checks. TRAVELLED needs 50 and MTRTRAVELLER 500 in each character's
			// own user stats. FLAWLESS needs zero deaths this run and neither tutorial flag.
			// SAFETYNO needs exactly 4 characters, and COUCHBUDS exactly 2 that are both local.
			if (completedSuccessfully)
			{
				UserManager.master.s.globalStats.adventuresComplete++;
				UserManager.master.s.globalStats.SyncStats();

				for (int i = 0; i < _characters.Count; i++)
				{
					if (_characters[i].rpgCharacter.isLocal)
					{
						_characters[i].rpgCharacter.playerStats.adventuresComplete++;

						_characters[i].rpgCharacter.CheckLevellingAchievements();

						if (!_characters[i].rpgCharacter._user.Awarded("NAILEDIT")) _characters[i].rpgCharacter._user.Award("NAILEDIT");
						if (!_characters[i].rpgCharacter._user.Awarded("TRAVELLED") && _characters[i].rpgCharacter._user.s.globalStats.adventuresComplete >= 50) _characters[i].rpgCharacter._user.Award("TRAVELLED");
						if (!_characters[i].rpgCharacter._user.Awarded("MTRTRAVELLER") && _characters[i].rpgCharacter._user.s.globalStats.adventuresComplete >= 500) _characters[i].rpgCharacter._user.Award("MTRTRAVELLER");
						if (!_characters[i].rpgCharacter._user.Awarded("FLAWLESS") && _characters[i].rpgCharacter.tempPlayerStats.playerDeaths == 0 && !tutorialStage1 && !tutorialStage2) _characters[i].rpgCharacter._user.Award("FLAWLESS");
						if (!_characters[i].rpgCharacter._user.Awarded("SAFETYNO") && _characters.Count == 4) _characters[i].rpgCharacter._user.Award("SAFETYNO");
						if (!_characters[i].rpgCharacter._user.Awarded("COUCHBUDS") && _characters.Count == 2 && _characters[0].rpgCharacter.isLocal && _characters[1].rpgCharacter.isLocal) _characters[i].rpgCharacter._user.Award("COUCHBUDS");
					}
				}
			}

			if (GM.inst.state == GameState.Game)
			{
				// A dragon encounter only saves characters. Otherwise a success awards tickets
				// only while complete is 0, then sets it to 1, so an adventure grants tickets
				// once. Each local character with a controller gets one ticket, and map adventures
				// are saved.
				if (DragonController.inst != null)
				{
					Debug.Log("Completed dragon encounter - Saving");
					UserManager.master.Save_Characters();
				}
				else if (completedSuccessfully)
				{
					if (AdventureManager.inst.currentAdventure.complete == 0)
					{
						uTools.Log("Awarding dragon tickets!", Color.cyan);
						AdventureManager.inst.currentAdventure.complete = 1;

						for (int i = 0; i < GM.theCharacters.Count; i++)
						{
							if (GM.theCharacters[i].isLocal && !GM.theCharacters[i].controller.IsNull())
							{
								GM.theCharacters[i].AwardDragonTicket();
							}
						}

						AdventureManager.inst.Save_InternalAdventures(AdventureType.Map);
					}
					else
					{
						uTools.Log("Can't award dragon tickets!", Color.cyan);
					}
				}
			}
			else
			{
				Debug.LogWarning("Blocked completion, we're in the editor");
			}
		}
		else
		{
			// Outside Game state, players are cleared, both edit modes reset to None and
			// adventureToLoad is emptied.
			ClearPlayers();
			LevelManager.inst.currentEditMode = EditModes.None;
			LevelManager.inst.currentEditSubMode = EditSubModes.None;
			GM.inst.adventureToLoad = String.Empty;
		}

	}

	void ResetMaskTiles(bool state)
	{
		foreach (TileMask t in _maskTiles)
		{
			t.Reset(state);
		}
	}

	/// <summary>
	/// Gives each water tile a depth layer. Layer 0 is water touching a non-water tile (or a tile
	/// with an attached prop when waterUsesPropsForLayers is set), and layer n touches layer n-1.
	/// At most five passes run (layers 0 to 4), and any tiles left over all go into layer 5.
	/// Example: a row of 7 water tiles gets layers 0,1,2,3,2,1,0. The middle tile's collider centre
	/// drops to -2.25, its navpoint to -2.0 and its node penalty becomes 4.
	/// </summary>
	void ProcessWaterTiles()
	{
		waterLayers.Clear();

		List<Tile> tilesToProcess = new List<Tile>(MeshBuilder.inst._waterTiles);
		Tile cachedTile = null;
		uTools.Log("Water Tiles " + tilesToProcess.Count, Color.red);
		if (tilesToProcess.Count > 0)
		{
			bool canAdvance = false;

			int layer = 0;
			int layerLimit = 5;
			while (tilesToProcess.Count > 0 && layer < layerLimit)
			{
				uTools.Log("Processing layer " + layer + "/" + layerLimit + " - count left " + tilesToProcess.Count, Color.red);
				for (int i = 0; i < tilesToProcess.Count; ++i)
				{
					cachedTile = tilesToProcess[i];
					// Tiles joining a layer stay in tilesToProcess until the pass ends; since only
					// layer-1 is checked, they don't affect other tiles in the same pass.
					if (layer == 0)
					{
						canAdvance = WaterHasLandNeighbour(cachedTile);
					}
					else
					{
						canAdvance = WaterHasLayerNeighbour(layer - 1, cachedTile);
					}

					if (canAdvance)
					{
						if (!waterLayers.ContainsKey(layer)) waterLayers.Add(layer, new List<Tile>());

						waterLayers[layer].Add(cachedTile);
					}
				}

				if (waterLayers.ContainsKey(layer) && waterLayers[layer].Count > 0)
				{
					for (int i = 0; i < waterLayers[layer].Count; ++i)
					{
						tilesToProcess.Remove(waterLayers[layer][i]);
					}
				}

				++layer;
			}

			// Tiles still unassigned here are deeper than five layers, or none of their neighbours
			// reached the previous layer.
			if (tilesToProcess.Count > 0)
			{
				uTools.Log("Processing LAST layer " + layer + "/" + layerLimit + " - count left " + tilesToProcess.Count, Color.red);
				for (int i = 0; i < tilesToProcess.Count; ++i)
				{
					if (!waterLayers.ContainsKey(layer)) waterLayers.Add(layer, new List<Tile>());

					waterLayers[layer].Add(tilesToProcess[i]);
				}

				tilesToProcess.Clear();
			}

			for (int i = 0; i < waterLayers.Count; ++i)
			{
				if (waterLayers.ContainsKey(i))
				{
					for (int ri = 0; ri < waterLayers[i].Count; ++ri)
					{
						BoxCollider cachedCollider = waterLayers[i][ri]._collider as BoxCollider;
						if (!cachedCollider.IsNull())
						{
							// Each layer sits 0.75 units lower; the navpoint is 0.25 above the
							// collider centre, and the path penalty is layer + 1.
							cachedCollider.center = new Vector3(0, 0.75f * -i, 0);

							Tile cachedPredecessor = waterLayers[i][ri];
							cachedPredecessor._navpoint.localPosition = new Vector3(0, (0.75f * -i) + 0.25f, 0);
							cachedPredecessor.SetQuadWaterColour(i);

							cachedPredecessor.SetNodePenalty(i + 1);
						}
						else
						{
							Debug.LogError("Tile " + waterLayers[i][ri]._ID + " has no collider ? ");
						}
					}
				}
			}

			MeshBuilder.inst.SetWaterDirtLayer(true);
		}
		else
		{
			MeshBuilder.inst.SetWaterDirtLayer(false);
			uTools.Log("NO WATER", Color.red);
		}
	}

	/// <summary>
	/// Puts water collider centres back to zero; navpoints, colours and node penalties set by
	/// ProcessWaterTiles are left unchanged.
	/// </summary>
	public void ResetWaterTiles()
	{
		for (int i = 0; i < MeshBuilder.inst._waterTiles.Count; ++i)
		{
			BoxCollider cachedCollider = MeshBuilder.inst._waterTiles[i]._collider as BoxCollider;
			if (!cachedCollider.IsNull())
			{
				cachedCollider.center = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// Null neighbours, such as those past the map edge, never count as land.
	/// </summary>
	bool WaterHasLandNeighbour(Tile t)
	{
		for (int i = 0; i < t._neighbours.Length; ++i)
		{
			if (!t._neighbours[i].IsNull() && !t._neighbours[i].IsWater()) return true;
			if (waterUsesPropsForLayers)
			{
				if (!t._neighbours[i].IsNull() && !t._neighbours[i].AttachedProp.IsNull()) return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns false when that layer has no entry. List.Contains scans the layer's list for every
	/// neighbour.
	/// </summary>
	bool WaterHasLayerNeighbour(int layer, Tile t)
	{
		bool result = false;
		if (waterLayers.ContainsKey(layer))
		{
			for (int i = 0; i < t._neighbours.Length; ++i)
			{
				if (waterLayers[layer].Contains(t._neighbours[i]))
				{
					result = true;
					break;
				}
			}
		}

		return result;
	}

	public void ClearCharacters()
	{
		Debug.LogWarning("Removing old charactera from level");
		for (int i = 0; i < _characters.Count; i++)
		{
			_characters[i].RemoveFromGame();
		}

		_characters.Clear();
	}

	/// <summary>
	/// Rebuild is sent with Unity's default SendMessage options, which expect a receiver;
	/// ReAddStairs passes DontRequireReceiver.
	/// </summary>
	public void RebuildStairs()
	{
		if (_itemsToRebuild.Count > 0)
		{
			for (int i = 0; i < _itemsToRebuild.Count; ++i)
			{
				if (!_itemsToRebuild[i].IsNull())
				{
					_itemsToRebuild[i].SendMessage("Rebuild");
				}
			}
		}
	}

	public void ReAddStairs()
	{
		if (_itemsToRebuild.Count > 0)
		{
			for (int i = 0; i < _itemsToRebuild.Count; ++i)
			{
				if (!_itemsToRebuild[i].IsNull())
				{
					_itemsToRebuild[i].SendMessage("ReAdd", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	/// <summary>
	/// Starts the scan and returns without waiting for it.
	/// </summary>
	public void PreScanTheLevel()
	{
		StartCoroutine(ScanTheLevel());
	}

	/// <summary>
	/// Runs only when dirtyPathScan is set; otherwise it logs and yields one frame. Order: clear
	/// no-jump flags, show the message, yield, run FeatherPath.Scan, yield, update penalties and
	/// mark blocked tiles. It then removes connections that squeeze between two blockers and clears
	/// the dirty flag.
	/// </summary>
	IEnumerator ScanTheLevel()
	{
		if (dirtyPathScan)
		{
			for (int i = 0; i < MeshBuilder.inst._tiles.Count; ++i)
			{
				if (MeshBuilder.inst._tiles[i] != null) MeshBuilder.inst._tiles[i].ClearNoJump();
			}

			GM.inst.ShowMessage("BUILDING PATHFINDING DATA");
			Debug.LogWarning("PATHFINDING: Scanning level");
			yield return null;

			FeatherPath.inst.Scan();
			yield return null;

			for (int i = 0; i < MeshBuilder.inst._tiles.Count; ++i)
			{
				if (MeshBuilder.inst._tiles[i] != null) MeshBuilder.inst._tiles[i].UpdatePenalty();
			}

			foreach (Prop p in PropManager.inst._props)
			{
				if (p.blocksPathfinding)
				{
					// With an overridePathBlocker, only blocked tiles whose _centerTop lies inside
					// its bounds become unwalkable; otherwise all listed tiles do, and null
					// entries are logged.
					if (!p.overridePathBlocker.IsNull())
					{
						for (int bt = 0; bt < p.blockedTiles.Count; ++bt)
						{
							if (!p.blockedTiles[bt].IsNull())
							{
								if (p.overridePathBlocker.bounds.Contains(p.blockedTiles[bt]._centerTop))
								{
									p.blockedTiles[bt].SetWalkable(false);
								}
							}
						}
					}
					else
					{
						for (int bt = 0; bt < p.blockedTiles.Count; ++bt)
						{
							if (!p.blockedTiles[bt].IsNull())
							{
								p.blockedTiles[bt].SetWalkable(false);
							}
							else
							{
								Debug.LogError(String.Format("Prop {0} is missing a tile", p.name));
							}
						}
					}
				}
			}


			dirtyPathScan = false;

			List<Tile> tilesToProcess1 = new List<Tile>(MeshBuilder.inst._tiles);
			Tile cachedTile = null;
			Tile neighbourTile = null;
			Tile neighbourTileL = null;
			Tile neighbourTileR = null;
			int counter = 0;
			for (int i = 0; i < tilesToProcess1.Count; ++i)
			{
				cachedTile = tilesToProcess1[i];
				if (!cachedTile.IsNull() && cachedTile._blockedByProp.IsNull())
				{
					// n takes the odd indices 1, 3, 5 and 7. The flanking tiles are at n-1 and
					// n+1, with index 7 wrapping to 0; for example, n=3 checks neighbours 2 and 4.
					// The array must hold at least 8 entries.
					for (int n = 1; n < 8; n = n + 2)
					{
						neighbourTile = cachedTile._neighbours[n];
						if (!neighbourTile.IsNull() && neighbourTile._blockedByProp.IsNull())
						{
							if (n < 7)
							{
								neighbourTileL = cachedTile._neighbours[n - 1];
								neighbourTileR = cachedTile._neighbours[n + 1];
							}
							else //(n == 7)
							{
								neighbourTileL = cachedTile._neighbours[n - 1];//Left
								neighbourTileR = cachedTile._neighbours[0];//Right - wraps to the first neighbour
							}

							// If both flanking tiles hold props that block pathfinding and both
							// nodes pass CheckNode, the link from this tile's node to the
							// neighbour's node is removed.
							if (!neighbourTileL.IsNull() 
								&& !neighbourTileR.IsNull() 
								&& !neighbourTileL._blockedByProp.IsNull() 
								&& !neighbourTileR._blockedByProp.IsNull()
								&& neighbourTileL._blockedByProp.blocksPathfinding 
								&& neighbourTileR._blockedByProp.blocksPathfinding
								&& cachedTile.CheckNode() 
								&& neighbourTile.CheckNode())
							{
								cachedTile._node.RemoveConnection(neighbourTile._node);
								counter++;
							}
						}
					}
				}
			}

			// Nav visuals refresh only when visual accessibility is on.
			if (UserManager.master.s.visualAccessibility) UpdateTileNavVisuals();

			GM.inst.CloseMessage();
		}
		else
		{
			Debug.LogWarning("PATHFINDING: Level not dirty, scan bypassed");
			yield return null;
		}
	}

	/// <summary>
	/// Any axis other than "X" is treated as Z. Only the sign of amount matters: each call grows
	/// the scale by 1 and moves the centre 0.5 toward that side, so the far edge stays put.
	/// Example: scale 20 at x 0 with amount +3 becomes scale 21 at x 0.5, and the edges move from
	/// -10..10 to -10..11.
	/// </summary>
	public void AdjustBaseMesh(string axis, float amount)
	{
		if (axis == "X")
		{
			if (amount > 0) _groundMeshT.position += new Vector3(0.5f, 0, 0); else _groundMeshT.position += new Vector3(-0.5f, 0, 0);
			_groundMeshT.localScale += new Vector3(1, 0, 0);
		}
		else
		{
			if (amount > 0) _groundMeshT.position += new Vector3(0, 0, 0.5f); else _groundMeshT.position += new Vector3(0, 0, -0.5f);
			_groundMeshT.localScale += new Vector3(0, 0, 1);
		}

		// The ground texture repeats once per 5 units and the grid once per unit.
		_groundRenderer.material.SetTextureScale("_MainTex", new Vector2(_groundMeshT.localScale.x / 5, _groundMeshT.localScale.z / 5));
		_groundGrid.material.SetTextureScale("_MainTex", new Vector2(_groundMeshT.localScale.x, _groundMeshT.localScale.z));

		if (_killBox != null)
		{
			_killBox.position = new Vector3(_groundMeshT.position.x, _killBox.position.y, _groundMeshT.position.z);
			// The kill box follows the ground centre and is 10 units wider on each axis, with
			// height 0.5.
			_killBox.localScale = new Vector3(_groundMeshT.localScale.x + 10, 0.5f, _groundMeshT.localScale.z + 10);
		}

		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			IC.inst.ResetTileNavigationTime(0.3f);
		}
	}

	/// <summary>
	/// Reaching exactly MAXLEVELPOINTS is allowed.
	/// </summary>
	public bool CanAdd(int count)
	{
		return (currentLevelPoints + count) <= MAXLEVELPOINTS;
	}

	/// <summary>
	/// Liquid sculpt sub-modes are checked against MAX_WATER_TILE_COUNT and all others against
	/// MAX_TILE_COUNT. A mesh id with no tileCount entry always passes.
	/// </summary>
	public bool CheckMaterialTileCount()
	{
		if (currentEditSubMode == EditSubModes.SculptWater ||
			currentEditSubMode == EditSubModes.SculptLava ||
			currentEditSubMode == EditSubModes.SculptToxic ||
			currentEditSubMode == EditSubModes.SculptMud ||
			currentEditSubMode == EditSubModes.SculptSwamp || 
			currentEditSubMode == EditSubModes.SculptDarkWater ||
			currentEditSubMode == EditSubModes.SculptBrownWater)
		{
			if (MeshBuilder.inst.tileCount.ContainsKey(currentMeshID))
			{
				if (MeshBuilder.inst.tileCount[currentMeshID] >= MAX_WATER_TILE_COUNT) return false;
			}
		}
		else
		{
			if (MeshBuilder.inst.tileCount.ContainsKey(currentMeshID))
			{
				if (MeshBuilder.inst.tileCount[currentMeshID] >= MAX_TILE_COUNT) return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Same limits as the overload above, but for the given materialID; the current sub-mode still
	/// decides which limit applies.
	/// </summary>
	public bool CheckMaterialTileCount(int materialID)
	{
		if (currentEditSubMode == EditSubModes.SculptWater ||
			currentEditSubMode == EditSubModes.SculptLava ||
			currentEditSubMode == EditSubModes.SculptToxic ||
			currentEditSubMode == EditSubModes.SculptMud ||
			currentEditSubMode == EditSubModes.SculptSwamp ||
			currentEditSubMode == EditSubModes.SculptDarkWater ||
			currentEditSubMode == EditSubModes.SculptBrownWater)
		{
			if (MeshBuilder.inst.tileCount.ContainsKey(materialID))
			{
				if (MeshBuilder.inst.tileCount[materialID] >= MAX_WATER_TILE_COUNT) return false;
			}
		}
		else
		{
			if (MeshBuilder.inst.tileCount.ContainsKey(materialID))
			{
				if (MeshBuilder.inst.tileCount[materialID] >= MAX_TILE_COUNT) return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Not clamped: going over the limit only logs an error, so callers should check CanAdd first.
	/// </summary>
	public void AddPoints(int count)
	{
		currentLevelPoints += count;
		if (currentLevelPoints > MAXLEVELPOINTS)
		{
			Debug.LogError("WE'RE OVER THE LIMIT! THIS MEANS WE'RE NOT CHECKING THE LEVEL POINTS BEFORE ADDING SOMETHING NEW!");
		}
		if (UIEditorStats.inst != null) UIEditorStats.inst.UpdatePoints();
	}

	public void RemovePoints(int count)
	{
		// Clamped to the range 0 to 99999999.
		currentLevelPoints = Mathf.Clamp(currentLevelPoints - count, 0, 99999999);
		if (UIEditorStats.inst != null) UIEditorStats.inst.UpdatePoints();
	}

	public void ResetPoints()
	{
		currentLevelPoints = 0;
		if (UIEditorStats.inst != null)
		{
			UIEditorStats.inst.ResetCounts();
			UIEditorStats.inst.UpdateRatio(false);
			UIEditorStats.inst.UpdatePoints();
		}
	}

	/// <summary>
	/// The screenshot flag chooses ToggleSS over Toggle, and uiOpen takes the result. Leaving Test
	/// mode resumes the master gamepad stack, saves any analytics playthrough and returns to
	/// editing. An open menu hides the toolbar, deselects items, destroys the prop preview, hides
	/// the inspectors and focuses the gamepad UI; a closed menu pauses the master gamepad stack.
	/// </summary>
	public void ToggleEditorMenu(bool screenshot = false)
	{
		IC.inst.ConsumeClick();

		if (menuMain != null) if (screenshot) uiOpen = menuMain.ToggleSS(); else uiOpen = menuMain.Toggle();

		if (currentEditMode == EditModes.Test)
		{
			GamepadManager.inst.ResumeStack(IC.inst.masterID);
			currentEditMode = EditModes.None;

            if (AnalyticsManager.inst != null && AnalyticsManager.inst.playthrough != null) AnalyticsManager.inst.playthrough.Save();
            EditLevel();
		}


		if (UIManager.inst != null)
		{
			if (uiOpen)
				UIManager.inst.editorStatusPanel.ToggleOpen();
			else
				UIManager.inst.editorStatusPanel.ToggleTop();
		}

		if (uiOpen)
		{
			if (UIToolbar.current != null) UIToolbar.current.ToggleRootDisplay(false);

			if (Prop.currentProp != null) Prop.currentProp.SetSelected(false);
			if (EnemyMarker.current != null) EnemyMarker.current.SetSelected(false);
			if (PropManager.inst.spawnedPropPreview != null) GameObject.Destroy(PropManager.inst.spawnedPropPreview.gameObject);
			UIEnemySpawnManager.inst.Show(false);
			UITriggerInspector.inst.Show(false);
			UIBlockerInspector.inst.Show(false);
			UILogicBlockInspector.inst.Show(false);
			UILogicSwitchInspector.inst.Show(false);

			GamepadManager.inst.ResumeStack(IC.inst.masterID);
			GamepadManager.inst.GetUIContainer(IC.inst.masterID).SetFocus(true, false);

		}
		else
		{
			GamepadManager.inst.PauseStack(IC.inst.masterID);
		}
	}

	/// <summary>
	/// Waits three frames, then sets timeScale to 0 or 1. Without force it changes only in single
	/// player, meaning one character and not in a Photon room.
	/// </summary>
	IEnumerator TogglePauseNow(bool state, bool force)
	{
		yield return null;
		yield return null;
		yield return null;

		bool mp = _characters.Count > 1 || PhotonNetwork.inRoom;

		if (!mp || force) Time.timeScale = (state) ? 0 : 1;
	}

	/// <summary>
	/// The pause takes effect three frames after this call.
	/// </summary>
	public void TogglePause(bool state, bool force)
	{
		StartCoroutine(TogglePauseNow(state, force));
	}
}
