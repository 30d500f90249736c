#region USING DIRECTIVES

using UnityEngine;
using System;
using System.Linq;

#endregion

#pragma warning disable 0162, 0219, 0168

public partial class CharController : MonoBehaviour
{
	void Update()
	{	
		if (GM.isQuitting) return;

		// Disable god mode.
		if (godMode)
			godMode = false;

		if (inMenu && rpgCharacter.inputMode == InputMode.Mouse)
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}

		// Force idle during gameOver state.
		if (LevelManager.inst != null && LevelManager.inst.gameOver)
		{
			if (_rigidbody != null)
				_rigidbody.velocity = Vector3.zero;

			// The argument forces the idle pose while the game is over.
			UpdateAnimator(true);

			if (GM.theCharacter.inputMode == InputMode.Mouse)
			{
				Cursor.lockState = CursorLockMode.None;
				Cursor.visible = true;
			}
			return;
		}

		// Once ready, allow items to be picked up, and setup our controller inputs.
		if (!isReady)
		{
			// If our rotation has been affected by a death drop, reset it here to look in the camera's facing direction at the very least.
			if (rpgCharacter != null && rpgCharacter.cameraID > -1)
			{
				// Resetting the pitch makes the camera face its own forward direction after a
				// death-drop rotation.
				CameraManager.inst.cameraPitch[rpgCharacter.cameraID].localEulerAngles = Vector3.zero;
			}
			return;
		}

		// Ensure our camera is correct.
		if (isDead)
		{
			if (rpgCharacter != null && rpgCharacter.cameraID > -1)
			{
				CameraManager.inst.cameraPitch[rpgCharacter.cameraID].localEulerAngles = Vector3.zero;
			}
			if (CameraManager.inst.isSplitscreen && UIPlayerArrow.inst[rpgCharacter.cameraID].arrow.cachedGameObject.activeInHierarchy)
			{
				UIPlayerArrow.inst[rpgCharacter.cameraID].DoUpdate_Local(rpgCharacter.cameraID, _transform.position);
			}
		}

		// End dodge state if we've passed the required time.
		if (dodging && Time.time > dodgeResetTime)
			dodging = false;

		// Process first time interface help.
		if (GM.inst.state == GameState.Menu && rpgCharacter != null && AdventureManager.inst.adventuresMap.Count == 0 && !blockInput && !NM.inst.isOnline)
		{
			if (moving)
			{
				hasMoved = true;
				if (deployedHint)
					UIHintManager.inst.CloseHint();
			}

			if (!hasMoved)
			{
				timeSinceLastMove += Time.deltaTime;
				if (!deployedHint)
				{
					deployedHint = true;
					UIHintManager.inst.ShowHint(HintType.MoveIntro, 0f);
				}
			}
		}

		// Manage physics material state.
		if (actualMidAirDampener < 0.5f)
		{
			_collider.material = nonGroundedPhysicsMaterial;
		} else
		{
			_collider.material = null;
		}

		// Track if the player is holding the left bumper / special attack.
		if (rpgCharacter.inputMode == InputMode.Controller && GM.inst.state != GameState.Menu)
		{
			bool isHolding = IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.LB);
			if (holdingSpecialAttack && !isHolding)
			{
				UISecondaryAttack.inst[rpgCharacter.cameraID].ToggleController(false);
			} else if (!holdingSpecialAttack && isHolding)
			{
				UISecondaryAttack.inst[rpgCharacter.cameraID].ToggleController(true);
			}
			holdingSpecialAttack = isHolding;
		}

		// The difference from last frame's position is taken before any movement this frame.
		moveDelta = _transform.position - lastMMPos;
		lastMMPos = _transform.position;

		if (attacking && currentAttackAnimation != "Heavy")
		{
			// Adjust attack speeds based on weapon for fluidity.
			float multiplier = 1f;
			ItemType wepType = currentRightWeapon.itemType;
			if (fireSwordActive)
				wepType = ItemType.Sword;
			
			switch (wepType)
			{
				case ItemType.Hammer: multiplier = 1.4f; break;
				case ItemType.Greatsword: multiplier = 1.25f; break;
				case ItemType.Spear: multiplier = 1.2f; break;
				case ItemType.Hatchet:
				case ItemType.Wand: multiplier = 1.3f; break;
				case ItemType.Sword:
				default: multiplier = 1f; break;
			}

			if (rpgCharacter.activeModifiers.ContainsKey(ModifierType.ActiveAttackSpeedIncrease))
				multiplier += rpgCharacter.activeModifiers[ModifierType.ActiveAttackSpeedIncrease].mFlt;

			// The clamp keeps the speed between 1 and 1.6. A hammer at 1.4 plus a 0.3 modifier
			// gives 1.7, which is cut to 1.6. A modifier can never slow an attack below normal
			// speed.
			multiplier = Mathf.Clamp(multiplier, 1f, 1.6f);

			// Apply modifier.
			_animator.speed = multiplier;
		} else
		{
			// Ensure the animation speed never stays permanently sped up.
			_animator.speed = 1f;
		}

		if (_pview.isMine)
		{
			// While paused, only process menu navigation and resuming.
			if (isPaused)
			{
				// The real clock is used while paused because game time may stop while paused.
				if (nextMenuTransition > RealTime.time)
					return;

				GamepadManager.inst.UpdateControllerNavigation(rpgCharacter.controllerID, rpgCharacter.inputMode);

				if (GetPauseInput())
				{
					UIPauseMenu.inst[rpgCharacter.cameraID].OnClickedResume();
				}
				if (rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman)
				{
					Cursor.lockState = CursorLockMode.None;
					Cursor.visible = true;
				}
				return;
			} else
			{
				// Pause the game.
				if (GM.inst.state != GameState.Menu && nextMenuTransition < Time.time && GetPauseInput() && !inMenu)
				{
					bool openMenu = false;
					if (!isDead)
						openMenu = true;
					else
					{
						if (LevelManager.inst != null && LevelManager.inst._characters.Count > 1)
						{
							openMenu = true;
						}
					}
					if (openMenu)
					{
						// Do not pause while dead.
						if (isDead && rpgCharacter.lives > 0)
							return;

						// Do not pause once the dragon is dead.
						if (DragonController.inst != null && DragonController.inst.dead) return;

						isPaused = true;
						LevelManager.inst.TogglePause(true, false);
						UIPauseMenu.inst[rpgCharacter.cameraID].Toggle(true, this);
						// This uses Time.time, while the paused branch compares against
						// RealTime.time. Once gameplay is paused, the delay is measured against
						// the real clock.
						nextMenuTransition = Time.time + 0.5f;
					}
				}
			}

			if (rpgCharacter.inputMode == InputMode.Mouse)
				UpdateKeyboardMoveInput();

			if (!inMenu)
			{
				ProcessCameraRotation();
			} else
			{
				if (rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Batman)
				{
					Cursor.lockState = CursorLockMode.None;
					Cursor.visible = true;
				}
			}

			if (!isDead)
			{
				// Once per second, update the hero's health and see if they have regenerated any.
				if (Time.time > nextStatTick)
				{
					nextStatTick = Time.time + 1f;
					if (rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveHeal))
					{
						Health += rpgCharacter.activeModifiers[ModifierType.PassiveHeal].mFlt;
					}
					if (beserking)
					{
						// The timer fires once per second, so berserking heals 5% of starting
						// health per second.
						Health += (float)startHealth * 0.05f;
					}
				}

				// Regenerate the hero's shield protection while out of damage.
				if (!rpgCharacter.twoHandEquipped && rpgCharacter.activeModifiers.ContainsKey(ModifierType.ShieldRegen))
				{
					// The shield regenerates only on a one-hand loadout with a shield, and only 5
					// seconds after the last damage. The regen rate is per second.
					if (TimeSinceLastDamage > 5f && currentLeftWeapon.itemType == ItemType.Shield)
					{
						currentLeftWeapon.SetCurrentShieldProtection(currentLeftWeapon.GetCurrentShieldProtection() + rpgCharacter.activeModifiers[ModifierType.ShieldRegen].mFlt * Time.deltaTime);
					}
				}

				if (rpgCharacter.charClass == Classes.Fighter)
				{
					// Below half health, a Fighter gains 1 charge each time the tick runs out, up
					// to a limit of 100.
					if (NormalizedHealthAmount < 0.5f)
					{
						passiveRageRechargeTick -= Time.deltaTime;
						if (passiveRageRechargeTick < 0.0f)
						{
							magicCharge = Mathf.Clamp(magicCharge + 1.0f, 0.0f, 100.0f);
							passiveRageRechargeTick = passiveRageRechargeRate;
						}
					}
				}

				// IC regen health when in water.
				if (rpgCharacter.charClass == Classes.IceWizard && inWater)
				{
					Health += ((float)startHealth * 0.02f * Time.deltaTime);
				}
			}

			// Do not process further inputs while an interface is open.
			if (LevelManager.inst != null && LevelManager.inst.uiOpen)
				return;

			if (rpgCharacter.inputMode == InputMode.Controller && !inMenu)
			{
				currentDpadNavigation = IC.inst.GetNavigation(rpgCharacter.controllerID, true);
			}

			// Ensure that we stop an taint stats being gained when the game is halted.
			if (!isPaused)
				rpgCharacter.LogStat_IncrementPlayTime(Time.deltaTime);
			
			/// Check to see if we are out of the level bounds south.
			if (!isDead)
			{
				// Player bottom out.
				if (_transform.position.y < (GM.inst.state != GameState.Menu ? autoKillHeight : -2f))
				{
					invulnerable = false;
					lastDamageType = DamageType.Fall;
					if (GM.inst.state == GameState.Menu || (DragonController.inst != null && DragonController.inst.dead))
					{
						ResetCharacter();
					} else
					{
						Health = 0;
					}
				} else if (_transform.position.y < waterDamageHeight && currentTile != null)
				{
					// Drowning.
					if (nextWaterDamageTime < Time.time)
					{
						// Drowning deals 5% of starting health every half second, bypassing
						// armour. For a hero with 200 health, that is 10 health twice a second, so
						// about 10 seconds to drown from full.
						nextWaterDamageTime = Time.time + 0.5f;
						lastDamageType = DamageType.Water;
						DamageCharacterBypassArmour((float)startHealth * 0.05f, 0);
					}
				} else if (currentTile != null && currentTile._Type == TileType.Level) //We use floor so we can pit in to water.
				{
					// Prevent falling while walking on floor tiles.
					if (_transform.position.y < currentTile._centerTop.y && !ladderClimbing)
					{
						Vector3 nPos = _transform.position;
						nPos.y = currentTile._centerTop.y;
						_transform.position = nPos;
					}
				}

				// If we're not grounded apply drop force.
				if (!isGrounded)
				{
					// Update jumping position every frame while we're in the air.
					if (jumping && guidedJump && _transform.position.y > jumpTargetPos.y)
					{
						_rigidbody.MovePosition(Vector3.MoveTowards(_transform.position, jumpTargetPos, Time.deltaTime * 4f));
					} else if (!guidedJump)
					{
						// Lerping with deltaTime as the factor moves only slightly toward 500 each
						// frame, so the force stays close to dropForce.
						_rigidbody.AddForce(-Vector3.up * Time.deltaTime * Mathf.Lerp(dropForce, 500f, Time.deltaTime));
					} else
					{
						dropForce = 200;
					}
				}

				// Snap camera?
				if (GetSnapCameraInput() && !inMenu)
					CameraManager.inst.SnapCamera(rpgCharacter.cameraID, rpgCharacter._user.s.snap45);
			}

			if (isDead)
			{
				// Ensure rigidbody isn't moving.
				_rigidbody.useGravity = false;
				_rigidbody.velocity = Vector3.zero;
				_rigidbody.angularVelocity = Vector3.zero;

				// Subject this character to waiting for a respawn turn.
				Navigation cycleInput;
				// Cycle characters we can view while dead (in a player race).
				if (rpgCharacter.lives == 0)
				{
					cycleInput = GetSpectatorCycleInput();
					if (cycleInput == Navigation.Left || cycleInput == Navigation.Right)
					{
						int dir = (cycleInput == Navigation.Left ? -1 : 1);
						// IndexOf returns -1 for a spectated hero that has left the list. Stepping
						// right from -1 gives 0 and stepping left gives -2, which wraps to the
						// last entry.
						int cS = LevelManager.inst._characters.IndexOf(spectatingCharacter);
						cS += dir;
						if (cS >= LevelManager.inst._characters.Count) cS = 0;
						if (cS < 0) cS = LevelManager.inst._characters.Count - 1;
						spectatingCharacter = LevelManager.inst._characters[cS];
					}

					// This runs after the cycling step, so on the first frame with no target,
					// cycling indexes from -1 before the fallback to self is applied.
					if (spectatingCharacter == null)
						spectatingCharacter = this;

					// The camera and the no-lives panel are updated only when the target changes,
					// which avoids repopulating the panel every frame.
					if (CameraManager.inst.targetTransform[rpgCharacter.cameraID] != spectatingCharacter.spectateTarget)
					{
						CameraManager.inst.targetTransform[rpgCharacter.cameraID] = spectatingCharacter.spectateTarget;
						UINoLivesDisplay.inst[rpgCharacter.cameraID].Populate(spectatingCharacter, rpgCharacter.inputMode, this);
					}

					// In an online game, a dead hero with no lives who is the only character left
					// ends the game, because nobody else can play on.
					if (NM.inst.isOnlineGame && LevelManager.inst._characters.Count == 1)
					{
						Debug.LogWarning("Ending the game because I'm the only one left and I'm dead with no lives!");
						LevelManager.inst.GameOver(false);	
					}
				}

				// Respawn!
				if ((rpgCharacter.inputMode == InputMode.Controller && IC.inst.GetInputUp(rpgCharacter.controllerID, GamePadInput.X)) || (rpgCharacter.inputMode == InputMode.Mouse && Input.GetKeyUp(KeyCode.Space)))
				{
					// The release of the button is checked, not the press. ResetCharacter runs
					// once and clears respawnReady until it is set again.
					if (respawnReady)
					{
						if (rpgCharacter.lives > 0)
						{
							ResetCharacter();
							respawnReady = false;
						} else
						{
							Debug.Log("NO MORE LIVES!");
						}
					}
				}

				return;
			}

			// Determine whether or not combat music must be deployed, using the current AI state of nearby things. (Race uses dragon logic below.)
			if (DragonController.inst == null)
			{
				// The combat check runs every fifth frame. Three or more nearby enemies with at
				// least one alert raise the music to full intensity.
				if (Time.frameCount % 5 == 0)
				{
					bool hostile = false;
					if (nearbyHostiles.Count > 0)
					{
						for (int i = 0; i < nearbyHostiles.Count; i++)
						{
							// Assume that the player has entered combat mode if nearby enemies are not in patrol mode.
							if (nearbyHostiles[i] != null && nearbyHostiles[i].CurrentAIState != EnemyStates.Patrolling && nearbyHostiles[i].CurrentAIState != EnemyStates.Idle)
							{
								hostile = true;
								break;
							} else if (nearbyHostiles[i] == null)
							{
								// Removing a null entry while counting upward shifts the next
								// entry into index i, so that entry is skipped until a later check
								// five frames on.
								nearbyHostiles.RemoveAt(i);
							}
						}

						if (hostile && nearbyHostiles.Count > 2)
						{
							MusicManager.inst.SwitchIntensity(2, rpgCharacter.cameraID);
						} else
						{
							MusicManager.inst.SwitchIntensity(1, rpgCharacter.cameraID);
						}

					} else
					{
						MusicManager.inst.SwitchIntensity(0, rpgCharacter.cameraID);
					}

					inCombat = hostile;
				}

			} else if (DragonController.inst.target == null)
			{
				MusicManager.inst.SwitchIntensity(0, rpgCharacter.cameraID);
			} else
			{
				MusicManager.inst.SwitchIntensity(2, rpgCharacter.cameraID);
			}

			// Always process traps, effects and rings, even when out of combat.
			if (!isDead)
			{
				ProcessTraps();
				ProcessEffects(false);
				ProcessRings();
				CleanupNearbyItems();

				// Process IC Shield.
				if (iceShieldActive)
				{
					iceShieldCountdown -= Time.deltaTime;
					if (iceShieldCountdown < 0)
					{
						DetonateIceShield(true);
					}

					staminaRechargeBlockTime = Time.time + 2f;	
				}
            
				// Process Timed rings.
				if (currentTimedItem != null)
				{
					if (GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)
					{
						// Decrement timer if we're not racing. (i.e. in race, it's the dragon that needs the protection momentarily)
						if (DragonController.inst == null && currentTimedItem.itemActive == true)
						{
							currentTimedItem.time -= Time.deltaTime;
							// The ring's value falls in step with its remaining time. For example,
							// a total value of 100 over 10 seconds with 4 seconds left gives 40.
							// The cast truncates toward zero.
							currentTimedItem.itemValue = (int)((float)currentTimedItem.totalValue * (currentTimedItem.time / currentTimedItem.totalDuration));
							if (!currentTimedItem.itemActive)
								uTools.Log(string.Format("Ring {0} has expired for character {1}", currentTimedItem.itemName, rpgCharacter.name), Color.cyan);
						}
					}
				}
			}

			// Open character inventory while in menu.
			if (inMenu)
			{
				if (nextMenuTransition > Time.time)
					return;

				if (UICharacterPanel.characterPanels[rpgCharacter.cameraID] != null)
				{
					if (UICharacterPanel.characterPanels[rpgCharacter.cameraID].container.hasFocus || UICharacterPanel.characterPanels[rpgCharacter.cameraID].categoryContainer.hasFocus)
					{
						if (rpgCharacter.inputMode == InputMode.Mouse)
						{
							if (Input.GetKeyUp(KeyCode.Escape) || IC.inst.GetKeyUp(KBAction.Inventory))
							{
								GamepadManager.inst.ProcessBack(rpgCharacter.controllerID, false);
							}
						}
					}
				}

				// Allow menu navigation.
				GamepadManager.inst.UpdateControllerNavigation(rpgCharacter.controllerID, rpgCharacter.inputMode);

				// Stop walking while in the menu.
				_animator.SetBool(animState_Walking, false);

				// Allow simulated rotation to aid character inspection.
				if (UICharacterPanel.characterPanels[rpgCharacter.cameraID] != null && UICharacterPanel.characterPanels[rpgCharacter.cameraID].isVisible)
				{
					if (rpgCharacter.inputMode == InputMode.Mouse)
					{
						float yawAmount = 0f;
						if (isLMouseDragging)
						{
							if (Input.GetMouseButton(0))
							{
								yawAmount = ((lastLMDragPos - Input.mousePosition).x) * Time.deltaTime * 10f;
								lastLMDragPos = Input.mousePosition;
							} else
							{
								isLMouseDragging = false;
								lastLMDragPos = Vector3.zero;
							}
						} else
						{
							RaycastHit hit;
							if (Input.GetMouseButton(0) &&
								Physics.Raycast(CameraManager.inst.theCameras[rpgCharacter.cameraID].ScreenPointToRay(Input.mousePosition), out hit, 10f, playerLayer) &&
								hit.collider == _collider)
							{
								isLMouseDragging = true;
								lastLMDragPos = Input.mousePosition;
							}
						}

						if (!isLMouseDragging)
						{
							if (IC.inst.GetKey(KBAction.TurnLeft))
								yawAmount = 2f;
							else if (IC.inst.GetKey(KBAction.TurnRight))
								yawAmount = -2f;
						}

						if (yawAmount != 0f)
							_transform.Rotate(Vector3.up, yawAmount);

					} else if (rpgCharacter.inputMode == InputMode.Controller)
					{
						float increment = IC.inst.GetAxisX(rpgCharacter.controllerID, Sticks.Right) * 6f;

						if (increment != 0f)
							_transform.Rotate(Vector3.up, increment);
					}
				}

				return;
			}

			// Nav input to modify pick-up selection index.
			if (nextMenuTransition < Time.time)
			{
				if (DragonController.inst == null || DragonController.inst.target == null || DragonController.inst.dead)
				{
					if (!attacking && !specialAttackActive && !highClimbing && GetOpenCharacterMenuInput())
					{
						if (!carryingObject)
						{
							inMenu = true;
							if (GM.inst.state == GameState.Menu)
							{
								NM.inst.SetOnlineState(OnlineStateLocations.Inventory);
							}
							OpenCharacterInventory();
						} else
						{
							UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("CAN'T OPEN INVENTORY WHILE CARRYING AN OBJECT");
						}
					}
				}
			}

			Navigation navInput = Navigation.None;
			if (nearbyInteractiveObjects.Count > 0)
			{
				if (rpgCharacter.inputMode == InputMode.Controller)
				{
					// Controller character modifies selection of items per Gamepad.
					navInput = currentDpadNavigation;
				} else
				{
					// Check for keyboard input.
					if (IC.inst.GetKeyUp(KBAction.NavLeft))
						navInput = Navigation.Left;
					else if (IC.inst.GetKeyUp(KBAction.NavRight))
						navInput = Navigation.Right;
				}

				// Left and right navigation modifies the item that we are able to interact with / pickup.
				if (navInput != Navigation.None)
				{
					// The direction that advances the selection is mirrored for every camera but
					// the first, so Right moves forward only on camera 0. The index is clamped,
					// not wrapped, so it stops at either end of the list.
					if (navInput == (rpgCharacter.cameraID == 0 ? Navigation.Right : Navigation.Left))
					{
						pickupSelectionIndex = Mathf.Clamp(pickupSelectionIndex + 1, 0, nearbyInteractiveObjects.Count - 1);
						UIItemDisplay.inst(rpgCharacter.cameraID).AttachItem(nearbyInteractiveObjects[pickupSelectionIndex], rpgCharacter);
						UIItemPickupPanel.inst[rpgCharacter.cameraID].ChangeSelectedLoot(pickupSelectionIndex);
					} else if (navInput == (rpgCharacter.cameraID == 0 ? Navigation.Left : Navigation.Right))
					{
						pickupSelectionIndex = Mathf.Clamp(pickupSelectionIndex - 1, 0, nearbyInteractiveObjects.Count - 1);
						UIItemDisplay.inst(rpgCharacter.cameraID).AttachItem(nearbyInteractiveObjects[pickupSelectionIndex], rpgCharacter);
						UIItemPickupPanel.inst[rpgCharacter.cameraID].ChangeSelectedLoot(pickupSelectionIndex);
					}
				}
			}

			// Update the placement marker to match our drop zone in front of the player.
			if (heldObject != null)
			{
				dropTargetTile = GetDropTile();
				if (dropTargetTile != null)
				{
					lastValidDropTile = dropTargetTile;
					pickupPlaceTransform.position = Vector3.Lerp(pickupPlaceTransform.position, dropTargetTile._centerTop, Time.deltaTime * 10f);
					pickupPlaceTransform.gameObject.SetActive(true);
				} else
				{
					pickupPlaceTransform.gameObject.SetActive(false);
				}
			} else if (pickupPlaceTransform != null && pickupPlaceTransform.gameObject.activeSelf)
			{
				pickupPlaceTransform.gameObject.SetActive(false);
			}

			moved = false;
			// Process ladder movement.
			if (ladderClimbing)
			{
				Navigation dir = Navigation.None;
				bool interrupt = false;
				if (GetUseInput() && Time.time - lastInteract > 0.5f)
				{
					interrupt = true;
				} else
				{
					_rigidbody.velocity = Vector3.zero;
					float ladderClimbMultiplier = 0f;
                    
					if (rpgCharacter.inputMode == InputMode.Controller)
					{
						ladderClimbMultiplier = IC.inst.GetAxisY(rpgCharacter.controllerID, Sticks.Left);
					} else if (rpgCharacter.inputMode == InputMode.Mouse)
					{
						ladderClimbMultiplier = keyboardInput.y;
					}

					// Modify animation speed.
					if (canStepLadder && ladderClimbMultiplier != 0f)
					{
						float distToTarget = 0f;

						if (ladderClimbMultiplier > 0f)
						{
							// The half-unit offset measures from roughly the character's middle. A
							// value above -0.6 means the next step would pass the tile top, so the
							// climb hands over to the high-climb routine and is also sent to the
							// other clients.
							distToTarget = (_transform.position.y + 0.5f) - currentLadder._tile._centerTop.y;
							dir = Navigation.Up;
							// Check to see if we've reached the top of the ladder.
							if (distToTarget > -0.6f)
							{
								StartCoroutine(ProcessHighClimb(currentLadder._tile._centerTop, currentLadder._tile._transform.forward, true));
								if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
								{
									_pview.RPC("ProcessHighClimb", PhotonTargets.Others, currentLadder._tile._centerTop, currentLadder._tile._transform.forward, true);
								}
								interrupt = true;
							}

						} else
						{
							// Going down stops once the offset point is within 0.9 of the ladder
							// collider's lowest bound. After that, gravity takes over for the rest
							// of the drop.
							distToTarget = (_transform.position.y + 0.5f) - currentLadder.capsuleCollider.bounds.min.y;
							dir = Navigation.Down;
							// Check to see if we've reached the bottom of the ladder.
							if (distToTarget < 0.9f)
							{
								// Interrupt ladder climb to drop the character to the ground.
								interrupt = true;
							}
						}

						if (!interrupt)
						{
							// This stays false until something outside this method sets it again,
							// so each tweened half-unit step must finish before the next one
							// starts.
							canStepLadder = false;
						
							// Don't apply step force - instead step the character using a Tween.
							_transform.localPositionTo(0.35f, ladderClimbMultiplier > 0 ? Vector3.up * 0.5f : -Vector3.up * 0.5f, true);

							// Don't instantly repress.
							_animator.CrossFade(ladderClimbs[ladderStage], 0.2f);

							if (NM.inst.isOnlineGame && !NM.inst.inTransition && _pview.isMine)
							{
								_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, ladderClimbs[ladderStage], 0.2f, 0, 0f);
							}

							// The two climb animations alternate, so repeated steps switch hands.
							ladderStage = (ladderStage == 0 ? 1 : 0);
						}
					}
				}

				// Release ladder control!
				if (interrupt)
				{
					// A one-second fall block and a short input block after leaving the ladder
					// stop the release press from being read again as a new action.
					blockFall = Time.time + 1f;
					ladderClimbing = false;
					currentLadder = null;
					ToggleWeaponVisuals(true);
					// Leaving at the top is handled by the high-climb coroutine. Only a bottom
					// exit or a manual exit brings back gravity and the idle pose here.
					if (dir != Navigation.Up)
					{
						_rigidbody.useGravity = true;
						if (_pview.isMine)
						{
							_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
						}
						DelayCrossfade(anim_Idle, 0.1f);
						if (NM.inst.isOnlineGame && !NM.inst.inTransition && _pview.isMine)
						{
							_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim_Idle, 0.1f, 0, 0f);
						}
					}
					BlockInputForTime(0.2f);
				}

				return;
			}

			// Continue with normal traversal controls here.
			if (!blockInput)
			{
				// Blocking needs a shield in the left hand and is cancelled below for two-hand
				// weapons or during an attack. Drag is doubled while blocking and restored when it
				// ends.
				bool defendInput = GetBlockInput() && !highClimbing && !carryingObject && canAttack && !specialAttackActive && currentLeftWeapon.itemType == ItemType.Shield && !blockInput;
				bool aimInput = GetAimInput() && !highClimbing && !carryingObject && (!specialAttackActive || MovementEnabledSpecialAttack);
				bool dodgeBlockInput = GetBlockInput();

				// Check to see if, upon pressing the block key, we are attacking.
				// If so, we'll cancel the attack instead.
				if (dodgeBlockInput && !lastFrameBlockState && !highClimbing && !carryingObject && !specialAttackActive && !blockInput && attacking && nextAttack == AttackType.None)
				{
					Debug.Log("Attack path");
                    if (!specialAttackActive || MovementEnabledSpecialAttack)
                    {
	                    CancelAttack();
	                    currentAttackAnimation = "BLOCK";
	                    currentStaminaAmount = Mathf.Clamp(currentStaminaAmount - dodgeStaminaCost, 0f, maxStaminaAmount);
	                    staminaRechargeBlockTime = Time.time + 0.5f;
						return;
                    } else if (specialAttackActive && !MovementEnabledSpecialAttack)
                    {
						// Already attacking w/ special and we're pressing defend
						// Don't want to do anything once the state is all set up.
						defendInput = false;
                    }
				}

				// This must be saved after the check above, so the edge is detected only once per
				// press.
				lastFrameBlockState = dodgeBlockInput;
				
				if (rpgCharacter.twoHandEquipped || attacking)
				{
					defendInput = false;
				}

				// Handle defending state.
				if (!defending && defendInput)
				{
					_rigidbody.drag = startDrag * 2;
					_animator.Play(anim_defend);
				} else if (defending && !defendInput)
				{
					_rigidbody.drag = startDrag;
				}

				// Toggle aim state.
				aiming = aimInput;
				defending = defendInput;

				// Toggle sprint state.
				bool sprintInput = GetSprintInput();
				if (sprinting)
				{
					sprinting = (sprintInput && currentStaminaAmount > 0f);
				} else
				{
					// A new sprint needs the button to be released and pressed again, and more
					// than 5 stamina. An ongoing sprint continues down to any stamina above zero,
					// so holding the button after running dry does not restart the sprint.
					if (!lastSprintInput)
						sprinting = sprintInput && currentStaminaAmount > 5f;
					else
						sprinting = false;
				}
				lastSprintInput = sprintInput;

				// Every factor multiplies, so any zero factor (charging a ranged attack, aiming
				// flames, aiming) stops movement whatever the others are. For example, sprinting
				// at 1.5 in mid-air with a 0.5 dampener gives 0.75 times the base speed.
				float moveMultiplier = actualMoveSpeed * (carryingObject ? 1f : classMoveMultiplier) * 
					(sprinting && !carryingObject ? sprintMultiplier : 1f) * (isGrounded || climbing ? 1f : actualMidAirDampener) * (chargingRanged ? 0f : 1f) * 
					(spinning ? 0.30f : 1f) * (aimingFlames ? 0f : 1f) * (aiming ? 0f : 1f) * (turtling ? 0.25f : 1f);

				if (aiming)
				{
					bool canRangedAttackToggle = false;
					Collider target = null;
					// Do ranged positioning logic.
					Vector3 rangedTarget = GetRangedTarget(false, Vector3.zero, out canRangedAttackToggle, out target);
					if (canRangedAttackToggle && target != null)
					{
						rangedTargetTransform.position = new Vector3(target.bounds.center.x, target.bounds.max.y, target.bounds.center.z);
					}
					if (rangedTargetTransform.gameObject.activeSelf != canRangedAttackToggle)
					{
						rangedTargetTransform.gameObject.SetActive(canRangedAttackToggle);
					}
				} else if (rangedTargetTransform.gameObject.activeSelf)
				{
					rangedTargetTransform.gameObject.SetActive(false);
				}
				
				// Apply any potential move speed reductions, depending on terrain.
				if (currentTile != null && currentTile._Type == TileType.Mud)
				{
					// An Immunity ring's drawback is "SLOWER IN MUD", so speed drops to 0.33 instead of
					// 0.66 of its value.
					moveMultiplier *= (HasActiveRing(RingPerk.Immunity) ? 0.33f : 0.66f);
				}

				// Disable movement when certain actions are being taken.
				if (defending || attacking || castingMagic)
				{
					moveMultiplier = 0f;
				}

				if (heldObject != null)
				{
					moveMultiplier *= 0.7f;
				}

				if (HasEffect(EffectType.Bogged) || HasEffect(EffectType.Ice) || HasEffect(EffectType.Webbed))
				{
					moveMultiplier *= 0.5f;
				}

				if (beserking)
					moveMultiplier *= 1.6f;

				// Disable movement while the crossbow attack button is held.
				if (currentRightWeapon.itemType == ItemType.Crossbow && GetPrimaryAttackButtonRaw())
				{
					moveMultiplier = 0f;
				}

				Vector3 dodgeDir = Vector3.zero;
				if (!blockInput && !carryingObject && !castingMagic && isGrounded && !aimingFlames && !specialAttackActive && GetDodgeRollInput(out dodgeDir) && !turtling)
				{
					// A queued follow-up attack is left to play out. Only an attack with nothing
					// queued is cancelled before the dodge.
					if (attacking && nextAttack == AttackType.None)
					{
	                    if (!specialAttackActive || MovementEnabledSpecialAttack)
	                    {
							// Interrupt the current attack in case we are in attack previous, otherwise
							// next attack would carry over and do major damage.
							CancelAttack();

							// Disable the weapon's trail while dodging.
							ToggleWeaponTrail(0, true);
						}
					}
					InitiateDodge(dodgeDir);
				}

				if (GetHealthPotionInput())
				{
					UseHealthPotion();
				}

				if (GetManaPotionInput())
				{
					UseManaPotion();
				}

				// Process Special Attack.
				SpecialAttackType specAttackType = GetSpecialAttack();
				bool hasUsedSpecialAttack = false;
				// A special attack always ends the frame. For a controller, the click is consumed
				// so it cannot also start a primary attack.
				if (specAttackType != SpecialAttackType.None && CanSpecialAttack)
				{
					lastSpecialAttackInput = MouseAttackInput.Keyboard;
						ProcessSpecialAttack(specAttackType, out hasUsedSpecialAttack);
					if (rpgCharacter.inputMode == InputMode.Controller)
					{
						// Prevent any other attack processing. 
						IC.inst.ConsumeClick(rpgCharacter.controllerID);
					}
					return;
				}

				// Only allow normal attacks when not activating special attacks AND when on the ground.
				if (!hasUsedSpecialAttack && !spinning && !aimingFlames && isGrounded)
				{
					if (GetPrimaryAttackButton() && !castingMagic && !carryingObject && Time.time > nextAttackTime)
					{
						nextAttackInput = Time.time + 0.35f;
						PrimaryAttack();
					} else if (GetSecondaryAttackButton() && !castingMagic && !carryingObject && !iceShieldActive)
					{
						SecondaryAttack();
					}
				}

				// Check to see if something solid is directly in front of us, reduce move speed if it is.
				RaycastHit stepHit;
				// Something solid just beyond the capsule radius halves the speed. Trigger
				// colliders are ignored.
				if (Physics.Raycast(_collider.bounds.center, _transform.forward, out stepHit, _capsuleCollider.radius + 0.15f, isGroundedMask))
				{
					if (!stepHit.collider.isTrigger)
						moveMultiplier *= 0.5f;
				}

				if (rpgCharacter.inputMode == InputMode.Controller)
				{
					usingPathfinding = false;

					// New controller input.
					ControllerMoveInput(moveMultiplier, sprinting, out moved);
				} else if (rpgCharacter.inputMode == InputMode.Mouse)
				{
					mouseLook = ProcessMouse(out mouseMagnitude);
					// With keyboard pathfinding, any direction key pauses the path. A frame with
					// key movement ends pathfinding.
					if (usingPathfinding && !defending)
					{
						// Allow pausing forward movement by pressing any direction,
						// resuming pathfinding traversal once those keys are released.
						KeyboardMoveInput(moveMultiplier, sprinting, out moved);

						if (!moved)
						{
							FollowPath(moveMultiplier, sprinting, out moved);
						} else
						{
							usingPathfinding = false;
						}
					} else
					{
						KeyboardMoveInput(moveMultiplier, sprinting, out moved);
					}
				}	else if (rpgCharacter.inputMode == InputMode.Touch)
				{
					TouchMoveInput(moveMultiplier, sprinting, out moved);
				}

				// When sprinting, consume stamina, and deplete recharge block timer.
				if (moved && sprinting)
				{
					currentStaminaAmount = Mathf.Clamp(currentStaminaAmount - (Time.deltaTime * SprintCostPerSecond), 0f, maxStaminaAmount);
					staminaRechargeBlockTime = Time.time + 0.25f;
				}

				if (GetUseInput())
				{
					if (heldObject != null)
					{
						CarryObject droppingItem = heldObject;
						// When the drop succeeds, the dropped object is registered again as a
						// nearby pickup so it can be picked back up.
						if (DropObject(null, false, true))
						{
							RegisterNearbyItemPickup(droppingItem.interactiveObject);
						} else
						{	
							UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("CANNOT DROP OBJECT HERE");
						}
					} else
					{
						if (nearestPickup != null && !attacking && !specialAttackActive)
						{
							ProcessInteractiveObject();
							// Interacting may disable this component. In that case, the hero is
							// forced to idle and the rest of the frame is skipped.
							if (!enabled)
							{
								ForceIdleAnimation();
								return;
							}
						}
					}
				}

				if (GetSwapWeaponInput())
				{
					if (currentRightWeaponAlt != null)
					{
						if (!attacking)
						{
							if (!highClimbing)
							{
								if (!specialAttackActive || MovementEnabledSpecialAttack)
								{
									if (isGrounded)
									{
										if (!carryingObject)
										{
											if (!dodging)
											{
												// A swap switches between the primary and alternate
												// weapon. It marks the right-hand slot dirty, resets
												// the animation, and clears the cached item display.
												if (canAttack && Time.time > blockSwapWeaponUntil)
												{
													UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("SWAPPED WEAPON");
													rpgCharacter.primaryWeapon = !rpgCharacter.primaryWeapon;
													rpgCharacter.dirtySlots.Add(EquipmentSlot.RightHand);
													UpdateWeaponVisuals(false);

													_animator.Play(anim_Idle);
													IdleReset();
													UIPanelPlayerStatsDetails.statsPanels[rpgCharacter.cameraID].ClearCachedItems();
												}
											} else
											{
												UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("YOU CANNOT SWAP WEAPONS WHILE DODGING!");
											}
										} else
										{
											UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("YOU CANNOT SWAP WEAPONS WHILE CARRYING OBJECTS!");
										}
									}
								} else
								{
									UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("YOU CANNOT SWAP WEAPONS WHILE ATTACKING!");
								}
							} else
							{
								UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("YOU CANNOT SWAP WEAPONS WHILE CLIMBING!");
							}
						} else
						{
							UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("YOU CANNOT SWAP WEAPON WHILE ATTACKING!");
						}
					} else
					{
						UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("NO SECONDARY WEAPON EQUIPPED!");
					}
				}
			}

			if (inCombat && Time.time > lastJitter + positionJitterFrequency)
			{
				JitterCombatPositions();
				lastJitter = Time.time;
			}

			// Push state to property.
			moving = moved;

			// Check for steps and climbables (while moving is true only).
			if (moved)
			{
				// Climb checks run only on frames with movement. Otherwise, climbing is cleared.
				if (CheckClimb())
				{
					ClimbCharacter();
					climbing = true;
				} else
				{
					climbing = false;
				}
			} else
			{
				climbing = false;
			}

			// Send sync information more often if
			// we are moving.
			if (syncRB != null)
				syncRB.updatesPerSecond = (moving ? 6 : 2);

			// The Agility effect allows recharge even while the block timer is running.
			if (Time.time > staminaRechargeBlockTime || HasEffect(EffectType.GiftOfAgility))
				ProcessStaminaRecharge();

			//position stuff
			if (currentTile != null)
			{
				//if you're on a toxic tile, poison yourself
				if (currentTile._Type == TileType.Toxic)
				{
					// Hazard effects are applied only when not already present, so they do not
					// stack while standing on a tile. On lava, a FireLord takes half of the usual
					// 50% of starting health.
					if (!HasEffect(EffectType.Poison))
					{
						// Poison lasts 3 seconds with a value of 40% of starting health.
						Effect poisonEffect = new Effect(3f, EffectType.Poison, (float)startHealth * 0.4f);
						AddEffect(poisonEffect);
					}
				} else if (currentTile._Type == TileType.Lava)
				{
					if (!HasEffect(EffectType.Fire))
					{
						float lavaDamage = (float)startHealth * 0.5f;
						if (rpgCharacter.charClass == Classes.FireLord)
						{
							lavaDamage *= 0.5f;
						}
						Effect fireEffect = new Effect(3f, EffectType.Fire, lavaDamage);
						AddEffect(fireEffect);
					}
				} else if (currentTile.IsWater())
				{
					// Water puts out an active fire effect.
					if (HasEffect(EffectType.Fire))
					{
						RemoveEffect(EffectType.Fire);
					}
				}
			}

			// Update the head / arrow icon.
			if (GM.inst.state == GameState.Game)
			{
				if (DragonController.inst == null && PhotonNetwork.offlineMode)
				{
					if (CameraManager.inst.isSplitscreen)
					{
						UIPlayerArrow.inst[rpgCharacter.cameraID].DoUpdate_Local(rpgCharacter.cameraID, _transform.position);
					} else
					{
						if (UIPlayerArrow.inst[rpgCharacter.cameraID].arrow.cachedGameObject.activeInHierarchy)
							UIPlayerArrow.inst[rpgCharacter.cameraID].Shutdown();
					}
				}
			}

			// Only check tile when there's actual movement occuring that could affect tile.
			if (moving || !isGrounded || defending || dodging || attacking || Mathf.Abs(_rigidbody.velocity.magnitude) > 0.2f)
			{
				UpdateCurrentTile();
			} else
			{
				// When not moving, reset the tile movement state and hide the splash.
				tileMovementState = TileMovementState.None;
				if (_splash._particles.emit)
					_splash.Show(false);
			}

			// Splash effects.
			if (currentTile != null)
			{
				if (currentTile.IsWater())
				{
					Vector3 pos = new Vector3(_transform.position.x, currentTile._centerTop.y, _transform.position.z);
					if (moving)
						pos += _transform.forward * 0.5f;

					_splash.Position(pos, moving);
				} else
				{
					if (_splash._particles.emit)
						_splash.Show(false);
				}
			} else
			{
				if (_splash._particles.emit)
					_splash.Show(false);
			}

		} else if (GM.inst.state == GameState.Game)
		{
			// Update icon even when maybe not updating transform.
			ProcessEffects(false);

			// The arrow index for a remote hero is its position in the character list, not a
			// camera ID; -1 means the character is not listed, and the length check covers lists
			// longer than the arrow array.
			int thisP = GM.theCharacters.IndexOf(rpgCharacter);
			if (UIPlayerArrow.inst.Length > thisP && thisP > -1)
			{
				UIPlayerArrow.inst[thisP].DoUpdate(_transform.position, (int)rpgCharacter.charClass, isDead);
			}

			if (!isShowingPlayerName)
			{
				isShowingPlayerName = true;

				if (healthDisplay == null)
					healthDisplay = UIManager.inst.DeployPlayerDisplay(this);

				if (healthDisplay != null)
				{
					if (!string.IsNullOrEmpty(rpgCharacter.name))
						healthDisplay.UpdateLabel(rpgCharacter.name.ToUpper());
					else
						healthDisplay.UpdateLabel("Network Character");

					NGUITools.SetActive(healthDisplay.gameObject, true);
				}
			}
		}

		// Both branches of the ownership check reach this point, so a remote hero always takes the
		// else branch and stays at the minimum move speed.
		if (moved)
		{
			// Lerp the current move speed value, to help manage multiple direction movement speed smoothing.
			actualMoveSpeed = Mathf.Lerp(actualMoveSpeed, actualMaxMoveSpeed * (currentTile != null && currentTile._Type == TileType.Mud ? rpgCharacter.mudMoveMultiplier : 1f), Time.deltaTime * 1.5f);
		} else
		{
			actualMoveSpeed = minMoveSpeed;
		}

		// Update animator.
		UpdateAnimator(false);

		// Apply godmode.
		if (godMode)
		{
			currentStaminaAmount = maxStaminaAmount;
			if (magicCharge != 100f)
				magicCharge = 100f;
		}

		// Ensure stamina is always max in menu state.
		if (GM.inst.state == GameState.Menu)
			currentStaminaAmount = maxStaminaAmount;
	}
}
