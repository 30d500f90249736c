/*
 * Handles the player pressing interact on the object in `nearestPickup`.
 * `ProcessInteractiveObject` picks a `Process_` handler based on the object's type and then tidies
 * the nearby-object list. Each handler does one of three things. It consumes the object: it
 * removes the object from `nearbyInteractiveObjects`, refreshes the pickup panel with
 * `pickupSelectionIndex`, and attaches the item display. Or it opens a menu, which sets `inMenu`,
 * frees the cursor for "Batman" mouse users and reports an online location. Or it loads another
 * level. Confirm boxes call back into `OnFinishedEndDragonConfirmBox` and
 * `OnFinishedEndGameConfirmBox`, and online play mirrors changes to other clients through Photon
 * RPCs.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CharController : MonoBehaviour {

	/// <summary>
	/// `nearestPickup` must be non-null here, because every branch reads its `objectType`.
	/// `lastInteract` is stamped before dispatch, so even a throttled NPC press counts as an
	/// interaction. A type with no branch does nothing except run the cleanup at the end.
	/// </summary>
	void ProcessInteractiveObject(){
		lastInteract = Time.time;
		if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.ItemPickup) {
			Process_ItemPickup ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.Chest) {
			Process_ChestOpen ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.Switch) {
			Process_Switch ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.CarryObject) {
			Process_CarryObject ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.NPC) {
			// This limits NPC talk to one press every half second. For example, a last talk at
			// 10.2 and a press at 10.5 gives 0.3, so the press is ignored. The early return also
			// skips `CleanupNearbyItems`.
			if (Time.time - lastNPCTalk < 0.5f) {
				return;
			}
			Process_NPC ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.HealthPotion) {
			Process_HealthPotion ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.ManaPotion) {
			Process_ManaPotion ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.LevelExit) {
			Process_LevelExit ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.MenuAdventure) {
			Process_MenuAdventure ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.MenuOnline) {
			Process_MenuOnline ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.NoticeBoard) {
			Process_NoticeBoard ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.MenuSwitchCharacter) {
			Process_MenuSwitchCharacter ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.MenuEditor) {
			Process_MenuEditor ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.MenuCustomise) {
			Process_MenuCustomise ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.InventoryBag) {
			Process_InventoryBag ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.LootShrinePillar) {
			Process_LootShrinePillar ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.LoadoutBook) {
			Process_Loadout ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.MenuGraveyard) {
			Process_MenuGraveyard ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.Ladder) {
			Process_Ladder ();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.MenuDragon) {
			Process_MenuDragon ();
		} else if(nearestPickup.objectType == InteractiveObject.InteractiveObjectType.Key_Blue || 
		          nearestPickup.objectType == InteractiveObject.InteractiveObjectType.Key_Gold || 
		          nearestPickup.objectType == InteractiveObject.InteractiveObjectType.Key_Green ||
		          nearestPickup.objectType == InteractiveObject.InteractiveObjectType.Key_Red ||
		          nearestPickup.objectType == InteractiveObject.InteractiveObjectType.Key_Silver){
			Process_Key();
		} else if (nearestPickup.objectType == InteractiveObject.InteractiveObjectType.Teleporter) {
			Process_Teleporter ();
		} else if(nearestPickup.objectType == InteractiveObject.InteractiveObjectType.DragonExit){
			Process_DragonExit();
		}

		// This runs after every handler, including ones that open menus or load levels. The one
		// exception is the throttled NPC return above.
		CleanupNearbyItems ();
	}

	/// <summary>
	/// `inMenu` is set before deciding, so the player stays locked while the box is open. If arena
	/// pickups are still lying around, the player must confirm. With none left, the same callback
	/// is invoked directly with true, as if "END FIGHT" had been chosen.
	/// </summary>
	void Process_DragonExit(){
		inMenu = true;
		if (ItemPickup.spawnedPickups.Count > 0) {
			if(rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman){
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
			}
			UIAlertBox.inst.Populate ("ARE YOU SURE YOU WANT TO EXIT? ANY ITEMS YOU HAVEN'T COLLECTED WILL BE LOST. WHILE IN THE DRAGON ARENA YOU HAVE A LIMITLESS INVENTORY - PICK UP EVERYTHING!", "CANCEL", "END FIGHT", OnFinishedEndDragonConfirmBox, "IMPORTANT");
		} else {
			OnFinishedEndDragonConfirmBox(true);
		}
	}

	void Process_Teleporter(){
		// The conditions short-circuit, so `Teleport` is only attempted when a connection exists
		// and the player is allowed to use it. Input is blocked only when the teleport itself
		// succeeds.
		if (nearestPickup.linkedTeleporter.connection != null && nearestPickup.linkedTeleporter.canBeUsedByPlayer && nearestPickup.linkedTeleporter.Teleport(_rigidbody)) {
			blockInput = true;
			InteractiveObject cachedObject = nearestPickup;
			if (nearbyInteractiveObjects.Contains(cachedObject)) {
				nearestPickup.OnPickup(this);
				nearbyInteractiveObjects.Remove(cachedObject);
				UIItemPickupPanel.inst[rpgCharacter.cameraID].RefreshLootDisplay(this, pickupSelectionIndex, true);
			}


		}
	}

	/// <summary>
	/// Maps each key pickup type to its `LockKeys` value for `LevelManager`. The red key also
	/// closes the current hint during tutorial stage 2. When called from the dispatcher, which only
	/// sends key types, `addedKey` is always true.
	/// </summary>
	void Process_Key(){
		bool addedKey = false;
		switch (nearestPickup.objectType) {
		case InteractiveObject.InteractiveObjectType.Key_Blue:
			LevelManager.inst.Key_Collect (LockKeys.BLUE);
			addedKey = true;
			break;
		case InteractiveObject.InteractiveObjectType.Key_Gold:
			LevelManager.inst.Key_Collect (LockKeys.GOLD);
			addedKey = true;
			break;
		case InteractiveObject.InteractiveObjectType.Key_Green:
			LevelManager.inst.Key_Collect (LockKeys.GREEN);
			addedKey = true;
			break;
		case InteractiveObject.InteractiveObjectType.Key_Red:
			LevelManager.inst.Key_Collect (LockKeys.RED);
			addedKey = true;

			if (LevelManager.inst.tutorialStage2) {
				UIHintManager.inst.CloseHint ();
			}
			break;
		case InteractiveObject.InteractiveObjectType.Key_Silver:
			LevelManager.inst.Key_Collect (LockKeys.SILVER);
			addedKey = true;
			break;
		}

		if (addedKey) {
			CycleRigidbody();
		}

		InteractiveObject cachedObject = nearestPickup;
		if (nearbyInteractiveObjects.Contains(cachedObject)) {
			nearestPickup.OnPickup (this);
			// `SendMessage` calls `OnPickupKey` on any component of the key's GameObject that has
			// it. `DontRequireReceiver` keeps a missing receiver from being an error.
			nearestPickup.SendMessage ("OnPickupKey", SendMessageOptions.DontRequireReceiver);
			nearbyInteractiveObjects.Remove (cachedObject);
			UIItemPickupPanel.inst [rpgCharacter.cameraID].RefreshLootDisplay (this, pickupSelectionIndex, true);
			Destroy (cachedObject.gameObject);
		}

		// Unity defers `Destroy` until after the current frame's update, so `nearestPickup` can
		// still be handed to the item display here.
		UIItemDisplay.inst (rpgCharacter.cameraID).AttachItem (nearestPickup, rpgCharacter);

	}

	/// <summary>
	/// There are three gates, checked in order: not splitscreen, not an online game, and at least
	/// one dragon ticket. Each failure shows its own error with the error sound. This method only
	/// checks the ticket count and does not change it.
	/// </summary>
	void Process_MenuDragon(){
		if (CameraManager.inst.isSplitscreen == false) {
			if (NM.inst.isOnlineGame == false) {
			
				if (rpgCharacter._user.s.dragonTickets > 0) {
					blockInput = true;
					SoundManager.inst.PlayMenuSFX (MenuSFX.Click);
					GameObject.Instantiate (MenuManager.inst.reSpawnEffectDragon, _transform.position, Quaternion.identity);
					
					if(rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman){
						Cursor.visible = true;
						Cursor.lockState = CursorLockMode.None;
					}

					GM.inst.LoadLevel("_DragonLair", 0.6f);
				} else {
					UIEditorErrorPanel.inst.AddError ("NEED A DRAGON TICKET!");
					SoundManager.inst.PlayMenuSFX (MenuSFX.Error);
				}
			} else {
				UIEditorErrorPanel.inst.AddError("BLOCKED WHEN ONLINE");
				SoundManager.inst.PlayMenuSFX(MenuSFX.Error);
			}
		} else {
			UIEditorErrorPanel.inst.AddError ("YOU CANNOT FIGHT THE DRAGON IN SPLITSCREEN");
			SoundManager.inst.PlayMenuSFX(MenuSFX.Error);
		}
	}

	/// <summary>
	/// Gravity is turned off, velocity is zeroed, and every position and rotation axis is frozen,
	/// so physics cannot move the character while it climbs.
	/// </summary>
	void Process_Ladder(){
		ToggleWeaponVisuals (false);
		_rigidbody.useGravity = false;
		_rigidbody.velocity = Vector3.zero;
		_rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
		currentLadder = nearestPickup.linkedLadder;
		// The character snaps to 0.8 units in front of the ladder. Height is clamped between the
		// ladder collider's bottom and 1 unit below the tile's top centre. For example, with a
		// bottom of 0 and a top of 4, a player at y 3.6 is placed at 3.
		Vector3 pos = currentLadder.transform.position + (currentLadder.transform.forward * 0.8f);
		pos.y = Mathf.Clamp (_transform.position.y, currentLadder.capsuleCollider.bounds.min.y, (currentLadder._tile._centerTop.y - 1.0f));
		_transform.position = pos;
		// Looking along the ladder's negative forward direction turns the character to face the
		// ladder it now stands in front of.
		_transform.rotation = Quaternion.LookRotation (-currentLadder.transform.forward);
		ladderStage = 1;
		_animator.CrossFade (ladderStartPose, 0.2f);
		currentTile = null;
		ladderClimbing = true;
		canStepLadder = true;
	}

	void Process_MenuGraveyard(){
		// In splitscreen, the menu is only allowed if this object skips the check or
		// `GM.inst.CheckPlayerMenuState()` returns true. Outside splitscreen it always passes. The
		// inner `!inMenu` test stops the graveyard from being opened twice.
		if (CameraManager.inst.isSplitscreen == false || nearestPickup.checkNoPlayerInMenu == false || GM.inst.CheckPlayerMenuState ()) {
			if(!inMenu)
			{
				inMenu = true;
				ForceIdleAnimation ();
				UIGraveyard.inst.Show (true, rpgCharacter.cameraID);
				SoundManager.inst.PlayMenuSFX(MenuSFX.Click);

				if(rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman){
					Cursor.visible = true;
					Cursor.lockState = CursorLockMode.None;
				}

				NM.inst.SetOnlineState(OnlineStateLocations.Graveyard);
			}
		} else {
			UIEditorErrorPanel.inst.AddError ("ANOTHER PLAYER IS IN A MENU, YOU CAN'T OPEN THIS RIGHT NOW!");
		}
	}

	/// <summary>
	/// This uses the same splitscreen menu gate as the graveyard. This method reads `inMenu` but
	/// does not set it itself.
	/// </summary>
	void Process_LootShrinePillar(){
		if (CameraManager.inst.isSplitscreen == false || nearestPickup.checkNoPlayerInMenu == false || GM.inst.CheckPlayerMenuState ()) {
			if(!inMenu)
			{
				ForceIdleAnimation ();
				OpenLootShrine ();
				SoundManager.inst.PlayMenuSFX(MenuSFX.Click);

				if(rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman){
					Cursor.visible = true;
					Cursor.lockState = CursorLockMode.None;
				}

				NM.inst.SetOnlineState(OnlineStateLocations.Lootshrine);
			}
		} else {
			UIEditorErrorPanel.inst.AddError ("ANOTHER PLAYER IS IN A MENU, YOU CAN'T OPEN THIS RIGHT NOW!");
		}
	}

	void Process_Loadout(){
		if (CameraManager.inst.isSplitscreen == false || nearestPickup.checkNoPlayerInMenu == false || GM.inst.CheckPlayerMenuState ()) {
			if(!inMenu)
			{ 
				// Loadouts require character level 5. A level 4 character gets the error message
				// instead and nothing opens.
				if(rpgCharacter.level >= 5){
					ForceIdleAnimation();

					OpenLoadout ();
					SoundManager.inst.PlayMenuSFX(MenuSFX.Click);

					if(rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman){
						Cursor.visible = true;
						Cursor.lockState = CursorLockMode.None;
					}

					NM.inst.SetOnlineState(OnlineStateLocations.Loadout);
				} else {
					UIEditorErrorPanel.inst.AddError("YOU NEED TO BE LEVEL 5 OR HIGHER TO OPEN THE LOADOUT SYSTEM, GO FIGHT SOME MONSTERS!");
				}
			}
		} else {
			UIEditorErrorPanel.inst.AddError ("ANOTHER PLAYER IS IN A MENU, YOU CAN'T OPEN THIS RIGHT NOW!");
		}	
	}

	/// <summary>
	/// Unlike most menus here, there is no splitscreen gate, so any player can open their own
	/// inventory at any time they are not already in a menu.
	/// </summary>
	void Process_InventoryBag(){
		if(!inMenu)
		{
			inMenu = true;
			OpenCharacterInventory();
			SoundManager.inst.PlayMenuSFX(MenuSFX.Click);
			NM.inst.SetOnlineState(OnlineStateLocations.Inventory);
			if(rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman){
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
			}
		}
	}

	/// <summary>
	/// There is no `!inMenu` guard here. Passing the splitscreen gate is enough to toggle the
	/// customise panel open again.
	/// </summary>
	void Process_MenuCustomise(){
		if (CameraManager.inst.isSplitscreen == false || nearestPickup.checkNoPlayerInMenu == false || GM.inst.CheckPlayerMenuState ()) {
			SoundManager.inst.PlayMenuSFX(MenuSFX.Click);
			inMenu = true;
			ForceIdleAnimation ();
			UICustomiseCharacter.inst.Toggle(true, rpgCharacter.cameraID);
			NM.inst.SetOnlineState(OnlineStateLocations.Customise);
			if(rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman){
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
			}
		} else {
			UIEditorErrorPanel.inst.AddError ("ANOTHER PLAYER IS IN A MENU, YOU CAN'T OPEN THIS RIGHT NOW!");
		}
	}

	/// <summary>
	/// The online check comes before the splitscreen check, so an online splitscreen session
	/// reports "BLOCKED WHEN ONLINE".
	/// </summary>
	void Process_MenuEditor(){
		if (NM.inst.isOnlineGame == false) {
			if (CameraManager.inst.isSplitscreen == false) {
				SoundManager.inst.PlayMenuSFX (MenuSFX.Click);
				GM.inst.LoadLevel ("_Adventure", 0);
				if(rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman){
					Cursor.visible = true;
					Cursor.lockState = CursorLockMode.None;
				}
			} else {
				UIEditorErrorPanel.inst.AddError ("YOU CANNOT USE THE ACK IN SPLITSCREEN");
				SoundManager.inst.PlayMenuSFX (MenuSFX.Error);
			}
		} else {
			UIEditorErrorPanel.inst.AddError ("BLOCKED WHEN ONLINE");
			SoundManager.inst.PlayMenuSFX (MenuSFX.Error);
		}
	}

	/// <summary>
	/// Only allowed while Photon is in offline mode. The second splitscreen player (camera 1)
	/// simply drops out. The first player may switch only outside splitscreen.
	/// </summary>
	void Process_MenuSwitchCharacter(){
		if (PhotonNetwork.offlineMode) {
			if (rpgCharacter.cameraID == 1) {
				//drop out of split screen
				SoundManager.inst.PlayMenuSFX (MenuSFX.Click);
				RemoveFromGame ();
				MenuManager.inst.DropOutSecondPlayer (false);
			} else {
				if (CameraManager.inst.isSplitscreen == false) {
					SoundManager.inst.PlayMenuSFX (MenuSFX.Click);
					CharacterClassSelect.inst.switching = true;
					// The current position and rotation are handed to `CharacterClassSelect` along
					// with the switching flag. `ShowUser` receives `rpgCharacter._user` before
					// `RemoveFromGame` runs.
					CharacterClassSelect.inst.swapPos = _transform.position;
					CharacterClassSelect.inst.swapQuart = _transform.rotation;
					CharacterClassSelect.inst.ShowUser (true, rpgCharacter.cameraID, rpgCharacter._user);
					RemoveFromGame ();
					
					if(rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman){
						Cursor.visible = true;
						Cursor.lockState = CursorLockMode.None;
					}
				} else {
					UIEditorErrorPanel.inst.AddError ("YOU CANNOT SWITCH CHARACTER WHEN IN SPLITSCREEN");
					SoundManager.inst.PlayMenuSFX (MenuSFX.Error);
				}
			}
		} else {
			UIEditorErrorPanel.inst.AddError("BLOCKED WHEN ONLINE");
			SoundManager.inst.PlayMenuSFX(MenuSFX.Error);
		}
	}

	/// <summary>
	/// This opens the achievement panel behind the same splitscreen menu gate. Unlike the other
	/// menus, it does not report an online location.
	/// </summary>
	void Process_NoticeBoard(){
		if (CameraManager.inst.isSplitscreen == false || nearestPickup.checkNoPlayerInMenu == false || GM.inst.CheckPlayerMenuState ()) {
			ForceIdleAnimation ();
			inMenu = true;
			UIAchievementPanel.inst.Toggle (true, rpgCharacter.cameraID);
			SoundManager.inst.PlayMenuSFX(MenuSFX.Click);

			if(rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman){
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
			}
		} else {
			UIEditorErrorPanel.inst.AddError ("ANOTHER PLAYER IS IN A MENU, YOU CAN'T OPEN THIS RIGHT NOW!");
		}
	}

	void Process_MenuOnline(){
		if (CameraManager.inst.isSplitscreen == false) {
			OnTryToPlayOnline(true);
		} else {
			UIEditorErrorPanel.inst.AddError("BLOCKED WHEN IN SPLITSCREEN");
		}
	}

	/// <summary>
	/// Public so it can be called with a result. True opens the server list and locks the player in
	/// a menu. False only releases `inMenu`.
	/// </summary>
	public void OnTryToPlayOnline(bool state){
		if (state) {
			ForceIdleAnimation ();
			inMenu = true;
			UIOnlineServerListV3.inst.Toggle (true, false);
			SoundManager.inst.PlayMenuSFX (MenuSFX.Click);

			if(rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman){
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
			}
		} else {
			inMenu = false;
		}
	}

	void Process_MenuAdventure(){
		if (CameraManager.inst.isSplitscreen == false || nearestPickup.checkNoPlayerInMenu == false || GM.inst.CheckPlayerMenuState ()) {
			// Offline any player may open the map, but online only the master client may. Camera 1
			// is ignored too. Both cases do nothing and show no message.
			if(NM.inst.isOnlineGame == false || PhotonNetwork.isMasterClient)
			{
				if(rpgCharacter.cameraID == 0){
					MenuManager.inst.ToggleMap(true);
					SoundManager.inst.PlayMenuSFX(MenuSFX.Click);
					ForceIdleAnimation ();
					NM.inst.SetOnlineState(OnlineStateLocations.Worldmap);
					// Unlike the other menus, the cursor is freed for any mouse input type, not
					// only the Batman type. `inMenu` is not set here.
					if(rpgCharacter.inputMode == InputMode.Mouse){
						Cursor.visible = true;
						Cursor.lockState = CursorLockMode.None;
					}
				}
			}
		} else {
			UIEditorErrorPanel.inst.AddError ("ANOTHER PLAYER IS IN A MENU, YOU CAN'T OPEN THIS RIGHT NOW!");
		}
	}

	void Process_LevelExit(){
		// Counts characters that exist and are alive. The number in range of the exit must equal
		// this exactly. For example, with three characters of whom one is dead, exactly two must
		// stand at the exit.
		int characterCount = 0;
		for (int i = 0; i < LevelManager.inst._characters.Count; i++) {
			if (LevelManager.inst._characters [i] != null && LevelManager.inst._characters [i].isDead == false) {
				characterCount += 1;
			}
		}

		if (MarkerPlayerExit.currentExit.inRange.Count == characterCount) {
			invulnerable = true;
			if (GM.inst.state == GameState.Game) {
				// Every local character is locked into a menu and made invulnerable while the
				// confirm box is open. `OnFinishedEndGameConfirmBox` undoes both if the player
				// cancels.
				for(int i = 0; i < GM.theCharacters.Count; i++){
					if(GM.theCharacters[i].isLocal){
						GM.theCharacters[i].controller.inMenu = true;
						GM.theCharacters[i].controller.invulnerable = true;
					}
				}
				if(rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman){
					Cursor.visible = true;
					Cursor.lockState = CursorLockMode.None;
				}
				UIAlertBox.inst.Populate ("ARE YOU SURE YOU WANT TO END THE ADVENTURE?", "CANCEL", "OK", OnFinishedEndGameConfirmBox, "IMPORTANT", false, rpgCharacter.cameraID);
				inMenu = true;
			} else {
				if(rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman){
					Cursor.visible = true;
					Cursor.lockState = CursorLockMode.None;
				}
				if(LevelManager.inst.currentEditMode == EditModes.Test){
					LevelManager.inst.PublishTestComplete();
				}

				if(rpgCharacter._user.Awarded("TESTDUMMY") == false){
					rpgCharacter._user.Award("TESTDUMMY");
				}
						
				LevelManager.inst.ClearPlayers(true);
				LevelManager.inst.currentEditMode = EditModes.None;
				LevelManager.inst.currentEditSubMode = EditSubModes.None;
				GM.inst.adventureToLoad = string.Empty;
				SoundManager.inst.PlayMenuSFX(MenuSFX.Click);
			}
		} else {
			UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("ALL LIVING PLAYERS NEED TO BE AT THE EXIT!");
		}
	}

	void Process_ManaPotion(){
		// Vials cap at 10. At 9 a potion is picked up and the count becomes 10, and any further
		// potion only shows the "full" message and stays put.
		if (rpgCharacter.manaVials < 10) {
			InteractiveObject cachedObject = nearestPickup;
			// The potion is applied before the nearby-list bookkeeping. `PickupManaPotion` ignores
			// a potion already marked `pickedUp`, so a repeated press cannot add a second vial.
			PickupManaPotion (nearestPickup);
			if (nearbyInteractiveObjects.Contains(cachedObject)) {
				nearestPickup.OnPickup (this);
				nearbyInteractiveObjects.Remove (cachedObject);
				UIItemPickupPanel.inst[rpgCharacter.cameraID].RefreshLootDisplay (this, pickupSelectionIndex, true);
			}

			UIItemDisplay.inst (rpgCharacter.cameraID).AttachItem (nearestPickup, rpgCharacter);
		} else {
			UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("MAGIC VIALS ARE FULL!");
		}
	}

	void Process_HealthPotion(){
		if (rpgCharacter.healthVials < 10) {
			InteractiveObject cachedObject = nearestPickup;
			// This mirrors the mana handler: the vial is added first, then the object is consumed
			// if it is still listed nearby.
			PickupHealthVial (nearestPickup);
			if (nearbyInteractiveObjects.Contains(cachedObject)) {
				nearestPickup.OnPickup (this);
				nearbyInteractiveObjects.Remove (cachedObject);
				UIItemPickupPanel.inst[rpgCharacter.cameraID].RefreshLootDisplay (this, pickupSelectionIndex, true);
			}

			UIItemDisplay.inst (rpgCharacter.cameraID).AttachItem (nearestPickup, rpgCharacter);
		} else {
			UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("HEALTH VIALS ARE FULL!");
		}
	}

	void Process_NPC(){
		// `lastNPCTalk` is only updated when an NPC is actually linked, and this timestamp drives
		// the half-second throttle in the dispatcher. The references are checked again after
		// `DisplayText` before they are used.
		if (nearestPickup != null && nearestPickup.linkedNPC != null) {
			lastNPCTalk = Time.time;
			NPCMarker.DialogueState state = NPCMarker.DialogueState.Initial;
			nearestPickup.linkedNPC.DisplayText (this, out state);
			if (nearestPickup != null && nearestPickup.linkedNPC != null && nearestPickup.linkedNPC.interactiveObject != null) {

				// The pickup panel label becomes the next prompt. `HasNext` shows "NEXT...",
				// `Initial` restores the object's adjective, and `LastStage` shows "DISMISS" for
				// signs and "FINISH" for other NPCs.
				switch (state) {
				case NPCMarker.DialogueState.HasNext:
					UIItemPickupPanel.inst [rpgCharacter.cameraID].itemDisplay.itemLabel.text = "NEXT...";
					break;

				case NPCMarker.DialogueState.Initial:
					UIItemPickupPanel.inst [rpgCharacter.cameraID].itemDisplay.itemLabel.text = nearestPickup.linkedNPC.interactiveObject.adjective;
					break;

				case NPCMarker.DialogueState.LastStage:
					if (nearestPickup != null && nearestPickup.linkedNPC.isSign) {
						UIItemPickupPanel.inst [rpgCharacter.cameraID].itemDisplay.itemLabel.text = "DISMISS";
					} else {
						UIItemPickupPanel.inst [rpgCharacter.cameraID].itemDisplay.itemLabel.text = "FINISH";
					}
					break;
				}
				// `npcsSpokenTo` makes the talk statistic count each NPC once, however many times
				// the player talks to it.
				if (npcsSpokenTo.Contains (nearestPickup.linkedNPC) == false) {
					npcsSpokenTo.Add (nearestPickup.linkedNPC);
					rpgCharacter.LogStat_NPCSpokenTo ();
				}

			}
		}
	}

	void Process_CarryObject(){
		// Everything happens only when `PickupObject` accepts the carry object. The place marker
		// is moved to the player, and the object leaves the nearby list through
		// `DeregisterNearbyItemPickup`.
		if (PickupObject (nearestPickup.linkedCarryObject)) {
			rpgCharacter.LogStat_BarrelPickedUp ();
			pickupPlaceTransform.position = _transform.position;
			DeregisterNearbyItemPickup (nearestPickup);
			SoundManager.inst.PlayProximityClipAtPos(carryObjectLiftSound, _transform.position, 1.0f, 1.0f);
		}
	}

	void Process_Switch(){
		UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("FLICKED A SWITCH");
		// The switch is toggled locally first. The RPC then sends the resulting state rather than
		// another toggle, so other clients end up with the same value. Nothing is sent while the
		// network is in transition.
		nearestPickup.linkedSwitch.Toggle ();
		rpgCharacter.LogStat_SwitchPulled ();
		if (NM.inst.isOnlineGame && !NM.inst.inTransition) {
			NM.inst._pview.RPC ("Network_UpdateSwitch", PhotonTargets.Others, nearestPickup.linkedSwitch.runtimeID, nearestPickup.linkedSwitch.state);
		}
	}

	void Process_ChestOpen(){
		UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("OPENED A CHEST");
		InteractiveObject cachedObject = nearestPickup;
		// Both the interactive object and its linked chest get `OnPickup`. The open is broadcast
		// only by the client that owns this character's view.
		nearestPickup.OnPickup (this);
		cachedObject.linkedChest.OnPickup ();
		if (_pview.isMine == true && NM.inst.isOnlineGame == true) {
			_pview.RPC ("Network_OpenChest", PhotonTargets.Others, cachedObject.linkedChest.runtimeID);
		}

		rpgCharacter.LogStat_ChestOpened ();

		if (nearbyInteractiveObjects.Contains (cachedObject)) {
			nearbyInteractiveObjects.Remove (cachedObject);
			UIItemPickupPanel.inst[rpgCharacter.cameraID].RefreshLootDisplay (this, pickupSelectionIndex, true);
		}
		UIItemDisplay.inst (rpgCharacter.cameraID).AttachItem (nearestPickup, rpgCharacter);
	}

	void Process_ItemPickup(){
		// Local items go straight to `PickupItem`. Networked items need the owning player's
		// confirmation, requested by RPC with the item's `uID` and this player. The request is
		// only sent when the backpack has room. For example, with a capacity of 20, holding 20
		// items is rejected.
		if (nearestPickup.linkedPickup.IsNetworkedItem == false) {
			PickupItem (nearestPickup.linkedPickup);
		} else {
			if (rpgCharacter.backpack.items.Count < rpgCharacter.backpack.capacity) {
				_pview.RPC ("Network_GetItemAuthentication", nearestPickup.linkedPickup.playerOwner, nearestPickup.linkedPickup.uID, _pview.owner);
			} else {
				SoundManager.inst.PlayMenuSFX(MenuSFX.Error);
				UIPlayerInfo.inst (rpgCharacter.cameraID).AddInfo ("YOUR INVENTORY IS FULL!");
				Debug.LogWarning ("Player " + rpgCharacter.name + " cannot pickup item " + nearestPickup.linkedPickup.heldItem.itemName + ", their inventory is full. Inventory size: " + rpgCharacter.backpack.capacity);
			}
		}
	}
    	
	/// <summary>
	/// Choosing "END FIGHT" ends the game through `GameOver(false)`. Cancelling only clears the
	/// `inMenu` that `Process_DragonExit` set.
	/// </summary>
	void OnFinishedEndDragonConfirmBox(bool state){
		if (state) {
			LevelManager.inst.GameOver (false);
			if(rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman){
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
			}
		} else {
			inMenu = false;
		}
	}

	/// <summary>
	/// Confirming ends the adventure and hides this player's pickup panel and item display.
	/// Cancelling releases the menu lock and invulnerability on every local character.
	/// </summary>
	void OnFinishedEndGameConfirmBox(bool state){
		if (state) {
			LevelManager.inst.GameOver(true);
			UIItemPickupPanel.inst[rpgCharacter.cameraID].Toggle(false);
			UIItemDisplay.inst (rpgCharacter.cameraID).Show (false);
		} else {
			for(int i = 0; i < GM.theCharacters.Count; i++){
				if(GM.theCharacters[i].isLocal){
					GM.theCharacters[i].controller.inMenu = false;
					GM.theCharacters[i].controller.invulnerable = false;
				}
			}
		}
	}

	/// <summary>
	/// This ignores null objects, objects of the wrong type and potions already marked `pickedUp`.
	/// Marking the potion before adding the vial means a second call on the same potion does
	/// nothing.
	/// </summary>
	void PickupHealthVial(InteractiveObject obj){
		if (obj == null || obj.objectType != InteractiveObject.InteractiveObjectType.HealthPotion || obj.linkedPotion.pickedUp) {
			return;
		}

		obj.linkedPotion.pickedUp = true;
		rpgCharacter.healthVials += 1;
		obj.linkedPotion.OnPickup (this);
		UISecondaryAttack.inst [rpgCharacter.cameraID].UpdateHealthPotions ((int)rpgCharacter.healthVials);
	}
	/// <summary>
	/// This is the same guard-then-apply sequence as the health vial, applied to mana and the mana
	/// display.
	/// </summary>
	void PickupManaPotion(InteractiveObject obj){
		if (obj == null || obj.objectType != InteractiveObject.InteractiveObjectType.ManaPotion || obj.linkedPotion.pickedUp) {
			return;
		}
		
		obj.linkedPotion.pickedUp = true;
		rpgCharacter.manaVials += 1;
		obj.linkedPotion.OnPickup (this);
		UISecondaryAttack.inst [rpgCharacter.cameraID].UpdateManaPotions ((int)rpgCharacter.manaVials);
	}

	/// <summary>
	/// Clears movement flags and animator walk and run bools, then plays idle straight away. Only
	/// the owning client re-sends it, and never during a network transition. Copies received on
	/// other clients do not own the view, so they do not broadcast it again.
	/// </summary>
	[RPC]
	public void ForceIdleAnimation(){
		moving = false;
		sprinting = false;
		_animator.SetBool(animState_Walking, false);
		_animator.SetBool(animState_Running, false);
		_animator.Play (anim_Idle);

		if (_pview.isMine == true && NM.inst.isOnlineGame == true && NM.inst.inTransition == false) {
			_pview.RPC ("ForceIdleAnimation", PhotonTargets.Others);
		}
	}
}
