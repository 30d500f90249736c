/*
 * Turns each player's input into the character's combat, menu and movement actions, and then
 * carries out some of those actions. The Get…Input and Get…Button methods read the source selected
 * by rpgCharacter.inputMode: gamepad through IC with a controller ID, or mouse plus keyboard
 * bindings. Touch branches return nothing. Several methods write timing and flag fields such as
 * nextAttackInput, lastMouseAttackInput and triggerControllerWeaponSwap, so calling them does more
 * than poll. PrimaryAttack and SecondaryAttack choose and play animations and send them to other
 * clients over Photon. The Deploy methods run the class-specific heavy attacks, and the level-up
 * code drives a four-second light and particle effect across the network.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public partial class CharController : MonoBehaviour {
    /// <summary>
    /// Builds a flat, camera-relative direction from stick values: h scales the camera's right axis
    /// and v its forward axis. The y parts are zeroed so the direction stays horizontal. Unity's
    /// normalized returns the zero vector for zero input, so no input gives Vector3.zero.
    /// </summary>
    private Vector3 GetThumbstickRotation(float h, float v) {
        Vector3 tmpH = CameraManager.inst.cameraRotate[this.rpgCharacter.cameraID].right * h;
        Vector3 tmpV = CameraManager.inst.cameraRotate[this.rpgCharacter.cameraID].forward * v;
        tmpH.y = 0;
        tmpV.y = 0;
        return (tmpH + tmpV).normalized;
    }

    /// <summary>
    /// Reads the left stick of this character's controller and builds the same camera-relative
    /// direction. GetDodgeRollInput relies on a zero result meaning the stick is centred.
    /// </summary>
    private Vector3 GetThumbstickRotation() {
        Vector3 tmpH = CameraManager.inst.cameraRotate[this.rpgCharacter.cameraID].right * IC.inst.GetAxisX(rpgCharacter.controllerID, Sticks.Left);
        Vector3 tmpV = CameraManager.inst.cameraRotate[this.rpgCharacter.cameraID].forward * IC.inst.GetAxisY(rpgCharacter.controllerID, Sticks.Left);
        tmpH.y = 0;
        tmpV.y = 0;
        return (tmpH + tmpV).normalized;
    }

    /// <summary>
    /// Casts from the mouse through the main camera and returns the flattened unit direction from
    /// the character to the chosen point. magnitude receives the squared horizontal distance: a
    /// point 3 units away gives 9. The method also sets lastMMHitPos, currentTarget and
    /// lastClickedCollider.
    /// </summary>
    private Vector3 ProcessMouse(out float magnitude) {
        magnitude = 0;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hits = Physics.RaycastAll(ray, 100f, (int)clickMovementLayerMask);
        if(hits.Length > 0) {
            int index = 0;
            //prefer the enemy hit
            float markerDistance = 99999;
            // RaycastAll does not sort its hits by distance. The first hit tagged Enemy wins
            // outright; otherwise the hit whose height is closest to the character's own y is
            // kept.
            for(int i = 0; i < hits.Length; i++) {
                if(hits[i].collider.gameObject.CompareTag("Enemy")) {
                    index = i;
                    break;
                } else {
                    if(Mathf.Abs(_transform.position.y - hits[i].point.y) < markerDistance) {
                        index = i;
                        markerDistance = Mathf.Abs(_transform.position.y - hits[i].point.y);
                    }
                }
            }
            RaycastHit hit = hits[index];
            Vector3 clickPos = hit.point;
            // Flattening to the character's height keeps the direction and squared distance
            // horizontal.
            clickPos.y = _transform.position.y;
            lastMMHitPos = clickPos;

            float mag = (clickPos - _transform.position).sqrMagnitude;
            magnitude = mag;
            // Enemy targets use the flattened point. Tiles use the top of their collider bounds so
            // the target sits on the surface. Anything else uses the raw hit point.
            if(hit.collider.CompareTag("Enemy")) {
                this.currentTarget = clickPos;
            } else if(hit.collider.CompareTag("Tile")) {
                this.currentTarget = new Vector3(hit.point.x, hit.collider.bounds.max.y, hit.point.z);
            } else {
                this.currentTarget = hit.point;
            }
            this.lastClickedCollider = hit.collider;

            return (clickPos - _transform.position).normalized;
        } else {
            this.lastClickedCollider = null;

            float maxD = 10f;
            
            Vector3 projectPoint = ray.GetPoint(maxD);
            projectPoint.y = _transform.position.y;
            lastMMHitPos = projectPoint;

            magnitude = (projectPoint - _transform.position).sqrMagnitude;

            return (projectPoint - _transform.position).normalized;
        }
    }

    /// <summary>
    /// Throttled primary-attack check. On a controller, A counts only while LB is not held, because
    /// LB+A is the first special attack in GetSpecialAttack.
    /// </summary>
    public bool GetPrimaryAttackButton() {
        if(GM.inst.state == GameState.Menu) return false;

        if(Time.time < this.nextAttackInput) return false;

        if(rpgCharacter.inputMode == InputMode.Touch) {
            
        } else if(rpgCharacter.inputMode == InputMode.Controller) {
            return IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.A) && (!IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.LB));
        } else if(rpgCharacter.inputMode == InputMode.Mouse) {
            // A mouse click that is not over the UI sets a 0.35 s gap before the next click
            // counts. In Default mouse mode it also turns the character toward mouseLook right
            // away. The keyboard binding skips both the gap and the turn.
            if(Input.GetMouseButton(0) && !UICamera.isOverUI) {
                this.nextAttackInput = Time.time + 0.35f;
                //only rotate toward mouse pos is working normal mouse input mode
                if(this.rpgCharacter._user.s.mouseInputType == MouseInputType.Default) {
                    this._transform.rotation = Quaternion.LookRotation(mouseLook);
                }
                this.lastMouseAttackInput = MouseAttackInput.Mouse;
                return true;
            } else if(IC.inst.GetKey(KBAction.AttackLight)) {
                this.lastMouseAttackInput = MouseAttackInput.Keyboard;            
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same button logic as GetPrimaryAttackButton, but with no nextAttackInput gap and no turning.
    /// The mouse branch does not update lastMouseAttackInput; only the keyboard branch does.
    /// </summary>
    public bool GetPrimaryAttackButtonRaw() {
        if(GM.inst.state == GameState.Menu) return false;
        if(rpgCharacter.inputMode == InputMode.Touch) {

        } else if(rpgCharacter.inputMode == InputMode.Controller) {
            return IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.A) && (!IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.LB));
        } else if(rpgCharacter.inputMode == InputMode.Mouse) {
            if(Input.GetMouseButton(0) && !UICamera.isOverUI) {
                return true;
            } else if(IC.inst.GetKey(KBAction.AttackLight)) {
                this.lastMouseAttackInput = MouseAttackInput.Keyboard;            
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Heavy-attack check. The controller uses the frame B goes down, the mouse uses the frame
    /// button 1 goes down, and the keyboard uses the frame AttackHeavy is released.
    /// </summary>
    public bool GetSecondaryAttackButton() {
        if(GM.inst.state == GameState.Menu) return false;

        bool pressed = false;
        
        if(rpgCharacter.inputMode == InputMode.Touch) {
           
        } else if(rpgCharacter.inputMode == InputMode.Controller) {
            pressed = IC.inst.GetInputDown(rpgCharacter.controllerID, GamePadInput.B) && !IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.LB);
        } else if(rpgCharacter.inputMode == InputMode.Mouse) {
            // The turn happens as soon as the right button goes down, before the stamina check
            // below. A click that is then refused for lack of stamina has still turned the
            // character.
            if( !UICamera.isOverUI && Input.GetMouseButtonDown(1) ) {
                //rotate toward camera forward if in batman input mode
                if(rpgCharacter._user.s.mouseInputType == MouseInputType.Batman) {
                    this._transform.rotation = Quaternion.LookRotation(GetCameraForwardRotation());
                } else {
                    this._transform.rotation = Quaternion.LookRotation(mouseLook);
                }
                pressed = true;
            }
            if(!pressed && IC.inst.GetKeyUp(KBAction.AttackHeavy)) {
                pressed = true;
            }
        }   
        // A press without enough stamina is cancelled. The warning is limited to one every 3 s:
        // with a cost of 30 and 20 stamina, holding attempts return false and the message shows
        // once per 3 s.
        if(pressed && currentStaminaAmount < secondaryAttackStaminaCost) {
            if(Time.time > this.nextStaminaMessage) {
                UIPlayerInfo.inst(this.rpgCharacter.cameraID).AddInfo(string.Format("[FFC900]{0} STAMINA REQUIRED FOR HEAVY ATTACK", secondaryAttackStaminaCost));
                this.nextStaminaMessage = Time.time + 3f;
            }
            pressed = false;
        }
        return pressed;
    }

    public bool GetOpenCharacterMenuInput() {
        // While in the Menu state the input is blocked only if there are no adventures loaded and
        // the game is offline.
        if(GM.inst.state == GameState.Menu && AdventureManager.inst.adventuresMap.Count < 1 && !NM.inst.isOnlineGame) {
            return false;
        }
        if(Time.time < this.inventoryInputDelay) return false;
        // externalOpenMenuInput is a one-shot request: it is cleared here and returned as a single
        // true, and it takes priority over the device checks.
        if(externalOpenMenuInput) {
            this.externalOpenMenuInput = false;
            return true;
        }
        if(rpgCharacter.inputMode == InputMode.Controller) {
            // The controller branch reports whether BACK is held, not the frame it was pressed, so
            // it returns true on every frame it stays down and inventoryInputDelay has passed.
            return IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.BACK);
        } else if(rpgCharacter.inputMode == InputMode.Mouse) {
            return IC.inst.GetKeyUp(KBAction.Inventory);
        }
        return false;
    }

    /// <summary>
    /// Weapon-swap check. On a controller, holding RB while Y is down arms
    /// triggerControllerWeaponSwap, and the swap fires when Y is released. Releasing RB first still
    /// fires it, because the flag stays set.
    /// </summary>
    public bool GetSwapWeaponInput() {
        if(GM.inst.state == GameState.Menu) return false;
        bool pressed = false;
        if(rpgCharacter.inputMode == InputMode.Touch) {

        } else if(rpgCharacter.inputMode == InputMode.Controller) {
            if(IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.RB) && IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.Y)) {
                triggerControllerWeaponSwap = true;
            }
            if(IC.inst.GetInputUp(rpgCharacter.controllerID, GamePadInput.Y) && triggerControllerWeaponSwap) {
                pressed = true;
                triggerControllerWeaponSwap = false;
            }
        } else if(rpgCharacter.inputMode == InputMode.Mouse) {
            pressed = IC.inst.GetKeyUp(KBAction.HotSwapWeapon);
        }
        // Presses less than 0.2 s after the last accepted swap are dropped. An accepted swap
        // stamps lastInput and plays the swap sound at the character.
        if(pressed && Time.time > lastInput + 0.2f) {
            this.lastInput = Time.time;

            SoundManager.inst.PlaySFXat(SFX.SwitchWeapon, _transform.position, 1f);
            return true;
        }
        return false;
    }

    public bool GetMagicAttackInput() {
        return false;
    }

    /// <summary>
    /// Unlike the other inputs, this one is not blocked in the Menu state. The controller reads the
    /// release of X; the mouse path reads the release of the Interact key.
    /// </summary>
    public bool GetUseInput() {
        if(rpgCharacter.inputMode == InputMode.Touch) {

        } else if(rpgCharacter.inputMode == InputMode.Controller) {
            return IC.inst.GetInputUp(rpgCharacter.controllerID, GamePadInput.X);
        } else if(rpgCharacter.inputMode == InputMode.Mouse) {
            return IC.inst.GetKeyUp(KBAction.Interact);
        }
        return false;   
    }

    /// <summary>
    /// Returns true with a flat unit direction in angle only if a direction exists. A dodge with no
    /// stick or movement key input returns false, and Webbed blocks it outright.
    /// </summary>
    public bool GetDodgeRollInput(out Vector3 angle) {
        angle = Vector3.zero;
        if(GM.inst.state == GameState.Menu) return false;
        if(HasEffect(EffectType.Webbed)) return false;
        if(rpgCharacter.inputMode == InputMode.Touch) {
        } else if(rpgCharacter.inputMode == InputMode.Controller) {
            // Y counts only with LB and RB both released, because LB+Y is the fourth special
            // attack and RB+Y arms the weapon swap.
            if(IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.Y) 
               && !IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.LB) 
               && !IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.RB)) {
                Vector3 tmpAngle = GetThumbstickRotation();
                if(tmpAngle != Vector3.zero) {
                    angle = tmpAngle;
                    return true;
                } 
            }
        } else if(rpgCharacter.inputMode == InputMode.Mouse) {
            float ah = 0;
            float av = 0;
            // Note the argument order: av is the first out value and ah the second. Below, av
            // scales the camera's right axis and ah its forward axis.
            this.GetKeyboardMoveInputSnapshot(out av, out ah);

            if(IC.inst.GetKey(KBAction.Dodge)) {
                if(av != 0 || ah != 0) {
                    Vector3 tmpH = CameraManager.inst.cameraRotate[this.rpgCharacter.cameraID].right * av;
                    Vector3 tmpV = CameraManager.inst.cameraRotate[this.rpgCharacter.cameraID].forward * ah;
                    tmpH.y = 0;
                    tmpV.y = 0;
                    angle = (tmpH + tmpV).normalized;
                    return true;
                }
            }
        }

        return false;
    }

    public bool GetPauseInput() {
        if(GM.inst.state == GameState.Menu) return false;
        if(rpgCharacter.inputMode == InputMode.Touch) {

        } else if(rpgCharacter.inputMode == InputMode.Controller) {
            // After START is released, ConsumeClick is called on the same controller when the
            // pause fires.
            bool pressed = IC.inst.GetInputUp(rpgCharacter.controllerID, GamePadInput.START);
            if(pressed) {
                IC.inst.ConsumeClick(rpgCharacter.controllerID);
            }
            return pressed;
        } else if(rpgCharacter.inputMode == InputMode.Mouse) {
            return IC.inst.GetKeyUp(KBAction.Pause);
        }
        return false;
    }

    /// <summary>
    /// On a controller a special attack needs LB held plus the release of a face button. On the
    /// keyboard it needs the release of one of four bindings. Buttons are checked in the order
    /// first to fourth, so only one type is returned per call, and None when nothing matches.
    /// </summary>
    public SpecialAttackType GetSpecialAttack() {
        if(GM.inst.state == GameState.Menu) return SpecialAttackType.None;
        SpecialAttackType inputType = SpecialAttackType.None;
        if(rpgCharacter.inputMode == InputMode.Touch) {

        } else if(rpgCharacter.inputMode == InputMode.Controller) {
            if(IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.LB)) {
                if(IC.inst.GetInputUp(rpgCharacter.controllerID, GamePadInput.A)) {
                    inputType = SpecialAttackType.First;
                } else if(IC.inst.GetInputUp(rpgCharacter.controllerID, GamePadInput.B)) {
                    inputType = SpecialAttackType.Second;
                } else if(IC.inst.GetInputUp(rpgCharacter.controllerID, GamePadInput.X)) {
                    inputType = SpecialAttackType.Third;
                } else if(IC.inst.GetInputUp(rpgCharacter.controllerID, GamePadInput.Y)) {
                    inputType = SpecialAttackType.Fourth;
                }
            }
        } else if(rpgCharacter.inputMode == InputMode.Mouse) {
            if(IC.inst.GetKeyUp(KBAction.SpecialAttack1)) {
                inputType = SpecialAttackType.First;
            } else if(IC.inst.GetKeyUp(KBAction.SpecialAttack2)) {
                inputType = SpecialAttackType.Second;
            } else if(IC.inst.GetKeyUp(KBAction.SpecialAttack3)) {
                inputType = SpecialAttackType.Third;
            } else if(IC.inst.GetKeyUp(KBAction.SpecialAttack4)) {
                inputType = SpecialAttackType.Fourth;
            }
        }
        return inputType;
    }

    private bool GetHealthPotionInput() {
        if(GM.inst.state == GameState.Menu) return false;
        if(rpgCharacter.inputMode == InputMode.Touch) {

        } else if(rpgCharacter.inputMode == InputMode.Controller) {
            // The D-pad state comes from currentDpadNavigation: Up drinks health and Down drinks
            // mana. Each counts only while Y is not held.
            return this.currentDpadNavigation == Navigation.Up && !IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.Y);
        } else if(rpgCharacter.inputMode == InputMode.Mouse) {
            return IC.inst.GetKeyUp(KBAction.DrinkHealth);
        }
        return false;  
    }

    private bool GetManaPotionInput() {
        if(GM.inst.state == GameState.Menu) return false;
        if(rpgCharacter.inputMode == InputMode.Touch) {

        } else if(rpgCharacter.inputMode == InputMode.Controller) {
            return this.currentDpadNavigation == Navigation.Down && !IC.inst.GetInput(rpgCharacter.controllerID, GamePadInput.Y); 
        } else if(rpgCharacter.inputMode == InputMode.Mouse) {
            return IC.inst.GetKeyUp(KBAction.DrinkMana);
        }
        return false;  
    }

    public bool GetSnapCameraInput() {
        if(rpgCharacter.inputMode == InputMode.Controller) {
            // A right-stick click counts only when the stick reads exactly zero on both axes, so
            // pushing the stick while clicking does not snap the camera.
            return IC.inst.GetInputUp(rpgCharacter.controllerID, GamePadInput.RIGHTSTICK)
            && IC.inst.GetAxisX(rpgCharacter.controllerID, Sticks.Right) == 0 
            && IC.inst.GetAxisY(rpgCharacter.controllerID, Sticks.Right) == 0;
        } else if(rpgCharacter.inputMode == InputMode.Mouse) {
            // The key release is ignored while either turn key is held.
            return IC.inst.GetKeyUp(KBAction.SnapCamera) && !IC.inst.GetKey(KBAction.TurnLeft) && !IC.inst.GetKey(KBAction.TurnRight);
        }
        return false;
    }

    
    public void LevelUpEffects() {
        // isUpgrading stops a second effect starting while one is still running; the coroutine
        // clears it when it ends. The health reset and stat update at the bottom run on every
        // call, even when the guard skips the effect.
        if(!isUpgrading) {
            this.isUpgrading = true;
            StartCoroutine(PlayLevelUpEffect());
            // Only the owning client sends the RPC. It carries the object name and the new level
            // so other clients can update that character's level.
            if(NM.inst.isOnlineGame && this._pview.isMine) {
                this._pview.RPC("Network_PlayLevelupEffect", PhotonTargets.Others, new object[]{name, rpgCharacter.level});
            }

            if(rpgCharacter.cameraID > -1) {
                UILevelupInfo.inst(rpgCharacter.cameraID).ShowLevelUp(rpgCharacter.level);
                UIPanelPlayerStatsDetails.statsPanels[rpgCharacter.cameraID].UpdateLevelDisplay();
            }
            // The level is also published as the "L" custom property on the Photon owner.
            if(NM.inst.isOnlineGame) {
                ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
                table.Add("L", rpgCharacter.level);
                this._pview.owner.SetCustomProperties(table);
            }
        }

        if(UISecondaryAttack.inst != null && rpgCharacter.cameraID > -1)
            UISecondaryAttack.inst[rpgCharacter.cameraID].SetPower(this.magicCharge, rpgCharacter.level);
        
        // Health is reset to startHealth and then working stats are rebuilt. That order means
        // UpdateWorkingStats sees the refilled value.
        this.Health = (float)startHealth;
        UpdateWorkingStats();
    }

    [RPC]
    public void Network_PlayLevelupEffect(string playerName, int level) {
        if(LevelManager.inst != null) {
            CharController cc = LevelManager.inst._characters.Find(p => p.name == playerName);
            if(cc != null) {
                cc.rpgCharacter.level = level;
            }
        }
        StartCoroutine(PlayLevelUpEffect());
    }

    /// <summary>
    /// Four-second effect. For the first 2 s light intensity rises by 1 per second, capped at 3, so
    /// it reaches about 2. After that it falls by 2 per second, reaching 0 about one second later
    /// and staying there. The spin speed starts at 5 degrees per second and grows by 1 each second,
    /// to about 9.
    /// </summary>
    IEnumerator PlayLevelUpEffect() {
        this.upgradeLight.range = 5;

        foreach(ParticleSystem p in upgradeParticles) {
            p.Play();
        }
        
        SoundManager.inst.Play_Levelup(_transform.position);

        float spinner = 5f;
        float timer = 4f;
        float lightIntensity = 0;
        while(timer > 0) {
            timer -= Time.deltaTime;
            spinner += Time.deltaTime;
            if(timer > 2f) {
                lightIntensity = Mathf.Clamp(lightIntensity + Time.deltaTime, 0f, 3f);
            } else {
                lightIntensity = Mathf.Clamp(lightIntensity - Time.deltaTime * 2f, 0f, 3f);
            }
            this.upgradeRoot.Rotate(Vector3.up * spinner * Time.deltaTime);
            upgradeLight.intensity = lightIntensity;
            
            yield return null;
        }

        this.isUpgrading = false;
    }

    /// <summary>
    /// Asks FeatherPath for a route from the current position. A route with at least two nodes
    /// resets the path cursor and starts seeking path[1], skipping the first node. Shorter or null
    /// results only log an error and leave the previous path fields unchanged.
    /// </summary>
    public void WalkTo(Vector3 pos) {
        if(this.fetchingPath) return;
        this.fetchingPath = true;
        this.path = FeatherPath.inst.FindPath(this._transform.position, pos, false);
        if(this.path != null && this.path.Count > 1) {
            this.pathLength = this.path.Count;
            this.pathIndex = 0;
            this.distMag = 0;
            this.seekPos = this.path[1];
            this.usingPathfinding = true;
        }  else {
            Debug.LogError("Oh noes, path length is kaput !!");
        }
        this.fetchingPath = false;
    }

    /// <summary>
    /// occupiedPositions and combatPositions are parallel arrays. A slot is handed to enemy if it
    /// is empty or if its occupant no longer targets this character, and that slot's offset is
    /// returned. When every slot holds an enemy targeting this character, Vector3.zero is returned
    /// and nothing is recorded.
    /// </summary>
    public Vector3 GetOpenTargetOffset(EnemyController enemy) {
        for(int i = 0; i < this.occupiedPositions.Length; i++) {
            if(occupiedPositions[i] == null || occupiedPositions[i] != null && occupiedPositions[i].targetController != this) {
                occupiedPositions[i] = enemy;
                return combatPositions[i];
            }
        }
        return Vector3.zero;
    }

    void JitterCombatPositions() {
        for(int i = 0; i < this.combatPositions.Length; i++) {
            // Random.Range with ints excludes the upper bound, so it yields 0–9. Values above 5
            // (6, 7, 8 or 9) re-roll a slot, about 40% of the time. The new offset is a
            // unit-length direction on the XZ plane.
            if(Random.Range(0, 10) > 5) {
                Vector2 offset = Random.insideUnitCircle.normalized;
                combatPositions[i] = new Vector3(offset.x, 0, offset.y);
                combatPositions[i].y = 0;
                
                // An enemy already holding the slot gets the new offset straight away, so its
                // targetCombatOffset stays matched to combatPositions.
                if(this.occupiedPositions[i] != null) {
                    occupiedPositions[i].targetCombatOffset = combatPositions[i];
                }
            }
        }
    }

    /// <summary>
    /// Returns the active camera's forward axis flattened to the ground and normalized. The
    /// right-axis term is multiplied by zero and adds nothing.
    /// </summary>
    public Vector3 GetCameraForwardRotation() {
        Vector3 tmpH = new Vector3();
        Vector3 tmpV = new Vector3();
        tmpH = CameraManager.inst.cameraRotate[this.rpgCharacter.cameraID].right * 0;
        tmpV = CameraManager.inst.cameraRotate[this.rpgCharacter.cameraID].forward * 1;
        tmpH.y = 0;
        tmpV.y = 0;
        return (tmpH + tmpV).normalized;
    }

    public void PrimaryAttack() {
        // Melee requires canAttack and no climbing. Each accepted call clears canAttack and
        // queuedAttack and logs the attack.
        if(combatType == CombatType.Melee) {
            if(!climbing && !highClimbing && canAttack) {
                if(rpgCharacter.inputMode == InputMode.Mouse) {
                    if(this.rpgCharacter._user.s.mouseInputType == MouseInputType.Batman) {
                        //using wasd or stick means we need to not smack directions
                        if(this.lastMouseAttackInput == MouseAttackInput.Mouse && this.currentInput.x == 0f && this.currentInput.y == 0f) {
                            this._transform.rotation = Quaternion.LookRotation(GetCameraForwardRotation());
                        }
                    } else {
                        if(this.lastMouseAttackInput == MouseAttackInput.Mouse) {
                            this._transform.rotation = Quaternion.LookRotation(mouseLook);
                        }
                    }
                }

                nextAttack = AttackType.Light;
                canAttack = false;
                int animId = -1;
                // An animation plays only when no attack is running. During an attack the call
                // just advances currentAttackAnimation from Attack1 to Attack2 to Attack3, stays
                // at Attack3, and leaves animId at -1, so nothing is played or sent.
                if(!attacking) {
                    this.currentAttackAnimation = "Attack1";
                    if(this.currentAnimationSet == null) {
                        animId = this.attackStage1[0];
                    } else {
                        animId = this.currentAnimationSet.GetAttack(1);
                    }
                } else {
                    //light attack chain
                    if(this.currentAttackAnimation == "Attack1") {
                        this.currentAttackAnimation = "Attack2";
                    } else if(this.currentAttackAnimation == "Attack2") {
                        this.currentAttackAnimation = "Attack3";
                    }

                }
                if(animId != -1) {
                    this._animator.Play(animId, 0, 0);
                    // Other clients are told to play the same animation only online and outside a
                    // transition.
                    if(NM.inst.isOnlineGame && !NM.inst.inTransition) {
                        this._pview.RPC("Network_PlayAnimation", PhotonTargets.Others, animId);
                    }
                }
                rpgCharacter.LogStat_PrimaryAttack();
                queuedAttack = false;
            }
        } else if(combatType == CombatType.Ranged) {
            if(!climbing && !highClimbing && canAttack) {
                //rotate toward mouse if mouse input and normal mouse mode
                if(rpgCharacter.inputMode == InputMode.Mouse) {
                    if(this.lastMouseAttackInput == MouseAttackInput.Mouse && UserManager.master.s.mouseInputType == MouseInputType.Default) {
                        this._transform.rotation = Quaternion.LookRotation(mouseLook);
                    }
                }
                
                int animId = -1;
                // While an attack is running, a ranged call plays nothing and only sets
                // hasQueuedRangedAttack. Starting a new attack clears that flag.
                if(!attacking) {
                    if(this.currentAnimationSet == null) {
                        animId = rangedAttacks.GetRandom();
                    } else {
                        animId = this.currentAnimationSet.GetRangedAttack();
                    }
                    hasQueuedRangedAttack = false;
                } else {
                    hasQueuedRangedAttack = true;
                }
                if(animId != -1) {
                    this._animator.Play(animId);    
                    if(NM.inst.isOnlineGame && !NM.inst.inTransition) {
                        this._pview.RPC("Network_PlayAnimation", PhotonTargets.Others, animId);
                    }
                }
                canAttack = false;
                rpgCharacter.LogStat_PrimaryAttack();
                // The ranged path re-faces mouseLook after playing the animation, but only in
                // Default mouse mode, after a mouse click and with a non-zero look vector.
                if(rpgCharacter.inputMode == InputMode.Mouse 
                    && this.lastMouseAttackInput == MouseAttackInput.Mouse 
                    && UserManager.master.s.mouseInputType == MouseInputType.Default 
                    && this.mouseLook != Vector3.zero) {
                    this._transform.rotation = Quaternion.LookRotation(mouseLook);
                }
                
                attacking = true;
            }
           
        }
    }

    public void SecondaryAttack() {
        //max of 3 mines are alive at any given time
        if(this.rpgCharacter.charClass == Classes.FireLord && this.spawnedFireMines.Count >= 3) {
            UIPlayerInfo.inst(0).AddInfo("MAX 3 MINES DEPLOYED");
            return;
        }
        // Unlike the primary attack, a heavy attack is refused while any attack is running. Once
        // accepted, stamina is spent at once, stamina recharge pauses for 2 s and weapon swapping
        // is blocked for 5 s, even if no animation is found below.
        if(canAttack && !climbing && !highClimbing && !attacking) {
            canAttack = false;
            currentStaminaAmount -= secondaryAttackStaminaCost;
            this.staminaRechargeBlockTime = Time.time + 2f;
            this.blockSwapWeaponUntil = Time.time + 5f;

            int animId = -1;
            //one handed weapons use the class specific heavy attack
            if(!currentRightWeapon.isTwoHanded) {
                if(rpgCharacter.charClass == Classes.Fighter) {
                    animId = this.anim_ShieldBash;
                } else if(rpgCharacter.charClass == Classes.FireLord) {
                    animId = this.anim_PlantMine;
                } else if(rpgCharacter.charClass == Classes.IceWizard) {
                    animId = this.anim_IceShield;
                } else if(rpgCharacter.charClass == Classes.Rogue) {
                    animId = this.anim_ThrowBomb;
                }
            } else {
                if(this.currentAnimationSet == null) {
                    int newAttack = Random.Range(0, heavyAttacks.Length);
                    // Picks again until the index differs from lastAttack, so the same heavy
                    // attack never plays twice in a row when more than one exists.
                    while(newAttack == lastAttack && heavyAttacks.Length > 1) {
                        newAttack = Random.Range(0, heavyAttacks.Length);
                    }
                    lastAttack = newAttack;
                    animId = heavyAttacks[newAttack];
                } else {
                    animId = this.currentAnimationSet.GetHeavyAttack();
                }
            }

            if(animId != -1) {
                _animator.Play(animId, 0, 0);
                if(defaultSecondaryStartSound != null) {
                    SoundManager.inst.PlayProximityClipAtPos(defaultSecondaryStartSound, _transform.position, 1f, 1f);
                }
                // This RPC is also limited to the local owner; PrimaryAttack's RPCs are not.
                if(NM.inst.isOnlineGame && !NM.inst.inTransition && this._pview.isMine) {
                    this._pview.RPC("Network_PlayAnimation", PhotonTargets.Others, animId);
                }         
                // attacking is set to true here only on the mouse-click path with a non-zero look
                // vector. Other input paths leave it as it was.
                if(rpgCharacter.inputMode == InputMode.Mouse && this.lastMouseAttackInput == MouseAttackInput.Mouse && this.mouseLook != Vector3.zero) {
                    this._transform.rotation = Quaternion.LookRotation(mouseLook);
                    attacking = true;
                }
            }
            queuedAttack = false;
            nextAttack = AttackType.Heavy;
            rpgCharacter.LogStat_SecondaryAttack();
            // A leftover "Heavy" name is cleared so the light-attack chain in PrimaryAttack does
            // not read it.
            if(this.currentAttackAnimation == "Heavy") {
                this.currentAttackAnimation = string.Empty;
            }
        }
    }
    /// <summary>
    /// call for specific character type
    /// </summary>
    public void DeployShieldBash(bool isMine) {


        // Sound, camera shake, the bash effect and vibration run on every copy. Damage and physics
        // run only when isMine is true.
        SoundManager.inst.PlaySFXat(SFX.Pound, _transform.position, 1f);
        CameraManager.inst.ShakeCamera(this.rpgCharacter.cameraID, 0f, 0.2f, 0.6f);
        float damage = 0;
        if(isMine) {
            damage = GetDamageAmount();
            // XP_BOOST_MULTIPLIER scales the base damage, and godMode replaces the result with a
            // flat 999.
            damage *= XP_BOOST_MULTIPLIER;
            if(godMode) {
                damage = 999f;
            }
        }

        if(isMine) {
            float splashDistance = 4f;
            Vector3 pos = Vector3.zero;
            Collider[] units = Physics.OverlapSphere(_collider.bounds.center, splashDistance, (int)attackMask);
            if(units.Length > 0) {
                for(int i = 0; i < units.Length; i++) {
                    // With no DragonController instance, every collider within 4 units in
                    // attackMask is handled as an enemy, a breakable or a loose rigidbody. When a
                    // dragon exists, only the dragon's own collider is handled.
                    if(DragonController.inst == null) {
                        EnemyController enemy = units[i].transform.GetComponent<EnemyController>();
                        if(enemy != null) {//hit an enemy
                            pos = enemy._collider.bounds.center;
                            float dAngle = Vector3.Angle(enemy._transform.position - this._transform.position, this._transform.forward);
                            // Enemies must be within minShieldBashAngle of the facing direction
                            // and have no collider from heavyAttackSightMask on the line between
                            // the two centres.
                            if(dAngle < this.minShieldBashAngle) {
                                RaycastHit hit;
                                if(!Physics.Linecast(_collider.bounds.center, pos, out hit, (int)heavyAttackSightMask)) {
                                    // dif is a linear falloff over the 4-unit radius. An enemy 1
                                    // unit away takes 0.75 of the damage and impulse; one at the
                                    // edge takes about none.
                                    float dif = (1f - Vector3.Distance(_collider.bounds.center, enemy._collider.bounds.center) / splashDistance);
                                    enemy.DamageUnit(damage * dif, this, true);
                                    //already frozen or burning enemies don't regain charge
                                    if(this.rpgCharacter.charClass == Classes.IceWizard) {
                                        if(!enemy.frozen) {
                                            // Each qualifying hit adds half of mChargePerHit, kept
                                            // within 0–100.
                                            magicCharge = Mathf.Clamp(magicCharge + this.mChargePerHit * 0.5f, 0, 100f);
                                        }
                                    } else if(this.rpgCharacter.charClass == Classes.FireLord) {
                                        if(!enemy.onFire) {
                                            magicCharge = Mathf.Clamp(magicCharge + this.mChargePerHit * 0.5f, 0, 100f);
                                        }
                                    } else {
                                        magicCharge = Mathf.Clamp(magicCharge + this.mChargePerHit * 0.5f, 0, 100f);
                                    }

                                    if(LevelManager.inst != null) {
                                        // Adds this hit's share to playerEfficiency. Damage 60
                                        // against a total health of 200 with 2 characters adds
                                        // 60/200/2/6 = 0.025.
                                        LevelManager.inst.playerEfficiency += (damage / rpgCharacter.GetTotalHealth(this) / (float)LevelManager.inst._characters.Count) / 6f;
                                    }
                                    enemy.StunUnit(secondaryAttackStunDuration);
                                    //slight block after a second attack to stop the twith issue - why slightly? not enough, but don't want to let them be pushed at all after the second hit
                                    enemy.pushBlockTimer = 1f;
                                    enemy._rigidbody.AddForce((enemy._transform.position - this._transform.position).normalized * secondaryAttackSplashForce * dif, ForceMode.Impulse);
                                }
                            }
                        } else { //test for breakable
                            Breakable bre = units[i].transform.GetComponent<Breakable>();
                            if(bre != null) {
                                // Breakables and loose rigidbodies take the hit with no facing or
                                // line-of-sight check.
                                bre.Damage(0.5f);
                            } else { //test for any rigidbody allow attacks to affect rigidbodies
                                Rigidbody r = units[i].GetComponent<Rigidbody>();
                                if(r) {
                                    r.AddForce((units[i].transform.position - _transform.position).normalized + Vector3.up * secondaryAttackSplashForce * 4f, ForceMode.Impulse);
                                }
                            }
                        }
                    } else {
                        if(units[i] == DragonController.inst._collider) {
                            // The dragon takes the full damage with no angle or distance falloff.
                            DragonController.inst.DamageUnit(damage, this);
                            magicCharge = Mathf.Clamp(magicCharge + this.mChargePerHit * 0.5f, 0, 100f);
                        }
                    }
                }
            }
        }

        if(this.shieldBashEffect != null) {
            // The effect spawns half a unit in front of the character, facing the same way.
            Instantiate(shieldBashEffect, _transform.position + _transform.forward * 0.5f, _transform.rotation);
        } else {
            Debug.Log("need a shield bash effect");
        }

        if(rpgCharacter.inputMode == InputMode.Controller) {
            IC.inst.VibrateController(rpgCharacter.controllerID, 0.8f, 0.2f, rpgCharacter._user);
        }
    }
    /// <summary>
    /// spins around firing 
    /// </summary>
    void DeployShurikenSecondary(bool isMine) {
        // Fires three projectiles in a sweep at -20, 0 and +20 degrees from the facing direction,
        // rotating a temporary pointer object between shots.
        int shuriken = 3;

        Collider[] units = Physics.OverlapSphere(_transform.position, 4f, (int)attackMask);
        List<Collider> enemyCandidates = new List<Collider>();
        // The scan starts at a random index and wraps around, visiting each collider once.
        // Candidates tagged Enemy are collected in that shifted order. With no colliders the loop
        // does not run and the list stays empty.
        int index = Random.Range(0, units.Length);
        for(int i = 0; i < units.Length; i++) {
            index += 1;
            if(index >= units.Length) {
                index = 0;
            }
            if(units[index].gameObject.CompareTag("Enemy")) {
                enemyCandidates.Add(units[index]);
            }
        }

        var go = new GameObject("AttackPointer");

        Transform point = go.transform;
        point.position = _collider.bounds.center;
        point.forward = _transform.forward;
        point.Rotate(Vector3.up, -20f);
        Collider target = null;

        for(int i = 0; i < shuriken; i++) {
            target = null;
            //sometimes let the projectile freely roam if no enemies
            if(enemyCandidates.Count > 0) target = enemyCandidates[Random.Range(0, enemyCandidates.Count)];
            Projectile p = FireProjectile(point.forward, target, _collider.bounds.center + _transform.forward * 5);
            //rotate them upward just a bit
            if(target == null) {
                p.transform.rotation = Quaternion.LookRotation(point.forward);
                // Untargeted shots point along the sweep direction with their pitch set to 15
                // degrees.
                p._transform.localEulerAngles = new Vector3(15, p._transform.localEulerAngles.y, p._transform.localEulerAngles.z);
            } else {
                // Targeted shots aim halfway between the sweep direction and the direction to the
                // target's centre.
                p._transform.rotation = Quaternion.Lerp(Quaternion.LookRotation(point.forward), Quaternion.LookRotation((target.bounds.center - p._transform.position).normalized), 0.5f);
            }
     

            //sweep
            point.Rotate(Vector3.up, 20f);
        }
        // The pointer only held the sweep direction and is destroyed once all three shots have
        // been fired.
        Destroy(go);

    }

    public void DeployFireMine(bool isMine) {
        if(isMine) {
            // Only the owner spawns the mine, through PhotonNetwork.Instantiate, using the
            // prefab's name, just in front of and slightly right of the character.
            var go = PhotonNetwork.Instantiate(fireMinePrefab.gameObject.name, _transform.position + _transform.forward * 0.5f + _transform.right * 0.15f, _transform.rotation, 0);
            var fm = go.GetComponent<FireMine>();
            if(fm != null) {
                // Recording the mine in spawnedFireMines feeds the three-mine limit in
                // SecondaryAttack, and owner links the mine back to this character.
                this.spawnedFireMines.Add(fm);
                fm.owner = this;
            }
        }
        // The fire bolt held in the hand is hidden on every copy, owner or not.
        fireBoltInHand.SetActive(false);
    }
}
