/*
 * Handles a character picking up loot, carrying and dropping world objects, climbing onto ledges
 * and finding the ground underneath it each frame. Loot goes either into an empty equipment slot
 * or into the backpack. Carried objects are parented to the character, and pickups and drops are
 * mirrored to other clients through Photon RPCs that rerun the same methods, with the
 * _pview.isMine checks keeping a receiving client from sending the call again. UpdateCurrentTile
 * keeps isGrounded, currentTile and the short tileTrail history up to date. DropObject uses that
 * trail to move the character off the tile where the object lands, and CheckClimb uses the
 * grounded state to decide between a plain climb and a high-climb coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

using UnityEngine;


public partial class CharController : MonoBehaviour {

    #region COLLIDER VARS

    /// <summary>
    /// Auto-equips the item when its equipment slot is empty and the character can equip it;
    /// otherwise it goes to the backpack, if there is room. A pickup that succeeds also disables
    /// the world object's collider, removes it from nearbyInteractiveObjects and refreshes the loot
    /// panel, so the object cannot be picked up again. The two branches call different OnPickup
    /// targets: the equip branch calls linkedPickup.OnPickup, and the backpack branch calls
    /// ip.OnPickup.
    /// </summary>
    private void PickupItem(ItemPickup ip) {
        if (rpgCharacter.GetEquippedItem(ip.heldItem.equipmentSlot) == null && rpgCharacter.CanEquip(ip.heldItem)) {
            // The stats panel's cached items are cleared before the slot changes, so the panel
            // rebuilds from the new equipment.
            UIPanelPlayerStatsDetails.statsPanels[rpgCharacter.cameraID].ClearCachedItems();
            UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo(string.Format("AUTO-EQUIPPED {0}", ip.heldItem.itemName));
            rpgCharacter.SetEquippedItem(ip.heldItem.equipmentSlot, ip.heldItem);

            ip.interactiveObject.OnPickup(this);
            ip.interactiveObject.linkedPickup.OnPickup(_collider.bounds.center);
            if (ip.interactiveObject._collider != null)
                ip.interactiveObject._collider.enabled = false;

            if (nearbyInteractiveObjects.Contains(ip.interactiveObject))
                nearbyInteractiveObjects.Remove(ip.interactiveObject);

            // The weapon models are refreshed only after the new item is in its slot.
            UpdateWeaponVisuals(false);
            UIItemPickupPanel.inst[rpgCharacter.cameraID].RefreshLootDisplay(this, pickupSelectionIndex, true);

            // Tutorial hints only appear offline during the first tutorial stage, and each one
            // stays up for 8 seconds. Mouse players get the text with their bound inventory key;
            // other input modes get the generic inventory hint.
            if (LevelManager.inst.tutorialStage1 && !NM.inst.isOnline) {
                if (rpgCharacter.inputMode == InputMode.Mouse) {
                    string hint = string.Format("[999999]YOU FOUND SOME GLOVES! THEY'VE BEEN AUTOMATICALLY EQUIPPED SINCE YOU DIDN'T HAVE ANY GLOVES EQUIPPED. YOU CAN PRESS [ffffff][{0}] [999999]AT ANY TIME TO TOGGLE YOUR INVENTORY.", IC.inst.GetKeyCodeString(KBAction.Inventory));
                    UIHintManager.inst.ShowHint(hint, 8f);
                }
                else {
                    UIHintManager.inst.ShowHint(HintType.Inventory, 8f);
                }
            }

            rpgCharacter.CheckInventoryAchievements();
        }
        else {
            // There is room when the count is below capacity or overflow is allowed. For example,
            // capacity 20 with 20 items and no overflow goes to the full-inventory branch.
            if (rpgCharacter.backpack.items.Count < rpgCharacter.backpack.capacity || allowInventoryOverflow) {
                rpgCharacter.AddItemToBackpack(ip.heldItem, allowInventoryOverflow);
                UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo(string.Format("PICKED UP {0}", ip.heldItem.itemName));

                // Loot is only counted in the stats when the item does not have its dropped flag
                // set.
                if (!ip.heldItem.dropped)
                    rpgCharacter.LogStat_LootPickedUp();


                ip.interactiveObject.OnPickup(this);
                ip.OnPickup(_collider.bounds.center);
                if (ip.interactiveObject._collider != null)
                    ip.interactiveObject._collider.enabled = false;

                if (nearbyInteractiveObjects.Contains(ip.interactiveObject))
                    nearbyInteractiveObjects.Remove(ip.interactiveObject);

                if (LevelManager.inst.tutorialStage1 && !NM.inst.isOnline)
                    UIHintManager.inst.ShowHint("[999999]YOU'VE JUST FOUND A NEW SWORD, BUT YOU DON'T MEET THE REQUIREMENTS TO EQUIP IT. OPEN YOUR INVENTORY AND LOOK IN THE SWORD CATEGORY TO SEE IT'S REQUIREMENTS.", 8f);

                UIItemPickupPanel.inst[rpgCharacter.cameraID].RefreshLootDisplay(this, pickupSelectionIndex, true);
            }
            else {
                SoundManager.inst.PlayMenuSFX(MenuSFX.Error);
                UIPlayerInfo.inst(rpgCharacter.cameraID).AddInfo("YOUR INVENTORY IS FULL!");
                Debug.LogWarning(string.Format("Player {0} cannot pickup item {1}, their inventory is full. Inventory size: {2}", rpgCharacter.name, ip.heldItem.itemName, rpgCharacter.backpack.capacity));
            }
        }
    }

    /// <summary>
    /// Plays the crossfade three frames later rather than straight away.
    /// </summary>
    private void DelayCrossfade(int state, float time) {
        StartCoroutine(DelayCrossfadeNow(state, time));
    }

    /// <summary>
    /// Each yield return null waits one frame, so the CrossFade runs on the third frame after the
    /// coroutine starts.
    /// </summary>
    private IEnumerator DelayCrossfadeNow(int state, float time) {
        yield return null;
        yield return null;
        yield return null;

        _animator.CrossFade(state, time);
    }

    /// <summary>
    /// Pushes the controller's movement and combat flags to the animator; with stopAll every bool
    /// is set to false. The move multiplier is still sent either way.
    /// </summary>
    private void UpdateAnimator(bool stopAll = false) {

        _animator.SetBool(animState_Walking, stopAll ? false : moved);
        _animator.SetBool(animState_Running, stopAll ? false : sprinting && moved);
        _animator.SetBool(animState_Climbing, stopAll ? false : climbing);
        _animator.SetBool(animState_Attacking, stopAll ? false : attacking);

        // When a DragonController instance exists, the combat pose follows whether the dragon has
        // a target instead of the character's own inCombat flag, and inMenu is not checked.
        if (DragonController.inst == null)
            _animator.SetBool(animState_InCombat, stopAll ? false : !inMenu && inCombat);
        else
            _animator.SetBool(animState_InCombat, stopAll ? false : DragonController.inst.target != null);

        _animator.SetBool(animState_Defending, stopAll ? false : defending);
        _animator.SetBool(animState_RangedCharging, stopAll ? false : chargingRanged);
        _animator.SetBool(animState_IsGrounded, stopAll ? false : isGrounded);
        _animator.SetBool(animState_CarryingObject, stopAll ? false : carryingObject);

        // Maps the current speed onto the min–max range. For example, min 2, max 6 and actual 4
        // give (4-2)/(6-2) = 0.5.
        float multiplier = (actualMoveSpeed - minMoveSpeed) / (actualMaxMoveSpeed - minMoveSpeed);
        _animator.SetFloat(animState_MoveMultiplier, multiplier);

    }

    /// <summary>
    /// Only characters with a camera (cameraID above -1) react. Opening turns the character to face
    /// its camera over 0.5 seconds, and closing tweens back to the rotation cached when it was
    /// opened.
    /// </summary>
    public void SetInventoryRotation(bool state) {
        if (rpgCharacter.cameraID > -1) {
            CameraManager.inst.SetInventoryZoom(state, rpgCharacter.cameraID);
            if (state) {
                cachedRotationDelta = transform.eulerAngles;
                Vector3 lookPos = CameraManager.inst.actualCamera[rpgCharacter.cameraID].position;
                // The camera position is flattened to the character's height, so the character
                // only turns about the vertical axis.
                lookPos.y = _transform.position.y;
                Vector3 lookRotation = Quaternion.LookRotation(lookPos - _transform.position).eulerAngles;
                Go.to(_transform, 0.5f, new GoTweenConfig().localRotation(lookRotation));
            }
            else {
                Go.to(_transform, 0.5f, new GoTweenConfig().localRotation(cachedRotationDelta));
            }
        }
    }

    /// <summary>
    /// Returns false without changing anything when another character already holds the target.
    /// Otherwise the object is parented to carryObjectRoot at its stored local pose and its
    /// collider is disabled. Weapon models and the item display are hidden until the object is
    /// dropped.
    /// </summary>
    public bool PickupObject(CarryObject target) {
        if (target.held == null) {
            target.held = this;
            target._transform.parent = carryObjectRoot;
            target._transform.localPosition = target.localPos;
            target._transform.localEulerAngles = target.localRot;
            target._collider.enabled = false;
            heldObject = target;
            carryingObject = true;
            heldObject.OnPickedUp();

            if (visibleLeftWeapon != null)
                visibleLeftWeapon.gameObject.SetActive(false);
            if (visibleRightWeapon != null)
                visibleRightWeapon.gameObject.SetActive(false);

            _animator.CrossFade(anim_IdleCarry, 0.2f);

            if (rpgCharacter.cameraID > -1)
                UIItemDisplay.inst(rpgCharacter.cameraID).Show(false, 0f);

            Debug.LogError(" got pickup on " + name + " " + _pview.isMine);
            // Only the owning client sends the RPC. On the other clients Network_PickupObject
            // calls this method again, and isMine is false there, so nothing is sent back.
            if (_pview.isMine && NM.inst.isOnlineGame)
                _pview.RPC("Network_PickupObject", PhotonTargets.Others, target.runtimeID);

            return true;
        }

        return false;
    }


    /// <summary>
    /// Looks up the carried object by the runtimeID the owner sent. When the ID is unknown, every
    /// known ID is logged so the two clients' lists can be compared.
    /// </summary>
    [RPC]
    public void Network_PickupObject(int id) {
        if (CarryObject.staticList.ContainsKey(id)) {
            CarryObject co = CarryObject.staticList[id];
            if (co != null)
                PickupObject(co);
        }
        else {
            Debug.LogError("NETWORK: Missing CarryObject ID " + id);
            if (CarryObject.staticList.Count > 0) {
                foreach (int cID in CarryObject.staticList.Keys) {
                    Debug.LogError("NETWORK: CarryObject ID " + cID);
                }
            }
        }
    }


    /// <summary>
    /// Does nothing unless an object is held and still has a parent. It first tries a normal drop
    /// on lastValidDropTile without sending a forced flag. If that drop reports failure, the object
    /// goes back to its resetPos with zero rotation, and the RPC lets other clients repeat the same
    /// fallback.
    /// </summary>
    public void ForceDropObject() 
    {
        if (heldObject != null && heldObject.transform.parent != null)
        {
            if (!DropObject(lastValidDropTile, false, true))
            {
                Debug.Log("Failed drop, forcing...");
                if (NM.inst.isOnlineGame && _pview.isMine)
                    _pview.RPC("Network_ForceDropObject", PhotonTargets.Others, lastValidDropTile._ID);

                heldObject._transform.parent = null;
                heldObject._transform.position = heldObject.resetPos;
                heldObject._transform.localEulerAngles = Vector3.zero;
                heldObject.held = null;

                heldObject._collider.enabled = true;
                // The fallback reports the character's currentTile to OnDropped, even though the
                // object is placed at resetPos and not on that tile.
                heldObject.OnDropped(currentTile);
                heldObject = null;
                carryingObject = false;
                if (visibleLeftWeapon != null)
                    visibleLeftWeapon.gameObject.SetActive(true);
                if (visibleRightWeapon != null)
                    visibleRightWeapon.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Runs on remote clients. It points lastValidDropTile at the sender's tile, when the index is
    /// below the tile count, and then runs the same force-drop sequence locally.
    /// </summary>
    [RPC]
    public void Network_ForceDropObject(int tileID) {
        if (MeshBuilder.inst._tiles.Count > tileID) {
            lastValidDropTile = MeshBuilder.inst._tiles[tileID];
            if (lastValidDropTile != null)
                ForceDropObject();
        }
    }

    /// <summary>
    /// Treats the object with the given ID as the held one and drops it on t with repositionChar
    /// false, so the character does not move.
    /// </summary>
    public void SpecialDropObject(Tile t, int id) {
        heldObject = CarryObject.staticList[id];
        DropObject(t, false, false);
    }

    /// <summary>
    /// Uses GetDropTile when no tile is given. It returns false and logs a warning when there is no
    /// tile or no held object. The forced flag is not read anywhere in this method.
    /// </summary>
    public bool DropObject(Tile t = null, bool forced = false, bool repositionChar = true) {
        if (t == null)
            t = GetDropTile();

        if (t != null && heldObject != null) {

            // Other clients are told of the drop before the character is moved. Every path below
            // comes after this send.
            if (NM.inst.isOnlineGame && _pview.isMine) {
                _pview.RPC("Network_DropObject", PhotonTargets.Others, t._ID);
            }

            // Moves the character off the drop tile, but only on the owning client and only when
            // repositioning was asked for. Up to three searches run, each stopping at the first
            // match, before a physics push is used as the last resort.
            if (_pview.isMine && repositionChar) {

                bool foundTile = false;
                Tile checkTile = null;

                // First pass: walks tileTrail from the most recent tile. A tile qualifies if it
                // has no blocking prop, its blocking prop is unbreakable, or its attached prop
                // keeps the central tile unblocked.
                for (int i = 0; i < tileTrail.Count; ++i) {
                    checkTile = tileTrail[i];
                    if (checkTile != null && checkTile != t) {
                        if (checkTile._blockedByProp == null || (checkTile._blockedByProp != null && checkTile._blockedByProp.attachedBreakable != null && !checkTile._blockedByProp.attachedBreakable.canBreak || (checkTile.AttachedProp != null && checkTile.AttachedProp.keepCentralTileUnblocked))) {
                            // A qualifying tile more than 1 unit higher or lower than the drop
                            // tile ends the whole first pass, rather than just skipping that tile.
                            // For example, a tile at y 3 next to a drop tile at y 1.5 (a gap of
                            // 1.5) stops the search there.
                            if (Mathf.Abs(checkTile._centerTop.y - t._centerTop.y) > 1) break;
                            _transform.position = checkTile._centerTop;
                            foundTile = true;
                            break;
                        }
                    }
                }

                if (!foundTile) {
                    checkTile = null;
                    // Second pass: looks at the drop tile's neighbours. Only tiles with no
                    // blocking prop and exactly the same top height count, and tiles whose
                    // attached prop blocks pathfinding are skipped.
                    for (int i = 0; i < t._neighbours.Length; ++i) {
                        checkTile = t._neighbours[i];
                        if (checkTile != null && checkTile._blockedByProp == null && checkTile._centerTop.y == t._centerTop.y) {
                            if (checkTile.AttachedProp != null && checkTile.AttachedProp.blocksPathfinding)
                                continue;

                            foundTile = true;
                            _transform.position = checkTile._centerTop;
                            break;
                        }
                    }
                }

                if (!foundTile) {
                    checkTile = null;
                    // The third pass has no height limit and does not accept prop exceptions; any
                    // trail tile other than t with no blocking prop will do.
                    for (int i = 0; i < tileTrail.Count; ++i) {
                        checkTile = tileTrail[i];
                        if (checkTile != null && checkTile != t && checkTile._blockedByProp == null) {
                            _transform.position = checkTile._centerTop;
                            foundTile = true;
                            // Third pass: the character goes to any free trail tile, then the
                            // object is released as in the other passes.
                            break;
                        }
                    }
                }

                if (!foundTile) {
                    Debug.LogError("COULD NOT FIND A PLACE TO SET THE PLAYER WHEN DROPPING TILE\nAPPLYING PHYSICS FORCE FALLBACK...");
                    // The impulse points from the drop tile's top centre towards the character,
                    // with a strength of 2, so the character is pushed away from where the object
                    // is placed.
                    _rigidbody.AddForce((_transform.position - t._centerTop).normalized * 2f, ForceMode.Impulse);
                }
            }

            // Releases the object at the tile's top centre with zero rotation and turns its
            // collider back on, reversing the setup in PickupObject.
            heldObject._transform.parent = null;
            heldObject._transform.position = t._centerTop;
            heldObject._transform.localEulerAngles = Vector3.zero;
            heldObject.held = null;
            heldObject._collider.enabled = true;
            heldObject.OnDropped(t);
            heldObject = null;
            carryingObject = false;
            pickupPlaceTransform.gameObject.SetActive(false);

            // The left weapon stays hidden while a two-handed weapon is equipped.
            if (visibleLeftWeapon != null && !rpgCharacter.twoHandEquipped)
                visibleLeftWeapon.gameObject.SetActive(true);
            if (visibleRightWeapon != null)
                visibleRightWeapon.gameObject.SetActive(true);

            SoundManager.inst.PlayProximityClipAtPos(carryObjectPlaceSound, _transform.position, 1f, 1f);

            if (rpgCharacter.cameraID > -1) {
                UIItemDisplay.inst(rpgCharacter.cameraID).ToggleDisplay(true);
                UIItemDisplay.inst(rpgCharacter.cameraID).Show(true, 0f);
            }

            return true;
        }
        else {
            uTools.LogWarning("Can't drop an object there!", Color.yellow);
        }

        return false;
    }

    /// <summary>
    /// Remote copy of a drop. The tile index must be below the tile count. This client does not own
    /// the character, so DropObject neither moves it nor sends the RPC again.
    /// </summary>
    [RPC]
    public void Network_DropObject(int tileID) {
        if (MeshBuilder.inst._tiles.Count > tileID)
            DropObject(MeshBuilder.inst._tiles[tileID], true, true);
    }

    /// <summary>
    /// Returns the character's current tile if it is a Level or Bridge tile and can take the
    /// object; otherwise it returns null, including when there is no current tile. It takes a tile
    /// with no blocking prop. It also takes a tile whose blocking prop is an interactive switch or
    /// moveable, an unbreakable destructible, or a prop with blocksBarrelPlacement false.
    /// </summary>
    public Tile GetDropTile() {
        if (currentTile != null) {
            Tile t = currentTile;
            if (t != null && Mathf.Approximately(t._centerTop.y, currentTile._centerTop.y)) {
                if (t._Type == TileType.Level || t._Type == TileType.Bridge) {
                    bool blockProp = false;
                    if (t._blockedByProp != null) {
                        if (t._blockedByProp.type == PropType.SWITCH && t._blockedByProp.category == PropCategory.Interactive) {
                            blockProp = true;
                        }
                        else if (t._blockedByProp.type == PropType.MOVEABLE && t._blockedByProp.category == PropCategory.Interactive) {
                            blockProp = true;
                        }
                        else if (t._blockedByProp.category == PropCategory.Destructible && t._blockedByProp.attachedBreakable != null && !t._blockedByProp.attachedBreakable.canBreak) {
                            blockProp = true;
                        }
                        else if (t._blockedByProp.blocksBarrelPlacement == false) {
                            blockProp = true;
                        }
                    }
                    else {
                        blockProp = true;
                    }

                    if (blockProp) {
                        return t;
                    }
                }
            }

            return null;
        }

        return null;
    }

    #endregion

    #region STATES
    /// <summary>
    /// Whether the character moved towards or away from the centre of its current tile since the
    /// last check that found a changed ground collider, or stayed at the same distance.
    /// UpdateCurrentTile sets it.
    /// </summary>
    private enum TileMovementState {
        Towards = 0,
        Away = 1,
        None = 2,
    }
    #endregion

    /// <summary>
    /// Moves the character up by jumpHeight per second in its own space. For example, jumpHeight 3
    /// at 60 frames per second gives 0.05 units each frame.
    /// </summary>
    public void ClimbCharacter() {
        _transform.Translate(Vector3.up * jumpHeight * Time.deltaTime, Space.Self);
    }

    /// <summary>
    /// Casts forward from just above the collider's bottom and returns true when the character can
    /// climb what is ahead. A hit on a non-Tile collider counts as climbable. Water tiles, tiles
    /// holding a carry object and props that block climbing do not. A tile counts when its top is
    /// at most 0.6 above the character, or up to 1.1 above if the hit is more than 0.55 away. For
    /// example, a rise of 0.8 at distance 0.7 returns true.
    /// </summary>
    public bool CheckClimb() {
        Vector3 fwd = _collider.bounds.center;
        // When neither grounded nor climbing, the ray starts 0.1 above the
        // collider's bottom instead of 0.2.
        fwd.y = _collider.bounds.min.y + ((isGrounded || climbing) ? 0.2f : 0.1f);
        RaycastHit hit;
        if (Physics.Raycast(fwd, _transform.forward, out hit, climbRaycastLength, jumpRaycastLayerMask)) {
            Tile t = hit.collider.GetComponent<Tile>();
            if (t != null) {
                if (t._blockedByProp == null || t._blockedByProp.blocksClimb == false) {

                    if (t.IsWater() || t.hasCarryObject) {
                        return false;
                    }

                    //HIGHCLIMB CHECKS
                    float heightDif = t._centerTop.y - _transform.position.y;
                    // A rise of more than 1.1 cannot be climbed at all.
                    if (heightDif > 1.1f) {
                        return false;
                    }
                    else if (heightDif > 0.6f && hit.distance <= 0.55f) {
                        if (currentTile != null) {
                            float xDif = Mathf.Abs(_transform.position.x - t._centerTop.x);
                            float zDif = Mathf.Abs(_transform.position.z - t._centerTop.z);
                            if (isGrounded && ((xDif < 0.4f) || (zDif < 0.4f))) {
                                // Allows a new high climb only 0.3 seconds after the last one
                                // ended; ProcessHighClimb sets lastHighClimb when it finishes.
                                if (lastHighClimb + 0.3f < Time.time) {
                                    if (!carryingObject && !specialAttackActive && !attacking) {
                                        StartCoroutine(ProcessHighClimb(t._centerTop, t._transform.forward));
                                        // Other clients start the same climb with ladder false,
                                        // unless the game is in a transition.
                                        if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition) {
                                            _pview.RPC("ProcessHighClimb", PhotonTargets.Others, t._centerTop, t._transform.forward, false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else {
                        return true;
                    }
                }

            }
            if (t == null) {
                return true;
            }
        }
        return false;
    }

    [RPC]
    private IEnumerator ProcessHighClimb(Vector3 centreTop, Vector3 tileForward, bool ladder = false) {
        _animator.Play(ladder ? anim_LadderFinish : anim_HighJump, 0, 0f);

        //Prevent additional movement inputs.
        blockInput = true;

        //Block all bar death
        highClimbing = true;
        invulnerable = true;

        //Based on the tile we are grabbing, adjust our local euler's to cover various angles.
        Vector3 initial = centreTop;
        initial.y = _transform.position.y;
        _transform.LookAt(initial, Vector3.up);
        Vector3 startEuler = _transform.eulerAngles;
        Vector3 newEuler = startEuler;
        // Rounds the facing to the nearest quarter turn. For example, 100° becomes 90 and 350°
        // becomes 0. Facings of exactly 45, 135, 225 or 315 match no range and keep the LookAt
        // angle.
        if (startEuler.y > 315 || startEuler.y < 45)
            newEuler.y = 0;
        else if (startEuler.y > 45 && startEuler.y < 135)
            newEuler.y = 90;
        else if (startEuler.y > 135 && startEuler.y < 225)
            newEuler.y = 180;
        else if (startEuler.y > 225 && startEuler.y < 315)
            newEuler.y = 270;

        _transform.localEulerAngles = newEuler;

        //Director running the animation root motion
        _animator.applyRootMotion = true;

        //Local references
        if (animatorParent == null && _animator.transform.parent != null)
            animatorParent = _animator.transform.parent;

        //NOTE This will be re-parented upon animation completion.
        _animator.transform.parent = null;

        //From our tile to us, let's calculate the euler of direction of attack.
        float angleFromTile = Vector3.Angle(_transform.position - new Vector3(centreTop.x, _transform.position.y, centreTop.z), tileForward);

        // The per-frame drift the loop uses to pull the detached animator in line with the tile
        // centre on one axis.
        Vector3 offset = Vector3.zero;

        //Calculate the distance of which to use the animation root on the single axis it needs, for alignment.
        // 45 - 135 = 90 angle (tile on either LEFT XOR RIGHT side of char, i.e. +x/-x face)
        // NOTE the check relationship here is somewhat confusing. THE TILE IS THE LARGER COMPONENT. hence > EXPECTATION.

        Vector3 myPos = _animator.transform.position;
        bool onX = false;

        // The detached animator is set tileClimbDistance from the tile centre on the axis it is
        // approaching along. The drift is then applied on the other axis.
        if (angleFromTile > 45 && angleFromTile < 135) //EXPECTS tile to the left or right (i.e. on either of the +x/-x faces of the tile)
        {
            if (myPos.x > centreTop.x) {
                myPos.x = centreTop.x + tileClimbDistance;
            }
            else {
                myPos.x = centreTop.x - tileClimbDistance;
            }
            offset.z = (centreTop.z - _transform.position.z);
        }
        else //EXPECTS tile to the front or behind (i.e. on either of the +z/-z faces of the tile)
        {
            //Adjust our animation always
            if (myPos.z > centreTop.z) {
                myPos.z = centreTop.z + tileClimbDistance;
            }
            else {
                myPos.z = centreTop.z - tileClimbDistance;
            }
            offset.x = (centreTop.x - _transform.position.x);
            // onX tells the loop to test x; in this branch offset only has an x part.
            onX = true;
        }

        _animator.transform.position = myPos;

        //Clamp the axis movement
        offset *= Time.deltaTime;
        // The drift is at most 0.0015 units each frame. For example, a 0.3 gap at deltaTime 0.016
        // gives 0.0048, which is clamped to 0.0015.
        offset.x = Mathf.Clamp(offset.x, -0.0015f, 0.0015f);
        offset.z = Mathf.Clamp(offset.z, -0.0015f, 0.0015f);

        SoundManager.inst.PlaySFXat(rpgCharacter.charGender == Gender.FEMALE ? SFX.ClimbFemale : SFX.ClimbMale, _transform.position);

        //Move it to the tile so we can deal with it.
        Vector3 nPos = _transform.position + _transform.forward * tileClimbDistance;
        // The character root goes straight to the tile's top, one climb distance forward. The
        // detached animator stays behind, so the animation can be seen closing the gap.
        nPos.y = centreTop.y;
        _transform.position = nPos;

        // Nothing in this method clears highClimbing, so the loop runs until other code sets it to
        // false. The drift stops once the animator is within 0.05 of the tile centre on the tested
        // axis.
        while (highClimbing) {
            if (onX) {
                if (Mathf.Abs(_animator.transform.position.x - centreTop.x) > 0.05f) {
                    _animator.transform.Translate(offset, Space.World);
                }
            }
            else {
                if (Mathf.Abs(_animator.transform.position.z - centreTop.z) > 0.05f) {
                    _animator.transform.Translate(offset, Space.World);
                }
            }

            yield return null;
        }

        //Clean up the animation.
        _transform.position = _animator.rootPosition;
        _animator.transform.parent = animatorParent;
        _animator.transform.localPosition = Vector3.zero;
        _animator.transform.localEulerAngles = Vector3.zero;

        _animator.applyRootMotion = false;

        //Allow input again
        blockInput = false;
        canAttack = true;

        //and energy
        invulnerable = false;

        // Starts the 0.3-second cooldown that CheckClimb checks before allowing another high
        // climb.
        lastHighClimb = Time.time;

        //Enable gravity again
        _rigidbody.useGravity = true;

        //and movement controls
        if (_pview.isMine)
            _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
    }
    #region IS GROUNDED CALL
    /// <summary>
    /// Finds the ground under the character and updates isGrounded, currentTile, tileTrail, the
    /// movement state and the mid-air dampener. The ray is 0.2 longer while carrying an object.
    /// </summary>
    public void UpdateCurrentTile() {

        RaycastHit[] hits = Physics.RaycastAll(_collider.bounds.center, -Vector3.up, isGroundedRaycastLength + (carryingObject ? 0.2f : 0f), isGroundedMask);
        if (hits.Length == 0) {
            // Rotate the groundedRoot object to see if we are within grounded range, enabling the use of edge characters.
            groundedRoot.localEulerAngles = Vector3.zero;

            // If the centre ray misses, five rays are tried at 72° steps around the edge of the
            // capsule. This lets the character stand with its centre past a ledge.
            int iter = 5;
            Vector3 origin = Vector3.zero;
            for (int i = 0; i < iter; ++i) {
                origin = groundedRoot.position + groundedRoot.forward * _capsuleCollider.radius;
                origin.y = _collider.bounds.center.y;
                hits = Physics.RaycastAll(origin, -Vector3.up, isGroundedRaycastLength + (carryingObject ? 0.2f : 0f), isGroundedMask);
                if (hits.Length > 0)
                    break;

                groundedRoot.localEulerAngles = new Vector3(groundedRoot.localEulerAngles.x, groundedRoot.localEulerAngles.y + (360f / iter), groundedRoot.localEulerAngles.z);
            }
        }

        Collider detectedCollider = null;
        // Takes hits in the order RaycastAll gives them. Each non-trigger hit replaces the chosen
        // collider until a Tile-tagged one is chosen, so the first Tile hit wins; if there is
        // none, the last non-trigger hit is used.
        for (int i = 0; i < hits.Length; ++i) {

            Collider col = hits[i].collider;

            if (col != null && !col.isTrigger) {
                if (detectedCollider == null || !detectedCollider.CompareTag("Tile"))
                    detectedCollider = col;

                // Stepping onto a new ragdoll makes it sink and be destroyed. The character counts
                // as grounded, and the rest of the update, including the ledge check, is skipped
                // for this call.
                if (col.CompareTag("Ragdoll") && col.transform.root != lastRagdollStand) {
                    lastRagdollStand = col.transform.root;
                    Ragdoll ragdoll = lastRagdollStand.GetComponent<Ragdoll>();
                    if (ragdoll != null)
                        ragdoll.SinkAndDestroy();
                    isGrounded = true;
                    return;
                }
            }
        }

        if (detectedCollider != null) {
            // The block below only runs when the ground collider has changed. Hits on layers other
            // than tile, enemy or default update currentCollider but leave isGrounded as it was.
            if (currentCollider != detectedCollider || currentCollider == null) {
                currentCollider = detectedCollider;
                if (currentCollider.CompareTag("Tile")) {
                    currentTile = detectedCollider.GetComponent<Tile>();
                    if (currentTile != null) {

                        // Only tiles that have no attached prop, have a switch prop, or have a
                        // walkable node are added to the trail. The trail holds the five most
                        // recent, newest first, and DropObject searches it.
                        if (currentTile.AttachedProp == null || currentTile.AttachedProp != null && currentTile.AttachedProp.type == PropType.SWITCH || (currentTile._node != null && currentTile._node.walkable)) {
                            tileTrail.Insert(0, currentTile);
                            if (tileTrail.Count > 5)
                                tileTrail.RemoveAt(tileTrail.Count - 1);
                        }

                        Vector3 delta = _transform.position - currentTile._centerTop;
                        // Compares the distance to the tile centre with the last stored offset to
                        // decide whether the character is moving towards it, away from it, or
                        // neither.
                        if (delta.magnitude > tileDistanceDelta.magnitude)
                            tileMovementState = TileMovementState.Away;
                        else if (delta.magnitude == tileDistanceDelta.magnitude)
                            tileMovementState = TileMovementState.None;
                        else
                            tileMovementState = TileMovementState.Towards;

                        tileDistanceDelta = delta;

                        distanceFromCurrentTile = Vector3.Distance(_transform.position, currentTile._centerTop);

                        // A full dampener (1) gives back full movement control on landing.
                        actualMidAirDampener = 1f;

                        if (!isGrounded && jumping) {
                            // Calls FinishJump only on the change from airborne to grounded while
                            // a jump is running.
                            FinishJump();
                        }

                        isGrounded = true;
                    }
                    else {
                        // Floor tile is NOT a standard walkable

                        if (isGrounded) {
                            OnFall();
                        }

                        // While airborne, the dampener moves a little each frame towards
                        // midAirMovementMultiplier. For example, going from 1 towards 0.5 with
                        // deltaTime 0.02 gives 0.99. During a guided jump it is held at 0.
                        if (!guidedJump)
                            actualMidAirDampener = Mathf.Lerp(actualMidAirDampener, midAirMovementMultiplier, Time.deltaTime);
                        else
                            actualMidAirDampener = 0f;

                        isGrounded = false;
                    }
                }
                else if (currentCollider.gameObject.layer == cachedEnemyLayer) {
                    actualMidAirDampener = 1f;

                    if (!isGrounded && jumping) {
                        FinishJump();
                    }

                    isGrounded = true;
                }
                else if (currentCollider.gameObject.layer == cachedDefaultLayer) {
                    actualMidAirDampener = 1f;

                    if (!isGrounded && jumping) {
                        FinishJump();
                    }

                    isGrounded = true;
                }
            }
            else if (currentTile != null && !dodging && !defending && !specialAttackActive && !attacking && canAttack) {
                TriggerJump(currentTile);
                // There are some very edge case (pun intentional) situations where the colliders don't change but the tile does. 
                // E.g. 2 tiles side by side, walking off one and onto another in 2-3 frames.
            }
        }
        else {
            // Losing the ground calls OnFall only once, on the frame the character stops being
            // grounded.
            if (isGrounded) {
                OnFall();
            }

            currentCollider = null;
            currentTile = null;

            if (!guidedJump)
                actualMidAirDampener = Mathf.Lerp(actualMidAirDampener, midAirMovementMultiplier, Time.deltaTime);
            else
                actualMidAirDampener = 0f;

            isGrounded = false;
        }

        //Force the character to jump if they are not over a block when walking off a ledge
        //This is to combat the uneven levels and random spawning.

        if (!isGrounded && !carryingObject && !attacking && !specialAttackActive && !highClimbing) {
            RaycastHit hit;
            float distance = 0f;
            if (Physics.Raycast(_collider.bounds.center, -Vector3.up, out hit, 9999f, isGroundedMask)) {
                distance = hit.distance;
            }
            else {
                distance = 999f;
            }

            if (distance > 2f && !jumping && Time.time > blockFall) {
                for (int i = 0; i < nearbyInteractiveObjects.Count; ++i) {
                    if (nearbyInteractiveObjects[i] != null && nearbyInteractiveObjects[i].objectType == InteractiveObject.InteractiveObjectType.Ladder) {
                        return;
                    }
                }

                jumping = true;
                _animator.Play(anim_JumpShort, 0, 0f);
            }
        }
    }
    #endregion
}
