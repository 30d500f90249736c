/*
 * Handles the character's contact and combat reactions: it applies received appearance data,
 * flashes the body white on hits, takes damage from dragon, enemy weapon, particle and trap
 * contact, and deals melee damage to enemies. CacheMaterials fills the paired skinRenderers and
 * startSkinColors dictionaries, and the flash methods read them to tint renderers and restore
 * their colors. The register and deregister methods keep the nearbyHostiles and
 * nearbyInteractiveObjects lists and refresh the health and pickup UI, but only on the locally
 * owned view. TriggerDamage takes the base figure from GetDamageAmount, scales it, applies it to
 * the enemy, then grants magic charge and rolls at most one modifier effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public partial class CharController : MonoBehaviour
{
	/// <summary>
	/// Each of the four appearance keys is optional and handled on its own; the skin tone is set
	/// first so the skin and head blocks below push the new tone into _SkinColor.
	/// </summary>
	public void UpdateCustomisation_Clone(ExitGames.Client.Photon.Hashtable data) 
	{
		CustomisationItem br = null;
		// Only _colorR is checked, so a payload carrying it must also carry _colorG and _colorB as
		// boxed floats, or the unboxing casts throw.
		if(data.ContainsKey("_colorR") && rpgCharacter != null) 
		{
			rpgCharacter.skinToneR = (float)data["_colorR"];
			rpgCharacter.skinToneG = (float)data["_colorG"];
			rpgCharacter.skinToneB = (float)data["_colorB"];
		}
		
		if(data.ContainsKey("_skin")) 
		{
			br = CustomisationManager.inst.DesipherItemBytes((byte[])data["_skin"]);
			if (br != null)
			{
				// Tone-adjustable items use the shared skin-tone shader plus the character's tone;
				// other items pick a shader from defaultShaders by their CustomShader value.
				if (br.canAdjustTone)
				{
					visualBody.material.shader = CustomisationManager.inst.skinToneShader;
					visualBody.material.mainTexture = br.texture;
					visualBody.material.color = br.defaultColor;
					if(visualBody.material.HasProperty("_SkinColor"))
						visualBody.material.SetColor("_SkinColor", rpgCharacter.skinTone);

					if(visualBody.material.HasProperty("_AlphaMask"))
						visualBody.material.SetTexture("_AlphaMask", br.skinMask);

					// The sleeves renderer is optional and, when present, mirrors the body
					// material so arms match the torso.
					if(sleevesRenderer != null)
					{
						sleevesRenderer.material.shader = CustomisationManager.inst.skinToneShader;
						sleevesRenderer.material.mainTexture = br.texture;
						sleevesRenderer.material.color = br.defaultColor;

						if(sleevesRenderer.material.HasProperty("_SkinColor"))
							sleevesRenderer.material.SetColor("_SkinColor", rpgCharacter.skinTone);
					}
				}
				else 
				{
					visualBody.material.shader = CustomisationManager.inst.defaultShaders[(int)br.defaultShader];
					visualBody.material.mainTexture = br.texture;
					visualBody.material.color = br.defaultColor;
					if(br.defaultShader == CustomShader.SelfIllum)
						visualBody.material.SetTexture("_Illum" , br.texture);
					
					if(sleevesRenderer != null)
					{
						sleevesRenderer.material.shader = CustomisationManager.inst.defaultShaders[(int)br.defaultShader];
						sleevesRenderer.material.mainTexture = br.texture;
						sleevesRenderer.material.color = br.defaultColor;
						if(br.defaultShader == CustomShader.SelfIllum)
							sleevesRenderer.material.SetTexture("_Illum" , br.texture);
					}
				}
			}
		}
		
		if(data.ContainsKey("_head")) 
		{
			br = CustomisationManager.inst.DesipherItemBytes((byte[])data["_head"]);
			if(br != null) 
			{
				// Stored per-item tweaks take precedence; without them the details are built from
				// the item's own defaults.
				SerialisedItemDetails det = rpgCharacter.LoadCustomDetails(br.id);

				if(det == null)
				{
					det = new SerialisedItemDetails();
					det.SerialiseFrom(br);
				}
					
				if(br.canAdjustTone)
				{
					currentHeadR.material.shader = CustomisationManager.inst.skinToneShader;
					currentHeadR.material.mainTexture = br.texture;
					currentHeadR.material.color = br.defaultColor;

					if(currentHeadR.material.HasProperty("_SkinColor"))
						currentHeadR.material.SetColor("_SkinColor", rpgCharacter.skinTone);
					
					// An hMask of 0 leaves the current _AlphaMask texture as it was; a positive
					// value indexes headMasks.
					if(br.hMask > 0 && currentHeadR.material.HasProperty("_AlphaMask"))
						currentHeadR.material.SetTexture("_AlphaMask", CustomisationManager.inst.headMasks[br.hMask]);
				}
				else
				{
					currentHeadR.material.shader = CustomisationManager.inst.defaultShaders[(int)br.defaultShader];
					currentHeadR.material.mainTexture = br.texture;
					currentHeadR.material.color = br.defaultColor;

					// Clearing the mask stops a mask left by an earlier tone-adjustable head from
					// cutting into this one.
					if(currentHeadR.material.HasProperty("_AlphaMask"))
						currentHeadR.material.SetTexture("_AlphaMask", null);
					
					if(br.defaultShader == CustomShader.SelfIllum)
						currentHeadR.material.SetTexture("_Illum" , br.texture);
				}

				currentHeadM.mesh = br.mesh;
				// Offset is scaled by 0.15, so an offset of 2 lifts the head 0.3 units; a scale of
				// 0 gives a uniform scale of 2.54.
				currentHeadM.transform.localPosition = new Vector3(0f, det.offset * 0.15f, 0f);
				currentHeadM.transform.localScale = new Vector3(det.scale + 2.54f, det.scale + 2.54f, det.scale + 2.54f);

				if(visibleHelmet != null)
				{
					// The helmet uses its own offsetH and scaleH, with a base scale of 1, so a
					// scaleH of 0.1 gives 1.1.
					visibleHelmet.transform.localPosition = new Vector3(0f, det.offsetH * 0.15f, 0f);
					visibleHelmet.transform.localScale = new Vector3(1f + det.scaleH, 1f + det.scaleH, 1f + det.scaleH);
				}
			}
		}
		
		if(data.ContainsKey("_hair")) 
		{
			br = CustomisationManager.inst.DesipherItemBytes((byte[])data["_hair"]);
			if(br != null) 
			{
				SerialisedItemDetails det = rpgCharacter.LoadCustomDetails(br.id);
				
				if(det == null)
				{
					det = new SerialisedItemDetails();
					det.SerialiseFrom(br);
				}

				currentHairR.material.shader = CustomisationManager.inst.defaultShaders[(int)br.defaultShader];
				currentHairR.material.mainTexture = br.texture;
				currentHairR.material.color = br.defaultColor;
				if(br.defaultShader == CustomShader.SelfIllum)
					currentHairR.material.SetTexture("_Illum" , br.texture);
				currentHairM.mesh = br.mesh;
				currentHairM.transform.localPosition = new Vector3(0f, det.offset * 0.15f, 0f);
				currentHairM.transform.localScale = new Vector3(det.scale + 2.54f, det.scale + 2.54f, det.scale + 2.54f);
			}
		}
		br = null;
	}


	/// <summary>
	/// The flash plays locally at once and, in an online game, is sent to the other clients with
	/// the current Health.
	/// </summary>
	public void FlashUnit()
	{
		StartCoroutine(FlashUnitNow());
		if(NM.inst.isOnlineGame)
		{
			_pview.RPC("Network_FlashUnit", PhotonTargets.Others, true, Health);
		}
	}

	/// <summary>
	/// The flashing flag stops overlapping flashes; a second call while one is running ends at
	/// once.
	/// </summary>
	private IEnumerator FlashUnitNow()
	{
		if (flashing)
			yield break;

		flashing = true;

		foreach (var kp in skinRenderers)
		{
			if(kp.Key != null && kp.Key.enabled && kp.Key.material.HasProperty("_Color"))
				kp.Key.material.SetColor("_Color", Color.white);
		}

		// The white is held for 0.1 seconds.
		yield return new WaitForSeconds(0.1f);

		// If StopFlash ran during the wait it cleared the flag, so the fade back is skipped and
		// its restored colors stand.
		if(flashing)
		{
			foreach (var kp in skinRenderers)
			{
				if(kp.Key != null && kp.Key.enabled && kp.Key.material.HasProperty("_Color"))
					kp.Key.material.colorTo(0.2f, startSkinColors[kp.Key], "_Color");
			}
		}
		flashing = false;
	}

	/// <summary>
	/// Resets each enabled renderer's color to its cached start color right away.
	/// </summary>
	private void StopFlash()
	{
		flashing = false;
		foreach (var kp in skinRenderers)
		{
			if(kp.Key != null && kp.Key.enabled && kp.Key.material.HasProperty("_Color"))
			{
				Go.killAllTweensWithTarget(kp.Key.material);
				kp.Key.material.color = startSkinColors[kp.Key];
			}
		}
	}

	/// <summary>
	/// Both dictionaries are cleared and refilled together so their keys stay identical.
	/// </summary>
	public void CacheMaterials()
	{
		skinRenderers.Clear();
		startSkinColors.Clear();

		Renderer[] match = gameObject.GetComponentsInChildren<Renderer>();
		if(match.Length > 0)
		{
			Renderer nr = null;
			for (int i = 0; i < match.Length; i++)
			{
				nr = match[i];
				// Renderers named with Particles and materials without _Color are skipped. Reading
				// Renderer.material gives each renderer its own material instance, so tinting it
				// does not change other objects that share the asset.
				if (nr != null && !skinRenderers.ContainsKey(nr) && !nr.name.Contains("Particles") && nr.material.HasProperty("_Color"))
				{
					skinRenderers.Add(nr, nr.material);
					startSkinColors.Add(nr, nr.material.color);
				}
			}
		}
	}

	void OnTriggerEnter(Collider collision)
	{
		if (collision.gameObject.layer == cachedDragonLayer)
		{
			// Any dragon contact after the tick restarts the cooldown, even when neither attack
			// flag is set.
			if (Time.time > dragonDamageTick)
			{
				if (DragonController.inst.attackingTail)
				{
					if (DragonController.inst.attackType == DragonAttackType.TailWhip)
					{
						// The knockback follows the dragon's right axis, or its reverse when
						// rotationDirection is not 1, so the whip throws the character the way the
						// tail swings.
						Vector3 knockbackDirection = (DragonController.inst.rotationDirection == 1) 
							? DragonController.inst._transform.transform.right 
							: -DragonController.inst._transform.right;

						_rigidbody.WakeUp();
						_rigidbody.AddForce(knockbackDirection * 5f, ForceMode.Impulse);

						// A tail whip costs half of startHealth, so a 200 health character loses
						// 100.
						DamageCharacter(startHealth * 0.5f, null, 0, true, true, true);
					}
				}
				else if (DragonController.inst.attackingWing) 
				{
					// The character's position is flattened to the dragon's height first, so the
					// push away from the wing stays horizontal; a wing hit costs a quarter of
					// startHealth.
					KnockbackCharacter((VectorUtilities.FlattenY(_transform.position, DragonController.inst._transform.position.y) - DragonController.inst._transform.position).normalized, 3f);
					DamageCharacter(startHealth * 0.25f, null, 0, true, true, true);
				}
				dragonDamageTick = Time.time + dragonDamageCooldown;
			}
		}
		else if (collision.gameObject.CompareTag("EnemyWeapon"))
		{
			// Damage is passed to the EnemyController on the weapon's root object with this
			// character and a multiplier of 1.
			EnemyController e = collision.transform.root.GetComponent<EnemyController>();
			if (e != null)
			{
				e.TriggerDamage(this, 1f);
			}
		}
	}

	void OnParticleCollision(GameObject other)
	{
		// One shared timer throttles all particle sources, so dragon, enemy and trap particles are
		// limited together by minParticleDamageFrequency.
		if (particleDamageTick < Time.time)
		{
			if (other.layer == cachedDragonLayer)
			{
				float damp = startHealth * TURTLE_DAMAGE_MODIFIER;
				if(DragonController.inst != null)
				{
					// Without a dragon instance the damage is startHealth times
					// TURTLE_DAMAGE_MODIFIER alone.
					damp = startHealth * (TURTLE_DAMAGE_MODIFIER * DragonController.inst.GetParticleDamageMultiplier(rpgCharacter));
				}
				DamageCharacter(damp, null, 0, true, true, true);
			}
			else
			{
				EnemyController e = other.transform.root.GetComponent<EnemyController>();
				if (e != null)
				{
					e.TriggerDamage(this, 1f);
				}
				else
				{
					TrapDamageOverTime trapDOT = other.transform.root.GetComponent<TrapDamageOverTime>();
					// A trap effect is added only when no effect of that type is already active,
					// so trap damage over time does not stack; with startHealth 200 and a
					// damageAmount of 0.05 the effect carries 10.
					if(trapDOT != null && !HasEffect(trapDOT.effectType))
					{
						Effect trapEffect = new Effect(trapDOT.effectDuration, trapDOT.effectType, startHealth * trapDOT.damageAmount);
						AddEffect(trapEffect);
					}
				}
			}
			particleDamageTick = Time.time + minParticleDamageFrequency;
		}
	}

	void OnCollisionEnter(Collision c)
	{
		// Any physical collision ends a jump in progress.
		if(jumping)
		{
			FinishJump();
		}
		if(c.gameObject.CompareTag("Prop"))
		{
			blockSprint = Time.time + 0.2f; // Stops the player instantly halting their run on collision with certain objects
		}
	}

	public void RegisterNearbyEnemy(EnemyController enemy)
	{
		// Enemy tracking and the health display are handled only on the owning client.
		if (_pview.isMine)
		{
			if(!nearbyHostiles.Contains(enemy))
			{
				nearbyHostiles.Add(enemy);
				if (healthDisplay != null)
				{
					// The display is shown only while the player name is not shown, and only when
					// a new enemy is added.
					if(!isShowingPlayerName)
					{
						NGUITools.SetActive(healthDisplay.gameObject, true);
						healthDisplay.UpdateInfo();
					}
				}
			}
		}
	}

	public void DeregisterNearbyEnemy(EnemyController enemy)
	{
		if (_pview.isMine)
		{
			if(nearbyHostiles.Contains(enemy))
			{
				nearbyHostiles.Remove(enemy);
			}

			// Health is cast to float before dividing; at 60 of 100 the ratio 0.6 hides the bars,
			// while 50 of 100 keeps them shown.
			if(!inCombat && (Health / (float)startHealth) > 0.5f) // Hide health/mana bars when baddies are far away and health is above half
			{
				if (healthDisplay != null && !isShowingPlayerName)
				{
					NGUITools.SetActive(healthDisplay.gameObject, false);
				}
			}
		}
	}

	/// <summary>
	/// The early returns run in order: a teleporter the player cannot use, the overhead camera
	/// mode, then potion auto-pickup.
	/// </summary>
	public void RegisterNearbyItemPickup(InteractiveObject item)
	{
		if (_pview.isMine)
		{
			if(item != null)
			{
				if(item.linkedTeleporter != null)
				{
					if(!item.linkedTeleporter.canBeUsedByPlayer) // Check if the player can use the teleport first
					{
						return;
					}
				}
			}
			if(CameraManager.inst != null && CameraManager.inst.overHeadMode) // If the camera is in top down mode, stop overriding where the icons are with the pickup list at the top of screen
			{
				return;
			}
			if (item != null)
			{
				if (item.objectType == InteractiveObject.InteractiveObjectType.ManaPotion || item.objectType == InteractiveObject.InteractiveObjectType.HealthPotion)
				{
					if(rpgCharacter._user.s.autoPickupPotions)
					{
						// Below 10 vials the potion is picked up at once; at 10 or more it is
						// still not listed, because the return below runs either way.
						if(item.objectType == InteractiveObject.InteractiveObjectType.HealthPotion && rpgCharacter.healthVials < 10)
						{
							PickupHealthVial(item);
						}
						else if(item.objectType == InteractiveObject.InteractiveObjectType.ManaPotion && rpgCharacter.manaVials < 10)
						{
							PickupManaPotion(item);
						}
						return;
					}
				}
			}
			// Destroyed entries are removed before the Contains check so stale references do not
			// pile up.
			CleanNearbyInteractiveObjects();
			if(!nearbyInteractiveObjects.Contains(item))
			{
				nearbyInteractiveObjects.Add(item);
			}

			if (UIItemPickupPanel.inst[rpgCharacter.cameraID] != null && !carryingObject && !inMenu)
			{
				UIItemPickupPanel.inst[rpgCharacter.cameraID].RefreshLootDisplay(this, pickupSelectionIndex, false);
			}
			
			// In a menu the loot list is kept but the button label is not attached.
			if (inMenu)
				return;

			// Show friendly button label for item
			if (UIItemDisplay.inst(rpgCharacter.cameraID) != null && !carryingObject)
				UIItemDisplay.inst(rpgCharacter.cameraID).AttachItem(nearestPickup, rpgCharacter);
		}
	}

	/// <summary>
	/// Stepping i back after RemoveAt rechecks the element that moved into the freed slot; for
	/// [null, null, a] both nulls go and a remains.
	/// </summary>
	private void CleanNearbyInteractiveObjects()
	{
		for (int i = 0; i < nearbyInteractiveObjects.Count; i++)
		{
			if(nearbyInteractiveObjects[i] == null)
			{
				nearbyInteractiveObjects.RemoveAt(i);
				i--;
			}
		}
	}

	public void DeregisterNearbyItemPickup(InteractiveObject item) 
	{
		if (_pview.isMine)
		{
			if (item != null)
			{
				if(CameraManager.inst != null && CameraManager.inst.overHeadMode) // If the camera is in top down mode, stop overriding where the icons are with the pickup list at the top of screen
					return;

				// Leaving the level exit resets checkedEndMarker so the exit is checked again on
				// the next approach.
				if(item.objectType == InteractiveObject.InteractiveObjectType.LevelExit)
				{
					checkedEndMarker = false;
				}

				CleanNearbyInteractiveObjects();
				if(nearbyInteractiveObjects.Contains(item))
				{
					nearbyInteractiveObjects.Remove(item);
				}

				// The label is cleared only when the item leaving is the one shown, and only when
				// cameraID is a valid index into UIItemDisplay.list.
				if (nearestPickup != null && nearestPickup == item && !inMenu && !carryingObject
				    && rpgCharacter.cameraID > -1 && rpgCharacter.cameraID < UIItemDisplay.list.Length)
				{
					UIItemDisplay.inst(rpgCharacter.cameraID).AttachItem(null, rpgCharacter);
				}
				if(rpgCharacter.cameraID > -1 && rpgCharacter.cameraID < UIItemPickupPanel.inst.Length
					&& UIItemPickupPanel.inst[rpgCharacter.cameraID] != null && !inMenu && !carryingObject)
					UIItemPickupPanel.inst[rpgCharacter.cameraID].RefreshLootDisplay(this, pickupSelectionIndex, true);
			}
		}
	}

	/// <summary>
	/// Assumes UIItemDisplay and UIItemPickupPanel both exist for this cameraID; the index is
	/// stored first so both refreshes use the new selection.
	/// </summary>
	public void SetTargetPickup(int target)
	{
		pickupSelectionIndex = target;
		UIItemDisplay.inst(rpgCharacter.cameraID).AttachItem(nearestPickup, rpgCharacter);
		UIItemPickupPanel.inst[rpgCharacter.cameraID].RefreshLootDisplay(this, pickupSelectionIndex, true);
	}

	public void JustSetCheckPoint(HealingPortal by)
	{
		// Comparing positions makes repeat visits to the current checkpoint do nothing; otherwise
		// the arrow moves from the old checkpoint to the new one and the portal pulses.
		if(lastCheckpointPos != by.transform.position)
		{
			lastCheckpointPos = by.transform.position;
			if(lastCheckpoint != null)
				lastCheckpoint.ShowArrow(rpgCharacter.cameraID, false);
			lastCheckpoint = by;
			if(lastCheckpoint != null)
				lastCheckpoint.ShowArrow(rpgCharacter.cameraID, true);
			by.Pulse();
		}
	}

	public float NeedsHealing(HealingPortal by, float maxHeal)
	{
		// Each call heals 10 percent of startHealth, limited by maxHeal and the missing health;
		// with startHealth 100, Health 95 and maxHeal 20 the tick is 5 and Health reaches 100.
		if(Health < startHealth - 1)
		{
			float amount = maxHeal;
			if(startHealth - Health < maxHeal)
			{
				amount = startHealth - Health;
			}
			float healthTick = Mathf.Clamp(startHealth * 0.1f, 0f, amount);
			Health = Mathf.Clamp(Health + healthTick, 0f, startHealth);

			return healthTick;
		}
		else
		{
			// Within 1 point of full, health snaps to startHealth and 0 is returned, so the portal
			// reports no healing.
			Health = startHealth;
			return 0f;
		}
	}

	/// <summary>
	/// Multipliers apply in order: berserk (x3) or fire sword (x2), never both; then god mode; then
	/// rings; flat modifier bonuses come last. Weapon 10 plus 2 extra is 12, berserk makes 36,
	/// OnTheEdge at 30 percent health makes 72, and Fencer with a non-sword weapon makes 36.
	/// </summary>
	public float GetDamageAmount()
	{
		float weaponDamage = currentRightWeapon.GetAttackDamage(this);
		float addDmg = rpgCharacter.characterAdditionalDamage;
		float weaponStr = 0;

		float f = weaponDamage + addDmg + weaponStr;
		if(beserking)
		{
			// Berserkers do 3x damage on attack
			f *= 3f;
		}
		else if(fireSwordActive)
		{
			// Fire sword doubles damage on every attack
			f *= 2f;
		}
		if(godMode)
		{
			f = 9999f;
		}
		// Rings apply after god mode, so OnTheEdge above half health turns 9999 into 4999.5.
		if (HasActiveRing(RingPerk.OnTheEdge))
		{
			if (Health / startHealth > 0.5f)
			{
				f = (f * 0.5f);
			}
			else
			{
				f = (f * 2f);
			}
		}
		if (HasActiveRing(RingPerk.Fencer))
		{
			if (currentRightWeapon.itemType == ItemType.Sword)
			{
				f = (f * 2f);
			}
			else
			{
				f = (f * .5f);
			}
		}
		// Apply Modifier effects as appropriate.
		if (rpgCharacter.HasActiveModifier(ModifierType.ActiveThresholdExtraDamage) 
		    && (NormalizedHealthAmount * 100f) < rpgCharacter.activeModifiers[ModifierType.ActiveThresholdExtraDamage].mInt)
		{
			f += rpgCharacter.activeModifiers[ModifierType.ActiveThresholdExtraDamage].mFlt;
		}
		// Random.Range with ints returns 0 to 99, so an mInt of 25 gives a 25 percent chance of
		// the flat bonus.
		if (rpgCharacter.HasActiveModifier(ModifierType.ActiveCritChance) 
		    && Random.Range(0, 100) < rpgCharacter.activeModifiers[ModifierType.ActiveCritChance].mInt)
		{
			f += rpgCharacter.activeModifiers[ModifierType.ActiveCritChance].mFlt;
		}
		return f;
	}

	public void SetDamageMultiplier(float newValue)
	{
		damageMultiplier = newValue;
	}

	public void TriggerDamage(EnemyController enemy, float multi = 1f, float pushbackMulti = 1f, bool tryStun = true, bool specialAttack = false)
	{
		
		// Either the character's active special attack or the caller's flag marks the hit as
		// special, which blocks magic charge below.
		bool isSpecialAttack = specialAttackActive || specialAttack;
		if (enemy != null)
		{
			float pDmg = GetDamageAmount();
			pDmg = ProcessModifiersOnDamage(enemy, pDmg);
			
			pDmg *= damageMultiplier;
			pDmg *= multi;
			// Stealth triples the hit and breaks stealth unless the caller passed specialAttack.
			if(isStealthed && !specialAttack)
			{
				pDmg *= 3f;
				BreakStealth();
				GameObject stealthEffect = Instantiate(stealthBreakEffect, enemy._collider.bounds.center, Quaternion.identity) as GameObject;
				if(stealthEffect != null)
				{
					LevelManager.inst.AddPlayOnlyGameObject(stealthEffect);
				}
			}
			enemy.DamageUnit(pDmg, this, true);
			if(LevelManager.inst != null)
			{
				// Efficiency rises by damage over total health, divided by 6 and by the character
				// count; 60 damage against 120 health with 2 characters adds about 0.042.
				LevelManager.inst.playerEfficiency += ((pDmg / rpgCharacter.GetTotalHealth(this)) / 6f) / LevelManager.inst._characters.Count;
			}

			// Heal
			if (rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveHeal))
			{
				Health += rpgCharacter.activeModifiers[ModifierType.ActiveHeal].mFlt;
			}

			// The push points from the player toward the enemy and is doubled while berserking.
			enemy.ApplyPhysicsForce((enemy._transform.position - _transform.position).normalized , 
			                        (attackPushAmount * pushbackMulti) * currentRightWeapon.knockbackModifier * (beserking ? 2f : 1f), ForceMode.Impulse);
			if (tryStun)
			{
				enemy.StunUnit(1f);
			}

			// Gain magic charge on attack
			if (!isSpecialAttack)
			{
				// The Duplication ring blocks charge gain; an IceWizard gains only on enemies not
				// frozen and a FireLord only on enemies not on fire, with charge clamped to 0 to
				// 100.
				if (!HasActiveRing(RingPerk.Duplication))
				{
					if (rpgCharacter.charClass == Classes.IceWizard)
					{
						if (!enemy.frozen)
						{
							magicCharge = Mathf.Clamp(magicCharge + mChargePerHit, 0f, 100f);
						}
					}
					else if (rpgCharacter.charClass == Classes.FireLord)
					{
						if (!enemy.onFire)
						{
							magicCharge = Mathf.Clamp(magicCharge + mChargePerHit, 0f, 100f);
						}
					}
					else
					{
						magicCharge = Mathf.Clamp(magicCharge + mChargePerHit, 0f, 100f);
					}
				}
			}

			bool extraEffectsApplied = false;

			// At most one of the following effects lands per hit: they are rolled in this order,
			// and once one succeeds the rest are not rolled. The 0 to 1 rolls use mFlt as a
			// probability; the 0 to 99 rolls use mInt as a percentage.
			if(!extraEffectsApplied &&  rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveFire) 
			   && Random.Range(0f, 1f) < rpgCharacter.activeModifiers[ModifierType.ActiveFire].mFlt)
			{
				enemy.AddEffect(new Effect(2f, EffectType.Fire, enemy.startHealth * 0.14f, this));
				extraEffectsApplied = true;
			}
			if(!extraEffectsApplied && rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveIce) 
			   && Random.Range(0f, 1f) < rpgCharacter.activeModifiers[ModifierType.ActiveIce].mFlt)
			{
				enemy.AddEffect(new Effect(1f, EffectType.Ice, 0f, this));
				extraEffectsApplied = true;
			}
			if(!extraEffectsApplied && rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveLightning) 
			   && Random.Range(0f, 1f) < rpgCharacter.activeModifiers[ModifierType.ActiveLightning].mFlt)
			{
				enemy.AddEffect(new Effect(3f / 2f, EffectType.Lightning, enemy.startHealth * 0.15f, this));
				extraEffectsApplied = true;
			}

			// Special effects on colour
			if(!extraEffectsApplied && rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActivePoisonOverTime) 
			   && Random.Range(0, 100) < rpgCharacter.activeModifiers[ModifierType.ActivePoisonOverTime].mInt)
			{
				enemy.AddEffect(new Effect(2f, EffectType.Poison, rpgCharacter.activeModifiers[ModifierType.ActivePoisonOverTime].mFlt, this));
				extraEffectsApplied = true;
			}
			if(!extraEffectsApplied && rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveFireOverTime) 
			   && Random.Range(0, 100) < rpgCharacter.activeModifiers[ModifierType.ActiveFireOverTime].mInt)
			{
				enemy.AddEffect(new Effect(2f, EffectType.Fire, rpgCharacter.activeModifiers[ModifierType.ActiveFireOverTime].mFlt, this));
				extraEffectsApplied = true;
			}
			if(!extraEffectsApplied && rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveLightningOverTime) 
			   && Random.Range(0, 100) < rpgCharacter.activeModifiers[ModifierType.ActiveLightningOverTime].mInt)
			{
				enemy.AddEffect(new Effect(2f, EffectType.Lightning, rpgCharacter.activeModifiers[ModifierType.ActiveLightningOverTime].mFlt, this));
				extraEffectsApplied = true;
			}
			if(!extraEffectsApplied && rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveStun) 
			   && Random.Range(0f, 1f) < rpgCharacter.activeModifiers[ModifierType.ActiveStun].mFlt)
			{
				enemy.StunUnit(1f);
				extraEffectsApplied = true;
			}

			// Class specific magic attack effect
			if(!extraEffectsApplied && rpgCharacter.charClass == Classes.IceWizard && isSpecialAttack && !attacking)
			{
				enemy.AddEffect(new Effect(3f, EffectType.Ice, 0f, this));
			}

			if (HasEffect(EffectType.GiftOfCourage))
			{
				enemy.AddEffect(new Effect(3f, EffectType.MegaStun, 0f, this));
			}

			if (fireSwordActive && !enemy.HasEffect(EffectType.Fire))
			{
				// Calling GetDamageAmount again runs its random crit roll anew, so the burn's
				// value can differ from this hit's base.
				enemy.AddEffect(new Effect(3f, EffectType.Fire, GetDamageAmount() * 0.5f));
			}

			// Rings - vampiric
			if (HasActiveRing(RingPerk.Vampiric))
			{
				// Vampiric heals 4 percent of startHealth per hit; 250 health heals 10 and shows
				// +10.
				float healBy = (startHealth * 0.04f);
				Health += healBy;
				EnemyManager.inst.NumberPopup(string.Format("+{0}", (int)healBy), Color.green, uiTarget.position, 1f, 1f);
			}

			rpgCharacter.LogStat_DamageDealt(pDmg); // Stat tracking
		}
	}
}
