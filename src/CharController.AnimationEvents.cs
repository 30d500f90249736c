/*
 * Runs a networked player character's death, respawn and attack cycle, plus its trap, panel and
 * teardown handlers. The owning client (`_pview.isMine`) changes its own state in ResetCharacter
 * and AwardLife, and ResetCharacter sends Network_ResetCharacter to the other clients so their
 * copies repeat the physics, renderer and flag resets. An attack runs through OnAttackStart
 * (facing and lock-on), then AttackStep and ToggleWeaponTrail during the swing, then OnAttackEnd,
 * which chains a combo stage, plays a queued shot or ends the attack. EnableAttack, IdleReset and
 * DodgeComplete later re-open input. These handlers all read and write the shared attacking,
 * canAttack, blockInput, dodging and isDead flags, so the order in which they run decides the
 * character's state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public partial class CharController : MonoBehaviour {

    /// <summary>
    /// Marked as an RPC so the photon view can invoke it by name on other clients. It hides the
    /// character, stops its physics, spawns a ragdoll from deathObject and plays a death sound
    /// picked by gender.
    /// </summary>
    [RPC]
    public void Network_KillCharacter() {
        // The overhead health widget is hidden only while isShowingPlayerName is false; with the
        // name showing, the widget stays active.
        if (this.healthDisplay != null && !this.isShowingPlayerName) {
            NGUITools.SetActive(this.healthDisplay.gameObject, false);
        }
        this.lavaLight.SetActive(false);
        // With gravity off, velocity zeroed and the collider disabled below, the hidden body stays
        // where it died instead of falling or drifting.
        this._rigidbody.useGravity = false;
        this._rigidbody.velocity = Vector3.zero;
        this._rigidbody.velocity = Vector3.zero;

        this._collider.enabled = false;
        // Assigns a new empty list, so OnAttackStart has no lock-on candidates until hostiles are
        // registered again.
        this.nearbyHostiles = new List<EnemyController>();
        // Wakes and nudges the rigidbody of every other character that has a controller, so bodies
        // resting against this now-disabled collider are simulated again.
        for (int i = 0; i < GM.theCharacters.Count; i++)
        {
            // The object casts compare plain references and bypass Unity's overloaded equality
            // operator.
            if ((object)GM.theCharacters[i] != (object)this.rpgCharacter && GM.theCharacters[i].controller != null)
            {
                GM.theCharacters[i].controller.CycleRigidbody();
            }
        }
        for (int j = 0; j < this.nearbyInteractiveObjects.Count; j++)
        {
            this.DeregisterNearbyItemPickup(this.nearbyInteractiveObjects[j]);
        }
        this.attacking = false;
        this.dodging = false;
        // With stateInt 0 this turns weapon trails and colliders off and sets collision detection
        // to Discrete, unless the game is in the menu state, where ToggleWeaponTrail returns at
        // once.
        this.ToggleWeaponTrail(0, true);
        this.canAttack = true;
        // Runs the normal end-of-attack logic after canAttack is set. In melee, with nextAttack
        // None and an empty currentAttackAnimation, it sets canAttack back to false and blockInput
        // to true; both resets clear those flags again.
        this.OnAttackEnd(string.Empty);
        // Restarts the idle state on layer 0 at normalized time 0, so the character is in a
        // neutral pose while hidden.
        this._animator.Play(this.anim_Idle, 0, 0f);
        this.moving = false;
        // A null parent means the animator was detached (highClimbing is cleared with it), so it
        // is re-attached to animatorParent before MirrorCharacter copies this character.
        if (this._animator.transform.parent == null)
        {
            this._animator.transform.parent = this.animatorParent;
            this.highClimbing = false;
        }
        if (this.deathObject != null)
        {
            // The ragdoll spawns at the current position and rotation; when a LevelManager exists
            // it is registered as a play-only object there.
            Ragdoll ragdoll = UnityEngine.Object.Instantiate(this.deathObject, this._transform.position, this._transform.rotation) as Ragdoll;
            ragdoll.MirrorCharacter(this);
            if (LevelManager.inst != null)
            {
                LevelManager.inst.AddPlayOnlyGameObject(ragdoll.gameObject);
            }
        }
        if (this.rpgCharacter.charGender == Gender.FEMALE)
        {
            SoundManager.inst.PlayFemaleDeathSFXAtPos(this._transform.position);
        }
        else
        {
            SoundManager.inst.PlayMaleDeathSFXAtPos(this._transform.position);
        }
        // Restores each enabled skin material's colour from startSkinColors, undoing any tint
        // applied during play. Every key in skinRenderers that reaches this lookup must also be in
        // startSkinColors, or the indexer throws KeyNotFoundException.
        foreach (var pair in this.skinRenderers)
        {
            if (pair.Key != null)
            {
                // Reading Renderer.material gives a per-renderer material instance; HasProperty
                // skips shaders that have no _Color property.
                if (pair.Key.enabled && pair.Key.material.HasProperty("_Color"))
                {
                    pair.Key.material.color = this.startSkinColors[pair.Key];
                }
            }
        }
        this.ToggleRenderers(false, false);
    }

    /// <summary>
    /// Repeats the owner's respawn on a remote copy: it moves the copy, re-enables physics and
    /// rendering, and clears the combat flags.
    /// </summary>
    [RPC]
    public void Network_ResetCharacter() {

        // Outside the menu, the remote copy's life count drops by one here, separately from the
        // owner's own decrement in ResetCharacter.
        if (GM.inst.state != GameState.Menu) {
            rpgCharacter.lives--;
        }

        // A level takes precedence over the menu. The level position comes from lastCheckpointPos,
        // which Network_AwardLife updates on remote copies. If neither manager exists, the
        // position is left unchanged.
        if (LevelManager.inst != null)
        {
            UnityEngine.Object.Instantiate(LevelManager.inst.reSpawnEffect, this.lastCheckpointPos, Quaternion.identity);

            this._transform.position = this.lastCheckpointPos;
        }
        else if (MenuManager.inst != null)
        {
            UnityEngine.Object.Instantiate(MenuManager.inst.reSpawnEffect, GM.inst.cachedPlayerSpawnPos, Quaternion.identity);
            this._transform.position = GM.inst.cachedPlayerSpawnPos;
        }

        this.lavaLight.SetActive(false);
        this.ToggleRenderers(true, false);
        // CycleRigidbody, WakeUp, gravity and the collider undo the physics shutdown done in
        // Network_KillCharacter.
        this.CycleRigidbody();
        this._rigidbody.WakeUp();
        this._rigidbody.useGravity = true;
        this._collider.enabled = true;
        this.attacking = false;
        this.canAttack = true;
        this.specialAttackActive = false;
        this.blockInput = false;
        this.climbing = false;
        this.highClimbing = false;
        this.isDead = false;
    }

    /// <summary>
    /// Only the owner applies the award. It adds diff_checkPointsLives and revives a dead character
    /// when the new total is exactly 1. Example: dead with 0 lives and an award of 1 gives 1 life,
    /// so ResetCharacter runs; outside the menu and without the dragon free respawn, that call
    /// takes the life again, leaving 0.
    /// </summary>
    public void AwardLife(HealingPortal from) {

        if (this._pview.isMine == false)
            return;

        if (AdventureManager.inst.difficultySettings != null)
            this.rpgCharacter.lives += AdventureManager.inst.difficultySettings.diff_checkPointsLives;

        // With 2 or more lives after the award, a dead character is not revived here.
        if (this.isDead && (int)this.rpgCharacter.lives == 1) {
            // A null portal keeps lastCheckpointPos as it is, which lets Network_AwardLife set the
            // position before calling in.
            if ((UnityEngine.Object)from != (UnityEngine.Object)null)
                this.lastCheckpointPos = from.transform.position;
            this.ResetCharacter();
        }

        // The checkpoint hint appears once per LevelManager, only in the first tutorial stage and
        // only offline, because checkpointHintShown is set right away.
        if (LevelManager.inst != null && 
            LevelManager.inst.tutorialStage1 && 
            !LevelManager.inst.checkpointHintShown &&
            !NM.inst.isOnline) {
            LevelManager.inst.checkpointHintShown = true;
            UIHintManager.inst.ShowHint ("[999999]CHECKPOINTS RESTORE YOUR HEALTH ANYTIME DURING AN ADVENTURE. THEY ALSO AWARD YOU WITH AN EXTRA LIFE.", 8f);
        }
    }



    /// <summary>
    /// Stores the position first, then calls AwardLife with no portal. On a copy this client does
    /// not own, AwardLife returns at once, so only lastCheckpointPos changes.
    /// </summary>
    [RPC]
    public void Network_AwardLife(Vector3 pos) {
        this.lastCheckpointPos = pos;
        this.AwardLife(null);
    }

    /// <summary>
    /// Only the owner runs this. It tells other clients to reset before changing local state, then
    /// moves the character, restores physics, combat flags, stamina, health and UI. isReady is
    /// false from the start until the last line.
    /// </summary>
    public void ResetCharacter() {

        if (this._pview.isMine == false)
            return;

        this.isReady = false;
        // Records a time one second ahead in effectLockOut.
        this.effectLockOut = Time.time + 1f;

        if (NM.inst.isOnlineGame) {
            _pview.RPC("Network_ResetCharacter", PhotonTargets.Others, new object[0]);
        }

        // When a DragonController exists and is dead, the respawn costs no life, and the character
        // is then moved to the dragon's exit door instead of the checkpoint.
        bool freeRespawn = false;
        if ((UnityEngine.Object)DragonController.inst != (UnityEngine.Object)null && DragonController.inst.dead) 
            freeRespawn = true;

        if (GM.inst.state != GameState.Menu && !freeRespawn)
            this.rpgCharacter.lives--;
        
        if ((UnityEngine.Object)LevelManager.inst != (UnityEngine.Object)null) {

            // Points this player's camera slot back at the character transform.
            CameraManager.inst.targetTransform[this.rpgCharacter.cameraID] = this._transform;
            UnityEngine.Object.Instantiate((UnityEngine.Object)LevelManager.inst.reSpawnEffect, this.lastCheckpointPos, Quaternion.identity);
            this._transform.position = this.lastCheckpointPos;
            
            // Replaces the checkpoint position set just above.
            if ((UnityEngine.Object)DragonController.inst != (UnityEngine.Object)null && DragonController.inst.dead) 
                this._transform.position = DragonController.inst.exitDoorObject.transform.position;
            
            this.currentRagdoll = null;
            // Fires the respawn events of the last checkpoint's owner marker. With no checkpoint,
            // it fires MarkerPlayerSpawn's onRespawn events instead, which needs
            // MarkerPlayerSpawn.inst and currentProp to be set.
            if ((UnityEngine.Object)this.lastCheckpoint != (UnityEngine.Object)null) {
                EventReceiver.FireEvents (this.lastCheckpoint._ownerMarker.onRespawned, this.lastCheckpoint._ownerMarker.gameObject, this.lastCheckpoint._prop.tile._ID, false);
            } else {
                EventReceiver.FireEvents (MarkerPlayerSpawn.inst.onRespawn, MarkerPlayerSpawn.inst.gameObject, MarkerPlayerSpawn.currentProp.tile._ID, false);
            }
            // Only camera IDs 0 and 1 index these UI arrays; any other ID skips the stats,
            // secondary-attack and no-lives updates.
            if (this.rpgCharacter.cameraID >= 0 && this.rpgCharacter.cameraID <= 1) {
                UIPanelPlayerStatsDetails.statsPanels[this.rpgCharacter.cameraID].ToggleDisplay(true);
                UISecondaryAttack.inst[this.rpgCharacter.cameraID].Show(true, this.magicCharge, this.rpgCharacter.level);
                if ((UnityEngine.Object)UINoLivesDisplay.inst[this.rpgCharacter.cameraID] != (UnityEngine.Object)null)
                    UINoLivesDisplay.inst[this.rpgCharacter.cameraID].Toggle(false);
            }
        } else if ((UnityEngine.Object)MenuManager.inst != (UnityEngine.Object)null) {
            UnityEngine.Object.Instantiate((UnityEngine.Object)MenuManager.inst.reSpawnEffect, GM.inst.cachedPlayerSpawnPos, Quaternion.identity);
            this._transform.position = GM.inst.cachedPlayerSpawnPos;
            SoundManager.inst.Play_Spawn(this._transform.position);
        }
        // Stamina is refilled, and an equipped shield gets its active protection value back.
        this.currentStaminaAmount = this.maxStaminaAmount;

        if (this.currentLeftWeapon != null && this.currentLeftWeapon.itemType == ItemType.Shield)
            this.currentLeftWeapon.SetCurrentShieldProtection(currentLeftWeapon.GetShieldActiveProtection());
        this.ToggleRenderers(true, false);
        // Weapon visuals are shown only outside the menu state.
        if (GM.inst.state != GameState.Menu)
            this.ToggleWeaponVisuals(true);
        this._collider.enabled = true;
        // Clearing linear and angular velocity before CycleRigidbody keeps motion from before
        // death out of the new position.
        this._rigidbody.velocity = Vector3.zero;
        this._rigidbody.angularVelocity = Vector3.zero;
        CycleRigidbody();
        this._rigidbody.WakeUp();
        this._rigidbody.useGravity = true;
        this.attacking = false;
        this.canAttack = true;
        this.specialAttackActive = false;
        this.blockInput = false;
        this.climbing = false;
        this.highClimbing = false;
        this.moving = false;
        this.inCombat = false;
        this.dodging = false;

        // If the animator is not under visualRoot, idle is played, an error is logged, and the
        // animator is re-parented under animatorParent with zeroed local position and rotation and
        // root motion off.
        if (this._animator.transform.parent != this.visualRoot) {
            this._animator.Play (this.anim_Idle);
            UnityEngine.Debug.LogError ((object)"Animator wasn't parented on a reset! Going to try and fix...");
            this._animator.transform.parent = this.animatorParent;
            this._animator.transform.localPosition = Vector3.zero;
            this._animator.transform.localEulerAngles = Vector3.zero;
            this._animator.applyRootMotion = false;
        }
        this.isDead = false;
        this.Health = (float)this.startHealth;
        // Resets the dragon whenever one exists, whether or not it is dead.
        if ((UnityEngine.Object)DragonController.inst != (UnityEngine.Object)null)
            DragonController.inst.Reset();
        GM.inst.CloseMessage(this.rpgCharacter.cameraID);
        UIPlayerInfo.inst(this.rpgCharacter.cameraID).AddInfo("RESPAWN!");
        this.ToggleWeaponTrail(0);
        this.Health = (float)this.startHealth;
        // An existing health widget is removed and a new one deployed; a character without one
        // gets none.
        if ((UnityEngine.Object)this.healthDisplay != (UnityEngine.Object)null) {
            this.healthDisplay.RemoveDisplay();
            this.healthDisplay = UIManager.inst.DeployPlayerDisplay(this);
        }
        // Effects are cleared and hidden items updated before isReady is set back to true.
        this.ClearEffects();
        this.UpdateHiddenItems();
        this.isReady = true;
    }

    /// <summary>
    /// Zeroes velocity, switches collision detection to Continuous and back, then moves the
    /// transform a small step and wakes the body. Translate uses self space, so the step length
    /// equals deltaTime: about 0.0167 units at 60 fps. The body always ends in Discrete mode, even
    /// if ToggleWeaponTrail had set ContinuousDynamic.
    /// </summary>
    public void CycleRigidbody() {
        this._rigidbody.velocity = Vector3.zero;
        this._rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
        this._rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
        this._transform.Translate(this._transform.forward * Time.deltaTime);
        this._rigidbody.WakeUp();
    }

    /// <summary>
    /// Applies the traps collected through AddTrap. A trap that can damage either adds its effect
    /// (or shows DODGED while dodging) or deals startHealth times damageAmount. Example:
    /// startHealth 100 and damageAmount 0.25 deal 25.
    /// </summary>
    private void ProcessTraps() {
        if (this.traps.Count > 0) {
            for (int index = 0; index < this.traps.Count; ++index) {
                TrapBase t = this.traps[index];
                if ((UnityEngine.Object)t != (UnityEngine.Object)null) {
                    // The bounds test runs only on even frame numbers, so on odd frames a
                    // distance-checked trap goes on to the damage branch.
                    if (Time.frameCount % 2 == 0 && t.distanceCheck && (UnityEngine.Object)t.distanceCollider != (UnityEngine.Object)null && !t.distanceCollider.bounds.Intersects(this._capsuleCollider.bounds)) {
                        if (this.traps.Count > index)
                            this.traps.RemoveAt(index);
                    } else {
                        // An effect trap hurts through its Effect only; other traps call
                        // DamageCharacter directly with no enemy source.
                        if (t.CanDamage()) {
                            if (t.AppliesEffect()) {
                                if (!this.dodging) {
                                    Effect effect = t.GetEffect(this);
                                    this.AddEffect(effect);
                                } else {
                                    EnemyManager.inst.NumberPopup ("DODGED", Color.yellow, new Vector3 (this._collider.bounds.center.x, this._collider.bounds.max.y, this._collider.bounds.center.z), 1f, 1f);
                                }
                            } else
                                this.DamageCharacter ((float)this.startHealth * t.damageAmount, (EnemyController)null, 0, true, true, true);
                            // lastDamageType becomes Trap whenever the trap could damage,
                            // including when the effect was dodged.
                            this.lastDamageType = CharController.DamageType.Trap;
                        }
                        // A continuous trap stays in the list until the distance test or
                        // RemoveTrap drops it; any other trap is removed after one pass.
                        if (!t.continuous && this.traps.Count > index)
                            this.traps.RemoveAt (index);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Undoes OnOpenCharacterPanel: shows the gameplay UI again, hides weapons and restores menu
    /// controls in the menu state, plays idle and reports the Ready online state.
    /// </summary>
    public void OnCloseCharacterPanel() {
        if ((UnityEngine.Object)UIPanelPlayerStatsDetails.statsPanels[this.rpgCharacter.cameraID] != (UnityEngine.Object)null) {
            UIPanelPlayerStatsDetails.statsPanels[this.rpgCharacter.cameraID].ToggleDisplay(true);
        }
        UIItemPickupPanel.inst[this.rpgCharacter.cameraID].Toggle(true);
        UIItemDisplay.inst(this.rpgCharacter.cameraID).Show(true, 1f, false);
        if ((UnityEngine.Object)UISecondaryAttack.inst[this.rpgCharacter.cameraID] != (UnityEngine.Object)null) {
            UISecondaryAttack.inst[this.rpgCharacter.cameraID].Show(true, this.magicCharge, this.rpgCharacter.level);
        }
        if ((UnityEngine.Object)UIKeyManager.inst != (UnityEngine.Object)null) {
            UIKeyManager.inst.Show(true);
        }
        UIControllerDisplay.inst(this.rpgCharacter.cameraID).HideDisplay();
        if (GM.inst.state == GameState.Menu) {
            this.ToggleWeaponVisuals(false);
            if ((UnityEngine.Object)UISettingsDisplay.inst != (UnityEngine.Object)null)
                UISettingsDisplay.inst.ShowButton(true);
            if ((UnityEngine.Object)UICharacterPanelMenu.characterPanelsMenu[this.rpgCharacter.cameraID] != (UnityEngine.Object)null)
                UICharacterPanelMenu.characterPanelsMenu[this.rpgCharacter.cameraID].TogglePanel(true);
        }

        UIItemDisplay.inst(this.rpgCharacter.cameraID).RePosition (0.66f);
        // Only the owner gets rotation-only constraints back, while OnOpenCharacterPanel freezes
        // position and rotation on every copy.
        if (this._pview.isMine) {
            this._rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        }
        this._animator.Play (this.anim_Idle);
        NM.inst.SetOnlineState(OnlineStateLocations.Ready);
    }

    /// <summary>
    /// Hides the gameplay UI, shows weapons and hides menu controls in the menu state, freezes the
    /// rigidbody in place and stops movement and sprinting.
    /// </summary>
    public void OnOpenCharacterPanel() {
        if ((UnityEngine.Object)UIPanelPlayerStatsDetails.statsPanels[this.rpgCharacter.cameraID] != (UnityEngine.Object)null) {
            UIPanelPlayerStatsDetails.statsPanels[this.rpgCharacter.cameraID].ToggleDisplay(false);
        }
        UIItemPickupPanel.inst[this.rpgCharacter.cameraID].Toggle(false);
        UIItemDisplay.inst(this.rpgCharacter.cameraID).Show(false, 0f, false);
        if ((UnityEngine.Object)UISecondaryAttack.inst[this.rpgCharacter.cameraID] != (UnityEngine.Object)null) {
            UISecondaryAttack.inst[this.rpgCharacter.cameraID].Show(false, this.magicCharge, 1);
        }
        if ((UnityEngine.Object)UIKeyManager.inst != (UnityEngine.Object)null) {
            UIKeyManager.inst.Show(false);
        }

        if (GM.inst.state == GameState.Menu) {
            this.ToggleWeaponVisuals(true);
            if ((UnityEngine.Object)UISettingsDisplay.inst != (UnityEngine.Object)null)
                UISettingsDisplay.inst.ShowButton(false);
            if ((UnityEngine.Object)UICharacterPanelMenu.characterPanelsMenu[this.rpgCharacter.cameraID] != (UnityEngine.Object)null)
                UICharacterPanelMenu.characterPanelsMenu[this.rpgCharacter.cameraID].TogglePanel(false);
        }
        this._rigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        this.moving = false;
        this.sprinting = false;
        if (!this.inCombat) {
            // When not in combat, fades into the wave state on layer 0 from its start, over 0.4 of
            // normalized transition time.
            this._animator.CrossFade (this.anim_wave, 0.4f, 0, 0.0f);
        }
        
    }

    /// <summary>
    /// Recomputes working stats first, then grants NOCRUNCHER once at least 30 stat points are
    /// spent. Example: 29 spent grants nothing; 30 grants it if not already awarded.
    /// </summary>
    public void OnStatUpgraded() {
        this.UpdateWorkingStats();

        if (!this.rpgCharacter._user.Awarded ("NOCRUNCHER") && this.rpgCharacter.TotalSpentStatPoints() >= 30) {
            this.rpgCharacter._user.Award ("NOCRUNCHER", -1f);
        }
    }

    /// <summary>
    /// Every client records the attack animation and sets attacking; only the owner goes on to turn
    /// the character and lock onto a target.
    /// </summary>
    public void OnAttackStart(string attack) {
        this.currentAttackAnimation = attack;
        this.attacking = true;

        if (this._pview.isMine == false)
            return;


        float h = 0f, v = 0f;
        Vector3 lookVector = this.GetMovementInput(out v, out h);

        // In Batman mouse mode the keyboard snapshot replaces h and v; with no keys held, the look
        // vector becomes the camera's forward rotation.
        if (rpgCharacter._user.s.mouseInputType == MouseInputType.Batman && rpgCharacter.inputMode == InputMode.Mouse) {
            GetKeyboardMoveInputSnapshot(out h, out v);

            if (v == 0f && h == 0f)
                lookVector = GetCameraForwardRotation();
        }

        if (rpgCharacter.inputMode == InputMode.Mouse && rpgCharacter._user.s.mouseInputType == MouseInputType.Default && lastMouseAttackInput == MouseAttackInput.Mouse)
            ProcessRotation(mouseLook, 999f);


        if (lookVector != Vector3.zero) {
            // This branch reads the input mode of GM.theCharacter, not of rpgCharacter.
            if (GM.theCharacter.inputMode == InputMode.Controller) 
                ProcessRotation(lookVector, 999f);
            else if (GM.theCharacter.inputMode == InputMode.Mouse) {
                if (this.lastMouseAttackInput == MouseAttackInput.Keyboard || rpgCharacter._user.s.mouseInputType == MouseInputType.Batman) 
                    ProcessRotation(lookVector, 999f);
            }
        }

        // A hostile replaces the current best only if it beats both the best angle and the best
        // distance so far, and is within 45 degrees of forward and within weaponRange. Example: A
        // at 30° and 3 is chosen; B at 20° and 4 is rejected because 4 > 3; C at 10° and 2
        // replaces A.
        if (this.nearbyHostiles.Count > 0) {
            EnemyController target = null;
            float bestAngle = 180f;
            float bestDist = 10000f;

            for (int i = 0; i < this.nearbyHostiles.Count; ++i) {
                EnemyController eController = this.nearbyHostiles[i];
                if ((UnityEngine.Object)eController != (UnityEngine.Object)null) {
                    float dist = Vector3.Distance(this._transform.position, eController._transform.position);
                    Vector3 toEnemy = (eController._transform.position - this._transform.position).normalized;
                    float angle = Vector3.Angle(toEnemy, this._transform.forward);
                    if ((double)angle < (double)bestAngle && (double)angle < 45 && (double)dist < (double)bestDist && (double)dist < (double)this.weaponRange) {
                        bestAngle = angle;
                        target = eController;
                        bestDist = dist;
                    }
                }
                else
                    this.nearbyHostiles.Remove(eController);
            }

            //notify target
            if (target != null)
                target.NotifyIncomingAttack();

            //if attacking mouse input for batman style, we do not lock on
            if (target != null) {
                // Batman mouse aiming reads UserManager.master's settings and skips the turn.
                // Otherwise LookAt uses the character's own height, so it turns only about the
                // vertical axis.
                if (UserManager.master.s.mouseInputType == MouseInputType.Batman && rpgCharacter.inputMode == InputMode.Mouse && aiming)
                    return;
                else
                    this._transform.LookAt (new Vector3(target._transform.position.x, this._transform.position.y, target._transform.position.z), Vector3.up);
            }
        }

    }

    /// <summary>
    /// Delays high climbing by 0.5 s and resets the damage multiplier, then follows the combat
    /// type. In melee with no queued heavy attack, a DODGE record starts the dodge, held block
    /// clears it and delays the next attack by 0.2 s. A matching, empty or Attack3 end finishes the
    /// combo; otherwise currentAttackAnimation names the next stage to play.
    /// </summary>
    public void OnAttackEnd(string attack) {
        this.lastHighClimb = Time.time + 0.5f;
        this.SetDamageMultiplier (1f);
        if (combatType == CombatType.Melee) {
            if (nextAttack == AttackType.None) {
                if (currentAttackAnimation == "DODGE") {
                    InitiateDodge(cachedDodgeAngle);
                    currentAttackAnimation = string.Empty;
                }
                else if (GetBlockInput()) {
                    currentAttackAnimation = string.Empty;
                    nextAttackTime = Time.time + 0.2f;
                }

                // Ending the combo leaves canAttack false and blockInput true until EnableAttack,
                // IdleReset or another reset clears them.
                if (currentAttackAnimation == attack || currentAttackAnimation == string.Empty || attack == "Attack3") {
                    attacking = false;
                    canAttack = false;
                    blockInput = true;
                } else {
                    int i = -1;

                    // Example: an Attack1 end while currentAttackAnimation is Attack2 picks a
                    // state from attackStage2 (or the animation set's stage 2). Any other name
                    // leaves i at -1, so nothing plays and attacking stays true.
                    switch (currentAttackAnimation) {
                        case "Attack2":
                        if (currentAnimationSet == null)
                            i = this.attackStage2[UnityEngine.Random.Range(0, this.attackStage2.Length)];
                        else
                            i = currentAnimationSet.GetAttack(2);
                        break;
                        case "Attack3":
                        if (currentAnimationSet == null)
                            i = this.attackStage3[UnityEngine.Random.Range(0, this.attackStage3.Length)];
                        else
                            i = currentAnimationSet.GetAttack(3);
                        break;
                        default:
                        break;
                    }

                    if (i != -1) {
                        _animator.CrossFade (i, 0.2f, 0, 0f);
                        // Sends other clients the same crossfade arguments; this is skipped
                        // offline and during transitions.
                        if (NM.inst.isOnlineGame && !NM.inst.inTransition) {
                            _pview.RPC ("Network_CrossfadeAnimation", PhotonTargets.Others, new object[] {
                                i,
                                0.2f,
                                0,
                                0f
                            });
                        }
                    }
                }
            } else if (currentAttackAnimation == string.Empty) {
                // A queued heavy attack with no recorded animation plays a random heavy state from
                // its start.
                int i = this.heavyAttacks[UnityEngine.Random.Range(0, this.heavyAttacks.Length)];
                this._animator.Play(i, 0, 0f);
            } else {
                this.attacking = false;
                this.canAttack = false;
            }
        } else if (combatType == CombatType.Ranged) {
            // A queued ranged shot plays locally from time 0 while other clients get a 0.2
            // crossfade; attacking stays true. Without a queued shot, the attack ends with
            // canAttack true, unlike the melee ending.
            if (hasQueuedRangedAttack) {
                int i = -1;

                if (currentAnimationSet == null)
                    i = CollectionExtensionMethods.GetRandom<int>((IList<int>)this.rangedAttacks);
                else
                    i = currentAnimationSet.GetRangedAttack();
                
                this._animator.Play(i, 0, 0f);
                if (NM.inst.isOnlineGame && !NM.inst.inTransition) {

                    _pview.RPC ("Network_CrossfadeAnimation", PhotonTargets.Others, new object[] {
                                i,
                                0.2f,
                                0,
                                0f
                            });
                }
                this.hasQueuedRangedAttack = false;
            } else {
                this.attacking = false;
                this.canAttack = true;
            }
        }
    }

    /// <summary>
    /// Deploys the attack step, then hides the right weapon for a hatchet. currentRightWeapon must
    /// not be null.
    /// </summary>
    public void AttackStep(int val) {
        this.DeployAttack(val);
        if (this.currentRightWeapon.itemType == ItemType.Hatchet)
            this.ToggleRightWeapon(false);
    }

    /// <summary>
    /// Only the two sword lunge types play a sound; any other value is stored in sfxRef only.
    /// </summary>
    public void PlayCombatSFX(int type) {
        this.sfxRef = (CharController.AttackSFXType)type;
        switch (this.sfxRef) {
            case CharController.AttackSFXType.SwordLungeStart:
            SoundManager.inst.PlayAttackStartAtPos(0, this.rpgCharacter.charGender, this._transform.position);
            break;
            case CharController.AttackSFXType.SwordLungeSlash:
            SoundManager.inst.PlayAttackCompleteAtPos(0, this.rpgCharacter.charGender, this._transform.position);
            break;
        }
    }

    public void ToggleRightWeapon(bool state) {
        if (this.currentRightWeapon != null && (UnityEngine.Object)this.visibleRightWeapon != (UnityEngine.Object)null)
            this.visibleRightWeapon.gameObject.SetActive(state);
    }

    public void OnAttackReset(string attack) {
        this.canAttack = true;
    }

    /// <summary>
    /// Only stateInt 1 turns trails on; any other value turns them off. Colliders follow the same
    /// state when withColliders is true, and collision detection is ContinuousDynamic while on and
    /// Discrete while off.
    /// </summary>
    public void ToggleWeaponTrail(int stateInt, bool withColliders = true) {
        if (GM.inst.state == GameState.Menu)
            return;

        bool state = stateInt == 1 ? true : false;
        if ((UnityEngine.Object)this.visibleRightWeapon != (UnityEngine.Object)null)
            this.visibleRightWeapon.ToggleTrails(state);

        if (state)
            SoundManager.inst.PlaySFXat(SFX.SwooshSmall, this._transform.position, 1f);
        
        if (withColliders && (UnityEngine.Object)this.visibleRightWeapon != (UnityEngine.Object)null)
            this.visibleRightWeapon.ToggleColliders(state);

        this._rigidbody.collisionDetectionMode = !state ? CollisionDetectionMode.Discrete : CollisionDetectionMode.ContinuousDynamic;
    }

    public void OnFinishedHighClimb() {
        this.highClimbing = false;
    }

    public void PushPlayer(float force)
    {
        if (this._pview.isMine == false)
            return;

        // An impulse changes velocity by force divided by mass at once. Example: force 10 on a
        // mass of 2 adds 5 along the facing.
        this._rigidbody.AddForce(this._transform.forward * force, ForceMode.Impulse);
    }

    public void StopPlayer()
    {
        if (this._pview.isMine == false)
            return;

        this._rigidbody.velocity = Vector3.zero;
    }

    /// <summary>
    /// Re-opens attacks on every client and blocks weapon swapping for 0.3 s. The owner, if idle
    /// from attacks and holding movement input, then fades into the combat or base walk unless
    /// aiming, defending or holding primary attack.
    /// </summary>
    public void EnableAttack() {
        this.canAttack = true;
        this.blockInput = false;
        this.blockSwapWeaponUntil = Time.time + 0.3f;

        if (this._pview.isMine == false)
            return;
        
        if (!this.attacking) {
            float v, h;
            this.GetMovementInput(out h, out v);
            if (h != 0f || v != 0f)
            {
                if (!this.aiming && !this.defending && !this.GetPrimaryAttackButtonRaw())
                {
                    if (this.inCombat)
                        this._animator.CrossFade(this.anim_WalkCombat, 0.1f);
                    else
                        this._animator.CrossFade(this.anim_WalkBase, 0.1f);
                }
            }
        }
    }

    /// <summary>
    /// A set blockNextReset swallows exactly one call. Otherwise canAttack and blockInput are
    /// restored, a special attack ends unless movement is allowed, and attacking is cleared,
    /// because canAttack is always true by then.
    /// </summary>
    public void IdleReset() {
        if (this.blockNextReset) {
            this.blockNextReset = false;
        } else {
            if (!this.canAttack)
                this.canAttack = true;
            if (this.blockInput)
                this.blockInput = false;
            if (this.specialAttackActive && !this.MovementEnabledSpecialAttack)
                this.specialAttackActive = false;
            if (this.attacking && this.canAttack)
                this.attacking = false;
        }
    }

    /// <summary>
    /// One-handed weapons deploy the class ability; two-handed ones pick by weapon type, and every
    /// call passes whether this client owns the character. Only the spear passes
    /// minSpearSecondaryAngle, the others -1. Most origins sit half a unit ahead and 0.1 right;
    /// daggers and short swords use the position itself.
    /// </summary>
    public void DeploySecondaryEffect() {
        if (!this.currentRightWeapon.isTwoHanded) {
            switch (this.rpgCharacter.charClass) {
                case Classes.Fighter:
                    this.DeployShieldBash(this._pview.isMine);
                    break;
                case Classes.FireLord:
                    this.DeployFireMine(this._pview.isMine);
                    break;
                case Classes.IceWizard:
                    this.DeployIceShield(this._pview.isMine);
                    break;
                case Classes.Rogue:
                    this.DeployRogueBomb(this._pview.isMine);
                    break;
            }
        }
        else {
            switch (this.currentRightWeapon.itemType) {
                case ItemType.Spear:
                    this.DeployMeleeRadialDamage(this._pview.isMine, this.spearSecondaryEffect, this.minSpearSecondaryAngle, this._transform.position + this._transform.forward * 0.5f + this._transform.right * 0.1f, this._collider.bounds.center, 0f, XP_BOOST_MULTIPLIER);
                    break;
                case ItemType.FireStaff:
                    this.DeployMeleeRadialDamage(this._pview.isMine, this.staffSecondaryEffect, -1f, this._transform.position + this._transform.forward * 0.5f + this._transform.right * 0.1f, this._collider.bounds.center, 0f, XP_BOOST_MULTIPLIER);
                    break;
                case ItemType.FrostStaff:
                    this.DeployMeleeRadialDamage(this._pview.isMine, this.frostStaffSecondaryEffect, -1f, this._transform.position + this._transform.forward * 0.5f + this._transform.right * 0.1f, this._collider.bounds.center, 0f, XP_BOOST_MULTIPLIER);
                    break;
                case ItemType.Crossbow:
                    // The crossbow spread shot starts only on the owning client.
                    if (this._pview.isMine)
                        this.StartCoroutine(this.AngleSpreadShot());
                    break;
                case ItemType.Greatsword:
                    this.DeployMeleeRadialDamage(this._pview.isMine, this.greatswordSecondaryEffect, -1f, this._transform.position + this._transform.forward * 0.5f + this._transform.right * 0.1f, this._collider.bounds.center, 0f, XP_BOOST_MULTIPLIER);
                    break;
                case ItemType.Hammer:
                    this.DeployMeleeRadialDamage(this._pview.isMine, this.hammerSecondaryEffect, -1f, this._transform.position + this._transform.forward * 0.5f + this._transform.right * 0.1f, this._collider.bounds.center, 0f, XP_BOOST_MULTIPLIER);
                    break;
                case ItemType.Daggers:
                    this.DeployMeleeRadialDamage(this._pview.isMine, this.daggerSecondaryEffect, -1f, this._transform.position, this._collider.bounds.center, 0f, XP_BOOST_MULTIPLIER);
                    break;
                case ItemType.ShortSwords:
                    this.DeployMeleeRadialDamage(this._pview.isMine, this.shortSwordsSecondaryEffect, -1f, this._transform.position, this._collider.bounds.center, 0f, XP_BOOST_MULTIPLIER);
                    break;
                case ItemType.Shuriken:
                    this.DeployShurikenSecondary(this._pview.isMine);
                    break;
                default:
                    // Weapon types with no case here only log a message.
                    Debug.Log((object)("Could not find secondary for item type: " + (object)this.currentRightWeapon.itemType));
                    break;
            }
        }
    }

    public void ToggleInvulnerability(int val) {
        this.invulnerable = val == 1;
    }

    /// <summary>
    /// Value 1 turns on both casting and invulnerability; any other value turns both off.
    /// </summary>
    public void ToggleCastMagic(int val) {
        this.castingMagic = val == 1;
        this.invulnerable = val == 1;
    }

    public void RotateDodgeEnd() {
        this._transform.rotation = this.cacheDodgeRotation;
    }

    /// <summary>
    /// Clears the dodge and attack flags, then blocks input for 0.2 s through a coroutine.
    /// </summary>
    public void DodgeComplete() {
        this.dodging = false;
        this.canAttack = true;
        this.attacking = false;
        this.StartCoroutine(this.BlockInputForTime(0.2f));
    }

    /// <summary>
    /// Only the owner collects traps, and each trap is added once; RemoveTrap works on any client.
    /// </summary>
    public void AddTrap(TrapBase trap) {
        if (this._pview.isMine == false)
            return;

        if (this.traps.Contains(trap))
            return;
            
        this.traps.Add(trap);
    }

    public void RemoveTrap(TrapBase trap) {
        if (!this.traps.Contains(trap))
            return;
        this.traps.Remove(trap);
    }

    public void ResetLadder() {
        this.canStepLadder = true;
    }

    public void FootStepLight() {
        if (this.isDead.Equals(true))
            return;
        SoundManager.inst.PlayFootSFX(StepSFX.Light, this._transform.position);
    }

    public void SetLeftHandRanged(int state) {
        this.useLeftHandRangedOrigin = (state == 1);
    }

    /// <summary>
    /// A remote copy reports its own position as valid. The owner returns its tile's top centre if
    /// walkable, else the first walkable neighbour. With no tile but a collider, it returns its
    /// position. In every other case it returns Vector3.zero with result false, so callers must
    /// check result.
    /// </summary>
    public Vector3 GetTargetPosition(out bool result) {
        if (this._pview.isMine == false) {
            result = true;
            return this._transform.position;
        }

        result = false;
        if (this.currentTile != null && this.currentTile._node != null) {
            if (this.currentTile._node.walkable) {
                result = true;
                return this.currentTile._centerTop;
            }
            for (int index = 0; index < this.currentTile._neighbours.Length; ++index) {
                if (this.currentTile._neighbours[index] != null && this.currentTile._neighbours[index]._node != null && this.currentTile._neighbours[index]._node.walkable) {
                    result = true;
                    return this.currentTile._neighbours[index]._centerTop;
                }
            }
        }
        if (this.currentTile == null && this.currentCollider != null) {
            result = true;
            return this._transform.position;
        }
        
        return Vector3.zero;
    }

    /// <summary>
    /// Clears this character's UI, camera and pickup bindings and drops any carried object, then
    /// destroys the networked object. That destroy also runs when rpgCharacter is null.
    /// </summary>
    public void RemoveFromGame() {
        if (this.rpgCharacter != null) {
            if (this.rpgCharacter.isLocal && UIPanelPlayerStatsDetails.statsPanels[this.rpgCharacter.cameraID] != null)
                UIPanelPlayerStatsDetails.statsPanels[this.rpgCharacter.cameraID].SetPlayer((CharController)null);
            if (this.rpgCharacter != null && this.rpgCharacter.cameraID >= 0 && this.rpgCharacter.cameraID <= 1)
                GM.inst.CloseMessage(this.rpgCharacter.cameraID);
            if (this.carryingObject)
                this.ForceDropObject();
            if ((UnityEngine.Object)this.pickupPlaceTransform != (UnityEngine.Object)null)
                UnityEngine.Object.Destroy((UnityEngine.Object)this.pickupPlaceTransform.gameObject);
            this.nearbyInteractiveObjects = new List<InteractiveObject>();
            // The loot panel is refreshed after the list is emptied, so the refresh sees no nearby
            // objects.
            if ((UnityEngine.Object)UIItemPickupPanel.inst[this.rpgCharacter.cameraID] != (UnityEngine.Object)null)
                UIItemPickupPanel.inst[this.rpgCharacter.cameraID].RefreshLootDisplay(this, this.pickupSelectionIndex, true);
            if ((UnityEngine.Object)UIItemDisplay.inst(this.rpgCharacter.cameraID) != (UnityEngine.Object)null)
                UIItemDisplay.inst(this.rpgCharacter.cameraID).AttachItem(this.nearestPickup, this.rpgCharacter);
            // The camera target is removed only outside the menu state and only if the list
            // contains it.
            if (GM.inst.state != GameState.Menu && (UnityEngine.Object)CameraManager.inst != (UnityEngine.Object)null && CameraManager.inst.targetTransform.Contains(this._camTragetTransform))
                CameraManager.inst.targetTransform.Remove(this._camTragetTransform);
            // Only runs when CameraManager.inst exists, as the check a line above also requires.
            if ((UnityEngine.Object)CameraManager.inst != (UnityEngine.Object)null)
                CameraManager.inst.ao[this.rpgCharacter.cameraID].redshift = 0.0f;
        }
        // PhotonNetwork.Destroy removes the object for every client in the room, not only this
        // one.
        PhotonNetwork.Destroy(this.gameObject);
    }
}
