using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class CharController : MonoBehaviour
{
	public Weapon currentRightWeapon
	{
		get
		{
			if (rpgCharacter.primaryWeapon && currentRightWeaponPri != null)
				return currentRightWeaponPri;
			if (!rpgCharacter.primaryWeapon && currentRightWeaponAlt != null)
				return currentRightWeaponAlt;
			// When the selected weapon set has no weapon, this getter switches the character back
			// to the primary set, so reading it can change rpgCharacter.primaryWeapon. The result
			// can still be null.
			rpgCharacter.primaryWeapon = true;
			return currentRightWeaponPri;
		}
	}

	public float Health
	{
		get { return health; }
		set
		{
			if (DragonController.inst != null && DragonController.inst.dead) // Do not register health changes if the dragon is dead
				return;

			float _prev = health;
			// While invulnerable the floor is 1, so lethal damage leaves 1 health. For example,
			// with startHealth 100 and health 10, setting -5 gives 1 instead of 0. The upper bound
			// stops healing past startHealth.
			health = Mathf.Clamp(value, invulnerable ? 1 : 0, startHealth); // If we are invulnerable, we can only lose health up to 1 (simulates immortal)

			// An exact comparison with 0 works because the clamp returns the 0 floor itself for
			// any value at or below zero.
			if (health == 0)
				KillCharacter();

			if (healthDisplay != null)
			{
				if (health != 0 && _pview.isMine)
					healthDisplay.ToggleDisplay(true);

				healthDisplay.UpdateInfo();
			}

			// lastDamage is only updated on a drop, and the check runs after the clamp. A hit
			// fully absorbed at the invulnerable floor of 1 does not count as damage.
			if (health < _prev)
				lastDamage = Time.time;
		}
	}

	/// <summary>
	/// This is 0 to 1 while startHealth is positive. With startHealth 0 the division gives NaN.
	/// </summary>
	public float NormalizedHealthAmount { get { return Health / startHealth; } }

	/// <summary> When true movement has been disabled for this character by the current char ability</summary>
	public bool MovementEnabledSpecialAttack { get { return beserking || isStealthed || fireSwordActive; } }

	/// <summary>
	/// OnPhotonInstantiate and SetupCharacter use _rigidbody, _collider and _capsuleCollider, so
	/// these caches must be filled here first.
	/// </summary>
	private void Awake()
	{
		_transform = transform; // Cache transform to stop use of GetComponent everytime we want to access
		_rigidbody = GetComponent<Rigidbody>(); // Cache rigidbody to stop use of GetComponent everytime we want to access
		_collider = GetComponent<Collider>();
		_capsuleCollider = GetComponent<CapsuleCollider>();

		// Start off as static until we set ourself as 'ready'
		_rigidbody.isKinematic = true;

		if (LevelManager.inst != null)
			LevelManager.inst._characters.Add(this);
		// Cache these
		cachedEnemyLayer = LayerMask.NameToLayer("EnemyUnit");
		cachedDefaultLayer = LayerMask.NameToLayer("Default");
		cachedDragonLayer = LayerMask.NameToLayer("DragonDamage");
		cachedPlayerWeaponLayer = LayerMask.NameToLayer("PlayerWeapon");

		// _renderer is not assigned in this method, so it must already be set when Awake runs.
		cachedSkinMask = (Texture2D)_renderer.material.GetTexture("_AlphaMask");
	}

	void OnLevelWasLoaded(int id)
	{
		// Only remote copies are hidden and marked not ready after a level load. The local hero
		// keeps its state.
		if (!_pview.isMine) // Reshow the clones
		{
			ToggleRenderers(false, true);
			isReady = false;

			if (healthDisplay != null)
				healthDisplay.ToggleDisplay(false);
		}
	}

	private void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		// instantiationData layout: [0] controller id (int), [1] owner player identifier, [2]
		// character id. With fewer than three entries all setup is skipped.
		if (_pview.instantiationData != null && _pview.instantiationData.Length > 2)
		{
			string testCharID = _pview.instantiationData[2].ToString();
			string testPlayerID = _pview.instantiationData[1].ToString();

			// Check for cloned characters
			if (PhotonNetwork.offlineMode && testPlayerID != UserManager.master.identifier)
			{
				Debug.LogError("Found a characters in OFFLINE mode that does not belong to this player!");
				rpgCharacter = null;
				PhotonNetwork.Destroy(gameObject);
				return;
			}
			else if (!PhotonNetwork.offlineMode && testPlayerID != UserManager.master.identifier && _pview.isMine)
			{
				Debug.LogError("Found a characters in ONLINE mode that does not belong to this player!");
				rpgCharacter = null;
				PhotonNetwork.Destroy(gameObject);
				return;
			}

			// The collider is turned off for every instance here. SetupCharacter enables the
			// capsule collider again once setup is complete.
			if (_collider != null) // Need to disable dupplicate colliders
				_collider.enabled = false;

			int _cID = (int)_pview.instantiationData[0];

			// Check for multiple local Characters
			if (PhotonNetwork.offlineMode)
			{
				// The first entry with this charID keeps removeMe false and every later match is
				// flagged, so RemoveAll drops only the extras.
				int instances = 0;
				for (int i = 0; i < GM.theCharacters.Count; i++)
				{
					if (GM.theCharacters[i].charID == testCharID)
					{
						instances++;
						if (instances == 1)
							GM.theCharacters[i].removeMe = false;
						else
							GM.theCharacters[i].removeMe = true;
					}
				}
				if (instances > 1)
				{
					GM.theCharacters.RemoveAll(p => { return p.removeMe == true; });
					Debug.LogError(string.Format("Found another local character that has a charID of {0} in an OFFLINE game!", testCharID));
					rpgCharacter = null;
					PhotonNetwork.Destroy(gameObject);
					return;
				}
			}

			uTools.Log(string.Format("Got controller id {0} PView id {1} Mine? {2}", _cID, _pview.ownerId, _pview.isMine), Color.green);
			if (_pview.isMine)
			{
				SetControllerDetails(_cID);
			}
			else // We are a clone
			{
				SetCloneDetails();

				// Clone map state update for minimap
				int _mapStateLocation = (int)_pview.owner.customProperties["S"];

				// The key is updated through the indexer when it already exists, so seeing the
				// same owner again does not throw on Add.
				if (NM.inst.characterStateLocations.ContainsKey(_pview.owner))
					NM.inst.characterStateLocations[_pview.owner] = _mapStateLocation;
				else
					NM.inst.characterStateLocations.Add(_pview.owner, _mapStateLocation);

				NM.inst.onlineStatusChanged = true;
			}
			GM.inst.CloseNetworkMessage();
		}
	}

	private void SetupCharacter()
	{
		uTools.Log("Setting up character", Color.green);
		if (NM.inst.isOnlineGame)
		{
			// Dont destroy if we are multiplayer
			DontDestroyOnLoad(this);
			DontDestroyOnLoad(visualRoot);
			uTools.Log("MAKING CHARACTER PERSISTANT", Color.green);
		}

		if (LevelManager.inst != null) {
			LevelManager.inst.TogglePause(false, true);
		}

		if (rpgCharacter != null)
			rpgCharacter.controller = this; // Store a link to this controller on the rpg character

		// Get default visual items
		rpgCharacter.GetDefaultVisualItems();

		// Restore the official starting lives value enforced for the adventure (if any)
		rpgCharacter.lives = 2;
		
		if (DragonController.inst == null && AdventureManager.inst.difficultySettings != null)
			rpgCharacter.lives = AdventureManager.inst.difficultySettings.diff_startingLives;
		
		
			
		// IndexOf gives -1 if the character is not in the list. Offline, this index also shifts
		// the menu respawn position on x.
		rpgCharacter.index = GM.theCharacters.IndexOf(rpgCharacter);
		cachedClass = rpgCharacter.charClass.ToString().ToUpper();

		// Clear duplicates from inventory
		List<EquipmentSlot> existingItems = new List<EquipmentSlot>();
		// Decrementing i after RemoveAt makes the next pass read the element that shifted into
		// slot i. The first item found for each slot is kept.
		for (int i = 0; i < rpgCharacter.equippedItems.Count; i++)   // Change to for loop to get around unsafe behavior with removing items from list
		{
			if (rpgCharacter.equippedItems[i] == null)
			{
				rpgCharacter.equippedItems.RemoveAt(i);
				i--;
				continue;
			}

			if (existingItems.Contains(rpgCharacter.equippedItems[i].equipmentSlot))
			{
				Debug.Log("cleared duplicate item in slot " + rpgCharacter.equippedItems[i].equipmentSlot);
				rpgCharacter.equippedItems.RemoveAt(i);
				i--;
				continue;
			}

			existingItems.Add(rpgCharacter.equippedItems[i].equipmentSlot);
		}

		for (int i = 0; i < rpgCharacter.backpack.items.Count; i++)
		{
			// Convert clutterfly weapon to right hand
			if (rpgCharacter.backpack.items[i].equipmentSlot == EquipmentSlot.RightHandAlt)
			{
				rpgCharacter.backpack.items[i].equipmentSlot = EquipmentSlot.RightHand;
				Debug.Log("Fixed an inventory item with a slot of rhand alt");
			}

			// Make sure the spells get reset correctly
			if (rpgCharacter.backpack.items[i].itemType == ItemType.Tome)
				rpgCharacter.backpack.items[i].ResetTome();
		}
		// This runs after the null purge above, so equippedItems[i] is non-null here.
		for (int i = 0; i < rpgCharacter.equippedItems.Count; i++)
		{
			if (rpgCharacter.equippedItems[i].itemType == ItemType.Tome)
				rpgCharacter.equippedItems[i].ResetTome();
		}

		// Copy bone list into dictionary for easy lookup
		boneDictionary = new Dictionary<string, Transform>();
		for (int i = 0; i < characterBones.Count; i++)
		{
			// The first bone with a given name wins. characterBones is cleared and set to null
			// afterwards, so only boneDictionary is usable after setup.
			if (characterBones[i] != null && !boneDictionary.ContainsKey(characterBones[i].name))
				boneDictionary.Add(characterBones[i].name, characterBones[i]);
		}
		characterBones.Clear();
		characterBones = null;

		lastMMPos = _transform.position;
		currentStaminaAmount = maxStaminaAmount;
		nextAttackTime = -1;

		lastCheckpointPos = _transform.position;

		startHealth = rpgCharacter.GetTotalHealth(this);
		Health = startHealth;
		// These markers are detached from the hero so they stay where they are placed in world
		// space.
		pickupPlaceTransform.parent = null;
		pickupPlaceTransform.gameObject.SetActive(false);
		rangedTargetTransform.parent = null;
		rangedTargetTransform.gameObject.SetActive(false);

		// One slot per combat position, all starting null.
		occupiedPositions = new EnemyController[combatPositions.Length];

		startDrag = _rigidbody.drag;
		
		// Clear visual tile selections
		if (LevelManager.inst != null && LevelManager.inst.OldTile != null) {
			LevelManager.inst.OldTile.ShowSelected(false);
		}

		if (_pview.isMine)
		{
			// Instantiate our abilities
			for (int a = 0; a < rpgCharacter.currentLoadout.Count; a++)
			{
				CharacterAbility item = ItemProgressManager.inst.GetAbilityPrefab(rpgCharacter.charClass, rpgCharacter.currentLoadout[a]);
				if (item != null)
				{
					CharacterAbility spawnedAbility = Instantiate(item, _transform.position, _transform.rotation) as CharacterAbility;

					if (spawnedAbility != null)
					{
						spawnedAbility._transform.parent = _transform;
						characterAbilities[a] = spawnedAbility;
					}
				}
			}
			UpdateCustomisation();

			if (UIManager.inst != null)
			{
				healthDisplay = UIManager.inst.DeployPlayerDisplay(this);
				if (DragonController.inst != null)
					NGUITools.SetActive(healthDisplay.gameObject, true);
				else
					NGUITools.SetActive(healthDisplay.gameObject, false);
			}

			// Online, each client has a single local hero on camera 0. Offline, the list index
			// picks the split-screen camera.
			if (NM.inst.isOnlineGame)
				rpgCharacter.cameraID = 0;
			else
				rpgCharacter.cameraID = GM.theCharacters.IndexOf(rpgCharacter); // Get index from theCharacters list

			if (rpgCharacter.cameraID == 0)
			{
				// Set transform of camera one or MPCam
				CameraManager.inst.targetTransform[rpgCharacter.cameraID] = _camTragetTransform;
				CameraManager.inst.playerTargets[rpgCharacter.cameraID] = rpgCharacter;
				CameraManager.inst.SetCameraStart();
			}
			else if (rpgCharacter.cameraID > 0)
			{
				// Instantiate our Multiplayer Extra Camera
				CameraManager.inst.AddCamera(_camTragetTransform, rpgCharacter);
			}

			if (GM.inst.state != GameState.Menu)
				CameraManager.inst.SetZoom(-2, rpgCharacter.cameraID);

			// Update the name so we know _pivew is ours
			name = "Player_" + PhotonNetwork.player.ID;

			if (LevelManager.inst != null && rpgCharacter.cameraID >= 0)
			{
				UIPanelPlayerStatsDetails.statsPanels[rpgCharacter.cameraID].SetPlayer(this); // Initialize stat details
			}

			// Inform enemy manager that we have joined
			if (EnemyManager.inst != null)
				EnemyManager.inst.OnCharacterJoined(this);

			if (AdventureManager.inst.currentAdventure != null && AdventureManager.inst.currentAdventure.isDungeon)
				_fogWarRange.radius = 3.5f;

			if (DragonController.inst == null)
				_dungeonLight.SetActive(true);
			else
				_dungeonLight.SetActive(false);

			// Set potions once deciding to play
			rpgCharacter.healthVials = (ObscuredInt)0;
			rpgCharacter.manaVials = (ObscuredInt)0;

			rpgCharacter.tempPlayerStats = new PlayerStats();

			// Get weapon visuals
			UpdateWeaponVisuals(true);

			if (GM.inst.state != GameState.Menu)
			{
				if (rpgCharacter.cameraID >= 0)
					CameraManager.inst.SetEvnEffects(true, rpgCharacter.cameraID);
				healthDisplay.UpdateInfo();

				StartCoroutine(ShowPlayer());
				SoundManager.inst.Play_Spawn(_transform.position);
			}
			else
			{
				MenuManager.inst.spawnedPlayer = this;
				StartCoroutine(AnimatePlayer());
			}

			targetNull = new GameObject(string.Format("{0}TargetNull", rpgCharacter.name)).transform;

			if (GM.inst.state == GameState.Menu && rpgCharacter.cameraID > -1 && rpgCharacter.cameraID < 2)
				UICharacterPanelMenu.characterPanelsMenu[rpgCharacter.cameraID].TogglePanel(true);

			// Do a shpiel for opponents
			if (NM.inst.isOnlineGame)
			{
				// The argument order must match the parameters of Network_SetCharName.
				// OthersBuffered also delivers it to players who join later. currentLoadout needs
				// at least four entries.
				_pview.RPC("Network_SetCharName", PhotonTargets.OthersBuffered,
				  new object[]
				  {
					  base.name,						
					  rpgCharacter.name, 
					  rpgCharacter._user.s.playername,
					  (int)rpgCharacter.charClass,
					  rpgCharacter.level, 
					  (int)rpgCharacter.lives,
					  (float)startHealth,
					  (int)rpgCharacter.currentLoadout[0],
					  (int)rpgCharacter.currentLoadout[1],
					  (int)rpgCharacter.currentLoadout[2],
					  (int)rpgCharacter.currentLoadout[3]
				  }
				);

				NM.inst.SetOnlineState(OnlineStateLocations.Ready); // Online ready state to hide network window
			}
		}
		else // Update Remote character detail 
		{
			// Needs a non kinematic rigidbody
			_rigidbody.isKinematic = false;
			// The rigidbody is made non-kinematic, but FreezeAll stops physics from moving or
			// rotating it.
			_rigidbody.constraints = RigidbodyConstraints.FreezeAll;

			isReady = true;

			// Switch on remote visuals
			if (!PhotonNetwork.offlineMode)
			{
				if (_pview.owner.customProperties.ContainsKey("LOOT"))
				{
					Network_UpdateEquippedItems(_pview.owner.customProperties["LOOT"].ToString());
				}
				UpdateCustomisation_Clone(_pview.owner.customProperties);
			}
			StartCoroutine(ShowMageHandEffects());
		}

		if (GM.inst.state == GameState.Menu)
			ToggleWeaponVisuals(false);

		// The backup is taken only for local heroes, and not in the "_Menu" scene.
		if (rpgCharacter.isLocal && UnityEngine.Application.loadedLevelName != "_Menu")
		{
			rpgCharacter.backupCharacter = Character.Serialize(rpgCharacter); // Backup character on instantiating
		}

		if (LevelManager.inst != null && rpgCharacter.isLocal)
		{
			UISecondaryAttack.inst[rpgCharacter.cameraID].UpdateHealthPotions((int)rpgCharacter.healthVials);
			UISecondaryAttack.inst[rpgCharacter.cameraID].UpdateManaPotions((int)rpgCharacter.manaVials);
			UISecondaryAttack.inst[rpgCharacter.cameraID].SetCharacter(this);

			// Need to show second atk button
			if (rpgCharacter.cameraID > -1 && UISecondaryAttack.inst[rpgCharacter.cameraID] != null)
				UISecondaryAttack.inst[rpgCharacter.cameraID].Show(true, magicCharge, rpgCharacter.level);
		}

		GameObject _gr = new GameObject("GroundedRoot");
		_gr.transform.parent = _transform;
		_gr.transform.localPosition = Vector3.zero;
		_gr.transform.localEulerAngles = Vector3.zero;
		groundedRoot = _gr.transform;
		currentStaminaAmount = maxStaminaAmount;

		if (rpgCharacter._user != null)
			rpgCharacter.ownerName = rpgCharacter._user.s.playername;

		if (currentLeftWeapon != null && currentLeftWeapon.itemType == ItemType.Shield)
		{
			currentLeftWeapon.SetCurrentShieldProtection(currentLeftWeapon.GetShieldActiveProtection());
		}

		// Enable collider now that setup is complete
		_capsuleCollider.enabled = true;
		Debug.Log("Setup complete");
	}

	public void SendStatsToOthers()
	{
		if (_pview.isMine)
		{
			// The argument order must match the parameters of Network_SendTempStats.
			_pview.RPC("Network_SendTempStats", PhotonTargets.Others, new object[]
			  {
				  rpgCharacter.tempPlayerStats.timePlayed,
				  rpgCharacter.tempPlayerStats.playerDeaths,
				  rpgCharacter.tempPlayerStats.TotalEnemyKills,
				  rpgCharacter.tempPlayerStats.chestsOpened,
				  rpgCharacter.tempPlayerStats.lootPickedup,
				  rpgCharacter.tempPlayerStats.gold
			  }
			);
		}
	}

	[RPC]
	public void Network_SendTempStats(float timePlayed, int playerDeaths, int totalEnemyKills, int chestsOpened, int lootPickedUp, int gold)
	{
		rpgCharacter.tempPlayerStats.timePlayed = timePlayed;
		rpgCharacter.tempPlayerStats.playerDeaths = playerDeaths;
		// Only the kill total is sent, so it is stored in overrideEnemyKillCount rather than the
		// per-enemy counters.
		rpgCharacter.tempPlayerStats.overrideEnemyKillCount = totalEnemyKills;
		rpgCharacter.tempPlayerStats.chestsOpened = chestsOpened;
		rpgCharacter.tempPlayerStats.lootPickedup = lootPickedUp;
		rpgCharacter.tempPlayerStats.gold = gold;
	}

	// Drop item for removal from other clients
	public void DropItem(Item item)
	{
		if (!NM.inst.isOnlineGame)
		{
			rpgCharacter.DiscardInventoryItem(item, rightWeaponRoot.position);
		}
		else
		{
			// Discard it and send it over the network to destroy and set up
			rpgCharacter.DiscardInventoryItemNoPickup(item);
			// Offline, the item is dropped directly. Online, the RPC goes to All, including the
			// sender, so every client creates the drop the same way. The fresh GUID gives every
			// client the same id for this item.
			_pview.RPC("Network_DropNetworkItem", PhotonTargets.All, new object[] { item.SerializedData(), _pview.owner, rightWeaponRoot.position.x, rightWeaponRoot.position.y, rightWeaponRoot.position.z, Pathfinding.Util.Guid.NewGuid().ToString() }); // guid for unique network item
		}
	}

	public void SetControllerDetails(int cID)
	{
		rpgCharacter = GM.inst.GetNextPlayer(cID);

		if (rpgCharacter != null)
		{
			// Turn on touch support for all players except player 1
			if (cID != 0)
				rpgCharacter.inputMode = InputMode.Controller;
			else
				rpgCharacter.inputMode = InputMode.Mouse;

			SetupCharacter();

			UIPanelPlayerStatsDetails.SetVisibility(rpgCharacter.cameraID, true); // Enable stats panel
			UICharacterPanel.SetVisibility(rpgCharacter.cameraID, true); // Enable all stats

			if (GM.inst.state == GameState.Game)
			{
				Debug.Log("Current Character List...");
				for (int i = 0; i < GM.theCharacters.Count; i++)
					Debug.Log(string.Format("{0}. {1}", i, GM.theCharacters[i].name));

				// Match character selection movement
				if (LevelManager.inst.OldTile != null)
				{
					LevelManager.inst.OldTile.ShowSelected(false);
					LevelManager.inst.OldTile.ShowHighlight(false);
				}
			}
		}
		else
		{
			Debug.LogError("Failed to get RPG Player");
			PhotonNetwork.Destroy(gameObject);
		}
	}

	public void SetCloneDetails()
	{
		rpgCharacter = GM.inst.GetNextPlayer(-1);

		if (rpgCharacter != null)
		{
			rpgCharacter.cameraID = -1; // No camera needed for clone
			rpgCharacter.name = _pview.owner.customProperties["N"].ToString();
			SetupCharacter();
			if (GM.inst.state == GameState.Game)
			{
				print("CLONE ADDED: Current Character List...");
				for (int i = 0; i < GM.theCharacters.Count; i++)
					Debug.Log(string.Format("{0}. {1}", i, GM.theCharacters[i].name));
			}
		}
		else
		{
			Debug.LogError("Failed to get RPG Player for CLONE");
			PhotonNetwork.Destroy(gameObject);
		}
	}

	IEnumerator ShowPlayer()
	{
		// Rises by 1.5 units over one second. The checkpoint is moved to the end
		// point so respawns use the raised position.
		Vector3 dest = _transform.position + (Vector3.up * 1.5f);

		lastCheckpointPos = dest;

		Go.to(_transform, 1f, new GoTweenConfig().position(dest, false).setEaseType(GoEaseType.CubicIn));
		yield return new WaitForSeconds(1f);
		StartCoroutine(ShowMageHandEffects());
		// Physics and readiness are enabled only after the rise has finished.
		_rigidbody.isKinematic = false;
		isReady = true;
	}

	IEnumerator AnimatePlayer()
	{
		_transform.localEulerAngles = new Vector3(0, 180, 0);
		_collider.enabled = true;
		if (GM.inst.firstMenuSpawn)
		{
			GM.inst.firstMenuSpawn = false;
			yield return new WaitForSeconds(1f);
			MenuManager.inst.OpenDoor(true); // Open the doors when player has spawned
			yield return new WaitForSeconds(1f);
			Vector3 newPos = _transform.position;
			newPos.z -= 3f;
			// The end point is 3 units back on z and 0.1 lower on y.
			newPos.y -= 0.1f;   // Set so menu forward movement always has the same ending position

			GM.inst.cachedPlayerSpawnPos = newPos; // Store whilst working on the main menu for use when exiting online services

			_animator.SetBool(animState_Walking, true);
			Go.to(_transform, 0.9f, new GoTweenConfig().position(newPos, false).onComplete(MakeInteractive));
			_rigidbody.isKinematic = false;
			yield return new WaitForSeconds(2f);
			// Intro First Post
			MenuManager.inst.ShowPosts();

		}
		else
		{
			// Reopen doors and spawn player
			MenuManager.inst.OpenDoor(false);
			Vector3 pos = GM.inst.cachedPlayerSpawnPos;

			if (UIOnlineServerListV3.inst.isOpen)
				pos = GM.inst.cachedPlayerSpawnPosOnline;

			if (!GM.inst.firstMenuSpawn)
			{
				if (!NM.inst.isOnlineGame)
					pos.x += rpgCharacter.index;
				else
				{
					int _index = 0;

					// _index counts players with a lower Photon ID, so each client shifts by its
					// rank. For example, with IDs 1, 3 and 7, the player with ID 7 gets +2 on x.
					for (int p = 0; p < PhotonNetwork.playerList.Length; p++)
					{
						if (PhotonNetwork.playerList[p].ID != PhotonNetwork.player.ID && PhotonNetwork.player.ID > PhotonNetwork.playerList[p].ID)
							_index++;
					}

					pos.x += _index; // Spawn based on player number
				}
			}

			SoundManager.inst.Play_Spawn(_transform.position);

			Instantiate(MenuManager.inst.reSpawnEffect, pos, Quaternion.identity);
			StartCoroutine(ShowMageHandEffects());
			_transform.position = pos;
			_rigidbody.isKinematic = false;

			isReady = true;
			actualMoveSpeed = minMoveSpeed;

			yield return new WaitForSeconds(0.2f);

			MenuManager.inst.ShowPosts();
		}
	}

	private void MakeInteractive(AbstractGoTween tween)
	{
		// Class based spawn gestures
		if (rpgCharacter.charClass == Classes.Fighter)
		{
			_animator.CrossFade(anim_wave, .5f);
			StartCoroutine(PlayClipPaused(MenuManager.inst.startSoundsFighter[(int)rpgCharacter.charGender]));
		}
		else if (rpgCharacter.charClass == Classes.FireLord)
		{
			_animator.CrossFade(anim_fireLordGesture, .5f);
			StartCoroutine(PlayClipPaused(MenuManager.inst.startSoundsFirelord));
		}
		else if (rpgCharacter.charClass == Classes.IceWizard)
		{
			_animator.CrossFade(anim_iceWizardGesture, .5f);
			StartCoroutine(PlayClipPaused(MenuManager.inst.startSoundsIcewizard));
		}
		else if (rpgCharacter.charClass == Classes.Rogue)
		{
			_animator.CrossFade(anim_rogueGesture, .5f);
			StartCoroutine(PlayClipPaused(MenuManager.inst.startSoundsRogue[(int)rpgCharacter.charGender]));
		}
		_animator.SetBool(animState_Walking, false);
		StartCoroutine(PauseBeforeWave());
	}

	private IEnumerator PlayClipPaused(AudioClip clip)
	{
		yield return new WaitForSeconds(.5f);
		SoundManager.inst.PlayProximityClipAtPos(clip, _transform.position, 1f, 1f);
	}

	// Send message down to weapons
	public void OnWeaponSecondaryAttack()
	{
		if (visibleRightWeapon != null)
		{
			visibleRightWeapon.OnWeaponSecondaryAttack();
		}
	}

	#region Visual Handling
	public void ActivateMineHandVisual()
	{
		if (rpgCharacter.charClass == Classes.Rogue)
		{
			if (rogueHandVisualType == RogueHandVisualType.ElectricMine)
				electicMineInHand.SetActive(true);
			else if (rogueHandVisualType == RogueHandVisualType.FocusShard)
				focusShardInHand.SetActive(true);
		}
		else
			fireBoltInHand.SetActive(true);
	}

	public void TurnOnMageEffects()
	{
		StartCoroutine(ShowMageHandEffects());
	}

	private IEnumerator ShowMageHandEffects()
	{
		// With lightRampOn the lights start at 0 and fade in. Otherwise they start at full
		// intensity.
		for (int i = 0; i < handLights.Length; i++)
		{
			if (lightRampOn)
				handLights[i].intensity = 0;
			else
				handLights[i].intensity = lightMaxIntensity;

			handLights[i].enabled = true;
		}

		// Play emitters
		for (int i = 0; i < handEmitters.Length; i++)
		{
			// Only play for main weapon hands at game before any interaction
			if (i == 0 && GM.inst.state != GameState.Menu)
			{
				// Only play on main hand when there is no weapon or a two hander
				if (currentRightWeapon == null || currentRightWeapon.isTwoHanded)
					handEmitters[i].Play();
			}
			else // Always play spell hands
				handEmitters[i].Play();
		}



		if (lightRampOn)
		{
			// Only handLights[0] is checked, and all lights change by the same step, so they ramp
			// together. A ramp needs at least one light.
			while (handLights[0].intensity < lightMaxIntensity)
			{
				for (int i = 0; i < handLights.Length; i++)
				{
					handLights[i].intensity += Time.deltaTime * lightOnRampSpeed;
				}
				yield return null;
			}
		}


		if (lightRampOff)
		{
			while (handLights[0].intensity > 0)
			{
				for (int i = 0; i < handLights.Length; i++)
				{
					handLights[i].intensity -= Time.deltaTime * lightOffRampSpeed;
				}
				yield return null;
			}
		}
		else
		{
			// Without a ramp-off, intensity drops to 0 at once.
			for (int i = 0; i < handLights.Length; i++)
			{
				handLights[i].intensity = 0;
			}
		}

		for (int i = 0; i < handLights.Length; i++)
		{
			// Lights are disabled only after they have reached zero.
			handLights[i].enabled = false; // Reduce draw calls
		}
	}

	#endregion

	IEnumerator PauseBeforeWave()
	{
		// Waits 1.5 seconds after the gesture before returning to idle.
		yield return new WaitForSeconds(1.5f);
		_animator.CrossFade(anim_Idle, .15f);
		yield return new WaitForSeconds(.15f);
		// The player gets control only after the gesture and the crossfade to idle.
		isReady = true;

		actualMoveSpeed = minMoveSpeed;
	}
}
