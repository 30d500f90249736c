/*
 * Handles the character's own actions and effects: dodge rolls, stamina recharge, keyboard
 * movement smoothing, potions, timed status effects, special attacks, stealth, smoke grenades,
 * menu opening and networked item drops and pickups. LateUpdate also updates a lead point for
 * ranged aiming, fades occluding level pieces and tilts the owning player's camera. Status effects
 * live in currentEffects and are advanced by ProcessEffects in 0.2 s ticks; effectVisuals and
 * effectAudio are indexed by the EffectType value. Actions on the owning client are repeated on
 * other clients through Photon RPCs, sent only when the game is online and not in transition. Item
 * pickups go through a handshake: Network_GetItemAuthentication, then GetItemAuthentication, then
 * Network_OnPlayerPickedUpItem to all clients, each step forwarded to GM.theCharacter.controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CharController : MonoBehaviour { 
    
	private void InitiateDodge(Vector3 angle)
	{
        // Dodge cost multiplier: it starts at 1, a PassiveDodgeCost modifier lowers it and Rogues
        // scale it further. With a 0.2 modifier on a non-Rogue and dodgeStaminaCost 30, the roll
        // needs 30 * 0.8 = 24 stamina.
        float staminaCostModifier = 1f;

        if (rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveDodgeCost))
        {
            staminaCostModifier -= rpgCharacter.activeModifiers[ModifierType.PassiveDodgeCost].mFlt;
        }

        if (rpgCharacter.charClass == Classes.Rogue)
        {
            staminaCostModifier *= ROGUE_STAMINA_MODIFIER;
        }

		if( currentStaminaAmount >= dodgeStaminaCost * staminaCostModifier )
		{
			
			// A zero direction spends nothing and starts no roll, even when there is enough
			// stamina.
			if(angle != Vector3.zero)
			{
				// Stamina recharge is blocked for 2 s after a roll, and the roll state resets 0.5
				// s after it starts.
				staminaRechargeBlockTime = Time.time + 2.0f;
				currentStaminaAmount -= dodgeStaminaCost * staminaCostModifier;
				defending = false;
				blockInput = true;
				dodging = true;
				
				dodgeResetTime = Time.time + 0.5f;
				_rigidbody.velocity = Vector3.zero;
				// The facing before the roll is kept so it can be restored later; the character is
				// then turned toward the roll so that transform.forward carries the impulse.
				cacheDodgeRotation = _transform.rotation;
				_transform.rotation = Quaternion.LookRotation(angle);

                // A PassiveDodge modifier adds to the roll force, so 0.25 gives 1.25 times
                // rollForce.
                float forceModifier = 1f;

                if (rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveDodge))
                {
                    forceModifier += rpgCharacter.activeModifiers[ModifierType.PassiveDodge].mFlt;
                }
				
				_rigidbody.AddForce(_transform.forward * (rollForce * forceModifier), ForceMode.Impulse);
				
				_animator.Play( anim_Roll, 0, 0.0f );
				SoundManager.inst.PlaySFXat( rpgCharacter.charGender == Gender.MALE ? SFX.RollMale : SFX.RollFemale, _transform.position, 1.0f);
				
				if( NM.inst.isOnlineGame && !NM.inst.inTransition)
					_pview.RPC("Network_PlayAnimation", PhotonTargets.Others, new object[] { anim_Roll });
			}
		}
		else if(Time.time > nextDodgeMessage)
		{
			// The hint repeats at most every 3 s. It quotes the base dodgeStaminaCost, not the
			// modified cost.
			UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo(string.Format("[FFC900]{0} STAMINA REQUIRED TO DODGE", dodgeStaminaCost));
			nextDodgeMessage = Time.time + 3.0f;
		}
	}
	
	public void LateUpdate()
	{
		if(GM.isQuitting || isDead)
			return;

		if (LevelManager.inst == null)
			return;

		// The lead point is placed with the previous lead amount, and then the amount grows 5
		// units per second up to 3. After about 0.6 s of steady movement the point sits 3 units
		// ahead of the collider centre. This runs for every character, owned or not.
		if(moved)
		{
			rangedTargetLeadPos = _collider.bounds.center + (_transform.forward * rangedLeadAmount);
			rangedLeadAmount = Mathf.Clamp(rangedLeadAmount + Time.deltaTime*5.0f, 0, 3.0f);
		}
		else
		{
			rangedLeadAmount = 0.0f;
			rangedTargetLeadPos = _transform.position;
		}
			
			
		// Everything below, camera included, runs only for the owning client. The early returns
		// also skip the trail reset and the clearing of externalOpenMenuInput at the end.
		if( _pview != null && !_pview.isMine )
			return;
		
		if( rpgCharacter != null && DragonController.inst == null && MenuManager.inst == null)
		{										
			// Leaves when the camera ID does not index a camera, so the lookups by cameraID below
			// stay in range.
			if(rpgCharacter.cameraID >= CameraManager.inst.actualCamera.Count
				|| rpgCharacter.cameraID < 0)
			{
				return;
			}
				
			// Grab camera reference for this character's camera ID
			if( camTran == null )
			{
				camTran = CameraManager.inst.actualCamera[rpgCharacter.cameraID];
			}

			if( camTran != null )
			{
				float dist = Vector3.Distance(camTran.position, _collider.bounds.center);
				// Only level pieces positioned higher than the character's centre are faded. This
				// keeps floors and low pieces along the camera ray visible.
				float forgeTolerance = _collider.bounds.center.y;
				
				Ray ray;
				ray = new Ray();
				ray.origin = camTran.position;
				ray.direction = camTran.forward;
				
				// A sphere of radius 1.2 is swept from the camera along its view direction, up to
				// the distance of the character. This finds level geometry that could block the
				// view.
				cols = Physics.SphereCastAll(ray, 1.2f, dist, LevelManager.inst.selectionMaskCraft);
				if(cols.Length > 0)
				{
					for(int i =0; i < cols.Length; i++)
					{
						theCol = cols[i].collider;
						
						if(theCol != null)
						{
							// Only pieces whose name contains "tep" get the SetTransparent
							// message. DontRequireReceiver makes objects without that method
							// ignore it.
							if(theCol.transform.position.y > forgeTolerance &&
								theCol.name.Contains("tep"))
							{
								theCol.SendMessage("SetTransparent", SendMessageOptions.DontRequireReceiver);
							}
						}
					}
				}
				
				if(rpgCharacter._user.s.autoCameraPitch && 
					DragonController.inst == null && 
					MenuManager.inst == null)
				{
					if(!CameraManager.inst.GetInventoryZoom(rpgCharacter.cameraID))
					{
						RaycastHit hit;
						Vector3 targetEuler = CameraManager.inst.cameraPitch[rpgCharacter.cameraID].localEulerAngles;
						// A change in camera yaw since the last frame counts as player activity,
						// like moving, attacking or climbing. That activity lets the pitch ease
						// back down.
						bool cameraRotated = !Mathf.Approximately(CameraManager.inst.cameraRotate[rpgCharacter.cameraID].localEulerAngles.y,oldCamAngleY);
						canReset =  moving || attacking || climbing || cameraRotated;
						
						// When the straight line from camera to character hits anything on the
						// mask except a "Step" piece, the view is blocked and the camera pitches
						// upward. rampUp grows by 3 per second, so the pitch speeds up the longer
						// the view stays blocked, capped at 35 degrees.
						if(Physics.Linecast(camTran.position, _collider.bounds.center, out hit, LevelManager.inst.selectionMaskCraft) &&
							!hit.collider.name.Contains("Step"))
		
						{
							targetEuler.x = Mathf.Clamp(targetEuler.x + rampUp, 0.0f, 35.0f);
							
							obscureTimer = 3.0f;
							
							rampUp += Time.deltaTime*3.0f;
							rampDown = 0.0f;
						}
						else
						{
							// When the view is clear, the pitch falls by rampDown. rampDown grows
							// only while canReset is true, so an idle player keeps the raised
							// angle.
							targetEuler.x = Mathf.Clamp(targetEuler.x - rampDown, 0.0f, 35.0f);
							
							if(canReset)
							{
								rampDown += Time.deltaTime;
							}
							
							rampUp = 0.0f;
						}
						
					
						// Blends the current pitch toward the target with a factor of deltaTime *
						// 20. At 60 fps that is about a third of the gap each frame.
						CameraManager.inst.cameraPitch[rpgCharacter.cameraID].localEulerAngles = Vector3.Slerp(CameraManager.inst.cameraPitch[rpgCharacter.cameraID].localEulerAngles, targetEuler, Time.deltaTime * 20.0f);
						oldCamAngleY = CameraManager.inst.cameraRotate[rpgCharacter.cameraID].localEulerAngles.y;
					}
					else
					{
						// While the inventory zoom is active, the pitch settles back toward zero
						// instead.
						CameraManager.inst.cameraPitch[rpgCharacter.cameraID].localEulerAngles = Vector3.Slerp(CameraManager.inst.cameraPitch[rpgCharacter.cameraID].localEulerAngles, Vector3.zero, Time.deltaTime * 20.0f);
					}
				}
			}
		}

		if(resetTrails)
		{
			// The trail reset is handled here in a later frame, at most once per request, through
			// the resetTrails flag.
			ToggleWeaponTrail(0, true);
			resetTrails = false;
		}

		// Cleared every frame that reaches this point, so an external menu request lasts one frame
		// only.
		externalOpenMenuInput = false;
    }
	
        private void DumpCharacterInfo()
        {
            // Writes a snapshot of the controller's state flags to the Unity log. On a local
            // character it also points the player to GM.dataPath, then dumps the gamepad container
            // state.
            Debug.Log("!!!DUMPING CHARACTER INFO!!!");
            Debug.Log(string.Format("isReady - {0}\n" +
                "inMenu - {1}\n" +
                "inMenuTransition - {2}\n" +
                "specialAttackActive - {3}\n" +
                "attacking - {4}\n" +
                "defending - {5}\n" +
                "dodging - {6}\n" +
                "isDead - {7}\n" +
                "LevelManager.inst.uiOpen - {8}\n" +
                "moving - {9}\n" +
                "ladderClimbing - {10}\n" +
                "blockInput - {11}\n" +
                "rpgCharacter.cameraId - {12}\n" +
                "carryingObject - {13}\n" +
                "_pview.isMine - {14}\n" +
                "sprinting - {15}\n" +
                "isGrounded - {16}\n" +
                "climbing - {17}\n" +
                " highClimbing - {18}\n" +
                "canAttack - {19}\n" +
                "isPaused - {20}\n" +
                "chargingRanged - {21}\n" +
                "castingMagic - {22}\n" +
                "invulnerable - {23}\n" +
                "jumping - {24}",
                isReady,
                inMenu,
                inMenuTransition,
                specialAttackActive,
                attacking,
                defending,
                dodging,
                isDead,
                (LevelManager.inst != null && LevelManager.inst.uiOpen),
                moving,
                ladderClimbing,
                blockInput,
                rpgCharacter.cameraID,
                carryingObject,
                _pview.isMine,
                sprinting,
                isGrounded,
                climbing,
                highClimbing,
                canAttack,
                isPaused,
                chargingRanged,
                castingMagic,
                invulnerable,
                jumping
                ));
            if (rpgCharacter.isLocal)
            {
                UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo(string.Format("SAVED LOG TO {0}", GM.dataPath));
            }

            Debug.Log("!!!DUMPING CONTAINER INFO!!!");
            GamepadManager.inst.DebugContainer();
        }
	
	void ProcessStaminaRecharge()
	{	
		// GiftOfAgility triples only the modifier part of the rate, not the base 20 per second.
		float staminaMod = 1f;

		if (HasEffect (EffectType.GiftOfAgility)) 
		{
			staminaMod = 3f; 
		}
		
		// If character is moving or dodging
		if(moved || dodging)
		{
			// and not sprinting
			if(!sprinting)
			{
				if(inCombat)
				{					
					currentStaminaAmount = Mathf.Clamp(currentStaminaAmount + Time.deltaTime * (20.0f + ((0.25f * sprintRechargeModifier) * staminaMod)), 0.0f, maxStaminaAmount);
				}
				else
				{			
					currentStaminaAmount = Mathf.Clamp(currentStaminaAmount + Time.deltaTime * (20.0f + ((0.4f * sprintRechargeModifier) *staminaMod)), 0.0f, maxStaminaAmount);
				}
			}
			else
			{
				// While sprinting there is no recharge here; the frame only counts toward sprint
				// time.
				rpgCharacter.LogStat_TimeSprinting(Time.deltaTime);
			}
		}
		else
		{
			if(inCombat)
			{			
				currentStaminaAmount = Mathf.Clamp(currentStaminaAmount + Time.deltaTime * (20.0f + ((0.5f * sprintRechargeModifier) *staminaMod)), 0.0f, maxStaminaAmount);	
			}
			else
			{			
				currentStaminaAmount = Mathf.Clamp(currentStaminaAmount + Time.deltaTime * (20.0f + ((0.25f * sprintRechargeModifier) *staminaMod)), 0.0f, maxStaminaAmount);
			}
		}
		
	}

	private void UpdateKeyboardMoveInput()
	{
        // Up wins over down and right over left when both keys of a pair are held.
        float targetY = 0;

		if (IC.inst.GetKey(KBAction.MoveUp)) 
		{
			targetY = 1;
		} 
		else if (IC.inst.GetKey(KBAction.MoveDown)) 
		{
			targetY = -1;
		}
		else
		{
			targetY = 0;
		}

        // Pressing against the current value doubles the step, so reversing feels quicker than
        // starting from rest. For example, y at 0.5 with down pressed moves toward -1 twice as
        // fast.
        bool changedDir = false;

        //Check for directional change
        if (targetY > 0 && keyboardInput.y < 0 || targetY < 0 && keyboardInput.y > 0)
        {
            changedDir = true;
        }

		// MoveTowards limits the change to deltaTime * keyboardSensitivity per frame and never
		// overshoots the target of -1, 0 or 1.
		keyboardInput.y = Mathf.MoveTowards (keyboardInput.y, targetY, Time.deltaTime * keyboardSensitivity * (changedDir ? 2.0f : 1.0f));

        float targetX;

        if (IC.inst.GetKey(KBAction.MoveRight))
        {
            targetX = 1;
        }
        else if (IC.inst.GetKey(KBAction.MoveLeft))
        {
            targetX = -1;
        }
        else
        {
            targetX = 0;
        }

        changedDir = false;

        //Check for directional change
        if (targetX > 0 && keyboardInput.x < 0 || targetX < 0 && keyboardInput.x > 0)
        {
            changedDir = true;
        }

        keyboardInput.x = Mathf.MoveTowards(keyboardInput.x, targetX, Time.deltaTime * keyboardSensitivity * (changedDir ? 2.0f : 1.0f));
	}


    /// <summary>
    /// Unlike UpdateKeyboardMoveInput, this returns the raw -1, 0 or 1 key state at once, with no
    /// smoothing, and leaves keyboardInput unchanged.
    /// </summary>
    private void GetKeyboardMoveInputSnapshot(out float x, out float y)
    {
        if (IC.inst.GetKey(KBAction.MoveUp))
        {
            y = 1;
        }
        else if (IC.inst.GetKey(KBAction.MoveDown))
        {
            y = -1;
        }
        else
        {
            y = 0;
        }

        if (IC.inst.GetKey(KBAction.MoveRight))
        {
            x = 1;
        }
        else if (IC.inst.GetKey(KBAction.MoveLeft))
        {
            x = -1;
        }
        else
        {
            x = 0;
        }
    }
	
	public void UseManaPotion()
	{
		if(rpgCharacter.manaVials > 0)
		{
			// A vial is used only when magic is not full.
			if(normalisedMagicCharge < 1.0f)
			{
				rpgCharacter.manaVials--;
				// Restore is 25 plus any PassiveManaRestore modifier, and the Alchemy ring halves
				// it. A 10 modifier gives 35, or 17.5 with Alchemy, shown to the player as 17. The
				// result is clamped to the 0–100 range of magicCharge.
				float restoreAmount = 25.0f;
				
				if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveManaRestore))
				{
					restoreAmount += rpgCharacter.activeModifiers[ModifierType.PassiveManaRestore].mFlt;
				}
				
				if (HasActiveRing(RingPerk.Alchemy))
				{
					restoreAmount *= 0.5f;
				}

				magicCharge = Mathf.Clamp(magicCharge + restoreAmount, 0, 100.0f);
				rpgCharacter.LogStat_ManaPotionConsumed();
				SoundManager.inst.PlaySFXat( SFX.Potion_Drink, _transform.position, 1.0f);
				UISecondaryAttack.inst[rpgCharacter.cameraID].UpdateManaPotions((int)rpgCharacter.manaVials);
				UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo(string.Format("[0071FF]{0}% {1} RESTORE FROM DRINKING {1} POTION", (int)restoreAmount, Character.GetSpecialAttackConsumableString(rpgCharacter.charClass)));
				
				if( manaPotionEffect != null )
				{
					ParticleSystem ps = (ParticleSystem)Instantiate(manaPotionEffect, _transform.position, Quaternion.identity);
					
					if( ps != null )
					{
						ps.transform.parent = _transform;
						ps.transform.position = _collider.bounds.center;
						ps.Play();

						// Other clients get type 1, which Network_UsedPotion maps to the mana
						// particle effect.
						if( _pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
							_pview.RPC("Network_UsedPotion", PhotonTargets.Others, new object[] { 1 });
					}
				}		
			}
			else
			{
				UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo(string.Format("[0071FF]ALREADY AT FULL {0}!", Character.GetSpecialAttackConsumableString(rpgCharacter.charClass)));
			}
		}
		else
		{
			UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo(string.Format("[0071FF]NO {0} VIALS!",Character.GetSpecialAttackConsumableString(rpgCharacter.charClass)));
		}
	}
	
	public void UseHealthPotion()
	{
		if(rpgCharacter.healthVials > 0)
		{
			// A vial is used only while Health is below startHealth.
			if(Health < startHealth)
			{
				rpgCharacter.healthVials--;
                // Alchemy doubles health potions, the opposite of its effect on mana. With
                // startHealth 200 the base restore is 50, or 100 with Alchemy, before any
                // PassiveHealthRestore bonus.
                float restoreAmount = startHealth * (HasActiveRing(RingPerk.Alchemy) ? 0.5f : 0.25f);

				if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveHealthRestore))
				{
					restoreAmount += rpgCharacter.activeModifiers[ModifierType.PassiveHealthRestore].mFlt;
				}
				
				Health += restoreAmount;
				rpgCharacter.LogStat_HealthPotionConsumed();
				SoundManager.inst.PlaySFXat( SFX.Potion_Drink, _transform.position, 1.0f);
				UISecondaryAttack.inst[rpgCharacter.cameraID].UpdateHealthPotions((int)rpgCharacter.healthVials);
				UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo(string.Format("[FF3333]+{0:0}HP RESTORE FROM DRINKING HEALTH POTION", restoreAmount));
				
				if( healthPotionEffect != null )
				{
					ParticleSystem ps = (ParticleSystem)Instantiate(healthPotionEffect, _transform.position, Quaternion.identity);
					
					if( ps != null )
					{
						ps.transform.parent = _transform;
						ps.transform.position = _collider.bounds.center;
						ps.Play();

						// Other clients get type 0, which Network_UsedPotion maps to the health
						// particle effect.
						if( _pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
							_pview.RPC("Network_UsedPotion", PhotonTargets.Others, new object[] { 0 });
					}
				}		
			}
			else
			{
				UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("[FF3333]ALREADY AT FULL HEALTH!");
			}
		}
		else
		{
			UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("[FF3333]NO HEALTH VIALS!");
		}
	}
	
	[RPC]
	public void Network_UsedPotion(int type)
	{
		if( type == 0 )
		{
			if( healthPotionEffect != null )
			{
				ParticleSystem ps = (ParticleSystem)Instantiate(healthPotionEffect, _transform.position, Quaternion.identity);
				
				if( ps != null )
				{
					ps.transform.parent = _transform;
					ps.transform.position = _collider.bounds.center;
					ps.Play();
				}
			}			
		}
		else if(type == 1)
		{
			if( manaPotionEffect != null )
			{
				ParticleSystem ps = (ParticleSystem)Instantiate(manaPotionEffect, _transform.position, Quaternion.identity);
				
				if( ps != null )
				{
					ps.transform.parent = _transform;
					ps.transform.position = _collider.bounds.center;
					ps.Play();
				}
			}
		}
	}
	
	public void AddEffect(Effect effect)
	{
		// Calls made before effectLockOut are dropped, including those arriving through
		// Network_AddEffect.
		if( Time.time < effectLockOut )
		{
			Debug.Log("Suppressing add effect call - we're in lockout time!");
			return;
		}
		// Only one effect of each type is held; a second of the same type is ignored, not stacked
		// or refreshed.
		if(!HasEffect(effect.effectType))
		{
			// Mitigation is a flat amount subtracted from totalDamage. Both resist modifiers add
			// to it whatever the effect type.
			float mitigation = rpgCharacter.damageMitigation;
			
			if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassivePoisonResist))
			{
				mitigation += rpgCharacter.activeModifiers[ModifierType.PassivePoisonResist].mFlt;
			}
			
			if(rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveFireResist))
			{
				mitigation += rpgCharacter.activeModifiers[ModifierType.PassiveFireResist].mFlt;
			}
			
			// The Fireproof ring raises mitigation by half the damage of fire effects, but makes
			// poison 50% stronger. The Immunity ring then adds half of that raised poison damage.
			// Example: poison 40 with base mitigation 5 and both rings becomes 60, mitigation 5 +
			// 30 = 35, so 25 remains.
			if (HasActiveRing(RingPerk.Fireproof))
			{
				if (effect.effectType == EffectType.Fire)
				{
					mitigation += effect.totalDamage * 0.5f;
				}
				else if (effect.effectType == EffectType.Poison)
				{
					effect.totalDamage += effect.totalDamage * 0.5f;
				}
			}

			if(HasActiveRing(RingPerk.Immunity) && effect.effectType == EffectType.Poison)
			{
				mitigation += effect.totalDamage * 0.5f;
			}
			
			effect.totalDamage = Mathf.Clamp(effect.totalDamage - mitigation, 0.0f, 99999.0f);
				
			// RecalculateValues runs after the damage is final and before ProcessEffects, so
			// per-tick values reflect the mitigated total.
			effect.RecalculateValues();
			currentEffects.Add(effect);
			// Forcing the visual pass starts the effect's particles and audio at once, without
			// waiting for the next 0.2 s tick.
			ProcessEffects(true);

            // Only the type and duration are sent. On other clients Network_AddEffect rebuilds the
            // effect with zero damage, and the isMine check stops those copies from sending it
            // again.
            if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
			    _pview.RPC("Network_AddEffect", PhotonTargets.Others, new object[]{(int)effect.effectType, effect.duration});
		}
	}

    [RPC]
    public void Network_AddEffect(int effectEnum, float duration)
    {
        AddEffect(new Effect(duration, (EffectType)effectEnum, 0));
    }
	
	void ProcessEffects( bool forceVisual = false )
	{		
		// When dead, all effects are dropped at once without OnEffectEnd, and their particles are
		// stopped.
		if( isDead )
		{
			if (currentEffects.Count > 0) 
			{
				currentEffects.Clear ();

				for (int i = 0; i < effectVisuals.Count; i++) 
				{
					if (effectVisuals [i] != null) 
					{
						effectVisuals [i].Stop ();
					}
				}
			}
		}
		else
		{		
			// Effects advance in fixed 0.2 s steps whatever the frame rate. An effect with 0.5 s
			// left goes to 0.3, about 0.1, then -0.1 and is removed on the third tick.
			float duration = 0.2f;
			bool shouldTick = false;
			
			if(Time.time > nextEffectTick)
			{
				shouldTick = true;
				nextEffectTick = Time.time + duration;
								
				for(int i = 0; i < currentEffects.Count; i++) 
				{
					if(!isDead && currentEffects[i] != null)
					{
						currentEffects[i].timeLeft -= duration;
	
						// OnEffectStart runs on an effect's first tick, before its first
						// OnEffectTick.
						if(!currentEffects[i].started)
						{
							currentEffects[i].OnEffectStart(this);
						}
						
						currentEffects[i].OnEffectTick(this, duration);
						
						// isDead is checked again because the tick may have killed the character.
						// After a RemoveAt, i-- keeps the next element from being skipped.
						if(!isDead && currentEffects[i] != null && currentEffects[i].timeLeft < 0)
						{
							currentEffects[i].OnEffectEnd(this);
							currentEffects.RemoveAt(i);
							i--;
						}
					}
				}
			}
			
			if(shouldTick || forceVisual)
			{
				for (int i = 0; i < effectVisuals.Count; i++) 
				{
					if( effectVisuals[i] != null )
					{
						// Slot i of effectVisuals and effectAudio is tied to the EffectType whose
						// integer value is i. A slot plays while any current effect has that type.
						bool hasEffect = currentEffects.Find(p=>(int)p.effectType == i) != null;
						
						if(hasEffect)
						{
							if(!effectVisuals[i].isPlaying)
							{
								effectVisuals[i].Play();
							}
						}
						else
						{
							if(effectVisuals[i].isPlaying)
							{
								effectVisuals[i].Stop();
							}
						}

						if (i < effectAudio.Length && effectAudio[i] != null)
						{
							if (hasEffect) 
							{
								if (!effectAudio[i].isPlaying) 
								{
									effectAudio[i].Play();
								}
							}
							else 
							{

								// Fire audio keeps playing on a Lava tile, and poison audio on a
								// Toxic tile, even with no matching effect.
								if (i == (int)(EffectType.Fire) 
									& currentTile != null 
									&& currentTile._Type == TileType.Lava) 
								{ 
									continue;
								}

								if (i == (int)(EffectType.Poison) 
									& currentTile != null 
									&& currentTile._Type == TileType.Toxic) 
								{ 
									continue;
								}

								if (effectAudio[i].isPlaying) 
								{
									effectAudio[i].Stop();
								}
							}
						}
					}
				}
			}
		}		
	}
	
	void ClearEffects()
	{
		// Removing at i and then decrementing always removes index 0. Each effect gets OnEffectEnd
		// until the list is empty.
		for(int i = 0; i < currentEffects.Count; i++) 
		{
			currentEffects[i].OnEffectEnd(this);
			currentEffects.RemoveAt(i);
			i--;
		}
		
		for (int i = 0; i < effectVisuals.Count; i++) 
		{
			if( effectVisuals[i] != null )
			{
				effectVisuals[i].Stop();
			}
		}
	}
	
	public bool HasEffect(EffectType effectType)
	{
		for(int i = 0; i < currentEffects.Count; i++) 
		{
			if(currentEffects[i].effectType == effectType)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Effects are not removed here. timeLeft is set to 0, and the next tick subtracts 0.2 first,
	/// which takes it below zero so OnEffectEnd runs and the effect is removed. The forced call
	/// below does this only if a tick is due; otherwise removal waits for the next tick.
	/// </summary>
	public void RemoveEffect(EffectType effectType)
	{
		if(HasEffect(effectType))
		{
			// The RPC goes out before the local change, and only from the owner. Remote copies
			// reach here through Network_RemoveEffect and do not send it again.
			if( _pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
				_pview.RPC("Network_RemoveEffect", PhotonTargets.Others, new object[] { (int)effectType });
			
			for(int i = 0; i < currentEffects.Count; i++) 
			{
				if(currentEffects[i].effectType == effectType)
				{
					currentEffects[i].timeLeft = 0.0f;
				}
			}
			
			ProcessEffects(true);
		}
	}

    [RPC]
	public void Network_RemoveEffect(int effectEnum)
	{
		RemoveEffect((EffectType)effectEnum);
	}
	
	public void CleanupNearbyItems()
	{
		// This runs at most once per cleanupInterval. toRemove is reused between runs to avoid
		// allocations.
		if(Time.time > nextCleanup)
		{
			nextCleanup = Time.time + cleanupInterval;
			toRemove.Clear();
			
			Bounds colliderBounds = _collider.bounds;
			
			for (int i = 0; i < nearbyInteractiveObjects.Count; i++) 
			{
				InteractiveObject io = nearbyInteractiveObjects[i];

				if (io) 
				{
					Bounds ioBounds;

					// The object's awake trigger bounds are preferred over its collider. Objects
					// with neither are never removed by this check.
					if (io.awakeTrigger) 
					{
						ioBounds = io.awakeTrigger.bounds;
					}
					else if (io._collider) 
					{
						ioBounds = io._collider.bounds;
					}
					else 
					{
						continue;
					}

					// Bounds.Expand grows the box by one unit on each axis, so objects slightly
					// out of touch still count as nearby.
					ioBounds.Expand (Vector3.one);
					
					if (!ioBounds.Intersects(colliderBounds)) 
					{
						toRemove.Add (io);
					}
				}
			}
			
			// Out-of-range objects are gathered first and deregistered only after the scan over
			// nearbyInteractiveObjects ends.
			if (toRemove.Count > 0) 
			{
				for (int i = 0; i < toRemove.Count; i++) 
				{
					DeregisterNearbyItemPickup(toRemove[i]); 
				}
			}
		}
	}
	
	
	
	#region MENU COMMANDS
	public void OpenCharacterInventory()
	{
        // Sets nextMenuTransition 0.7 s ahead, before the panel opens.
        nextMenuTransition = Time.time + 0.7f;
        OnOpenCharacterPanel();
        
        UICharacterPanel.characterPanels[rpgCharacter.cameraID].RegisterCharacter( this );
		UICharacterPanel.characterPanels[rpgCharacter.cameraID].TogglePanel(true);
		SetInventoryRotation(true);
	}

    
    public void OpenLootShrine()
    {
        if (UILootShrine.inst != null)
        {
            Debug.Log("Opening loot shrine");
            UILootShrine.inst.Toggle(true, rpgCharacter.cameraID);
            // inMenu is set only when the shrine UI exists. OnClosedLootShrine clears it and
            // returns the online state to Ready.
            inMenu = true;
        }
        else
        {
            Debug.LogError("No loot shrine!");
        }
    }

    public void OnClosedLootShrine()
    {
        inMenu = false;
        NM.inst.SetOnlineState(OnlineStateLocations.Ready);
    }

    public void OpenLoadout()
    {
        if (UILoadout.inst != null)
        {
            Debug.Log("Opening loadout");
            UILoadout.inst.Toggle(true, rpgCharacter.cameraID);
            // As with the shrine, inMenu is set only on success and is cleared by OnClosedLoadout.
            inMenu = true;
        }
        else
        {
            Debug.LogError("No loadout!");
        }
    }

    public void OnClosedLoadout()
    {
        inMenu = false;
        NM.inst.SetOnlineState(OnlineStateLocations.Ready);
    }

    public void OnClosedAdventureGallery()
    {
        inMenu = false;
    }



	#endregion
		
	
	public void DelaySpecialAttackNow(float time)
	{
		StartCoroutine(DelaySpecialAttack(time));
	}
	
	/// <summary>
	/// Clears specialAttackActive after the given delay in seconds. Repeated calls each run their
	/// own coroutine.
	/// </summary>
	IEnumerator DelaySpecialAttack(float time)
	{
		yield return new WaitForSeconds(time);
		specialAttackActive = false;
	}

	[RPC]
	public void Network_FireSpecialAttack(int index)
	{
		// Fires the ability by its already converted array index, with the remote flag true.
		// Out-of-range or empty slots are ignored.
		if (characterAbilities.Length > index && characterAbilities[index] != null) 
		{
			characterAbilities [index].FireAbility (this, true);
		}
	}
	
	public void ProcessSpecialAttack(SpecialAttackType specialAtt, out bool success)
	{
		// success stays false on every early return. The caller learns of a fired attack only
		// through this flag.
		success = false;

		if (HasEffect (EffectType.Silenced)) 
		{
			UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("CANNOT USE SPECIAL ATTACKS WHILE SILENCED!");                                                             
			return;
		}

		// Can only do if we aren't currently in a special attack already.
		if(!CanSpecialAttack)
			return;
		
		float requiredMana = 0.0f;
		
		int actualIndex = (int)specialAtt - 1; // because enum starts with NONE = 0

		// Level gates by slot: slot 1 needs level 5, slot 2 needs level 10, slot 3 needs level 15.
		// A level 7 character picking the third enum value (slot 2) is refused without a message.
		if (rpgCharacter.level < 5 && actualIndex >= 1) 
		{
			return;
		}

		if (rpgCharacter.level < 10 && actualIndex >= 2) 
		{
			return;
		}

		if (rpgCharacter.level < 15 && actualIndex >= 3) 
		{
			return;
		}

		if(characterAbilities[actualIndex] != null )
		{
			requiredMana = characterAbilities[actualIndex].manaCost;
			
			// Mana is deducted and specialAttackActive set before the ability fires. Other clients
			// receive actualIndex, not the enum value.
			if(magicCharge >= requiredMana)
			{
				success = true;
				specialAttackActive = true;
				magicCharge -= requiredMana;
				UISecondaryAttack.inst[rpgCharacter.cameraID].Flash(actualIndex);
				characterAbilities [actualIndex].FireAbility (this, false);

				rpgCharacter.LogStat_SpecialAttack();
				
				if( NM.inst.isOnlineGame && !NM.inst.inTransition && _pview.isMine)
					_pview.RPC("Network_FireSpecialAttack", PhotonTargets.Others, new object[] { actualIndex });
			}
		}
	}
	
	[RPC]
	public void BreakStealth()
	{	
		// Just to be safe, do again for all other clients when they call the function.
		if( NM.inst.isOnlineGame && !NM.inst.inTransition && _pview.isMine)
			_pview.RPC("BreakStealth", PhotonTargets.Others, new object[] {  });
		
		isStealthed = false;
		stealthParticle.Stop();
	}	
	
	public void ApplySmokeGrenadeEffect(EnemyController ec)
	{
		// Each enemy is affected only once, tracked through its forgottenCharacters list.
		if(ec!=null && !ec.forgottenCharacters.Contains(this))
		{
			// The enemy takes 3 damage and 5 s of Fugue, is told this character died and drops it
			// as a target. Calling OnTriggerEnter with this collider right after lets the enemy
			// handle the character again as a fresh arrival.
			TriggerDamage(ec, 3f, 0, true, false);
			ec.forgottenCharacters.Add(this);
			ec.AddEffect(new Effect(5f, EffectType.Fugue,0f,this));
		
			ec.NotifyTargetDied(this);
			ec.DeregisterCharacter(this);
			ec.OnTriggerEnter(_collider);
		}
	}
	
	void DropNetworkItem(string item, PhotonPlayer playerOwner, float posX, float posY, float posZ, string uID)
	{
		// A repeated drop with the same uID is ignored, so each uID yields at most one pickup.
		if( !networkedItems.ContainsKey(uID))
		{
			Item newItem = Item.LoadData(item);
			
			if(newItem != null)
			{
				Vector3 pos = new Vector3(posX, posY, posZ);
				ItemPickup newPickup = newItem.CreateWorldItemPickup(pos, true);

				newPickup.playerOwner = playerOwner;
				newPickup.uID = uID;
				
				networkedItems.Add(uID, newPickup );
			}
		}
	}
	
	[RPC]
	void Network_DropNetworkItem(string item, PhotonPlayer playerOwner, float posX, float posY, float posZ, string uID)
	{
		// Handlers receiving network item RPCs forward to the controller held by GM.theCharacter.
		// networkedItems on that controller is the registry, whichever character's view got the
		// call.
		if(GM.theCharacter.controller != null)
		{
			GM.theCharacter.controller.DropNetworkItem(item, playerOwner,posX,posY,posZ,uID);
		}
	}
	
	[RPC]
	void Network_GetItemAuthentication(string uID, PhotonPlayer requester)
	{
		if(GM.theCharacter.controller != null)
		{
			GM.theCharacter.controller.GetItemAuthentication(uID, requester);
		}
	}
	
	public void GetItemAuthentication(string uID, PhotonPlayer requester)
	{				
		// Answers only for known uIDs, and sends to all clients, this one included, so every
		// client settles the same owner.
		if(networkedItems.ContainsKey(uID))
		{
			_pview.RPC("Network_OnPlayerPickedUpItem", PhotonTargets.All, new object[]{uID, requester});
		}
	}
	
	[RPC]
	void Network_OnPlayerPickedUpItem(string uID, PhotonPlayer newOwner)
	{
		if(GM.theCharacter.controller != null)
		{
			GM.theCharacter.controller.OnPlayerPickedUpItem(uID, newOwner);
		}
	}

	
	public void OnPlayerPickedUpItem(string uID, PhotonPlayer newOwner)
	{              
        Debug.Log(string.Format("Received pickup notification - {0} now owns {1} ", newOwner.name, uID));
        Debug.Log(string.Format("My id: {0} Incoming id: {1}", _pview.owner.ID, newOwner.ID));


        // The new owner's client picks the item up itself. Every other client that knows the uID
        // deregisters it, announces it, destroys the world object and forgets it.
        if (newOwner == _pview.owner)
        {
            Debug.Log("Number of networked items: " + networkedItems.Count);
            Debug.LogWarning("Printing items----------");
            foreach (KeyValuePair<string, ItemPickup> kv in networkedItems)
            {
                Debug.LogWarning(kv.Key);
            }
            Debug.LogWarning("Finished printing items----------");

            if (networkedItems.ContainsKey(uID))
            {
                Debug.Log("Picking up networked item: " + uID);
                // The entry is removed after PickupItem so the same uID cannot be picked up twice.
                this.PickupItem(networkedItems[uID]);

				networkedItems.Remove(uID);
            }
            else
            {
                Debug.Log("Networked items doesn't contain the id: " + uID);
            }
        }
		else if(networkedItems.ContainsKey(uID))
		{
			DeregisterNearbyItemPickup(networkedItems[uID].interactiveObject);
			UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo(string.Format("{0} PICKED UP {1}", newOwner.name, networkedItems[uID].heldItem.itemName));

			Destroy(networkedItems[uID].gameObject);
			networkedItems.Remove(uID);
        } else
        {
            Debug.LogError("COuld not remove networked item, it wasn't in the list!");
        }
	}
	
}
