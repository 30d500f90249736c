/*
 * Runs the level editor's and the game's per-frame work from one Update, as a chain of guarded
 * stages in a fixed order. After early exits for quitting and transitions, it handles a pending
 * controller message, a wait-for-input gate, Ctrl+S quick-save, offline co-op pickup, the online
 * player panels and heartbeat, and throttled audio updates. Then come context-menu and escape
 * handling, palette closing, and finally indicator navigation, marquee dragging, ground-mesh
 * scrolling and clamping. Several fields hold future Time.time values and gate repeated work, and
 * several stages return early so that later stages skip that frame. The remaining methods drop the
 * second local player, gather event references through a delegate, start an edit session, and
 * restore local characters from their backups; the toggles each write a user setting and push it
 * to tiles, name displays, connection lines or lights.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using SSAA;

public partial class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Stage order matters: returns inside the wait-for-input block, the open context menu branch,
    /// the controller-with-UI-open escape case and the palette close all end the frame, so
    /// indicator movement, visual blockers, trap spinning and the indicator icon do not update on
    /// those frames.
    /// </summary>
    void Update()
    {
        // Skips the whole frame while GM.isQuitting is set, so none of the singleton calls below
        // run during shutdown.
        if (GM.isQuitting)
        {
            return;
        }

        // While NM.inst.inTransition is set nothing else runs at all, including audio
        // recalculation, visual blockers and indicator updates.
        if (NM.inst.inTransition)
        {

            return;
        }

        // showControllerMessage is a one-shot flag: it is cleared on the first frame it is seen,
        // so the load or edit session below starts only once. ResetInputAxes clears the input held
        // from dismissing the message, so that input does not also trigger the checks later in
        // this frame.
        if (showControllerMessage)
        {
            Input.ResetInputAxes();
            showControllerMessage = false;
            UIControllerInfo.inst.CloseMessage();

            // In any scene other than "_DragonLair", internal adventures are loaded first, then a
            // non-empty GM.inst.adventureToLoad selects a network session load (run as a
            // coroutine) over a fresh edit session.
            if (Application.loadedLevelName != "_DragonLair")
            {
                AdventureManager.inst.Load_InternalAdventures();

                if (!string.IsNullOrEmpty(GM.inst.adventureToLoad))
                {
                    StartCoroutine(LoadNetworkGameSession(true));
                }
                else
                {
                    StartEditSession();
                }
            }
        }
        else
        {
            // Outside Test mode, editor indicators are shown only while no UI is open; this is
            // re-applied every frame that no controller message is pending.
            if (currentEditMode != EditModes.Test)
            {
                ShowEditorIndicators(!uiOpen);
            }
        }

        // While GM.inst.waitForInput is set, this block takes the whole frame: releasing Space
        // (mouse) or gamepad A (controller) dismisses the loading screen, and the return at the
        // end skips everything below whether or not the key was pressed.
        if (GM.inst.waitForInput)
        {
            if (GM.theCharacter.inputMode == InputMode.Mouse)
            {
                if (Input.GetKeyUp(KeyCode.Space))
                {
                    // Which screen closes depends on context: a live DragonController means the
                    // dragon loading screen; otherwise the master client in a campaign closes the
                    // campaign loader, and every other case closes the adventure loading screen.
                    // The continue button is closed in all three cases.
                    if (DragonController.inst != null)
                    {
                        GM.inst.CloseLoadingDragon();
                    }
                    else
                    {
                        if (PhotonNetwork.isMasterClient && GM.inst.adventureIsCampaign)
                        {
                            UICampaignLoader.inst.Close();
                        }
                        else
                        {
                            GM.inst.CloseLoadingAdventure();
                        }
                    }

                    GM.inst.CloseContinueButton();
                }
            }
            else if (GM.theCharacter.inputMode == InputMode.Controller)
            {
                // Same three-way dismissal as the mouse branch, triggered by the A button release
                // read from IC.inst instead of Space.
                if (IC.inst.GetInputUp(GamePadInput.A))
                {
                    if (DragonController.inst != null)
                    {
                        GM.inst.CloseLoadingDragon();
                    }
                    else
                    {
                        if (PhotonNetwork.isMasterClient && GM.inst.adventureIsCampaign)
                        {
                            UICampaignLoader.inst.Close();
                        }
                        else
                        {
                            GM.inst.CloseLoadingAdventure();
                        }
                    }

                    GM.inst.CloseContinueButton();
                }
            }

            return;
        }

        // Quick-save in the editor: a save attempt sets quickSaveTimer five seconds ahead, so
        // repeat presses are ignored until then. Example: pressing at Time.time 12.0 sets the
        // timer to 17.0, and presses before 17.0 do nothing. The timer is set even when the
        // adventure has no name, so the warning message is also held back for that window.
        if (GM.inst.state == GameState.Editor)
        {
            if (quickSaveTimer < Time.time)
            {
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    if (Input.GetKeyDown(KeyCode.S))
                    {
                        if (AdventureManager.inst.currentAdventure != null)
                        {
                            quickSaveTimer = Time.time + 5;

                            if (!string.IsNullOrEmpty(AdventureManager.inst.currentAdventure.name))
                            {
                                GM.inst.ShowMessage(string.Format("[999999]QUICK-SAVING [FFFFFF]{0}", AdventureManager.inst.currentAdventure.name));
                                AdventureManager.inst.Save_Adventure(false, AdventureType.Local, true);
                            }
                            else
                            {
                                GM.inst.ShowMessage("YOU CANNOT QUICK-SAVE AN UNSAVED ADVENTURE");
                            }
                        }
                    }
                }
            }
        }

        #region Respawning CoOp Characters
        // Offline co-op pickup runs only while the game isn't over, the state is Game, Photon is
        // in offline mode and the nextCheckForNewPlayer time has passed, and only while exactly
        // one character exists.
        if (!gameOver)
        {
            if (GM.inst.state == GameState.Game)
            {
                if (PhotonNetwork.offlineMode)
                {
                    //Offline co-op
                    if (nextCheckForNewPlayer < Time.time)
                    {
                        if (GM.theCharacters.Count == 1)
                        {
                            // Stored split-screen data means the same second character is
                            // reloaded; otherwise a new controller number is sought when joysticks
                            // outnumber characters or the lone character uses the mouse. Example:
                            // one mouse player with one joystick gives 1 > 1 false, but the mouse
                            // clause is true, so GetNextControllerNumber runs.
                            if (GM.splitScreenChar.Count > 0)
                            {
                                ReloadSameSPlitscreenCharacter();
                            }
                            else
                            {
                                if (IC.inst.GetNumberOfJoysticks() > GM.theCharacters.Count || (GM.theCharacters.Count == 1 && GM.theCharacters[0].inputMode == InputMode.Mouse))
                                {
                                    GetNextControllerNumber();
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        if (GM.inst.state == GameState.Game)
        {
            if (NM.inst.isOnlineGame)
            {
                if (!gameOver)
                {
                    // Every 0.1 s, remote characters fill the UINetworkPlayer slots in list order;
                    // onlineIndex counts only non-local characters, so slot 0 is the first remote
                    // player wherever the local ones sit in _characters.
                    if (nextOnlinePlayerUpdate < Time.time)
                    {
                        nextOnlinePlayerUpdate = Time.time + 0.1f;

                        int onlineIndex = 0;
                        CharController character = null;

                        for (int i = 0; i < _characters.Count; i++)
                        {
                            character = _characters[i];

                            if (!character.rpgCharacter.isLocal)
                            {
                                // The health fraction is Health divided by startHealth as a float:
                                // 30 of 120 gives 0.25. Lives are passed as an int.
                                UINetworkPlayer.inst[onlineIndex].Setup(character.rpgCharacter.name, character.cachedClass, (int)character.rpgCharacter.lives, character.rpgCharacter.level, character.Health / (float)character.startHealth, character.isDead);
                                onlineIndex++;
                            }
                        }

                        // When fewer than two remote players were found, the slots from
                        // onlineIndex up to index 2 are closed if their state is set. Example: one
                        // remote player fills slot 0, then slots 1 and 2 are checked and closed.
                        if (onlineIndex < 2)
                        {
                            for (int i = onlineIndex; i < 3; i++)
                            {
                                if (UINetworkPlayer.inst[i].state)
                                {
                                    UINetworkPlayer.inst[i].Close();
                                }
                            }
                        }
                        
                        character = null;
                    }
                }
                
                // Only the master client sends the server update, every 10 seconds; other clients
                // never advance nextOnlineHeartBeat, so they just repeat the cheap check each
                // frame.
                if (nextOnlineHeartBeat < Time.time)
                {
                    if (PhotonNetwork.isMasterClient)
                    {
                        nextOnlineHeartBeat = Time.time + 10f;
                        NM.inst.UpdateSQLServer(false);
                    }
                }
            }
        }

        #region Audio Control

        // Volumes are recalculated at most every 0.1 s, only when GM.CanSFX() allows sound and in
        // Game or Test state. AudioControllers with manageAudioLevels set and FX controllers whose
        // clip is playing get CalculateVolume; null entries in either list are skipped.
        if (GM.CanSFX())
        {
            if (GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)
            {
                if (nextAudioCheck < Time.time)
                {
                    nextAudioCheck = Time.time + 0.1f;
                    AudioController ac = null;

                    for (int i = 0; i < audioControllers.Count; i++)
                    {
                        ac = audioControllers[i];

                        if (ac != null)
                        {
                            if (ac.manageAudioLevels)
                            {
                                ac.CalculateVolume();
                            }
                        }
                    }

                    AudioControllerFX ac2 = null;

                    for (int i = 0; i < audioControllersFX.Count; i++)
                    {
                        ac2 = audioControllersFX[i];

                        if (ac2 != null)
                        {
                            if (ac2._clip.isPlaying)
                            {
                                ac2.CalculateVolume();
                            }
                        }
                    }
                }
            }
        }

        #endregion

        // While the context menu is open with mouse input, this branch always ends the frame.
        // Clicks over UI are left to the UI. A left-button release elsewhere closes the menu;
        // otherwise the context button rebuilds the menu at the current spot, and the open-menu
        // button closes it.
        if (contextOpen && GM.theCharacter.inputMode == InputMode.Mouse)
        {
            if (!CheckUICollision())
            {
                if (Input.GetMouseButtonUp(0))
                {
                    UpdateEditorControllerDisplay(true);
                    UIContextMenu.inst.ToggleContextMenu(false);
                }
                else
                {
                    if (GM.theCharacter.inputMode == InputMode.Mouse)
                    {
                        //If the player has rotated the camera while the menu is open, reset the indicator and redo the menu
                        if (GetContextMenuButton())
                        {
                            UIContextMenu.inst.ToggleContextMenu(false);
                            // ProcessTileRay gives a fresh hit point; the indicator snaps to the
                            // top centre of oldTile when a tile is held, else to the raw hit, and
                            // the menu reopens there.
                            Vector3 hit = ProcessTileRay();

                            if (oldTile != null)
                            {
                                indicator.position = oldTile._centerTop;
                            }
                            else
                            {
                                indicator.position = hit;
                            }

                            UIContextMenu.inst.ToggleContextMenu(true);
                        }
                        else
                        {
                            //Close the context menu if the player hits escape
                            if (GetOpenMenuButton())
                            {
                                UpdateEditorControllerDisplay(true);
                                UIContextMenu.inst.ToggleContextMenu(false);
                            }
                        }
                    }
                }
            }

            return;
        }
        else
        {
            // Outside Game state, the open-menu button closes only the first matching panel in
            // this else-if chain, one per press, so the chain order decides which panel wins when
            // several have focus. With a controller and UI open, the press is ignored and the
            // frame ends.
            if (GetOpenMenuButton())
            {
                if (GM.inst.state != GameState.Game)
                {
                    if (uiOpen && GM.theCharacter.inputMode == InputMode.Controller)
                    {
                        return;
                    }

                    if (UIPropControlManager.inst.container.hasFocus && uiOpen)
                    {
                        UIPropControlManager.inst.ClosePanelMouse();
                    }
                    else if (UIEnemyControlManager.inst.container.hasFocus && uiOpen)
                    {
                        UIEnemyControlManager.inst.OnClickedCloseButton();
                    }
                    else if (contextOpen)
                    {
                        UIContextMenu.inst.ToggleContextMenu(false);
                    }
                    
                    else if (UINPCInspector.inst.root.activeInHierarchy)
                    {
                        UINPCInspector.inst.OnLostContainerFocus();
                    }
                    else if (UIEventActionPicker.inst._root.activeInHierarchy)
                    {
                        UIEventActionPicker.inst.OnLostContainerFocus();
                    }
                    else if (UITriggerInspector.inst.container.hasFocus)
                    {
                        UITriggerInspector.inst.ClosePanelMouse();
                    }
                    else if (UILogicBlockInspector.inst.container.hasFocus)
                    {
                        UILogicBlockInspector.inst.ClosePanelMouse();
                    }
                    else if (UISignPostInspector.inst.container.hasFocus)
                    {
                        UISignPostInspector.inst.ToggleClose();
                    }
                    else if (UIEnemySpawnManager.inst.container.hasFocus)
                    {
                        UIEnemySpawnManager.inst.OnClickedCloseButton();
                    }
                    else if (UIBookInspector.inst.root.activeInHierarchy)
                    {
                        UIBookInspector.inst.OnLostContainerFocus();
                    }
                    else if (UILogicSwitchInspector.inst.container.hasFocus)
                    {
                        UILogicSwitchInspector.inst.ClosePanelMouse();
                    }
                    else if (UINotificationInspector.inst.root.activeInHierarchy)
                    {
                        UINotificationInspector.inst.ToggleClose();
                    }
                    else if (UIBlockerInspector.inst.container.hasFocus)
                    {
                        UIBlockerInspector.inst.ClosePanelMouse();
                    }
                    else if (UILogicRandomInspector.inst.container.hasFocus)
                    {
                        UILogicRandomInspector.inst.ClosePanelMouse();
                    }
                    else if (UILogicCameraShakeInspector.inst.container.hasFocus)
                    {
                        UILogicCameraShakeInspector.inst.ClosePanelMouse();
                    }
                    else if (UILogicAudioClipInspector.inst.container.hasFocus)
                    {
                        UILogicAudioClipInspector.inst.ClosePanelMouse();
                    }
                    else if (UILogicVFXInspector.inst.container.hasFocus)
                    {
                        UILogicVFXInspector.inst.ClosePanelMouse();
                    }
                    else if (GM.inst.state == GameState.Editor && currentEditSubMode != EditSubModes.EnemyPathing
                        && currentEditSubMode != EditSubModes.PropInteractiveConnection
                        && currentEditSubMode != EditSubModes.EventReceiverSelection
                        && currentEditSubMode != EditSubModes.TeleporterConnection)
                    {
                        // When no panel took the press in the Editor and the sub mode isn't a
                        // pathing or connection mode, the selection is reset. oldTile is nulled so
                        // that ClearPlayers and OnSelectedNewTile run as if no tile is selected,
                        // then it is restored so the indicator keeps its tile reference.
                        Tile t = oldTile;
                        oldTile = null;

                        ClearPlayers();
                        OnSelectedNewTile();

                        oldTile = t;
                    }

                    // In Sculpt, escape hides an active paste preview and stops pasting; otherwise
                    // it fades the sculpt info panel to zero alpha over 0.15 s. This runs after
                    // the chain above, whichever panel it closed.
                    if (currentEditSubMode == EditSubModes.Sculpt)
                    {
                        if (pastePreview.gameObject.activeInHierarchy)
                        {
                            pastePreview.gameObject.SetActive(false);
                            canPaste = false;
                            currentEditSubMode = EditSubModes.Sculpt;
                        }
                        else
                        {
                            TweenAlpha.Begin(sculptInfoPanel.cachedGameObject, 0.15f, 0);
                        }
                    }
                }
            }

            // With the toolbar palette open, the palette button closes it, releases the master
            // controller's gamepad UI container and reselects the current tile. The frame then
            // ends, so the same press does not also drive the navigation below.
            if (UIToolbar.current != null)
            {
                if (UIToolbar.current.paletteOpen)
                {
                    if (GetOpenPalletteButtonDown())
                    {
                        UIToolbar.current.TogglePaletteDisplay();
                        uiOpen = false;
                        GamepadManager.inst.SetUIContainer(IC.inst.masterID, null);
                        UpdateEditorControllerDisplay(true);
                        OnSelectedNewTile();

                        return;
                    }
                }
            }
        }
        
        // Gamepad menu navigation runs only while UI is open under controller input; the frame
        // then continues.
        if (uiOpen)
        {
            if (GM.theCharacter.inputMode == InputMode.Controller)
            {
                GamepadManager.inst.UpdateControllerNavigation();
            }
        }

        
        if (indicator != null)
        {
            if (CameraManager.inst != null)
            {
                // The indicator's yaw follows camera 0 every frame, so the controller steps below
                // move along the axes of the camera view.
                indicator.localEulerAngles = new Vector3(0, CameraManager.inst.GetRotation(0), 0);
            }
        }
        
        // && binds tighter than ||, so this reads (!uiOpen && not Test) || PublishScreenshot: the
        // screenshot sub mode allows navigation even with UI open or in Test mode.
        if (!uiOpen && currentEditMode != EditModes.Test || currentEditSubMode == EditSubModes.PublishScreenshot)
        {
            TileNavigation tileNav = IC.inst.GetTileNavigation();

            // With a selected prop, navigation rotates it (left +1, right -1) or moves it (down
            // -1, up +1) instead of moving the indicator; tileNav is reset to None so the
            // indicator stays put.
            if (currentEditSubMode == EditSubModes.SelectedProp)
            {
                if (Prop.currentProp != null)
                {
                    if (tileNav == TileNavigation.Left)
                    {
                        Prop.currentProp.Rotate(1, true);
                    }

                    else if (tileNav == TileNavigation.Right)
                    {
                        Prop.currentProp.Rotate(-1, true);
                    }

                    else if (tileNav == TileNavigation.Down)
                    {
                        Prop.currentProp.Move(-1);
                    }

                    else if (tileNav == TileNavigation.Up)
                    {
                        Prop.currentProp.Move(1);
                    }

                    tileNav = TileNavigation.None;
                }
            }

            // Playthrough mode likewise uses the navigation input to step the analytics
            // playthrough, but only while the latest analytics are shown in the level.
            if (currentEditSubMode == EditSubModes.AnalyticsPlaythrough)
            {
                if (AnalyticsManager.inst.playthrough != null)
                {
                    if (AnalyticsManager.inst.showingLatestAnalyticsInLevel)
                    {
                        if (tileNav != TileNavigation.None)
                        {
                            AnalyticsManager.inst.AdjustPlaythrough(tileNav);
                        }

                        tileNav = TileNavigation.None;
                    }
                }
            }

            // current keeps the position from before navigation so the marquee block can tell
            // whether the indicator moved this frame.
            Vector3 current = indicator.position;

            #region nav

            // Controller input steps the indicator one unit along its own right or forward axis;
            // mouse input places it at rayHit.
            if (GM.theCharacter.inputMode == InputMode.Controller)
            {
                if (tileNav == TileNavigation.Left)
                {
                    indicator.position -= indicator.right;
                }
                else if (tileNav == TileNavigation.Right)
                {
                    indicator.position += indicator.right;
                }
                else if (tileNav == TileNavigation.Up)
                {
                    indicator.position += indicator.forward;
                }
                else if (tileNav == TileNavigation.Down)
                {
                    indicator.position -= indicator.forward;
                }
            }
            else if (GM.theCharacter.inputMode == InputMode.Mouse)
            {
                indicator.position = rayHit;
            }
            

            #endregion

            // The position readout refreshes only on frames with no navigation input left, which
            // includes frames whose input was used by prop or playthrough mode.
            if (tileNav == TileNavigation.None)
            {
                if (UIEditorStats.inst != null)
                {
                    UIEditorStats.inst.UpdatePos();
                }
            }

            #region Marquee
            // The marquee stays live while dragging and lastDragMoveTime is still ahead; each
            // movement pushes that deadline 1.5 s ahead, so a drag idle for 1.5 s falls to the
            // else branch and ends.
            if (dragSelecting && lastDragMoveTime > Time.time)
            {
                float width = 0;
                float height = 0;

                string sMarquee = string.Empty;

                if (current != indicator.position)
                {
                    lastDragMoveTime = Time.time + 1.5f;

                    if (!marqueeVisual.enabled)
                    {
                        marqueeVisual.enabled = true;
                        // Unparenting on first show makes the world position, scale and rotation
                        // set below independent of any parent transform.
                        marquee.parent = null;
                    }

                    // The marquee is centred midway between the drag start and the indicator, at
                    // the indicator's height, and sized to the inclusive span on X and Z. Example:
                    // start x 2, current x 5 gives width 5 - 2 + 1 = 4; equal z values give height
                    // 1.
                    Vector3 newPos = (startDragPos + indicator.position) * 0.5f;
                    newPos.y = indicator.position.y;

                    width = Mathf.Max(startDragPos.x, indicator.position.x) - Mathf.Min(startDragPos.x, indicator.position.x) + 1;
                    height = Mathf.Max(startDragPos.z, indicator.position.z) - Mathf.Min(startDragPos.z, indicator.position.z) + 1;

                    marquee.localScale = new Vector3(width, 0.1f, height);

                    // At an indicator yaw of 90 or 270 degrees the stats text swaps to height by
                    // width. Example: a span 4 wide and 1 high viewed at yaw 90 is labelled "1x4".
                    if (Mathf.Approximately(indicator.localEulerAngles.y, 90 * 1) ||
                        Mathf.Approximately(indicator.localEulerAngles.y, 90 * 3))
                    {
                        marquee.eulerAngles = new Vector3(0, 00, 0);
                        sMarquee = string.Format("[ffffff]STATS\n[999999]MARQUEE {0:0}x{1:0}\n",
                            height, width);
                    }
                    else
                    {
                        marquee.eulerAngles = new Vector3(0, 00, 0);
                        sMarquee = string.Format("[ffffff]STATS\n[999999]MARQUEE {0:0}x{1:0}\n",
                            width, height);
                    }

                    marquee.position = newPos;

                    current = indicator.position;
                    hasDragMoved = true;

                    UIEditorStats.inst.UpdateStats(sMarquee);
                }
                else
                {
                    // With no indicator movement, right-stick X input still pushes the deadline
                    // ahead and rewrites the stats text, keeping the drag alive.
                    if (IC.inst.GetAxisX(Sticks.Right) != 0)
                    {
                        lastDragMoveTime = Time.time + 1.5f;

                        if (Mathf.Approximately(indicator.localEulerAngles.y, 90 * 1) ||
                        Mathf.Approximately(indicator.localEulerAngles.y, 90 * 3))
                        {
                            sMarquee = string.Format("[ffffff]STATS\n[999999]MARQUEE {0:0}x{1:0}\n",
                            height, width);
                        }
                        else
                        {
                            sMarquee = string.Format("[ffffff]STATS\n[999999]MARQUEE {0:0}x{1:0}\n",
                            width, height);
                        }

                        UIEditorStats.inst.UpdateStats(sMarquee);
                    }
                }
            }
            else
            {
                // When the drag ends, the marquee is hidden; if the indicator finished more than
                // 0.9 units from the start after moving, cancelledDrag is raised and hasDragMoved
                // cleared. Ending within 0.9 units leaves both flags as they were.
                TurnOffMarquee();

                if (dragSelecting)
                {
                    dragSelecting = false;

                    if (Vector3.Distance(startDragPos, indicator.position) > 0.9f)
                    {
                        if (hasDragMoved)
                        {
                            cancelledDrag = true;
                            hasDragMoved = false;
                        }
                    }
                }
            }
            #endregion

            #region Scroll Panel

            {
                //Scroll X
                if (_groundRenderer.bounds.min.x + 2 > indicator.position.x)
                {
                    // Within 2 units of a ground edge the base mesh is extended on that side; the
                    // else-if chain allows at most one change per frame, checking X before Z.
                    // Example: bounds min.x 0 with the indicator at x 1.5 gives 0 + 2 > 1.5, so X
                    // is adjusted by -1.
                    AdjustBaseMesh("X", -1);
                }
                else if (_groundRenderer.bounds.max.x - 2 < indicator.position.x)
                {
                    AdjustBaseMesh("X", 1);
                }

                //Scroll Z
                else if (_groundRenderer.bounds.min.z + 2 > indicator.position.z)
                {
                    AdjustBaseMesh("Z", -1);
                }
                else if (_groundRenderer.bounds.max.z - 2 < indicator.position.z)
                {
                    AdjustBaseMesh("Z", 1);
                }
            }

            // The indicator is clamped to the ground renderer's bounds on X and Z; Y is left
            // unchanged.
            Vector3 clamped = indicator.position;
            clamped.x = Mathf.Clamp(clamped.x, _groundRenderer.bounds.min.x, _groundRenderer.bounds.max.x);
            clamped.z = Mathf.Clamp(clamped.z, _groundRenderer.bounds.min.z, _groundRenderer.bounds.max.z);
            indicator.position = clamped;

            #endregion

            // The indicator hides while the camera is dragged with the middle or right mouse
            // button and returns once both drags end; checking activeSelf first means SetActive is
            // called only when the state changes.
            if (indicator != null)
            {
                if (indicator.gameObject.activeSelf)
                {
                    if (CameraManager.inst.isMiddleMouseDragging || CameraManager.inst.isRightMouseDragging)
                    {
                        indicator.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (!CameraManager.inst.isMiddleMouseDragging && !CameraManager.inst.isRightMouseDragging)
                    {
                        indicator.gameObject.SetActive(true);
                    }
                }
            }

            // Crafting input is read only on frames where this navigation block ran.
            Input_Craft();
        }

        // Visual blockers update on every frame that reaches this point.
        for (int i = 0; i < _visualBlockers.Count; i++)
        {
            _visualBlockers[i].SetBlocking();
        }

        // Once a second every spinning trap is turned to the first trap's yaw plus 180, keeping
        // all of them in step. Example: a first trap at 30 sends all of them to 210. A null first
        // entry skips the spin and leaves the timer where it is.
        if (_spinningTraps.Count > 0)
        {
            if (nextTrapSpin < Time.time)
            {
                if (_spinningTraps[0] != null)
                {
                    nextTrapSpin = Time.time + 1;
                    Vector3 e = _spinningTraps[0]._transform.localEulerAngles;
                    e.y += 180;

                    for (int i = 0; i < _spinningTraps.Count; i++)
                    {
                        _spinningTraps[i].Spin(e);
                    }
                }
            }
        }
        
        // The indicator icon shows only under controller input, at 0.5 above the indicator when a
        // tile is held, else at sculptHeight × 10; sculptHeight 0.2 puts it at 2.
        if (GM.theCharacter.inputMode == InputMode.Controller)
        {
            if (!indicatorIcon.gameObject.activeSelf)
            {
                indicatorIcon.gameObject.SetActive(true);
            }

            if (oldTile != null)
            {
                indicatorIcon.localPosition = new Vector3(0, 0.5f, 0);
            }
            else
            {
                indicatorIcon.localPosition = new Vector3(0, sculptHeight * 10, 0);
            }
        }
        else
        {
            if (indicatorIcon.gameObject.activeSelf)
            {
                indicatorIcon.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Removes the second local character (index 1) and hands its slot back. It needs at least two
    /// entries in GM.theCharacters, and every use of index 1 has to come before the Remove below.
    /// </summary>
    public void DropOutSecondPlayer()
    {
        GM.splitScreenChar.Clear();

        if (UIPlayerArrow.inst[GM.theCharacters[1].cameraID].arrow.cachedGameObject.activeInHierarchy)
        {
            UIPlayerArrow.inst[GM.theCharacters[1].cameraID].Shutdown();
        }

        // The ID is freed before controllerID becomes -1; in the other order availableIDs would be
        // indexed with -1.
        IC.inst.availableIDs[GM.theCharacters[1].controllerID] = true;
        GM.theCharacters[1].controllerID = -1;

        if (GM.theCharacters[1].controller != null)
        {
            _characters.Remove(GM.theCharacters[1].controller);
            GM.theCharacters[1].controller.RemoveFromGame();
        }
        
        // After this Remove, GM.theCharacters[1] no longer refers to the dropped player.
        GM.theCharacters.Remove(GM.theCharacters[1]);
        CameraManager.inst.SetSingleScreen();

        UIControllerDisplay.displays[1].HideDisplay();
        UISecondaryAttack.inst[1].Show(false);

        if (UINoLivesDisplay.inst[1] != null)
        {
            UINoLivesDisplay.inst[1].Toggle(false);
        }

        // Clears the co-op spawn state so that a new second player can be picked up later.
        GM.inst.spawningLocalCoOpPlayer = false;
        GM.inst.spawningLocalCoOpID = -1;

        // If the remaining player is dead with zero lives, the partner leaving ends the game
        // through GameOver(false). GM.theCharacter.controller is read without a null check.
        if (GM.theCharacter != null)
        {
            if (GM.theCharacter.controller.isDead)
            {
                if (GM.theCharacter.lives == 0)
                {
                    Debug.LogWarning("Caling game over because player 2 dropped out and player 1 is dead with no lives");
                    GameOver(false);
                }
            }
        }
        
        // An open teleport-player panel is closed after the player list has shrunk.
        if (UITeleportPlayerManager.inst.isOpen)
        {
            UITeleportPlayerManager.inst.ClosePanelButton();
        }

        Debug.LogError("Number of chars: " + GM.theCharacters.Count);
    }

    #region Events

    /// <summary>
    /// Always returns new, non-null lists; with no handler on getEventsWithTarget both come back
    /// empty. Each subscriber receives the same lists by ref and can append references together
    /// with their source objects.
    /// </summary>
    public void GetReferencesWithTarget(EventReceiver er, out List<EventReference> references, out List<GameObject> sources)
    {
        references = new List<EventReference>();
        sources = new List<GameObject>();

        if (getEventsWithTarget != null)
        {
            getEventsWithTarget(er, ref references, ref sources);
        }
    }

    #endregion

    #region Local

    /// <summary>
    /// Creates a new adventure, calls SwitchFOW(false), shows the editor indicators and ground
    /// mesh, and opens the main menu with uiOpen set, so the status panel takes its open layout.
    /// Finally the creator dashboard is filled from the adventure stats.
    /// </summary>
    public void StartEditSession()
    {
        #region Make New Adventure
        AdventureManager.inst.CreateAdventure();

        #endregion

        CameraManager.inst.SwitchFOW(false);
        
        ShowEditorIndicators(true);

        _groundMeshG.SetActive(true);

        menuMain.Toggle(true);
        uiOpen = true;

        if (UIManager.inst != null)
        {
            if (uiOpen)
            {
                UIManager.inst.editorStatusPanel.ToggleOpen();
            }
            else
            {
                UIManager.inst.editorStatusPanel.ToggleTop();
            }
        }

        UICreatorDashboard.inst.Populate(AdventureManager.inst.creatorStats);
    }

    /// <summary>
    /// Resets local characters: leaves split screen, hides each local player's per-camera panels
    /// and, when stompCharacterData is true, replaces its entry in UserManager.master.characters
    /// with a copy deserialized from backupCharacter. Remote characters and null entries are
    /// skipped.
    /// </summary>
    public void ClearPlayers(bool stompCharacterData = true)
    {
        Debug.LogWarning("CLEARING PLAYERS");

        if (_characters.Count > 0)
        {
            if (CameraManager.inst.isSplitscreen)
            {
                CameraManager.inst.SplitScreen(false);
            }

            for (int i = 0; i < _characters.Count; i++)
            {
                if (_characters[i] != null)
                {
                    if (_characters[i].rpgCharacter.isLocal)
                    {
                        _characters[i].isReady = false;

                        if (_characters[i].rpgCharacter.cameraID > -1)
                        {
                            UIPanelPlayerStatsDetails.statsPanels[_characters[i].rpgCharacter.cameraID].ToggleDisplay(false);
                            UICharacterPanel.characterPanels[_characters[i].rpgCharacter.cameraID].TogglePanel(false);
                            UIItemDisplay.inst(_characters[i].rpgCharacter.cameraID).Show(false);
                        }

                        _characters[i].inMenu = false;
                        _characters[i].SetInventoryRotation(false);

                        if (stompCharacterData)
                        {
                            // Lookup is by reference; a character missing from the master list is
                            // logged and left as it is.
                            int index = UserManager.master.characters.IndexOf(_characters[i].rpgCharacter);

                            if (index != -1)
                            {
                                int _controllerID = UserManager.master.characters[index].controllerID;
                                int _cameraID = UserManager.master.characters[index].cameraID;

                                // Identity with GM.theCharacter is checked against the old entry
                                // before it is replaced; when it matches, defaultCharacterID is
                                // set to this index.
                                bool _thisIsMe = (UserManager.master.characters[index] == GM.theCharacter);

                                var stats = UserManager.master.characters[index].playerStats;

                                // Controller ID, camera ID, playerStats and the user link are
                                // carried over from the old entry; every other field comes from
                                // the backup.
                                UserManager.master.characters[index] = Character.Deserialize(_characters[i].rpgCharacter.backupCharacter);

                                UserManager.master.characters[index].controllerID = _controllerID;
                                UserManager.master.characters[index].cameraID = _cameraID;

                                UserManager.master.characters[index].playerStats = stats;
                                UserManager.master.characters[index]._user = UserManager.master;

                                if (_thisIsMe)
                                {
                                    UserManager.master.s.defaultCharacterID = index;
                                }

                                uTools.LogWarning(string.Format("Restored character {0}. thisIsMe = {1}", UserManager.master.characters[index].name, _thisIsMe), Color.cyan);
                            }
                            else
                            {
                                Debug.LogError("Could not find character in GM.localCharacters!");
                            }
                        }
                    }
                }
            }
        }

        
        // With no UI open and no adventure queued to load, the editor menu is closed.
        if (!uiOpen && string.IsNullOrEmpty(GM.inst.adventureToLoad))
        {
            ToggleEditorMenu(false);
        }
    }

    #endregion

    #region Quick Buttons

    /// <summary>
    /// Flips the setting and applies it to every non-null tile; the On and Off variants below set
    /// it to a fixed value instead.
    /// </summary>
    public void ToggleTileNavVisuals()
    {
        UserManager.master.s.visualAccessibility = !UserManager.master.s.visualAccessibility;

        for (int i = 0; i < MeshBuilder.inst._tiles.Count; i++)
        {
            if (MeshBuilder.inst._tiles[i] != null)
            {
                MeshBuilder.inst._tiles[i].ShowNavVisuals(UserManager.master.s.visualAccessibility);
            }
        }
    }

    public void ToggleTileNavVisualsOn()
    {
        UserManager.master.s.visualAccessibility = true;

        for (int i = 0; i < MeshBuilder.inst._tiles.Count; i++)
        {
            if (MeshBuilder.inst._tiles[i] != null)
            {
                MeshBuilder.inst._tiles[i].ShowNavVisuals(UserManager.master.s.visualAccessibility);
            }
        }
    }

    public void ToggleTileNavVisualsOfff()
    {
        UserManager.master.s.visualAccessibility = false;

        for (int i = 0; i < MeshBuilder.inst._tiles.Count; i++)
        {
            if (MeshBuilder.inst._tiles[i] != null)
            {
                MeshBuilder.inst._tiles[i].ShowNavVisuals(UserManager.master.s.visualAccessibility);
            }
        }
    }

    /// <summary>
    /// When the setting is off nothing changes here. When it is on, tiles show nav visuals only in
    /// Test or Editor state and hide them in any other state.
    /// </summary>
    public void UpdateTileNavVisuals()
    {
        if (UserManager.master.s.visualAccessibility)
        {
            for (int i = 0; i < MeshBuilder.inst._tiles.Count; i++)
            {
                if (MeshBuilder.inst._tiles[i] != null)
                {
                    if (GM.inst.state == GameState.Test || GM.inst.state == GameState.Editor)
                    {
                        MeshBuilder.inst._tiles[i].ShowNavVisuals(UserManager.master.s.visualAccessibility);
                    }
                    else
                    {
                        MeshBuilder.inst._tiles[i].ShowNavVisuals(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores the setting and shows every registered editor name display; the Off variant hides
    /// them all.
    /// </summary>
    public void ToggleItemNamesOn()
    {
        UserManager.master.s.visualItemnames = true;

        for (int i = 0; i < UIEditorNameDisplay.displays.Count; i++)
        {
            UIEditorNameDisplay.displays[i].Toggle(true);
        }
    }

    public void ToggleItemNamesOff()
    {
        UserManager.master.s.visualItemnames = false;

        for (int i = 0; i < UIEditorNameDisplay.displays.Count; i++)
        {
            UIEditorNameDisplay.displays[i].Toggle(false);
        }
    }

    /// <summary>
    /// Stores the setting, then logic blocks and switches refresh their connection lines and every
    /// non-null active gate shows its connections.
    /// </summary>
    public void ToggleConnectionLinesOn()
    {
        UserManager.master.s.visualConnectionLines = true;

        LogicBlock.UpdateLogicBlockConnections();
        LogicSwitch.UpdateLogicSwitchConnections();

        for (int i = 0; i < LogicGate.activeGates.Count; i++)
        {
            if (LogicGate.activeGates[i] != null)
            {
                LogicGate.activeGates[i].SetConnections(true);
            }
        }
    }

    /// <summary>
    /// Mirrors the On variant: stores false and hides all block, switch and gate connections.
    /// </summary>
    public void ToggleConnectionLinesOff()
    {
        UserManager.master.s.visualConnectionLines = false;

        LogicBlock.HideAllConnections();
        LogicSwitch.HideAllConnections();

        for (int i = 0; i < LogicGate.activeGates.Count; i++)
        {
            if (LogicGate.activeGates[i] != null)
            {
                LogicGate.activeGates[i].SetConnections(false);
            }
        }
    }

    /// <summary>
    /// Lights setting and ACK lights are changed together; SetACKLights applies the state.
    /// </summary>
    public void ToggleShowLightsOn()
    {
        UserManager.master.s.visualLights = true;
        SetACKLights(true);
    }

    public void ToggleShowLightsOff()
    {
        UserManager.master.s.visualLights = false;
        SetACKLights(false);
    }

    /// <summary>
    /// Applies the state to every entry of _ackFireLights without touching the stored setting, so
    /// the caller decides whether it is saved.
    /// </summary>
    public void SetACKLights(bool state)
    {
        for (int i = 0; i < _ackFireLights.Count; i++)
        {
            _ackFireLights[i].ToggleACKLight(state);
        }
    }

    /// <summary>
    /// Always passes true, so this opens the settings display and never closes it.
    /// </summary>
    public void ToggleOptions()
    {
        UISettingsDisplay.inst.Toggle(true);
        Debug.Log("Settings Toggled");
    }

    #endregion
}
