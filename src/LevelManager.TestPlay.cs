/*
 * Switches the level editor between editing and test play, spawns the local players, and keeps the
 * controller help panel in step with the current edit tool. UpdateEditorControllerDisplay maps the
 * edit sub-mode and the selected prop, selected enemy marker or oldTile to one InputHelpData, and
 * pushes it to UIControllerDisplay only when it changes. TestLevel sets Test mode and runs
 * TestLevelNow, which bakes the level, tells every manager and logic node type that gameplay has
 * begun, then spawns the master player; EditLevel reverses this. Drop-in co-op uses
 * GM.inst.spawningLocalCoOpPlayer as a lock: SpawnCoOpPlayer sets it, then waits until something
 * else clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public partial class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Picks the help set through one if/else chain on currentEditSubMode. A sub-mode the chain
    /// does not list leaves data null, and the panel keeps whatever it last showed. Passing force
    /// redraws even when the chosen set is the one already shown.
    /// </summary>
    public void UpdateEditorControllerDisplay(bool force = false)
    {
        InputHelpData data = null;
        
        if (currentEditSubMode == EditSubModes.Sculpt)
        {
            // Sculpt help has two variants, one when oldTile is set and one when it is null.
            if (oldTile != null)
            {
                data = sculptWithTile;
            }
            else
            {
                data = sculptNoTile;
            }
        }
        else if (currentEditSubMode == EditSubModes.SculptLava)
        {
            data = sculptLava;
        }
        else if ((currentEditSubMode == EditSubModes.SculptWater) || (currentEditSubMode == EditSubModes.SculptDarkWater) || (currentEditSubMode == EditSubModes.SculptSwamp) || (currentEditSubMode == EditSubModes.SculptBrownWater))
        {
            // Water, dark water, swamp and brown water all share the sculptWater help.
            data = sculptWater;
        }
        else if (currentEditSubMode == EditSubModes.SculptToxic)
        {
            data = sculptToxic;
        }
        else if (currentEditSubMode == EditSubModes.SculptMud)
        {
            data = sculptMud;
        }


        else if ((currentEditSubMode == EditSubModes.PropInteractive) || (currentEditSubMode == EditSubModes.PropDestructible) || (currentEditSubMode == EditSubModes.PropLoot) || (currentEditSubMode == EditSubModes.Effects) || (currentEditSubMode == EditSubModes.Decals) || (currentEditSubMode == EditSubModes.PropStatic) || (currentEditSubMode == EditSubModes.Spawners))
        {
            
            // All seven prop-like sub-modes fall back to the off-prop help when no prop is
            // selected.
            if (Prop.currentProp == null)
            {
                data = prop_OffProp;
            }
            else
            {


                // Only props in the Interactive category that have a logic gate or are switches
                // get the interactive variants, chosen by canMove and canRotate. For example, a
                // switch with canMove true and canRotate false gets InteractiveRaiseLower.
                if ((Prop.currentProp.category == PropCategory.Interactive) && ((Prop.currentProp.logicGate != null) || (Prop.currentProp.type == PropType.SWITCH)))
                {
                    if ((Prop.currentProp.canMove) && (Prop.currentProp.canRotate))
                    {
                        data = prop_OnProp_InteractiveRotateRaiseLower;
                    }
                    else if (Prop.currentProp.canMove)
                    {
                        data = prop_OnProp_InteractiveRaiseLower;
                    }
                    else if (Prop.currentProp.canRotate)
                    {
                        data = prop_OnProp_InteractiveRotate;
                    }
                    else
                    {
                        data = prop_OnProp_Interactive;
                    }
                }
                else
                {
                    // In Decals mode only the prop type matters: wall glyphs get the wall help and
                    // every other decal gets the ground help, whatever canMove and canRotate say.
                    if (currentEditSubMode == EditSubModes.Decals)
                    {
                        if (Prop.currentProp != null)
                        {
                            if (Prop.currentProp.type == PropType.WALLGLYPH)
                            {
                                data = prop_OnProp_DecalWall;
                            }
                            else
                            {
                                data = prop_OnProp_DecalGround;
                            }
                        }
                    }
                    else if ((Prop.currentProp.canMove) && (Prop.currentProp.canRotate))
                    {
                        // Order matters here. A non-Interactive-category prop that can both move
                        // and rotate gets this help even if it has a gate, spawner or door,
                        // because this test runs before the interactive one.
                        data = prop_OnProp_StaticRotateRaiseLower;
                    }
                    else if ((Prop.currentProp.logicGate != null) || (Prop.currentProp.type == PropType.SWITCH) || (Prop.currentProp.attachedEnemySpawner != null) || (Prop.currentProp._door != null))
                    {
                        // Reached only by props with at most one of canMove and canRotate. Such a
                        // prop gets the plain interactive help, so its single move or rotate
                        // option is not listed.
                        data = prop_OnProp_Interactive;
                    }
                    
                    else if (Prop.currentProp.canMove)
                    {
                        data = prop_OnProp_StaticRaiseLower;
                    }
                    else if (Prop.currentProp.canRotate)
                    {
                        data = prop_OnProp_StaticRotate;
                    }
                    else
                    {
                        data = prop_OnProp_Static;
                    }
                }
            }
        }
        else if (currentEditSubMode == EditSubModes.PropBridge)
        {
            if (Prop.currentProp == null)
            {
                // Bridge and steps modes show the on help only when the selected prop has the
                // matching type; any other selected prop counts as off.
                data = prop_OffBridge;
            }
            else
            {
                if (Prop.currentProp.type != PropType.BRIDGE)
                {
                    data = prop_OffBridge;
                }
                else
                {
                    data = prop_OnBridge;
                }
            }

        }
        else if (currentEditSubMode == EditSubModes.PropSteps)
        {
            if (Prop.currentProp == null)
            {
                data = prop_OffSteps;
            }
            else
            {
                if (Prop.currentProp.type != PropType.STEPS)
                {
                    data = prop_OffSteps;
                }
                else
                {
                    data = prop_OnSteps;
                }
            }

        }
        else if (currentEditSubMode == EditSubModes.Enemies)
        {
            if (EnemyMarker.current == null)
            {
                data = entityEnemies_OffEnemy;
            }
            else
            {
                // Only Defend behaviour adds the rotate help. A marker whose enemyData is null
                // falls through to the plain on-enemy help.
                if ((EnemyMarker.current != null) && (EnemyMarker.current.enemyData != null) && (EnemyMarker.current.enemyData.behaviourType == BehaviourType.Defend))
                {
                    data = entityEnemies_OnEnemy_Rotate;
                }
                else
                {
                    data = entityEnemies_OnEnemy;
                }
            }
        }
        else if (currentEditSubMode == EditSubModes.Paint)
        {
            data = sculptPaint;
        }
        
        else if (currentEditSubMode == EditSubModes.EnemyPathing)
        {
            data = entityEnemyPath;
        }
        else if (currentEditSubMode == EditSubModes.MarkerPlayer)
        {

            // Player spawn mode reads the selected prop, not oldTile, to decide whether the cursor
            // is on the spawn.
            if ((Prop.currentProp != null) && (Prop.currentProp.isPlayerSpawn))
            {
                data = entityPlayerSpawn_OnSpawn;
            }
            else
            {
                data = entityPlayerSpawn_OffSpawn;
            }
        }
        else if (currentEditSubMode == EditSubModes.MarkerEnd)
        {
            data = entityPlayerFinish;
        }
        else if ((currentEditSubMode == EditSubModes.MarkerNPC) || (currentEditSubMode == EditSubModes.MarkerSignPost) || (currentEditSubMode == EditSubModes.MarkerLectern) || (currentEditSubMode == EditSubModes.MarkerBook) || (currentEditSubMode == EditSubModes.MarkerInvisibleNPC))
        {
            // All five NPC-style marker modes inspect the marker on oldTile. Only markers of type
            // NPC count as on, and invisible NPCs get the height variant.
            if ((oldTile != null) && (oldTile._marker != null) && (oldTile._marker.markerType == MarkerType.NPC))
            {
                if (oldTile._marker._NPCMarker.isInvisible)
                {
                    data = entityNPCHeight_On;
                }
                else
                {
                    data = entityNPC_On;
                }
            }
            else
            {
                data = entityNPC_Off;
            }
        }
        else if (currentEditSubMode == EditSubModes.MarkerSave)
        {
            // Checkpoints are recognised by the blocking prop's exact GameObject name, compared
            // with "HealingPortal".
            if ((oldTile != null) && (oldTile._blockedByProp != null) && (oldTile._blockedByProp.name == "HealingPortal"))
            {
                data = entityCheckpoint_On;
            }
            else
            {
                data = entityCheckpoint_Off;
            }
        }
        else if (currentEditSubMode == EditSubModes.PropInteractiveConnection)
        {
            data = prop_InteractConnectMode;
        }

        else if (currentEditSubMode == EditSubModes.TriggerPlacement)
        {
            // Trigger and blocker placement both read oldTile._trigger and split on IsBlocker. A
            // blocker therefore reads as off in trigger mode, and a trigger reads as off in
            // blocker mode.
            if ((oldTile != null) && (oldTile._trigger != null) && (!oldTile._trigger.IsBlocker))
            {
                data = logicNode_On;
            }
            else
            {
                data = logicNode_Off;
            }
        }
        else if (currentEditSubMode == EditSubModes.LogicBlockPlacement)
        {
            if ((oldTile != null) && (oldTile._logicBlock != null))
            {
                // Each remaining logic sub-mode shares logicNode_On and logicNode_Off, keyed on
                // whether oldTile holds that mode's own node component.
                data = logicNode_On;
            }
            else
            {
                data = logicNode_Off;
            }
        }
        else if (currentEditSubMode == EditSubModes.LogicSwitchPlacement)
        {
            if ((oldTile != null) && (oldTile._logicSwitch != null))
            {
                data = logicNode_On;
            }
            else
            {
                data = logicNode_Off;
            }
        }
        else if (currentEditSubMode == EditSubModes.BlockerPlacement)
        {
            if ((oldTile != null) && (oldTile._trigger != null) && (oldTile._trigger.IsBlocker))
            {
                data = logicNode_On;
            }
            else
            {
                data = logicNode_Off;
            }
        }
        else if (currentEditSubMode == EditSubModes.NotificationPlacement)
        {
            if ((oldTile != null) && (oldTile._notificationNode != null))
            {
                data = logicNode_On;
            }
            else
            {
                data = logicNode_Off;
            }
        }
        else if (currentEditSubMode == EditSubModes.LogicRandomize)
        {
            if ((oldTile != null) && (oldTile._logicRandom != null))
            {
                data = logicNode_On;
            }
            else
            {
                data = logicNode_Off;
            }
        }
        else if (currentEditSubMode == EditSubModes.LogicCamShake)
        {
            if ((oldTile != null) && (oldTile._logicCameraShake != null))
            {
                data = logicNode_On;
            }
            else
            {
                data = logicNode_Off;
            }
        }
        else if (currentEditSubMode == EditSubModes.LogicAudioClip)
        {
            if ((oldTile != null) && (oldTile._logicAudioClip != null))
            {
                data = logicNode_On;
            }
            else
            {
                data = logicNode_Off;
            }
        }
        else if (currentEditSubMode == EditSubModes.LogicVFX)
        {
            if ((oldTile != null) && (oldTile._logicVFX != null))
            {
                data = logicNode_On;
            }
            else
            {
                data = logicNode_Off;
            }
        }

        if (data != null)
        {
            // The input mode is written into the chosen help object on every call, before the
            // change check, so the stored object always carries the character's current mode.
            data.inputType = GM.theCharacter.inputMode;
            // Compares object references. If the set is the same as lastHelp, a change of input
            // mode alone does not redraw the panel unless force is true.
            if ((lastHelp == null) || (lastHelp != data) || (force == true))
            {
                UIControllerDisplay.inst().UpdateDisplayImmediate(data);
                lastHelp = data;
            }
        }
    }

    /// <summary>
    /// Scans controller slots 1 to 3 only. The first slot whose CheckController is true has its
    /// click consumed and starts the drop-in selection, and the next check is pushed half a second
    /// ahead.
    /// </summary>
    void GetNextControllerNumber()
    {
        //check for controller 
        for (int i = 1; i < 4; i++)
        {
            if (IC.inst.CheckController(i) == true)
            {
                IC.inst.ConsumeClick(i);
                StartCoroutine(SpawnCoOpPlayer(i, true));
                nextCheckForNewPlayer = (Time.time + 0.5f);
                // Setting i past the bound ends the loop, so at most one new player starts joining
                // per call.
                i = 100; //break out of loop
            }
        }
    }
    /// <summary>
    /// Re-adds the single recorded split-screen character without the class-select screen. It gives
    /// that character back its stored controller ID, then spawns it at once.
    /// </summary>
    private void ReloadSameSPlitscreenCharacter()
    {


        // The lock is cleared first, so the guard in InstaSpawnCoOpPlayer lets the spawn through.
        GM.inst.spawningLocalCoOpPlayer = false;
        if (GM.splitScreenChar.Count == 1)
        {


            int element = -1;
            int windowID = -1;
            // Reads the only entry. The key is the controller ID and the value is the character's
            // index in UserManager.master.characters, as stored by SpawnCoOpPlayer.
            foreach (var entry in GM.splitScreenChar)
            {

                element = entry.Value;
                windowID = entry.Key;
            }
            UserManager.master.characters[element].controllerID = windowID;

            StartCoroutine(InstaSpawnCoOpPlayer(windowID));

        }

    }

    /// <summary>
    /// Spawns a co-op character straight away. It takes the lock but does not clear it here, so
    /// another drop-in cannot start until something else resets spawningLocalCoOpPlayer.
    /// </summary>
    IEnumerator InstaSpawnCoOpPlayer(int controllerID = -1)
    {


        if (GM.inst.spawningLocalCoOpPlayer == false)
        {
            GM.inst.spawningLocalCoOpPlayer = true;
            Vector3 startPos = GetLevelSpawnPos();
  
            // The offset follows how many characters already exist: 0 uses the spawn point, 1 goes
            // +x, 2 goes +z, 3 goes -x, and 4 or more go -z. For example, with the spawn at
            // (0,10,0) and two characters present, the effect appears at (0,10,1).
            int _index = _characters.Count;
            if (_index == 0)
            {
                //spawn near start point
            }
            else if (_index == 1)
            {
                startPos.x += 1.0f;
            }
            else if (_index == 2)
            {
                startPos.z += 1.0f;
            }
            else if (_index == 3)
            {
                startPos.x -= 1.0f;
            }
            else
            {
                startPos.z -= 1.0f;
            }





            UIControllerDisplay.inst().HideDisplayImmediate();
            Instantiate(spawnEffect, startPos, Quaternion.identity);
            // The character is placed two units below the effect. An effect at y 10 puts the
            // character at y 8.
            startPos.y -= 2.0f;

            Character c = GM.inst.GetNextPlayer(controllerID);

            // The character faces the first arrow of the spawn marker when that arrow exists;
            // otherwise it uses no rotation.
            if (MarkerPlayerSpawn.inst != null && MarkerPlayerSpawn.inst.arrows.Length > 0 && MarkerPlayerSpawn.inst.arrows[0] != null)
            {
                NM.inst.InstantiateCharacter(c.prefabName, startPos, MarkerPlayerSpawn.inst.arrows[0].rotation, controllerID, c.charID);
            }
            else
            {
                NM.inst.InstantiateCharacter(c.prefabName, startPos, Quaternion.identity, controllerID, c.charID);
            }



            // Waits one frame after instantiation before switching to game camera index 1.
            yield return null;
            CameraManager.inst.SetGameCamera(1);
        }
    }
    /// <summary>
    /// Handles one drop-in at a time: if the lock is already set, it exits at once. Otherwise it
    /// records controllerID, opens character class select, hides the drop-in prompt and yields
    /// every frame until the lock is cleared elsewhere.
    /// </summary>
    IEnumerator SpawnCoOpPlayer(int controllerID = -1, bool randomise = false)
    {


        if (GM.inst.spawningLocalCoOpPlayer==false)
        {
            GM.inst.spawningLocalCoOpPlayer = true;
            GM.inst.spawningLocalCoOpID = controllerID;
            CharacterClassSelect.inst.ShowUser(true, 1, UserManager.master);
            UIDropInMessage.inst.TurnOff();
            
            while(GM.inst.spawningLocalCoOpPlayer == true)
            {
                yield return null;
            }
        }
        else
        {
            yield break;
        }
        // After the wait, a spawningLocalCoOpID of -1 or less is treated as a cancelled drop-in.
        // It held controllerID when the wait began, so any other value means the player chose a
        // character.
        if(GM.inst.spawningLocalCoOpID > -1)
        {
            if (controllerID > -1)
            {

                Vector3 startPos = GetLevelSpawnPos();

                int _index = _characters.Count;
                if (_index == 0)
                {
                    //spawn near start point
                }
                else if (_index == 1)
                {
                    startPos.x += 1.0f;
                }
                else if (_index == 2)
                {
                    startPos.z += 1.0f;
                }
                else if (_index == 3)
                {
                    startPos.x -= 1.0f;
                }
                else
                {
                    startPos.z -= 1.0f;
                }





                UIControllerDisplay.inst().HideDisplayImmediate();
                Instantiate(spawnEffect, startPos, Quaternion.identity);
                startPos.y -= 2.0f;

                Character c = GM.inst.GetNextPlayer(controllerID);
                // Only the first drop-in is recorded, mapping controllerID to the character's
                // index. This is the entry ReloadSameSPlitscreenCharacter later reads.
                if (GM.splitScreenChar.Count==0)
                {
                    GM.splitScreenChar.Add(controllerID, UserManager.master.characters.IndexOf(c));
                }

                if (MarkerPlayerSpawn.inst != null && MarkerPlayerSpawn.inst.arrows.Length > 0 && MarkerPlayerSpawn.inst.arrows[0] != null)
                {
                    NM.inst.InstantiateCharacter(c.prefabName, startPos, MarkerPlayerSpawn.inst.arrows[0].rotation, controllerID, c.charID);
                }
                else
                {
                    NM.inst.InstantiateCharacter(c.prefabName, startPos, Quaternion.identity, controllerID, c.charID);
                }

                

                yield return null;
                CameraManager.inst.SetGameCamera(1);
            }
            else Debug.LogError(" -1 used for controllerID!!!!");
        }//end of drop in cancel check
        else
        {
            Debug.LogError("Drop In Character Cancelled");
        }
    }

    /// <summary>
    /// Spawns the master player for test play, with the same position offsets as drop-in. It takes
    /// no lock, ends on camera 0 and turns the drop-in prompt on so other controllers can join.
    /// </summary>
    IEnumerator SpawnPlayer(int controllerID = -1, bool randomise = false)
    {
        if (controllerID > -1)
        {

            Vector3 startPos = GetLevelSpawnPos();

            int _index = _characters.Count;
            if (_index == 0)
            {
                //spawn near start point
            }
            else if (_index == 1)
            {
                startPos.x += 1.0f;
            }
            else if (_index == 2)
            {
                startPos.z += 1.0f;
            }
            else if (_index == 3)
            {
                startPos.x -= 1.0f;
            }
            else
            {
                startPos.z -= 1.0f;
            }



            Instantiate(spawnEffect, startPos, Quaternion.identity);
            startPos.y -= 2.0f;

            Character c = GM.inst.GetNextPlayer(controllerID);

            if (MarkerPlayerSpawn.inst != null && MarkerPlayerSpawn.inst.arrows.Length > 0 && MarkerPlayerSpawn.inst.arrows[0] != null)
            {
                NM.inst.InstantiateCharacter(c.prefabName, startPos, MarkerPlayerSpawn.inst.arrows[0].rotation, controllerID, c.charID);
            }
            else
            {
                NM.inst.InstantiateCharacter(c.prefabName, startPos, Quaternion.identity, controllerID, c.charID);
            }


            yield return null;
            CameraManager.inst.SetGameCamera(0);
            UIDropInMessage.inst.TurnOn();




        }
        else Debug.LogError(" -1 used for controllerID!!!!");
    }
    public void ShowEditorIndicators(bool state)
    {
        // Only calls SetActive when the state actually changes; a missing indicator is ignored.
        if ((indicator != null) && (indicator.gameObject.activeSelf != state))
        {
            indicator.gameObject.SetActive(state);
        }
    }

    /// <summary>
    /// Starts from (0,10,0), replaced by markerPlayerSpawn._centerTop when set.
    /// MarkerPlayerSpawn.currentMarker wins over both, at one unit above its position, so a marker
    /// at (4,0,6) gives (4,1,6).
    /// </summary>
    public Vector3 GetLevelSpawnPos()
    {
        Vector3 _position = new Vector3(0, 10, 0);
        if (markerPlayerSpawn !=null)
        {
            _position = markerPlayerSpawn._centerTop;
        }
        if ((MarkerPlayerSpawn.currentMarker != null) && (MarkerPlayerSpawn.currentMarker.transform != null))
        {
            _position = MarkerPlayerSpawn.currentMarker.transform.position+ Vector3.up;
        }

        return _position;
    }

    /// <summary>
    /// Marks the test run as finishable and sets minEnemyKills once at least 10 kills were counted.
    /// With 9 kills the flag keeps its earlier value, because it is never reset here.
    /// </summary>
    public void PublishTestComplete()
    {
        Debug.LogWarning("Publish test completed");
        Debug.LogWarning("Enemies Killed: " + testEnemiesKilled.ToString());
        canFinishAdventure = true;
        if (testEnemiesKilled >= 10)
        {
            minEnemyKills = true;
        }

        if (testingForPublish)
        {
            // Settings are validated once per publish test, because the flag is cleared straight
            // after.
            FileIOPublish.inst.ValidateSettings();
            testingForPublish = false;
        }
    }

    /// <summary>
    /// Resets the kill count and finish flag before the coroutine starts; TestLevelNow does nothing
    /// unless the mode set here is Test.
    /// </summary>
    public void TestLevel()
    {
        if (currentEditMode != EditModes.Test)
        {
            currentEditMode = EditModes.Test;
        }
        

        testEnemiesKilled = 0;
        canFinishAdventure = false;

        StartCoroutine(TestLevelNow());
    }

    IEnumerator TestLevelNow()
    {
        // Do not allow boss levels to be replayed
        if (DragonController.inst != null)
        {
            // Leaves before any game state is changed, though TestLevel has already switched the
            // edit mode and reset the counters.
            yield break;
        }

        if (currentEditMode == EditModes.Test)
        {
            GM.inst.state = GameState.Test;
            NM.inst.ResetEventIgnoreList();

            // A musicid above -1 selects the adventure's own theme; -1 or lower picks a random
            // one.
            if (AdventureManager.inst.currentAdventure.musicid > -1)
            {
                MusicManager.inst.SwitchTheme(AdventureManager.inst.currentAdventure.musicid, true);
            }
            else
            {
                MusicManager.inst.PickRandomTheme();
            }

            // Each tutorial stage flag is true only for one specific adventure id combined with a
            // matching playedTutorials count, 1 or 2.
            tutorialStage1 = (AdventureManager.inst.currentAdventure.id == "d7e455c85cdb6937-22f1d8965f3f5c08" && UserManager.master.s.playedTutorials == 1);
            // Hint flags are cleared on every test run, so each hint can appear again.
            firstLootDropped = false;
            combatHintShown = false;
            potionHintShown = false;
            checkpointHintShown = false;
            tutorialStage2 = (AdventureManager.inst.currentAdventure.id == "7e61c7e9c4e49328-25ce3b17ce40c3e2" && UserManager.master.s.playedTutorials == 2);

            GM.inst.ShowMessage("PLEASE WAIT...");
            doorKeys.Clear();
            GM.theCharacters.Clear();
            UIToolbar.SetVisibility(false);

            PoolManager.inst.StackTheQueues();
            // Two frames pass after the pool queues are stacked, before the camera and fog of war
            // are switched.
            yield return null;
            yield return null;
            CameraManager.inst.SetSingleScreen();
            CameraManager.inst.SwitchFOW(true, 0);


            foreach (LogicGate g in LogicGate.activeGates)
            {
                // Logic gate connections are turned off for play; EditLevel turns them back on.
                g.SetConnections(false);
            }

            // Seams are found for five material categories; EditLevel clears them with ClearSeams.
            MeshBuilder.inst.FindSeams(MaterialCategories.Snow);
            MeshBuilder.inst.FindSeams(MaterialCategories.Desert);
            MeshBuilder.inst.FindSeams(MaterialCategories.Stone);
            MeshBuilder.inst.FindSeams(MaterialCategories.Dirt);
            MeshBuilder.inst.FindSeams(MaterialCategories.Grass);
            SetACKLights(true);

            // Every non-null tile finds its neighbours before ProcessWaterTiles runs; null entries
            // in _tiles are skipped.
            for (int t = 0; t < MeshBuilder.inst._tiles.Count; t++)
            {
                if (MeshBuilder.inst._tiles[t] != null)
                {
                    MeshBuilder.inst._tiles[t].FindNeighboursQuick();
                }
            }
            ProcessWaterTiles();

            // Only the master client closes the analytics view and starts a new playthrough
            // record.
            if (PhotonNetwork.isMasterClient)
            {
                AnalyticsManager.inst.CloseView(true);
                AnalyticsManager.inst.playthrough = new RPG.Playthrough();
            }

            if (AdventureManager.inst != null && AdventureManager.inst.currentAdventure != null)
            {
                ObjectiveManager.LoadObjectivesForAdventure(AdventureManager.inst.currentAdventure.id);
            }

            AdventureManager.inst.currentAdventure.CacheEnvironmentalEffects();
            // Every character not on the master controller loses its controller, and every other
            // slot in availableIDs is marked free, so co-op players must drop in again.
            foreach (Character c in UserManager.master.characters)
            {
                if (c.controllerID != IC.inst.masterID)
                {
                    c.controllerID = -1;
                }
            }

            for (int i = 0; i < IC.inst.availableIDs.Length; i++)
            {
                if (i != IC.inst.masterID)
                {
                    IC.inst.availableIDs[i] = true;
                }
            }

            if (toolbarPaintLight != null)
            {
                toolbarPaintLight.enabled = false;
            }

            ReAddStairs();

            // ReAddStairs runs before the scan and RebuildStairs only after ScanTheLevel has fully
            // finished.
            yield return (StartCoroutine(ScanTheLevel()));

            RebuildStairs();

            ResetMaskTiles(true);

            Debug.LogWarning("Test: Cleaning edit mode and spawning player...");
            
            // Teardown runs only when camera target 0 is not the editor indicator, meaning play
            // objects from an earlier session are still in place. EditLevel sets the target back
            // to the indicator.
            if (CameraManager.inst.targetTransform[0] != indicator)
            {
                if (onResetEvents != null)
                {
                    onResetEvents();
                }
                CameraManager.inst.DestroyTargets();
                MarkerManager.inst.NotifyMarkersCraftModeStart();
                PropManager.inst.NotifyPropsCraftModeStart();
                LevelTriggerManager.inst.NotifyTriggersCraftModeStart();
                EnemyManager.inst.NotifyMarkersCraftModeStart();
                NPCManager.inst.NotifyMarkersGameModeStart();

                EnemyManager.inst.KillAllEnemies();
                CameraManager.inst.SetCraftCamera();
                ItemPickup.RemoveAllItemPickups();
                ClearGameOnlyGameObjects();
                ClearCharacters();
            
            }

            // Not awaited. Unity runs a coroutine up to its first yield inside StartCoroutine, so
            // the master character exists before the next line, while its camera switch comes one
            // frame later.
            StartCoroutine(SpawnPlayer(IC.inst.masterID));

            if (menuMain != null)
            {
                uiOpen = menuMain.Toggle(false);
            }

            ShowEditorIndicators(false);

            UpdateTileNavVisuals();

            if (oldTile != null)
            {
                oldTile.ShowHighlight(false);
            }

            if (UIKeyManager.inst != null)
            {
                UIKeyManager.inst.Reset();
                UIKeyManager.inst.Show(true);
            }

            // Initialise listeners run before the game-mode notifications below; post-initialise
            // listeners run last, after the wait message closes.
            if (onInitialiseEvents != null)
            {
                onInitialiseEvents();
            }

            LevelTriggerManager.inst.NotifyTriggersGameModeStart();
            MarkerManager.inst.NotifyMarkersGameModeStart();
            PropManager.inst.NotifyPropsGameModeStart();

            foreach (AudioController ac in audioControllers)
            {
                ac.OnEnterGameplay();
            }

            LogicBlock.NotifyBlocksGameModeStart();
            LogicRandom.NotifyBlocksGameModeStart();
            LogicCameraShake.NotifyBlocksGameModeStart();
            LogicVFX.NotifyBlocksGameModeStart();
            LogicAudioClip.NotifyBlocksGameModeStart();
            LogicSwitch.NotifySwitchesGameModeStart();
            NotificationNode.NotifyNotificationsGameModeStart();
            GoToNode.NotifyGoToNodesGameModeStart();
            EnemyManager.inst.NotifyMarkersGameModeStart();
            NPCManager.inst.NotifyMarkersGameModeStart();

            UIManager.inst.editorStatusPanel.ToggleTop();
            RemoveAllSelected();
            // The ground mesh stays hidden for the whole test and is reactivated in EditLevel.
            _groundMeshG.SetActive(false); //deactivate once everything else is BAKED!

            // The selected prop and enemy marker are deselected and cleared, so edit mode starts
            // with nothing selected.
            if (Prop.currentProp != null)
            {
                Prop.currentProp.SetSelected(false);
                Prop.currentProp = null;
            }

            if (EnemyMarker.current != null)
            {
                EnemyMarker.current.SetSelected(false);
                EnemyMarker.current = null;
            }

            ResetLootValues();

            if (MarkerPlayerSpawn.inst != null)
            {
                MarkerPlayerSpawn.inst.OnGameStarted();
            }

            GM.inst.CloseMessage();

			// Reset after everything has loaded
			if (onPostInitialiseEvents != null)
			{
				onPostInitialiseEvents();
			}
        }
    }

    /// <summary>
    /// Does nothing when the state is already Editor, so repeated calls are harmless.
    /// </summary>
    public void EditLevel()
    {
        if (GM.inst.state != GameState.Editor)
        {
            if (_characters.Count > 0)
            {
                GM.inst.CloseMessage();
                GM.inst.CloseMessage(1);
            }

            Debug.LogWarning("EDIT");
            MusicManager.inst.SwitchThemeMenu(true);
            // Restores the adventure's cached hour, undoing any time-of-day changes made during
            // play.
            DayNightManager.inst.currentHour = AdventureManager.inst.currentAdventure.timeOfDayCached;
            gameOver = false;

            UIHintManager.inst.Shutdown();

            GM.inst.state = GameState.Editor;
            CameraManager.inst.SetSingleScreen();
            if (CameraManager.inst.cameraPitch.Count > 0)
            {
                CameraManager.inst.cameraPitch[0].localEulerAngles = Vector3.zero;
            }
            CameraManager.inst.SwitchFOW(false, 0);
            UIToolbar.SetVisibility(true);



            MeshBuilder.inst.SetWaterDirtLayer(false);
            ResetWaterTiles();

            if (UISecondaryAttack.inst[0] != null)
            {
                UISecondaryAttack.inst[0].Show(false);
            }
            if (UISecondaryAttack.inst[1] != null)
            {
                UISecondaryAttack.inst[1].Show(false);
            }

            if (UIKeyManager.inst != null)
            {
                UIKeyManager.inst.Show(false);
            }

            foreach (LogicGate g in LogicGate.activeGates)
            {
                g.SetConnections(true);
            }

            PoolManager.inst.KillTheQueues();
            UICharacterPanel.SetVisibility(0, false);
            UICharacterPanel.SetVisibility(1, false);
            UIPanelPlayerStatsDetails.SetVisibility(0, false);
            UIPanelPlayerStatsDetails.SetVisibility(1, false);

            // Uses the same guard as TestLevelNow. Putting the indicator back as target 0 means a
            // second pass skips this teardown.
            if (CameraManager.inst.targetTransform[0] != indicator)
            {
                if (onResetEvents != null)
                {
                    onResetEvents();
                }
                CameraManager.inst.DestroyTargets();

                CameraManager.inst.targetTransform[0] = indicator;
                ShowEditorIndicators(true);
                EnemyManager.inst.NotifyMarkersCraftModeStart();
                NPCManager.inst.NotifyMarkersCraftModeStart();
                MarkerManager.inst.NotifyMarkersCraftModeStart();
                PropManager.inst.NotifyPropsCraftModeStart();
                LevelTriggerManager.inst.NotifyTriggersCraftModeStart();

                foreach (AudioController ac in audioControllers)
                {
                    ac.OnEnterCraft();
                }

                LogicBlock.NotifyBlocksCraftModeStart();
                LogicRandom.NotifyBlocksCraftModeStart();
                LogicCameraShake.NotifyBlocksCraftModeStart();
                LogicVFX.NotifyBlocksCraftModeStart();
                LogicSwitch.NotifySwitchesCraftModeStart();
                LogicAudioClip.NotifyBlocksCraftModeStart();
                NotificationNode.NotifyNotificationsCraftModeStart();
                GoToNode.NotifyGoToNodesCraftModeStart();

                EnemyManager.inst.KillAllEnemiesNOW();
                CameraManager.inst.SetCraftCamera();
                ItemPickup.RemoveAllItemPickups();
                ClearGameOnlyGameObjects(); //any game only gameobject that needs to be cleared
                _groundMeshG.SetActive(true); //Reactivate mesh when test level is over
                // Characters are saved before ClearCharacters removes them.
                UserManager.master.Save_Characters();
                ClearCharacters();

                GM.theCharacters.Clear();
                MeshBuilder.inst.ClearSeams();

            }
            // Lights return to the user's visualLights setting; test play forces them on.
            SetACKLights(UserManager.master.s.visualLights);

            UICharacterDamageBorder.damageBorders[0].TurnOff();

            if (onEnteredEditMode != null)
            {
                onEnteredEditMode();
            }

        }
    }

    /// <summary>
    /// Starts PlayLevelNow; unlike TestLevel, it does not set the edit mode or reset the kill count
    /// first.
    /// </summary>
    public void PlayLevel()
    {
        Debug.LogWarning("PLAY LEVEL");
        StartCoroutine(PlayLevelNow());
    }

}
