/*
 * Works out this player character's damage in both directions, and handles tome detonation,
 * knockback and death. Outgoing hits go through ProcessModifiersOnDamage, which
 * TriggerDragonDamage uses before it passes the total to the dragon. Incoming damage has three
 * entry points (DamageCharacter, DamageCharacterBypassArmour, DamageCharacterViaEffect), which
 * differ in which reductions they apply. All three return early unless this client owns the
 * character and god mode is off, and they do nothing else when the ice shield absorbs the hit.
 * KillCharacter later reads the lastDamageType and lastAttackedBy values that DamageCharacter
 * records, to log the cause of death.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class CharController : MonoBehaviour {
	
	/// <summary>
	/// Processes the modifiers on damage.
	/// </summary>
	/// <returns>The modifiers on damage.</returns>
	/// <param name="enemy">Enemy.</param>
	/// <param name="damage">Damage.</param>
	private float ProcessModifiersOnDamage (EnemyController enemy, float damage)
	{
		// The spread-shot multiplier is applied at its current value and then reduced by 0.2, with
		// 0.2 as the floor. Successive hits use 1, 0.8, 0.6, 0.4 and then 0.2 from then on.
		if(spreadShotActive)
		{
			damage *= spreadShotDamageMultiplier;
			spreadShotDamageMultiplier = Mathf.Clamp (spreadShotDamageMultiplier - .2f, .2f, 1f);
		}
		
		// A null enemy, as the dragon path passes, skips the class multipliers and all per-enemy
		// bonuses. Spread shot and the weapon passives below still apply.
		if(enemy != null)
		{
			// While a movement-enabled special attack runs, neither class multiplier is applied.
			if(!MovementEnabledSpecialAttack)
			{
				if(attacking && !specialAttackActive)
				{				
					// The multipliers run before the flat bonuses, so flat bonuses are not scaled.
					// For example, 10 damage with a 1.5 modifier gives 15, and a +3 skeleton bonus
					// then gives 18.
					damage *= ItemProgressManager.inst.GetAttackDamageModifier(rpgCharacter.charClass);
				}
				else if(specialAttackActive)
				{
					damage *= ItemProgressManager.inst.GetSpecialAttackDamageModifier(rpgCharacter.charClass);
				}
			}				
					
			// Each enemy family adds its flat bonus only if the matching modifier key is active. A
			// single enemy key can match at most one of these families.
			if(enemy.analyticKey 	== EnemyAnalyticsKey.SkeletonMelee 		|| 
				enemy.analyticKey 	== EnemyAnalyticsKey.SkeletonRanged)
			{
				if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveSkeletonDamage))
				{
					damage += rpgCharacter.activeModifiers[ModifierType.ActiveSkeletonDamage].mFlt;	
				}
			}
			if(enemy.analyticKey 	== EnemyAnalyticsKey.RatMelee)
			{								
				if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveRatDamage))
				{
					damage += rpgCharacter.activeModifiers[ModifierType.ActiveRatDamage].mFlt;	
				}	
			}
			if(enemy.analyticKey 	== EnemyAnalyticsKey.OrcMelee)
			{								
				if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveOrcDamage))
				{
					damage += rpgCharacter.activeModifiers[ModifierType.ActiveOrcDamage].mFlt;	
				}	
			}
			if(enemy.analyticKey 	== EnemyAnalyticsKey.SlugMelee		
				|| enemy.analyticKey 	== EnemyAnalyticsKey.SlugSpiked)
			{								
				if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveSlugDamage))
				{
					damage += rpgCharacter.activeModifiers[ModifierType.ActiveSlugDamage].mFlt;	
				}									
			}
			
			// Status bonuses stack with the family bonus, so a burning, frozen skeleton can
			// receive three flat additions.
			if(enemy.onFire && rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveFireDamage))
			{
				damage += rpgCharacter.activeModifiers[ModifierType.ActiveFireDamage].mFlt;	
			}
			
			if(enemy.frozen && rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveIceDamage))
			{
				damage += rpgCharacter.activeModifiers[ModifierType.ActiveIceDamage].mFlt;	
			}
		}			
					
		// Only the right-hand weapon's type is checked, and it is checked for every call,
		// including null-enemy calls. At most one passive matches, because the item type equals
		// one value.
		if(currentRightWeapon.itemType == ItemType.Spear && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveSpearDamage))
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveSpearDamage].mFlt;	
		}
		if(currentRightWeapon.itemType == ItemType.Sword && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveSwordDamage))
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveSwordDamage].mFlt;	
		}
		if(currentRightWeapon.itemType == ItemType.Axe && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveAxeDamage))
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveAxeDamage].mFlt;	
		}	
		if(currentRightWeapon.itemType == ItemType.Club && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveClubDamage))
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveClubDamage].mFlt;	
		}	
		if(currentRightWeapon.itemType == ItemType.Crossbow && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveCrossbowDamage))
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveCrossbowDamage].mFlt;	
		}	
		if(currentRightWeapon.itemType == ItemType.Greatsword && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveGreatswordDamage))
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveGreatswordDamage].mFlt;	
		}
		if(currentRightWeapon.itemType == ItemType.Hammer && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveHammerDamage))
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveHammerDamage].mFlt;	
		}
		if(currentRightWeapon.itemType == ItemType.FireStaff && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveFireStaffDamage))
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveFireStaffDamage].mFlt;	
		}	
		
		if(currentRightWeapon.itemType == ItemType.FrostStaff && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveFrostStaffDamage))
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveFrostStaffDamage].mFlt;	
		}
		if(currentRightWeapon.itemType == ItemType.Crystal && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveCrystalDamage))
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveCrystalDamage].mFlt;	
		}	
		if(currentRightWeapon.itemType == ItemType.Wand && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveWandsDamage))
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveWandsDamage].mFlt;	
		}	
		if(currentRightWeapon.itemType == ItemType.Daggers && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveDaggerDamage))
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveDaggerDamage].mFlt;	
		}
		if(currentRightWeapon.itemType == ItemType.ShortSwords && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveShortSwordDamage))
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveShortSwordDamage].mFlt;	
		}
		if(currentRightWeapon.itemType == ItemType.Shuriken && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveShurikenDamage))	
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveShurikenDamage].mFlt;	
		}
		if(currentRightWeapon.itemType == ItemType.Hatchet && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveHatchetDamage))	
		{
			damage += rpgCharacter.activeModifiers[ModifierType.PassiveHatchetDamage].mFlt;	
		}
		
		return damage;
	}
	
	/// <summary>
	/// Triggers the dragon damage.
	/// </summary>
	/// <param name="multi">Damage multiplier.</param>
	public void TriggerDragonDamage(float multi = 1)
	{		
		// The base amount comes from GetDamageAmount, and the modifiers are then applied with no
		// enemy.
		float damageToApply = GetDamageAmount ();
		
		damageToApply = ProcessModifiersOnDamage(null, damageToApply);
		
		if(isStealthed)//Damage Bonus for stealth
		{
			// The stealth bonus triples the damage before the caller's multiplier is applied. For
			// example, 20 becomes 60, and with multi 1.5 it becomes 90.
			damageToApply *= 3;
			BreakStealth ();
			
			// The stealth-break effect spawns slightly in front of the collider centre and is
			// registered with the level manager.
			GameObject break_effect = GameObject.Instantiate(stealthBreakEffect, _collider.bounds.center + _transform.forward * 0.2f, Quaternion.identity) as GameObject;
	        
			if(break_effect != null)
			{
				LevelManager.inst.AddPlayOnlyGameObject(break_effect);
			}
		}
		
		damageToApply *= multi;
		DragonController.inst.DamageUnit( damageToApply, this );
		
		// Each dragon hit adds mChargePerHit to the magic charge, which is kept within 0 to 100.
		magicCharge = Mathf.Clamp (magicCharge + mChargePerHit, 0, 100);
		
	}
	
	/// <summary>
	/// Applies damage directly to character bypassing armor
	/// </summary>
	/// <param name="amount">float - amount.</param>
	/// <param name="textColor">Integer - text color.</param>
	public void DamageCharacterBypassArmour (float amount, int textColor = 0)
	{
		// Only the owning client applies damage. Other clients see the result through whatever
		// syncs Health.
		if(godMode || !_pview.isMine)
		{
			return;
		}
		if (iceShieldActive)
		{
			// The ice shield consumes the whole hit, so no damage, popup or stat is applied.
			DetonateIceShield(true);
			return;
		}
			
		float applied_amount = amount;
		// This path skips mitigation, shields, dodge and minimum enemy damage. It halves the
		// amount, applies turtling, then clamps to 1–999. For example, an amount of 1 becomes 0.5
		// and is raised back to 1.
		applied_amount *= 0.5f;
		
		if (turtling)
		{  			
			applied_amount *= TURTLE_DAMAGE_MODIFIER;
		}
		
		applied_amount = Mathf.Clamp(applied_amount, 1, 999);
	
		Health -= applied_amount;
		
		
		// The damage border is shown only when cameraID is a valid index into the border array.
		if(UICharacterDamageBorder.damageBorders.Length > rpgCharacter.cameraID && rpgCharacter.cameraID > -1)
			UICharacterDamageBorder.damageBorders[rpgCharacter.cameraID].ShowDamage(applied_amount);
	
		// The popup casts to int, so fractional damage is shown truncated.
		EnemyManager.inst.NumberPopup( ((int)applied_amount).ToString(), Color.red, 
			new Vector3(_collider.bounds.center.x, _collider.bounds.max.y, _collider.bounds.center.z),
			1f, 
			1f );
		
		FlashUnit ();
		
		rpgCharacter.LogStat_DamageReceived(applied_amount);
	
		// Only controller input gets vibration feedback.
		if( rpgCharacter.inputMode == InputMode.Controller )
		{
			IC.inst.VibrateController( rpgCharacter.controllerID, 0.5f, 0.1f, rpgCharacter._user );
		}
	}
	
	/// <summary>
	/// Main character damaging function.
	/// </summary>
	/// <param name="amount">Damage Amount</param>
	/// <param name="by">Enemy Controller damage is coming from</param>
	/// <param name="textColor">Used for damage popups</param>
	/// <param name="playAudio">False when user is under DragonBreath effect</param>
	/// <param name="allowDodgeOrSprint">False when user is under DragonBreath effect</param>
	/// <param name="doDamageKnockback">Is Character knocked back from the damage</param>
	public void DamageCharacter (float amount, EnemyController by = null, int textColor = 0, bool playAudio = true, bool allowDodgeOrSprint = true, bool doDamageKnockback = true)
	{
		if(godMode || !_pview.isMine)
		{
			return;
		}
		
		// The attacker is recorded before the ice shield check, so a hit the shield absorbs still
		// updates the killer that KillCharacter logs.
		if(by != null)
		{
			lastDamageType = DamageType.Enemy;
			lastAttackedBy = by;
		}
		
		if (iceShieldActive)
		{
			DetonateIceShield(true);
			return;
		}
		
		float damageAmount = amount;
		// This is the popup anchor: the top centre of the collider bounds.
		Vector3 vec = new Vector3(_collider.bounds.center.x, _collider.bounds.max.y, _collider.bounds.center.z);
		bool noDamage = false;
		
		// The Bloodlust ring makes the character take 10% more damage.
		if(HasActiveRing(RingPerk.Bloodlust))
		{ 
			damageAmount *= 1.1f;
		}
		
		if (turtling)
		{   //Reduce Damage while crouching
			damageAmount *= TURTLE_DAMAGE_MODIFIER;
		}
		
		// A dodge roll negates damage only when the caller allows it and the animator is running.
		// noDamage then lowers the later floors to 0.
		if(dodging && allowDodgeOrSprint && _animator.enabled)//Negate Damage while dodgerolling
		{
			damageAmount = 0f;
			noDamage = true;
		}
				
		// With no attacker, the minimum is 1. Otherwise it comes from the enemy's level and is
		// truncated to a whole number.
		float minimumDamage = 1f;
		
		if(by != null)
		{
			minimumDamage = ItemProgressManager.inst.GetMinimumEnemyDamage(by.enemyLevel);
			minimumDamage = (int) minimumDamage;
		}		
		
		if(invulnerable)
		{
			// Invulnerability halves the damage before mitigation. The floor applied next is still
			// the minimum enemy damage.
			damageAmount *= 0.5f;
		}		
		
		// Mitigation is subtracted before the shield. The floor is the enemy-level minimum, and
		// the ceiling is the current amount, so mitigation can never raise damage. A dodge-roll
		// zero uses a floor of 0 here, so it stays 0.
		damageAmount = Mathf.Clamp(damageAmount - rpgCharacter.damageMitigation, (noDamage) ? 0 : minimumDamage, damageAmount);
		
		// amountBlocked stays 0 unless a shield blocks. It chooses which popup format is shown at
		// the end.
		float amountBlocked = 0;
		
		// Left-hand items only act when no two-handed weapon is equipped.
		if(!rpgCharacter.twoHandEquipped)
		{	
			if(currentLeftWeapon.itemType == ItemType.Shield)//Reduce damage from shield
			{
				// The shield's protection is a depleting pool. A defending character blocks the
				// full hit, otherwise half, and never more than the pool holds. For example, with
				// damage 30, not defending and a pool of 10, 10 is blocked, 20 gets through and
				// the pool drops to 0. Defending with a pool of 50 blocks all 30 and leaves 20.
				float blockAmount = currentLeftWeapon.GetCurrentShieldProtection();
				amountBlocked = Mathf.Clamp(defending ? damageAmount : damageAmount * 0.5f, 0, blockAmount);
		
				damageAmount = Mathf.Clamp(damageAmount - amountBlocked, 0, int.MaxValue);
				
				currentLeftWeapon.SetCurrentShieldProtection(blockAmount - amountBlocked);
				
				// Less than 1 remaining counts as fully blocked, so the final clamp can go below
				// 1.
				if(damageAmount < 1)
				{
					noDamage = true;
				}
				
				if(amountBlocked >= 1)
				{
					// Only a block of at least 1 updates lastDamage.
					lastDamage = Time.time;//Used for health regen
				}
				
				// A full block while defending heals by the modifier amount.
				if(defending && noDamage && rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveHealthRegenOnShieldBlock))
				{
					Health += rpgCharacter.activeModifiers[ModifierType.PassiveHealthRegenOnShieldBlock].mFlt;
				}
			}
			else if(currentLeftWeapon.itemType == ItemType.Tome)//Consume damage to boost tome power
			{
				// A tome does not reduce damage. It is fed the hit as a fraction of starting
				// health, doubled: 25 damage at 100 starting health adds 0.5.
				currentLeftWeapon._Tome.AddDamage(damageAmount / (float)startHealth * 2, this);
			}
		}
				
		// Final bounds: at least 1 unless the hit was dodged or fully blocked, and never more than
		// half the starting health. With 200 starting health, no single hit exceeds 100.
		damageAmount =  Mathf.Clamp(damageAmount, (noDamage) ? 0 : 1, (float)startHealth * 0.5f );
		
		// Retaliation effects need a known, non-hardy attacker and knockback to be allowed. Each
		// chance compares a roll of 0–99 with mInt, so mInt 25 succeeds 25% of the time and 100
		// always succeeds.
		if(by != null && !by.hardy && doDamageKnockback)
		{
			if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveThorns))
			{
				by.DamageUnit(rpgCharacter.activeModifiers[ModifierType.PassiveThorns].mFlt, this, true);
			}
			if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveFireChance))
			{
				// Fire, lightning and poison pass 3 and the modifier's float. Freeze instead puts
				// the modifier's float in the first argument and 0 in the third.
				if(Random.Range(0,100) < rpgCharacter.activeModifiers[ModifierType.PassiveFireChance].mInt)
				{
					by.AddEffect(new Effect( 3f, EffectType.Fire, rpgCharacter.activeModifiers[ModifierType.PassiveFireChance].mFlt, this));
					
				}
			}
			if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveElectricChance))
			{
				if(Random.Range(0,100) < rpgCharacter.activeModifiers[ModifierType.PassiveElectricChance].mInt)
				{					
					by.AddEffect(new Effect( 3f, EffectType.Lightning, rpgCharacter.activeModifiers[ModifierType.PassiveElectricChance].mFlt, this));
				}
			}
			if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassivePoisonChance))
			{
				if(Random.Range(0,100) < rpgCharacter.activeModifiers[ModifierType.PassivePoisonChance].mInt)
				{					
					by.AddEffect(new Effect( 3f, EffectType.Poison, rpgCharacter.activeModifiers[ModifierType.PassivePoisonChance].mFlt, this));
				}
			}
			if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveFreezeChance))
			{
				if(Random.Range(0,100) < rpgCharacter.activeModifiers[ModifierType.PassiveFreezeChance].mInt)
				{					
					by.AddEffect(new Effect( rpgCharacter.activeModifiers[ModifierType.PassiveFreezeChance].mFlt, EffectType.Ice, 0f, this));
				}
			}
		}
		
		// Thorns and the chance effects above fire whether or not the shield blocked the hit.
		Health -= damageAmount;
		
		if(UICharacterDamageBorder.damageBorders.Length > rpgCharacter.cameraID && rpgCharacter.cameraID > -1)
			UICharacterDamageBorder.damageBorders[rpgCharacter.cameraID].ShowDamage(damageAmount);
		
		// Efficiency falls by the share of total health lost, split across the characters. For
		// example, 20 damage out of 200 with 2 characters subtracts 0.05.
		if(LevelManager.inst != null)
			LevelManager.inst.playerEfficiency -= ( damageAmount / rpgCharacter.GetTotalHealth(this) ) / LevelManager.inst._characters.Count;
		
		// The dodging flag is checked before the amount, so the dodge popup wins over the damage
		// branches.
		if(dodging)
		{
			EnemyManager.inst.NumberPopup( "DODGED", Color.yellow, vec, 1f, 1f );
		}
		else if(damageAmount > 0)
		{	
			// When part of the hit was blocked, the popup shows the blocked amount and then the
			// damage taken in red, separated by a bar.
			if(amountBlocked > 0)
				EnemyManager.inst.NumberPopup( string.Format("{0}|<color=red>{1}</color>", Mathf.RoundToInt(amountBlocked), Mathf.RoundToInt(damageAmount)), Color.white, vec, 0.5f, 1f );
			else
				EnemyManager.inst.NumberPopup( ((int)damageAmount).ToString(), Color.red, vec, 1f, 1f );
			
			if(playAudio)
				SoundManager.inst.Play_Pain( rpgCharacter.charGender, damageAmount, _transform.position );
	
			if(rpgCharacter.inputMode == InputMode.Controller )
			{
				IC.inst.VibrateController( rpgCharacter.controllerID, 0.5f, 0.1f, rpgCharacter._user );
			}
			
			FlashUnit();
			
			rpgCharacter.LogStat_DamageReceived(damageAmount);
			
			// Gift effects retaliate only for damage actually taken from a known attacker. Warmth
			// passes this character's own base damage.
			if( HasEffect(EffectType.GiftOfWarmth) && by != null )
				by.AddEffect(new Effect(4f, EffectType.Fire, GetDamageAmount(), this));
			
			if( HasEffect(EffectType.GiftOfCold) && by != null)
				by.AddEffect(new Effect(4f, EffectType.Ice, 0f, this));//0f changes freeze to ice
		}
		else
		{
			// A zero-damage hit that was not a dodge plays the block sound and shows only the
			// rounded blocked amount.
			SoundManager.inst.Play_Blocked();
			
			
			EnemyManager.inst.NumberPopup( string.Format("{0}", Mathf.RoundToInt(amountBlocked)), Color.white, vec, 0.5f, 1f );
			
		}
	} 
	
	/// <summary>
	/// Damages the character via effect.
	/// </summary>
	/// <param name="amount">effect damage amount.</param>
	public void DamageCharacterViaEffect(float amount)
	{
		// Effect damage skips mitigation, shields, dodge, turtling and retaliation. It applies
		// only the invulnerable halving and the same floor and cap as the main path.
		if(godMode || !_pview.isMine)
		{
			return;
		}
		
		if (iceShieldActive)
		{
			DetonateIceShield(true);
			return;
		}
		
		float damageAmount = amount;
		
		
		Vector3 vec = new Vector3(_collider.bounds.center.x, _collider.bounds.max.y, _collider.bounds.center.z);
		bool noDamage = false;
			
		// noDamage is false here, so the result lies between 1 and half the starting health.
		damageAmount =  Mathf.Clamp( damageAmount * (invulnerable ? 0.5f : 1f) , (noDamage) ? 0 : 1, (float)startHealth * 0.5f );
	
		
		Health -= damageAmount;
			
		if(UICharacterDamageBorder.damageBorders.Length > rpgCharacter.cameraID && rpgCharacter.cameraID > -1)
			UICharacterDamageBorder.damageBorders[rpgCharacter.cameraID].ShowDamage(damageAmount);
		
		if(LevelManager.inst != null)
			LevelManager.inst.playerEfficiency -= ( damageAmount / rpgCharacter.GetTotalHealth(this) ) / LevelManager.inst._characters.Count;
		
		EnemyManager.inst.NumberPopup( ((int)damageAmount).ToString(), Color.red, vec, 1f, 1f );
			
		if(rpgCharacter.inputMode == InputMode.Controller )
		{
			IC.inst.VibrateController( rpgCharacter.controllerID, 0.5f, 0.1f, rpgCharacter._user );
		}
		
		FlashUnit();
		
		rpgCharacter.LogStat_DamageReceived(damageAmount);
	}
	
	
	#region Tome
	
	/// <summary>
	/// Detonates from tome.
	/// </summary>
	/// <param name="t">T.</param>
	public void DetonateFromTome(Tome t)
	{
		// A character with no tome cannot detonate, which covers an RPC arriving when the
		// receiver's left weapon has no tome.
		if(t == null)
		{
			return;
		}
		
		// The detonation timestamp is recorded before the bursts start.
		lastTomeAttack = Time.time;
		StartCoroutine(ProcessTomeDetonation());	
		
		// Only the owner broadcasts. The receiving copies run this method with isMine false, so
		// they play the visuals without sending the call back out.
		if(_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
		{
			_pview.RPC("Network_DetonateFromTome", PhotonTargets.Others);
		}
	}
	
	/// <summary>
	/// Processes Tome Detonate effects triggered by another client
	/// </summary>
	[RPC]
	public void Network_DetonateFromTome()
	{
		// The receiving client uses the tome on its own copy of this character's left weapon.
		DetonateFromTome(currentLeftWeapon._Tome);
	}
	
	/// <summary>
	/// Waits the given time, then deals tome radial damage at the stored position, unless the
	/// character has died in the meantime.
	/// </summary>
	private IEnumerator DelayTomeDamage(float dur, Vector3 pos, float bonusDamage)
	{					
		yield return new WaitForSeconds(dur);
		
		if(!isDead)
			DeployMeleeRadialDamage( true, null, -1, pos, pos, bonusDamage, XP_BOOST_MULTIPLIER);
	}							
	
	/// <summary>
	/// Runs two bursts. Each spawns the tome effect, raises the light to 5 over half a burst
	/// interval, deals radial damage on the owner only, waits 1 second and then fades the light out
	/// over 0.3 seconds. Without a delay, the whole run lasts about 2.6 seconds.
	/// </summary>
	private IEnumerator ProcessTomeDetonation()
	{
		float burstFrequency = 1f;						
		int amountOfBursts = 2;
		float bonusDamage = 0f;
		
		// The tome damage passive adds its flat value to each burst.
		if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveTomeDamage))
		{
			bonusDamage += rpgCharacter.activeModifiers[ModifierType.PassiveTomeDamage].mFlt;
		}
		
		for(int i = 0; i < amountOfBursts; i++)
		{															
			GameObject tome_effect = GameObject.Instantiate(visibleLeftWeapon.Tome.tomeEffect, _transform.position, Quaternion.identity) as GameObject;
			LevelManager.inst.AddPlayOnlyGameObject(tome_effect);
			
			if(visibleLeftWeapon.Tome.tomeLight != null)	 
			{
				visibleLeftWeapon.Tome.tomeLight.intensity = 0;
				visibleLeftWeapon.Tome.tomeLight.enabled = true;
				Go.to ( visibleLeftWeapon.Tome.tomeLight, burstFrequency * 0.5f, new GoTweenConfig().floatProp("intensity", 5f));
			}
			
			// Only the owner deals damage. Remote copies run the same loop for the effects and the
			// light alone.
			if(_pview.isMine)
			{
				if(!visibleLeftWeapon.Tome.delayEffect)
					DeployMeleeRadialDamage( true, null, -1, _transform.position, _transform.position, bonusDamage, 2f );					
				else
				{
					// A delayed tome waits inside the loop, which pushes every later step of the
					// burst back by the delay.
					yield return new WaitForSeconds(visibleLeftWeapon.Tome.delayDuration);
					DeployMeleeRadialDamage( true, null, -1, _transform.position, _transform.position, bonusDamage, 2f );
				}
			}

			yield return new WaitForSeconds(burstFrequency);
			
			if(visibleLeftWeapon.Tome.tomeLight != null)	 			
			{
				Go.to ( visibleLeftWeapon.Tome.tomeLight, 0.3f, new GoTweenConfig().floatProp("intensity", 0f));
				yield return new WaitForSeconds(0.3f);
			}						
		}							
		
		// The light ends off and disabled, whatever the intensity the last tween left it at.
		if(visibleLeftWeapon.Tome.tomeLight != null)	 
		{			
			visibleLeftWeapon.Tome.tomeLight.intensity = 0;
			visibleLeftWeapon.Tome.tomeLight.enabled = false;
		}
	}
	
	#endregion Tome
	
	#region Knockback
	
	/// <summary>
	/// Knockbacks the character.
	/// If the character has the knockback modifier, the magnitude is reduced
	/// </summary>
	public void KnockbackCharacter(Vector3 direction, float magnitude)
	{		
		// The passive reduces knockback by a fraction: magnitude 10 with 0.3 gives 7, and a
		// fraction of 1 or more gives 0. The result is capped at 999.
		if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveKnockback))
		{
			magnitude = Mathf.Clamp(magnitude - (magnitude * rpgCharacter.activeModifiers[ModifierType.PassiveKnockback].mFlt), 0, 999);
		}
		
		Vector3 forceVec = direction * magnitude;
		
		// The force is applied as an impulse, so it takes effect at once.
		_rigidbody.AddForce(forceVec, ForceMode.Impulse);
	}	
	
	#endregion Knockback
	
	/// <summary>
	/// Kills the character
	/// </summary>
	public void KillCharacter()
	{	
		// isDead makes repeat calls do nothing. Only the owner runs the rest, and it tells the
		// other clients through the RPC first.
		if(isDead)
			return;
		
		if(!_pview.isMine)
		{
			return;
		}
		
		if(NM.inst.isOnlineGame)
		{
			_pview.RPC("Network_KillCharacter", PhotonTargets.Others);
		}
		
		//On Death trigger for level triggers
		for(int i = 0; i < LevelTrigger.levelTriggers.Count; i++)
		{
			if(LevelTrigger.levelTriggers[i] != null)			
				LevelTrigger.levelTriggers[i].OnCharacterKilled(this);
		}
		
		isDead = true;
		
		lavaLight.SetActive(false);
		
		Debug.LogWarning(rpgCharacter.name + " DIED!!!");
		
		// A character dying on a switch tile sends it an exit message, so the switch reacts as if
		// the character stepped off.
		if(currentTile != null && currentTile.AttachedProp != null && currentTile.AttachedProp.type == PropType.SWITCH)
		{					
			currentTile.AttachedProp.SendMessage( "OnTriggerExit", _collider , SendMessageOptions.DontRequireReceiver);	
		}
		
		if(specialAttackActive)
		{
			specialAttackActive = false;
		}

		// An open character panel is closed and its inventory state is reset.
		if(inMenu)
		{
			if(rpgCharacter.cameraID > -1)
				UICharacterPanel.characterPanels[rpgCharacter.cameraID].TogglePanel(false);
				
			inMenu = false;
			SetInventoryRotation(false);
			OnCloseCharacterPanel();
		}
		
		if(DragonController.inst != null)
			DragonController.inst.OnPlayerKilled(this);
		
		if(carryingObject)
		{
			ForceDropObject();				
		}
		
		//Disable character's xp & spec bar upon death
		if(rpgCharacter.cameraID >= 0 && rpgCharacter.cameraID <= 1)
		{
			UIPanelPlayerStatsDetails.statsPanels[rpgCharacter.cameraID].ToggleDisplay(false);
			UISecondaryAttack.inst[rpgCharacter.cameraID].Show(false, 0f, rpgCharacter.level);
		}
		
		currentCollider = null;		
		currentTile = null;
		
		nearbyInteractiveObjects = new List<InteractiveObject>();
		
		if(healthDisplay != null && !isShowingPlayerName)
		{
			NGUITools.SetActive(healthDisplay.gameObject, false);
		}	
		
		// Each hostile targeting this character is told it died, and every hostile drops it. The
		// list is replaced afterwards.
		for(int i = 0; i < nearbyHostiles.Count; i++)
		{				
			if(nearbyHostiles[i] != null)
			{
				if(nearbyHostiles[i].targetController == this)
				{
					nearbyHostiles[i].NotifyTargetDied(this);
				}						
				
				nearbyHostiles[i].DeregisterCharacter(this);
			}
		}						
		
		// Physics are frozen and the collider is turned off, so the body no longer moves or
		// collides.
		_rigidbody.useGravity = false;
		_rigidbody.velocity = Vector3.zero;
		_rigidbody.angularVelocity = Vector3.zero;
		_collider.enabled = false;
		
		nearbyHostiles = new List<EnemyController>();
				
		ClearEffects();
		
		// Every other living character's rigidbody is cycled.
		for(int i = 0; i < GM.theCharacters.Count; i++)
		{	
			if(GM.theCharacters[i] != rpgCharacter && GM.theCharacters[i].controller != null)
			{
				GM.theCharacters[i].controller.CycleRigidbody();
			}
		}
		
		//Clear nearby item pickup references, remove this player
		for(int i = 0; i < nearbyInteractiveObjects.Count; i++)
		{
			DeregisterNearbyItemPickup(nearbyInteractiveObjects[i]);
		}
		
		if(rpgCharacter.cameraID > -1)
		{			
			UIItemPickupPanel.inst[rpgCharacter.cameraID].RefreshLootDisplay(this, pickupSelectionIndex, true);
			UIItemDisplay.inst(rpgCharacter.cameraID).AttachItem(nearestPickup, rpgCharacter);		 
		}
		
		// Attack and dodge state are cleared, and the idle animation is restarted from its first
		// frame.
		attacking = false;
		dodging = false;
		ToggleWeaponTrail( 0, true );
		canAttack = true;

		OnAttackEnd(string.Empty);	

		_animator.Play(anim_Idle, 0, 0f);
							
		ladderClimbing = false;
		currentLadder = null;
		moving = false;
			
		if(_pview.isMine)
		{
			_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
		}	
		
		// Remote clients are told to play idle as well, but not during a network transition.
		if(NM.inst.isOnlineGame && !NM.inst.inTransition && _pview.isMine)
		{
			_pview.RPC("Network_PlayAnimation", PhotonTargets.Others, anim_Idle);
		}
		
		// A detached animator is put back under its parent, which also ends high climbing.
		if(_animator.transform.parent == null)
		{
			_animator.transform.parent = animatorParent;			
			highClimbing = false;
		}
		//Hide any worn cosmetics
		if(visibleHelmet != null)
			visibleHelmet.gameObject.SetActive(false);

		currentHairR.enabled = true;
		//Reset skin color tint - used to indicate special attack damage multiplier 
		foreach(KeyValuePair<Renderer, Material> pair in skinRenderers)
		{			
			// Skin tint is restored only on enabled renderers whose material has a _Color
			// property.
			if(pair.Key != null && pair.Key.enabled && pair.Key.material.HasProperty("_Color"))//Handles hidden/changed character renderers
			{
				pair.Key.material.color = startSkinColors[pair.Key];				
			}
		}
		
		// The ragdoll copies the character's pose, and this player's camera switches to the
		// spectate target.
		if(deathObject != null)//Ragdoll spawn
		{
			Ragdoll tempRagdoll = GameObject.Instantiate(deathObject, _transform.position, _transform.rotation) as Ragdoll;
			tempRagdoll.MirrorCharacter(this);
			currentRagdoll = tempRagdoll;

			spectatingCharacter = this;
			
			CameraManager.inst.targetTransform[rpgCharacter.cameraID] = spectateTarget;
			
			if(LevelManager.inst != null)				
				LevelManager.inst.AddPlayOnlyGameObject(tempRagdoll.gameObject);
		}						
		
		if(rpgCharacter.charGender == Gender.FEMALE)
		{
			SoundManager.inst.PlayFemaleDeathSFXAtPos(_transform.position);
		}
		else
		{
			SoundManager.inst.PlayMaleDeathSFXAtPos(_transform.position);
		}
			
		// Renderers are hidden after the ragdoll spawns, so only the ragdoll stays visible.
		ToggleRenderers(false);
				
		traps.Clear();
		
		//Set LastDamageType to Dragon if it is a Dragon or a Meteor type of attack
		if(DragonController.inst != null && 
			lastDamageType != DamageType.Fall &&
			lastDamageType != DamageType.Lava &&
			lastDamageType != DamageType.Self)
		{			
			lastDamageType = DamageType.Dragon;
		}
		
		// With no recorded attacker, RatMelee is logged as the enemy key.
		rpgCharacter.LogStat_DeathBy(lastDamageType, lastAttackedBy != null ? lastAttackedBy.analyticKey : EnemyAnalyticsKey.RatMelee);
		
		if(rpgCharacter.lives == 0)//Game over if the character has no more lives
		{								
			CharController CW = null;
			
			//Pass the camera over to another player if they're still alive...
			for(int i =0; i < LevelManager.inst._characters.Count; i++)
			{
				// The first character found with lives left or still alive takes over the display.
				// If none is found, the level ends with a game over.
				if(LevelManager.inst._characters[i].rpgCharacter.lives > 0 || !LevelManager.inst._characters[i].isDead)
				{
					CW = LevelManager.inst._characters[i];
					break;
				}
			}			
			
			if(CW != null)
			{
				if(rpgCharacter.cameraID > -1 && UINoLivesDisplay.inst[rpgCharacter.cameraID] != null)
				{
					UINoLivesDisplay.inst[rpgCharacter.cameraID].Toggle(true);
					UINoLivesDisplay.inst[rpgCharacter.cameraID].Populate(CW, rpgCharacter.inputMode, this);
				}
			}
			else//...and issue a Game Over if they aren't (and they have no more lives)
			{
				Debug.Log("Out of lives, game over!");
				LevelManager.inst.GameOver(false);
			}
		}
		else
		{//Inform player how many lives they have left (if 2 or 1)...
			string deathMessage = string.Empty;
			
			// The message shows lives minus one. With 3 lives it reads 2 spare lives, with 2 it
			// reads 1 spare life, and with 1 it reads none.
			if(rpgCharacter.lives > 2)
			{
				deathMessage = string.Format("YOU HAVE [ffcc00]{0} [ffffff]SPARE LIVES LEFT", rpgCharacter.lives - 1);
			}
			else if(rpgCharacter.lives > 1)
			{
				deathMessage = string.Format("YOU HAVE [ffcc00]{0} [ffffff]SPARE LIFE LEFT", rpgCharacter.lives - 1);
			}
			else
			{
				deathMessage = "YOU HAVE [ffcc00]NO [ffffff]SPARE LIVES LEFT";
			}
			
			// Only controller and mouse input get the delayed message. Type 0 is used for gamepad
			// and type 1 for mouse and keyboard.
			if(rpgCharacter.inputMode == InputMode.Controller )
			{
				StartCoroutine( DelayGameOverMessage(string.Format("[ffffff]YOU DIED! \n{0}", deathMessage), 0) );//Gamepad
			}
			else if(rpgCharacter.inputMode == InputMode.Mouse )
			{//...PC M&K spectator camera orbit controls were obscured by notificaition
				StartCoroutine( DelayGameOverMessage(string.Format("[ffffff]YOU DIED! \n{0}", deathMessage), 1) );//MnK
			}
		}
	}
	
	/// <summary>
	/// After 1.5 seconds, the message is shown on this player's camera and the character is marked
	/// ready to respawn.
	/// </summary>
	private IEnumerator DelayGameOverMessage (string message, int type)
	{
		yield return new WaitForSeconds(1.5f);	
		
		GM.inst.ShowMessageExtra( message, rpgCharacter.cameraID, 0, false, type);
		respawnReady = true;
	}
	
	
	public void ToggleRenderers(bool state, bool mask = false)
	{
		// Every renderer under the visual root is toggled. The fog-of-war range component is
		// toggled only when mask is set.
		Renderer[] mR = visualRoot.GetComponentsInChildren<Renderer>();
		foreach(Renderer r in mR)
			r.enabled = state;
		
		if(mask)
			_fogWarRange.enabled = state;
	}	
		
}
