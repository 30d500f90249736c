/*
 * Rebuilds a networked character's visible equipment and body customisation from the character's
 * equipped items and saved appearance data. UpdateWeaponVisuals is the main entry point: it
 * publishes an equipment string for other clients, rebuilds only the slots listed in
 * rpgCharacter.dirtySlots (or all of them when forced), chooses the combat type and animator
 * controller, then calls UpdateHiddenItems and UpdateWorkingStats before clearing the dirty set.
 * AssignSkinMesh moves armour meshes onto this character's skeleton by bone name.
 * UpdateCustomisation applies skin, head and hair materials and meshes, and sends the choices to
 * other players as player custom properties.
 */
using System.Collections;
using UnityEngine;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class CharController : MonoBehaviour
{
	/// <summary>
	/// Each dirty-slot section destroys the old visual, spawns a new one from the item and parents
	/// it under a bone root with zeroed local transform. Pass force to rebuild every slot whatever
	/// dirtySlots holds. The dirty set is cleared only at the very end, so a second call with no
	/// new changes rebuilds nothing except what force or fireSwordActive triggers.
	/// </summary>
	public void UpdateWeaponVisuals( bool force = false )
	{
		bool twoHanded = false;

		// Only the owning client publishes its equipment, and only when online; remote copies
		// receive it through the "LOOT" property.
		if (_pview.isMine && !PhotonNetwork.offlineMode)
		{
			var charstring = new string[rpgCharacter.equippedItems.Count];
			Item currItem = null;
			// One entry per equipped-item slot, joined with "|". Empty slots stay null, and
			// string.Join writes them as empty text. For example, visuals "A", empty and "B"
			// (hidden) give "A0||B1".
			for (var i = 0; i < charstring.Length; i++)
			{
				currItem = rpgCharacter.equippedItems[i];
				if (currItem != null)
				{
					if(currItem.equipmentSlot == EquipmentSlot.RightHand || currItem.equipmentSlot == EquipmentSlot.RightHandAlt )
					{
						// && binds tighter than ||, so this reads as (primary and RightHand) or
						// (alternate and RightHandAlt): only the active right-hand slot sends its
						// visual name.
						if(rpgCharacter.primaryWeapon && currItem.equipmentSlot == EquipmentSlot.RightHand || !rpgCharacter.primaryWeapon && currItem.equipmentSlot == EquipmentSlot.RightHandAlt )
							charstring[i] = currItem.itemVisual;
					}
					else
						charstring[i] = currItem.itemVisual;

					// Appends 1 if the slot is hidden, otherwise 0. An inactive right-hand slot
					// still has a null visual here, so string.Format writes only the digit, for
					// example "0".
					charstring[i] = string.Format( "{0}{1}", charstring[i], rpgCharacter.IsHidden( currItem.equipmentSlot ) ? 1 : 0 );
				}
			}
			var charstr = string.Join( "|", charstring );
			var loot = new ExitGames.Client.Photon.Hashtable();
			loot.Add( "LOOT", charstr );
			_pview.owner.SetCustomProperties( loot );
		}

		StopFlash();

		// The fire-sword state forces a right-hand rebuild every call, so its special visual is
		// applied or removed straight away.
		if( rpgCharacter.dirtySlots.Contains( EquipmentSlot.RightHand ) || rpgCharacter.dirtySlots.Contains( EquipmentSlot.RightHandAlt ) || force || fireSwordActive)
		{
			Item item = rpgCharacter.GetEquippedItem( EquipmentSlot.RightHand );
			currentRightWeaponPri = (Weapon)item;

			item = rpgCharacter.GetEquippedItem( EquipmentSlot.RightHandAlt );
			currentRightWeaponAlt = (Weapon)item;

			// Clean old
			if( visibleRightWeapon != null && visibleRightWeapon.gameObject != null )
			{
				// A dual-wield off-hand copy is moved under the left root, so destroying the right
				// weapon would not remove it; it has to be destroyed separately.
				if( visibleRightWeapon.oppositeObject != null )
				{
					Object.Destroy( visibleRightWeapon.oppositeObject.gameObject );
				}
				Object.Destroy( visibleRightWeapon.gameObject );
			}

			// Create new
			if( currentRightWeapon != null )
			{
				rightWeaponRoot.gameObject.SetActive( true );
				// While the fire sword is active, a named override visual replaces the weapon's
				// own model.
				ItemVisual iv = currentRightWeapon.CreateWorldItemVisual( rightWeaponRoot.position, fireSwordActive ? "SwordFireLord" : null );
				Transform trans = iv.transform;
				trans.parent = rightWeaponRoot;
				trans.localPosition = iv.overridePosition ? iv.positionOverride : Vector3.zero;
				trans.localEulerAngles = iv.overrideRotation ? iv.rotationOverride : Vector3.zero;

				// Switches the spawned visual to its player-side child and turns off the
				// enemy-side child.
				if( iv.playerNull != null )
				{
					iv.playerNull.SetActive( true );
					iv.enemyNull.SetActive( false );
				}

				// Visuals that have no hand-authored colliders get a generated trigger box, scaled
				// up from the visual's bounds. For example, axe bounds of (0.2, 0.2, 1.0) give
				// (0.23, 0.23, 1.25).
				if( iv.overrideColliders.Length == 0 )
				{
					BoxCollider boxCol = iv.gameObject.AddComponent<BoxCollider>();
					if( currentRightWeapon.itemType == ItemType.Axe )
					{
						boxCol.size = new Vector3( iv.colliderBoundsSize.x * 1.15f, iv.colliderBoundsSize.y * 1.15f, iv.colliderBoundsSize.z * 1.25f );
					}
					else if( currentRightWeapon.itemType == ItemType.Sword )
					{
						boxCol.size = new Vector3( iv.colliderBoundsSize.x * 1.15f, iv.colliderBoundsSize.y * 1.15f, iv.colliderBoundsSize.z * 1.2f );
					}
					else
					{
						boxCol.size = iv.colliderBoundsSize * 1.15f;
					}

					boxCol.center = iv.colliderBoundsCenter;
					boxCol.isTrigger = true;
					boxCol.gameObject.layer = cachedPlayerWeaponLayer;
					// The hit box starts disabled, so the weapon registers nothing until something
					// turns it on.
					boxCol.enabled = false;
					boxCol.gameObject.tag = "PlayerWeapon";
				}

				visibleRightWeapon = iv;

				// Dual-wield enable second weapon
				if( currentRightWeapon.itemType == ItemType.Daggers || currentRightWeapon.itemType == ItemType.ShortSwords || currentRightWeapon.itemType == ItemType.Shuriken )
				{
					// Paired weapons keep their second half in oppositeObject; it is moved under
					// the left-hand root with zeroed local transform.
					visibleRightWeapon.pickupNull.SetActive( false );

					Transform otherTrans = visibleRightWeapon.oppositeObject.transform;
					otherTrans.parent = leftWeaponRoot;
					otherTrans.localPosition = Vector3.zero;
					otherTrans.localEulerAngles = Vector3.zero;

				}
			}
		}

		if( rpgCharacter.dirtySlots.Contains( EquipmentSlot.LeftHand ) || force )
		{
			currentLeftWeapon = (Weapon)rpgCharacter.GetEquippedItem( EquipmentSlot.LeftHand );

			// Clean old
			if( visibleLeftWeapon != null )
			{
				Object.Destroy( visibleLeftWeapon.gameObject );
			}

			// Create new
			if( currentLeftWeapon != null )
			{
				leftWeaponRoot.gameObject.SetActive( true );
				ItemVisual iv = currentLeftWeapon.CreateWorldItemVisual( leftWeaponRoot.position, null);
				Transform trans = iv.transform;

				// Tomes go to the tome root when one exists, and shields go to the left weapon
				// root. Any other type keeps whatever parent the visual was created with, and only
				// its local transform is zeroed.
				if( currentLeftWeapon.itemType == ItemType.Tome && leftTomeRoot != null )
				{
					trans.parent = leftTomeRoot;
				}
				else if( currentLeftWeapon.itemType == ItemType.Shield )
				{
					trans.parent = leftWeaponRoot;
				}
				trans.localPosition = Vector3.zero;
				trans.localEulerAngles = Vector3.zero;

				if( iv.playerNull != null )
				{
					iv.playerNull.SetActive( true );
					iv.enemyNull.SetActive( false );
				}
				
				visibleLeftWeapon = iv;
			}
		}

		if( rpgCharacter.dirtySlots.Contains( EquipmentSlot.Helmet ) || force )
		{
			var item = rpgCharacter.GetEquippedItem( EquipmentSlot.Helmet );
			if(visibleHelmet != null)
			{
				Object.Destroy( visibleHelmet.gameObject );
				visibleHelmet = null;
			}
			if( item != null )
			{
                // The spawn position is irrelevant, because the helmet is immediately parented to
                // the head mesh with local scale, position and rotation reset. UpdateCustomisation
                // later applies per-head helmet offset and scale.
                ItemVisual iv = item.CreateWorldItemVisual( leftWeaponRoot.position, null );
                Transform trans = iv.transform;

                trans.parent = currentHeadM.transform;
                trans.localScale = Vector3.one;
                trans.localPosition = Vector3.zero;
                trans.localEulerAngles = Vector3.zero;

                if( iv.playerNull != null )
                {
                    iv.playerNull.SetActive( true );
                    iv.enemyNull.SetActive( false );
                }

                visibleHelmet = iv;
            }
		}

		if( rpgCharacter.dirtySlots.Contains( EquipmentSlot.Chest ) || force )
		{
			// The old chest visuals are removed only when a new chest item exists.
			var item = rpgCharacter.GetEquippedItem( EquipmentSlot.Chest );
			if( item != null )
			{
				if( visibleChestPiece != null )
				{
					Destroy (visibleChestPiece.gameObject);
				}
				if( visibleHips != null )
				{
					Destroy (visibleHips);
				}
				if( visibleMid != null )
				{
					Destroy (visibleMid);
				}
				
				// The chest renderer is cleared first. UpdateHiddenItems treats a non-null
				// chestRenderer.sharedMesh as "chest uses the skinned path" and a null one as
				// "chest uses spawned pieces".
				chestRenderer.sharedMesh = null;
				chestRenderer.enabled = false;
				
				ItemVisual iv = item.CreateWorldItemVisual( chestRoot.position, null );
				// If the item has a skinned mesh for this class and gender, it is skinned onto the
				// body. Otherwise the spawned prefab is attached to the chest root, with optional
				// separate hips and mid pieces.
				var sk = iv.GetSkinnedMesh( rpgCharacter.charClass, rpgCharacter.charGender );
                if(sk == null)
                {
                    var trans = iv.transform;
                    trans.parent = chestRoot;
                    trans.localPosition = Vector3.zero;
                    trans.localEulerAngles = Vector3.zero;
					
                    if(iv.playerNull != null)
                    {
                        iv.playerNull.SetActive(true);
                        iv.enemyNull.SetActive(false);
                    }
					
                    visibleChestPiece = iv;

                    if(iv.hipsObject != null)
                    {
                        iv.hipsObject.transform.parent = hipsRoot;
                        iv.hipsObject.transform.localPosition = Vector3.zero;
                        iv.hipsObject.transform.localEulerAngles = Vector3.zero;
						
                        iv.hipsObject.SetActive(true);
						
                        visibleHips = iv.hipsObject;
                    }
                    if(iv.midObject != null)
                    {
                        iv.midObject.transform.parent = midRoot;
                        iv.midObject.transform.localPosition = Vector3.zero;
                        iv.midObject.transform.localEulerAngles = Vector3.zero;
						
                        iv.midObject.SetActive(true);
						
                        visibleMid = iv.midObject;
                    }
                }
                else
                {
                    AssignSkinMesh(chestRenderer, sk, iv.replacementMaterial);
                    chestRenderer.enabled = true;
					
                    // Only the mesh and material were needed, so the spawned instance is
                    // discarded.
                    Object.Destroy(iv.gameObject);
                }
            }
		}

		if( rpgCharacter.dirtySlots.Contains( EquipmentSlot.Shoulders ) || force )
		{
			var item = rpgCharacter.GetEquippedItem( EquipmentSlot.Shoulders );
			if( visibleLeftShoulder != null )
			{
				Destroy( visibleLeftShoulder.gameObject );
				visibleLeftShoulder = null;
			}
			if( visibleRightShoulder != null )
			{
				Destroy( visibleRightShoulder );
				visibleRightShoulder = null;
			}
			if( item != null )
			{
				// The shoulder visual goes on the left root; its oppositeObject, if any, becomes
				// the right shoulder.
				ItemVisual iv = item.CreateWorldItemVisual( leftShoulderRoot.position, null );
				Transform trans = iv.transform;
				trans.parent = leftShoulderRoot;
				trans.localPosition = Vector3.zero;
				trans.localEulerAngles = Vector3.zero;
		
				visibleLeftShoulder = iv;

				// Left shoulder attaches double shoulder pieces for some reason
				if( iv.oppositeObject != null )
				{
					var go = iv.oppositeObject;
					go.transform.parent = rightShoulderRoot;
					go.transform.localPosition = Vector3.zero;
					go.transform.localEulerAngles = Vector3.zero;
					
					go.SetActive( true );
					
					visibleRightShoulder = go.gameObject;
				}
			}
		}
		
		// These stay null unless their slot is dirty or force is set, so the block below only
		// reskins gloves or boots that changed.
		Item gloves = null;
		Item boots = null;
		
		if( rpgCharacter.dirtySlots.Contains( EquipmentSlot.Gloves ) || force )
		{
			gloves = rpgCharacter.GetEquippedItem( EquipmentSlot.Gloves );
		}
		
		if( rpgCharacter.dirtySlots.Contains( EquipmentSlot.Boots ) || force )
		{
			boots = rpgCharacter.GetEquippedItem( EquipmentSlot.Boots );
		}

		if( sleevesRenderer != null )
		{
			// A first guess that shows sleeves only without gloves; UpdateHiddenItems later
			// refines it using the gloves-hidden flag.
			sleevesRenderer.enabled = !rpgCharacter.HasEquippedItem( EquipmentSlot.Gloves );
		}
		
		if( gloves != null || boots != null )
		{
			if( gloves != null )
			{
				// Gloves and boots use the shared visual lookup rather than spawning an instance,
				// because only the skinned mesh and material are copied.
				ItemVisual giv = Item.GetItemVisual( gloves.itemVisual );
				if( giv != null )
				{
					AssignSkinMesh( glovesRenderer, giv.GetSkinnedMesh( rpgCharacter.charClass, rpgCharacter.charGender ), giv.replacementMaterial );
				}
			}
			
			if( boots != null )
			{
				ItemVisual biv = Item.GetItemVisual( boots.itemVisual );
				if( biv != null )
				{
					AssignSkinMesh( bootRenderer, biv.GetSkinnedMesh( rpgCharacter.charClass, rpgCharacter.charGender ), biv.replacementMaterial );
				}
			}
		}

		// The timed-item references are reset on every call, not just when that slot is dirty, so
		// unequipping clears them. Only the reference matching the item type is set.
		Item timedItem = rpgCharacter.GetEquippedItem( EquipmentSlot.TimedItem );
		currentTimedItem = null;
		currentDragonRing = null;
		currentBooster = null;
		if (timedItem != null) 
		{
			currentTimedItem = timedItem.GetTimedItem();
			if( timedItem.itemType == ItemType.DragonRing )
				currentDragonRing = timedItem.GetDragonRing();
			else if(timedItem.itemType == ItemType.Booster)
				currentBooster = timedItem.GetBooster();
		}

		if( _animator != null && currentRightWeapon != null )
		{
			_animator.SetInteger( "WeaponType", (int) currentRightWeapon.itemType );
		}
		// A ranged weapon selects ranged combat and hides the off-hand visual, unless the fire
		// sword is active. A bow is moved to the left-hand root.
		if( currentRightWeapon != null && currentRightWeapon.isRanged && !fireSwordActive)
		{
			combatType = CombatType.Ranged;

			if( visibleLeftWeapon != null )
			{
				visibleLeftWeapon.gameObject.SetActive( false );
			}

			if( currentRightWeapon.itemType == ItemType.Bow )
			{
				visibleRightWeapon.transform.parent = leftWeaponRoot;
				visibleRightWeapon.transform.localPosition = Vector3.zero;
				visibleRightWeapon.transform.localEulerAngles = Vector3.zero;
			}
		}
		else
		{
			combatType = CombatType.Melee;
		}
		
		// Sets whether you bow or drag sword or axe on ground
		if( currentRightWeapon != null && currentRightWeapon.isTwoHanded )
		{
			twoHanded = true;
		}
		else
		{
			twoHanded = false;
		}
		
		// The current state hash and normalized time are captured before any controller swap, so
		// the new controller can resume the same state at the same point.
		int hash = _animator.GetCurrentAnimatorStateInfo( 0 ).fullPathHash;
		float norm = _animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime;
		
		RuntimeAnimatorController targetAnimSet = null;
		
		if( currentRightWeapon != null )
		{
			// Picks the animation set whose override type matches the weapon type. Find returns
			// null when none matches, which falls through to the default set below.
			currentAnimationSet = combatAnimationSets.Find( ( p ) => p.overrideType == currentRightWeapon.itemType );
		}
		else
		{
			currentAnimationSet = null;
		}

		if( fireSwordActive)
		{
			// The fire sword always uses the sword set and counts as one-handed, whatever weapon
			// is equipped.
			currentAnimationSet = combatAnimationSets.Find( ( p ) => p.overrideType == ItemType.Sword );
			twoHanded = false;
		}

		// Assigns correct animations to anim controller
		if (GM.inst.state == GameState.Menu) {
			targetAnimSet = noWeaponAnimationSet;
		} else if (currentAnimationSet != null) {
			targetAnimSet = currentAnimationSet.controller;
		} else {
			currentAnimationSet = defaultCombatAnimationSet;
			targetAnimSet = currentAnimationSet.controller;
		}

		// The controller is replaced only when it actually changes, so the running animation is
		// not restarted needlessly. A null target leaves the current controller in place.
		if( _animator.runtimeAnimatorController != targetAnimSet && targetAnimSet != null )
		{
			// Fix for animation already in "wave"
			if (hash == anim_wave) 
			{
				// Resuming the wave state on the new controller is avoided; idle is played
				// instead, at the same normalized time.
				hash = anim_Idle;
			}

			_animator.runtimeAnimatorController = targetAnimSet;
			_animator.Play( hash, -1, norm );
		}
		
		// Two-handed weapons hide the off-hand visual. Otherwise it is shown, whatever state it
		// was left in earlier in this call.
		if( visibleLeftWeapon != null )
		{
			if( twoHanded )
			{
				visibleLeftWeapon.gameObject.SetActive( false );
			}
			else 
			{
				visibleLeftWeapon.gameObject.SetActive( true );
			}
		}

        UpdateHiddenItems();

		if(rpgCharacter.charClass == Classes.FireLord || rpgCharacter.charClass == Classes.IceWizard)
		{
			if(GM.inst.state != GameState.Menu)
			{
				// For these two classes outside the menu, the first hand emitter plays only while
				// two-handed.
				if(!twoHanded)
				{
					handEmitters[0].Stop();
				}
				else
				{
					handEmitters[0].Play();
				}
			}
		}

		UpdateAnimator (false);
		
		if( _pview.isMine )
		{
			// Stats are recomputed only for the locally owned character.
			UpdateWorkingStats();
		}
		
		CacheMaterials();
		// Clearing here marks every slot as up to date for the next call.
		rpgCharacter.dirtySlots.Clear();
	}

	/// <summary>
	/// Applies each slot's hidden flag to whatever UpdateWeaponVisuals built, and toggles body
	/// parts such as hair and sleeves that the gear would cover.
	/// </summary>
	public void UpdateHiddenItems()
	{
		// With no helmet the hair always shows. With a helmet, the hair shows only when the helmet
		// is hidden.
		if( visibleHelmet == null )
			currentHairR.enabled = true;
		else
		{
			bool helmetHidden = rpgCharacter.IsHidden( EquipmentSlot.Helmet );

			visibleHelmet.gameObject.SetActive( !helmetHidden );
			currentHairR.enabled = helmetHidden;
		}

		if( visibleLeftShoulder != null )
		{
			bool shouldHidden = rpgCharacter.IsHidden( EquipmentSlot.Shoulders );
			
			visibleLeftShoulder.gameObject.SetActive( !shouldHidden );
			if( visibleRightShoulder != null )
			{
				visibleRightShoulder.gameObject.SetActive( !shouldHidden );
			}
		}

		if( rpgCharacter.HasEquippedItem( EquipmentSlot.Chest ) )
		{
			bool chestHidden = rpgCharacter.IsHidden( EquipmentSlot.Chest );

            // The mesh check tells which chest path was used: a skinned chest toggles the
            // renderer, a spawned chest toggles its prefab pieces.
            if(chestRenderer.sharedMesh != null)
            {
                chestRenderer.enabled = !chestHidden;
            }
            else
            {
                if(visibleChestPiece != null) visibleChestPiece.gameObject.SetActive( !chestHidden );
                if(visibleHips != null) visibleHips.SetActive(!chestHidden);
                if(visibleMid != null) visibleMid.SetActive(!chestHidden);
            }
		}

		if( rpgCharacter.HasEquippedItem( EquipmentSlot.Gloves ) )
		{
			bool glovesHidden = rpgCharacter.IsHidden( EquipmentSlot.Gloves );
			
			// Sleeves show exactly when the gloves renderer does not, or always when no gloves are
			// equipped.
			glovesRenderer.enabled = !glovesHidden;
			if( sleevesRenderer != null )
			{
				sleevesRenderer.enabled = glovesHidden;
			}
		}
		else
		{
			if( sleevesRenderer != null )
			{
				sleevesRenderer.enabled = true;
			}
		}
		
		if( rpgCharacter.HasEquippedItem( EquipmentSlot.Boots ) )
		{
			bool bootsHidden = rpgCharacter.IsHidden( EquipmentSlot.Boots );
			
			bootRenderer.enabled = !bootsHidden;
		}
	}

	/// <summary>
	/// Builds a bone array for the source mesh by looking up each source bone's name in this
	/// character's boneDictionary, so armour authored on another skeleton deforms with this one.
	/// Legacy "Pelvis" bones are mapped to "Hips" with a warning. An unmapped name logs an error
	/// and leaves that entry null.
	/// </summary>
	private void AssignSkinMesh( SkinnedMeshRenderer targetRenderer, SkinnedMeshRenderer sourceRenderer, Material newMaterial )
	{
		var newBones = new Transform[sourceRenderer.bones.Length];
		for( var i = 0; i < sourceRenderer.bones.Length; i++ )
		{
			string boneName = sourceRenderer.bones[i].gameObject.name;
			if(boneName == "Pelvis")
			{
				boneName = "Hips";
				Debug.LogWarning("Object is using old bones: "+sourceRenderer.transform.root.gameObject.name);
			}

			if( boneDictionary.ContainsKey( boneName ) )
			{
				newBones[i] = boneDictionary[boneName];
			}
			else
			{
				Debug.LogError( "COULD NOT MAP BONE " + boneName );
			}
		}

		targetRenderer.sharedMesh = sourceRenderer.sharedMesh;
		if( newMaterial != null )
		{
			// Assigning through material gives this renderer its own material instance; a null
			// material keeps the current one.
			targetRenderer.material = newMaterial;
		}
		targetRenderer.bones = newBones;
	}
	
	
	
	// Update character cached working stats
	public void UpdateWorkingStats()
	{
		// The health fraction is taken before totals are recomputed, so a max-health change keeps
		// the same proportion. For example, 50 of 100 becoming a 120 total leaves Health at 60.
		float currentHealthRatio = Health / startHealth;
		rpgCharacter.UpdateWorkingStats();
		
		// While beserking, the current actualMaxMoveSpeed is left untouched rather than recomputed
		// from the multiplier.
		if(!beserking)
		{
			actualMaxMoveSpeed = maxMoveSpeed * rpgCharacter.moveMultiplier;
		}
		classMoveMultiplier = ItemProgressManager.inst.GetSpeedClassModifier( rpgCharacter.charClass );
		
		//Health Cache Stuff
		startHealth = (float)rpgCharacter.GetTotalHealth( this );
		Health = startHealth * currentHealthRatio;
		maxStaminaAmount = rpgCharacter.GetMaxStamina( this );
		
		//Set damage to base stats 
		rpgCharacter.characterAdditionalDamage = 0;
		rpgCharacter.characterAdditionalDamage += rpgCharacter.workingStats.Get( StatType.Strength ) * 0.25f;
		if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveDamage))
		{
			rpgCharacter.characterAdditionalDamage += rpgCharacter.activeModifiers[ModifierType.ActiveDamage].mFlt;
		}
		
		// Mitigation is item protection scaled by TURTLE_DAMAGE_MODIFIER plus a quarter of
		// Defense.
		rpgCharacter.damageMitigation = rpgCharacter.itemProtection * TURTLE_DAMAGE_MODIFIER + rpgCharacter.workingStats.Get( StatType.Defense ) * 0.25f;
	}

	/// <summary>
	/// Applies skin, head and hair from their ids in CustomisationManager, then sends the result.
	/// The skin-tone colour is always sent. Serialised skin, head and hair entries are added only
	/// online and only for ids that resolve to an item.
	/// </summary>
	public void UpdateCustomisation()
	{
		var item = CustomisationManager.inst.GetItem (rpgCharacter._skinid);
        var loot = new ExitGames.Client.Photon.Hashtable();
        loot.Add("_colorR", rpgCharacter.skinToneR);
        loot.Add("_colorG", rpgCharacter.skinToneG);
        loot.Add("_colorB", rpgCharacter.skinToneB);

        if ( item != null )
        {
			// Tone-adjustable skins use the skin-tone shader with the character's colour and the
			// item's mask. Otherwise the shader comes from defaultShaders, indexed by the item's
			// shader enum. The sleeves mirror the body when present.
			if( item.canAdjustTone )
			{
				visualBody.material.shader = CustomisationManager.inst.skinToneShader;
				visualBody.material.mainTexture = item.texture;
				visualBody.material.color = item.defaultColor;
				if( visualBody.material.HasProperty( "_SkinColor" ) )
				{
					visualBody.material.SetColor( "_SkinColor", rpgCharacter.skinTone );
				}

                if (visualBody.material.HasProperty("_AlphaMask"))
                {
                    visualBody.material.SetTexture( "_AlphaMask", item.skinMask );
                }

                if ( sleevesRenderer != null )
                {
					sleevesRenderer.material.shader = CustomisationManager.inst.skinToneShader;
					sleevesRenderer.material.mainTexture = item.texture;
					sleevesRenderer.material.color = item.defaultColor;
                    if (sleevesRenderer.material.HasProperty("_SkinColor"))
                    {
                        sleevesRenderer.material.SetColor("_SkinColor", rpgCharacter.skinTone);
                    }
                }
                
			}
			else
			{
				visualBody.material.shader = CustomisationManager.inst.defaultShaders[(int)item.defaultShader];
				visualBody.material.mainTexture = item.texture;
				visualBody.material.color = item.defaultColor;
                
				// Self-illuminated shaders reuse the main texture as the illumination map.
				if( item.defaultShader == CustomShader.SelfIllum )
				{
					visualBody.material.SetTexture( "_Illum", item.texture );
				}

                if ( sleevesRenderer != null )
                {
                	sleevesRenderer.material.shader = CustomisationManager.inst.defaultShaders[(int)item.defaultShader];
                	sleevesRenderer.material.mainTexture = item.texture;
                	sleevesRenderer.material.color = item.defaultColor;

                    if (item.defaultShader == CustomShader.SelfIllum)
                    {
                        sleevesRenderer.material.SetTexture("_Illum", item.texture);
                    }
                }
			}

            if(!PhotonNetwork.offlineMode)loot.Add("_skin", CustomisationManager.inst.GetSerialisedItem(item));
		}

		item = CustomisationManager.inst.GetItem ( rpgCharacter._headid );
		if (item != null)
		{
            // Saved per-item adjustments take priority; without them, details are built from the
            // item's defaults.
            var details = rpgCharacter.LoadCustomDetails(item.id);
            if(details == null)
            {
                details = new SerialisedItemDetails();
                details.SerialiseFrom(item);
            }

            if (item.canAdjustTone)
            {
                currentHeadR.material.shader = CustomisationManager.inst.skinToneShader;
                currentHeadR.material.mainTexture = item.texture;
                currentHeadR.material.color = item.defaultColor;
                if (currentHeadR.material.HasProperty("_SkinColor"))
                {
                    currentHeadR.material.SetColor("_SkinColor", rpgCharacter.skinTone);
                }
                // A mask index of 0 or less applies no mask, leaving any existing _AlphaMask in
                // place. The non-tone branch below clears it to null.
                if(item.hMask > 0 && currentHeadR.material.HasProperty( "_AlphaMask" ) )
				{
					currentHeadR.material.SetTexture( "_AlphaMask", CustomisationManager.inst.headMasks[item.hMask] );
				}
            }
            else
            {
                currentHeadR.material.shader = CustomisationManager.inst.defaultShaders[(int)item.defaultShader];
                currentHeadR.material.mainTexture = item.texture;
                currentHeadR.material.color = item.defaultColor;
                if( currentHeadR.material.HasProperty( "_AlphaMask" ) )
				{
					currentHeadR.material.SetTexture( "_AlphaMask", null );
				}

                if (item.defaultShader == CustomShader.SelfIllum )
                {
                    currentHeadR.material.SetTexture( "_Illum", item.texture );
                }
            }
            currentHeadM.mesh = item.mesh;

            // The offset is scaled by 0.15 and added to a 2.54 base scale. For example, offset 1
            // and scale 0 give height 0.15 and uniform scale 2.54.
            currentHeadM.transform.localPosition = new Vector3(0, details.offset * 0.15f , 0);
            currentHeadM.transform.localScale = new Vector3(details.scale + 2.54f, details.scale + 2.54f, details.scale + 2.54f);

            if(visibleHelmet != null)
            {
                // Helmet scale is 1 plus scaleH, so a scaleH of 0 leaves the helmet at unit scale.
                visibleHelmet.transform.localPosition = new Vector3( 0, details.offsetH * 0.15f, 0 );
                visibleHelmet.transform.localScale = new Vector3( 1 + details.scaleH, 1 + details.scaleH, 1 + details.scaleH );
            }

            if(!PhotonNetwork.offlineMode)loot.Add("_head", CustomisationManager.inst.GetSerialisedItemXtra(item,details));
            
		}
		
		item = CustomisationManager.inst.GetItem ( rpgCharacter._hairid );
		if (item != null)
		{
            var details = rpgCharacter.LoadCustomDetails(item.id);
            if(details == null)
            {
                details = new SerialisedItemDetails();
                details.SerialiseFrom(item);
            }

			// Hair always uses its default shader and never takes the skin tone.
			currentHairR.material.shader = CustomisationManager.inst.defaultShaders[(int)item.defaultShader];
			currentHairR.material.mainTexture = item.texture;
			currentHairR.material.color = item.defaultColor;

			if( item.defaultShader == CustomShader.SelfIllum )
			{
				currentHairR.material.SetTexture( "_Illum", item.texture );
			}
			
			currentHairM.mesh = item.mesh;

			currentHairM.transform.localPosition = new Vector3(0, details.offset * 0.15f, 0);
			currentHairM.transform.localScale = new Vector3(details.scale + 2.54f, details.scale + 2.54f, details.scale + 2.54f);

			if(!PhotonNetwork.offlineMode)loot.Add("_hair", CustomisationManager.inst.GetSerialisedItemXtra(item,details));
		}
		
		item = null;
		
		//Send to other players here
		if( !PhotonNetwork.offlineMode )
		{
            // Logged as an error every time the properties are sent online.
            Debug.LogError("SETTING NETWORK VISUALS");
			PhotonNetwork.player.SetCustomProperties( loot );
		}
	}
}
