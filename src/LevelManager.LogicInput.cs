using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#if UNITY_PS4
using uTools;
#endif

public partial class LevelManager : MonoBehaviour 
{
    RaycastHit[] rayHitStack;
    public Collider rayHitCollider;
    public Vector3 rayHit;
    

    /// <summary>
    /// WILL RETURN THE 1ST COLLIDER IF TYPE IS NONE.
    /// </summary>
    Collider GetTileColliderFromStack(int counter = 0, TileType tType = TileType.None, MeshType mType = MeshType.None)
    {
        if (rayHitStack != null && rayHitStack.Length > 0 && rayHitStack[0].collider != null)
        {
            bool needType = tType != TileType.None;
            bool needMeshType = mType != MeshType.None;
            int TileNum = -1;
            for (int i = 0; i < rayHitStack.Length; i++)
            {
                if (rayHitStack[i].collider != null)
                {
                    if (rayHitStack[i].collider.CompareTag("Tile"))
                    {
                        if (needType || needMeshType)
                        {
                            if (needType && !needMeshType)
                            {
                                Tile t = rayHitStack[i].collider.GetComponent<Tile>();
                                if (t != null)
                                    if (t._Type == tType)
                                        TileNum++;

                            }
                            else if (!needType && needMeshType)
                            {
                                Tile t = rayHitStack[i].collider.GetComponent<Tile>();
                                if (t != null)
                                    if (t._meshType == mType)
                                        TileNum++;

                            }
                            else if (needType && needMeshType)
                            {
                                Tile t = rayHitStack[i].collider.GetComponent<Tile>();
                                if (t != null)
                                    if (t._Type == tType && t._meshType == mType)
                                        TileNum++;
                            }
                        }
                        else
                            TileNum++;

                        if (TileNum == counter)
                        {
                            return rayHitStack[i].collider;
                        }

                    }
                }
            }
        }
        return null;
    }

    void Input_MovementBlockerSelection()
    {
        if (GetSelectButtonUp())
        {
            if (oldTile != null)
            {
                if (UIMovementBlocker.inst.type == MovementBlockerType.ModByRange)
                {
                    UIMovementBlocker.inst.AddRangeDown(OldTile);
                }
            }
        }
        else if (GetRemoveButtonUp() || GetClearButtonUp())
        {
            if (oldTile != null)
            {
                if (UIMovementBlocker.inst.type == MovementBlockerType.ModByGrid)
                {

                }
            }
        }
        else
        {
            if (oldTile != null)
            {
                if (UIMovementBlocker.inst.type == MovementBlockerType.ModByRange && (UIMovementBlocker.inst.isSettingRange || UIMovementBlocker.inst.blockerSelectionState == 0))
                {
                    UIMovementBlocker.inst.OnMouseOverNewTile(OldTile);
                }
            }
        }
    }

    void Input_EventReceiverSelection()
    {
        if (GetSelectButtonUp())
        {
            if (oldTile != null)
            {
                EventReceiver receiver = null;

                if (oldTile.AttachedProp != null)
                    receiver = oldTile.AttachedProp.GetComponent<EventReceiver>();

                if (receiver == null && oldTile._marker != null)
                {
                    receiver = oldTile._marker.GetComponent<EventReceiver>();
                }

                if (receiver == null && oldTile._logicBlock != null)
                {
                    receiver = oldTile._logicBlock.receiver;
                }

                if (receiver == null && oldTile._trigger != null)
                {
                    receiver = oldTile._trigger.GetComponent<EventReceiver>();
                }

                if (receiver == null && oldTile._notificationNode != null)
                {
                    receiver = oldTile._notificationNode.GetComponent<EventReceiver>();
                }

                if (receiver == null && oldTile._logicRandom != null)
                {
                    receiver = oldTile._logicRandom.receiver;
                }

                if (receiver == null && oldTile._logicCameraShake != null)
                {
                    receiver = oldTile._logicCameraShake.receiver;
                }

                if (receiver == null && oldTile._logicVFX != null)
                {
                    receiver = oldTile._logicVFX.receiver;
                }

                if (receiver == null && oldTile._logicAudioClip != null)
                {
                    receiver = oldTile._logicAudioClip.receiver;
                }

                if (receiver != null && receiver.transform == UIEventActionPicker.inst.sourceTransform)
                {
                    Debug.LogWarning("cannot pick self!");
                    UIEditorErrorPanel.inst.AddError("CANNOT CONNECT TO SELF!");
                    return;
                }

                if (receiver != null)
                {
                    bool match = false;

                    for (int i = 0; i < UIEventActionPicker.inst.editingList.Count; i++)
                    {
                        if (UIEventActionPicker.inst.editingList[i].tile == receiver._tile)
                            match = true;
                    }

                    if (match)
                    {
                        UIEditorErrorPanel.inst.AddError("EVENT IS ALREADY CONNECTED TO THIS OBJECT!");
                        return;
                    }
                }
                
                if (receiver != null)
                {
                    UIEventActionPicker.inst._root.SetActive(true);
                    uiOpen = true;
                    UIEventActionPicker.inst.OnClickedAvailableButton(receiver);
                    currentEditSubMode = UIEventActionPicker.inst.cachedSubMode;
                }
            }
        }
        else if (Input.GetKeyUp(KeyCode.Escape) || GetRemoveButtonUp())
        {
            UIEventActionPicker.inst.OnCancelledPicker();
        }
    }

    void Input_LogicBlockPlacement()
    {
        if (GetSelectButtonUp())
        {
            if (oldTile != null && OldTile._Type == TileType.Level && oldTile.IsOpen)
            {
                LogicBlock b = LogicBlock.AddLogicBlock(OldTile);
                OnSelectedNewTile();
            }
            else if (oldTile != null && oldTile._logicBlock != null)
            {
                UILogicBlockInspector.inst.Toggle(true);
            }
        }
        else if (GetClearButtonUp())
        {
            if (oldTile != null && OldTile._Type == TileType.Level && OldTile._logicBlock != null)
            {
                LogicBlock.RemoveLogicBlock(OldTile._logicBlock);
                OnSelectedNewTile();
            }
        }
    }

    void Input_LogicRandomPlacement()
    {
        if (GetSelectButtonUp())
        {
            if (oldTile != null && OldTile._Type == TileType.Level && oldTile.IsOpen)
            {
                LogicRandom b = LogicRandom.AddLogicRandom(OldTile);
                OnSelectedNewTile();
            }
            else if (oldTile != null && oldTile._logicRandom != null)
            {
                UILogicRandomInspector.inst.Toggle(true);
            }
        }
        else if (GetClearButtonUp())
        {
            if (oldTile != null && OldTile._Type == TileType.Level && OldTile._logicRandom != null)
            {
                LogicRandom.RemoveLogicRandom(OldTile._logicRandom);
                OnSelectedNewTile();
            }
        }
    }

    void Input_LogicCameraShake()
    {
        if (GetSelectButtonUp())
        {
            if (oldTile != null && OldTile._Type == TileType.Level && oldTile.IsOpen)
            {
                LogicCameraShake b = LogicCameraShake.AddCameraShake(OldTile);
                OnSelectedNewTile();
            }
            else if (oldTile != null && oldTile._logicCameraShake != null)
            {
                UILogicCameraShakeInspector.inst.Toggle(true);
            }
        }
        else if (GetClearButtonUp())
        {
            if (oldTile != null && OldTile._Type == TileType.Level && OldTile._logicCameraShake != null)
            {
                LogicCameraShake.RemoveCameraShake(OldTile._logicCameraShake);
                OnSelectedNewTile();
            }
        }
    }

    void Input_LogicVFX()
    {
        if (GetSelectButtonUp())
        {
            if (oldTile != null && OldTile._Type == TileType.Level && oldTile.IsOpen)
            {
                LogicVFX vfx = LogicVFX.AddLogicVFX(OldTile);
                OnSelectedNewTile();
            }
            else if (oldTile != null && oldTile._logicVFX != null)
            {
                UILogicVFXInspector.inst.Toggle(true);
            }
        }
        else if (GetClearButtonUp())
        {
            if (oldTile != null && OldTile._Type == TileType.Level && OldTile._logicVFX != null)
            {
                LogicVFX.RemoveVFX(OldTile._logicVFX);
                OnSelectedNewTile();
            }
        }
    }

    void Input_LogicAudioClip()
    {
        if (GetSelectButtonUp())
        {
            if (oldTile != null && OldTile._Type == TileType.Level && oldTile.IsOpen)
            {
                LogicAudioClip c = LogicAudioClip.AddLogicAudio(oldTile);
                OnSelectedNewTile();
            }
            else if (oldTile != null && oldTile._logicAudioClip != null)
            {
                UILogicAudioClipInspector.inst.Toggle(true);
            }
        }
        else if (GetClearButtonUp())
        {
            if (oldTile != null && OldTile._Type == TileType.Level && OldTile._logicAudioClip != null)
            {
                LogicAudioClip.RemoveLogicAudio(OldTile._logicAudioClip);
                OnSelectedNewTile();
            }
        }
    }

    void Input_LogicSwitchPlacement()
    {
        if (GetSelectButtonUp())
        {
            if (oldTile != null && oldTile._Type == TileType.Level && oldTile.IsOpen)
            {
                LogicSwitch b = LogicSwitch.AddLogicSwitch(OldTile);
                OnSelectedNewTile();

                Debug.Log("PLACING LOGIC SWITCH");
            }
            else if (oldTile != null && oldTile._logicSwitch != null)
            {
                Debug.Log("OPENING SWITCH INSPECTOR");
                UILogicSwitchInspector.inst.Toggle(true);
            }
        }
        else if (GetClearButtonUp())
        {
            if (oldTile != null && OldTile._Type == TileType.Level && OldTile._logicSwitch != null)
            {
                LogicSwitch.RemoveLogicSwitch(OldTile._logicSwitch);
                OnSelectedNewTile();
            }
        }
    }

    void Input_NotificationPlacement()
    {
        if (GetSelectButtonUp())
        {
            if (oldTile != null && oldTile._Type == TileType.Level && oldTile.IsOpen)
            {
                NotificationNode b = NotificationNode.AddNotificationNode(oldTile);
                OnSelectedNewTile();

                Debug.Log("PLACING NOTIFICATION NODE");
            }
            else if (oldTile != null && oldTile._notificationNode != null)
            {
                Debug.Log("OPENING NOTIFIFCATION INSPECTOR");
                UINotificationInspector.inst.Toggle(true);
            }
        }
        else if (GetClearButtonUp())
        {
            if (oldTile != null && oldTile._notificationNode != null)
            {
                NotificationNode.RemoveNotificationNode(oldTile._notificationNode);
                OnSelectedNewTile();
            }
        }
    }

    void Input_GoToNodePlacement()
    {
        if (GetSelectButtonUp())
        {
            if (oldTile != null && oldTile._Type == TileType.Level && oldTile.IsOpen)
            {
                GoToNode b = GoToNode.AddGoToNode(oldTile);
                OnSelectedNewTile();

                Debug.Log("PLACING GOTO NODE");
            }
            else if (oldTile != null && oldTile._goToNode != null)
            {
                Debug.Log("OPENING GOTONODE INSPECTOR");
                UIGotoNodeInspector.inst.Toggle(true);
            }
        }
        else if (GetClearButtonUp())
        {
            if (oldTile != null && oldTile._goToNode != null)
            {
                GoToNode.RemoveGoToNode(oldTile._goToNode);
                OnSelectedNewTile();
            }
        }
    }

    void Input_GoToNodeConnection()
    {
        if (GetSelectButtonUp())
        {
            if (oldTile != null && oldTile._marker != null)
            {
                bool connected = false;
                if (oldTile._marker._NPCMarker != null)
                {
                    connected = true;
                    UIGotoNodeInspector.inst.cachedNode.AssignTarget(oldTile._marker._NPCMarker);
                }
                else if (oldTile._marker._EnemyMarker != null)
                {
                    connected = true;
                    UIGotoNodeInspector.inst.cachedNode.AssignTarget(oldTile._marker._EnemyMarker);
                }

                if (connected)
                {
                    if (oldTile != null)
                        oldTile.ShowHighlight(false);

                    CancelGoToNodeConnection();
                }
            }
        }
    }

    public void CancelGoToNodeConnection()
    {
        UIGotoNodeInspector.inst.Toggle(true);
        UIGotoNodeInspector.inst.Refresh();

        inst.indicator.position = UIGotoNodeInspector.inst.cachedNode._tile._transform.position + Vector3.up;
        indicatorRB.MovePosition(indicator.position - Vector3.up);

        if (GM.theCharacter.inputMode == InputMode.Mouse)
        {
            CameraManager.inst._transform[0].positionTo(0.5f, new Vector3(indicator.position.x, CameraManager.inst._transform[0].position.y, indicator.position.z));
        }

        uiOpen = true;
        GamepadManager.inst.SetUIContainer(UIGotoNodeInspector.inst.container, false);
        uiOpen = true;
    }

    public void CancelTeleporterConnection()
    {
        Prop.currentProp = UIPropControlManager.inst.editingTeleporter._prop;
        UIPropControlManager.inst.Refresh();

        inst.indicator.position = UIPropControlManager.inst.editingTeleporter._prop.tile._transform.position + Vector3.up;
        indicatorRB.MovePosition(indicator.position - Vector3.up);

        if (GM.theCharacter.inputMode == InputMode.Mouse)
        {
            CameraManager.inst._transform[0].positionTo(0.5f, new Vector3(indicator.position.x, CameraManager.inst._transform[0].position.y, indicator.position.z));
        }

        uiOpen = true;
        GamepadManager.inst.SetUIContainer(UIPropControlManager.inst.container, false);
        uiOpen = true;

        teleporterConnectionDisplay.SetActive(false);
    }

    public void CancelLogicConnection()
    {
        UIPropControlManager.inst.Show(true);
        indicator.position = Switch.selectedSwitch.linkedProp.tile._transform.position + Vector3.up;
        indicatorRB.MovePosition(indicator.position - Vector3.up);
        Prop.currentProp = Switch.selectedSwitch.linkedProp;

        uiOpen = true;
        GamepadManager.inst.SetUIContainer(UIPropControlManager.inst.container, false);
        uiOpen = true;


        if (GM.theCharacter.inputMode == InputMode.Mouse)
        {
            CameraManager.inst._transform[0].positionTo(0.5f, new Vector3(indicator.position.x, CameraManager.inst._transform[0].position.y, indicator.position.z));
        }
    }

    public void TriggerEyeDropper()
    {
        switch (currentEditSubMode)
        {
            case EditSubModes.SculptWater:
            case EditSubModes.SculptLava:
            case EditSubModes.Sculpt:
            case EditSubModes.Paint:
                if (oldTile != null)
                {
                    if (oldTile._Type == TileType.Level)
                    {
                        currentMeshID = oldTile._meshID;
                        lastMeshID = currentMeshID;

                        currentMeshBlockID = oldTile._meshBlockID;

                        UIToolbar.current.cubePreview.material = ThemeManager.inst.currentTheme.meshMaterials[currentMeshID].material;
 
                        UIToolbar.current.SetTab(ThemeManager.inst.currentTheme.meshMaterials[currentMeshID].category.ToString().ToUpper());

                        UIToolbar.current.UpdateDescription(ThemeManager.inst.currentTheme.meshMaterials[currentMeshID].description);
                    }
                    else
                    {
                        UIEditorErrorPanel.inst.AddError(oldTile._Type == TileType.Lava ? "Switch to Lava mode to place Lava" : "Switch to Water mode to place Water");
                    }
                }
                break;
            case EditSubModes.Traps:
            case EditSubModes.Decals:
            case EditSubModes.Effects:
            case EditSubModes.PropStatic:
            case EditSubModes.PropInteractive:
            case EditSubModes.PropDestructible:
            case EditSubModes.PropLoot:
            case EditSubModes.PropBridge:
            case EditSubModes.PropSteps:
                if (oldTile != null && oldTile.AttachedProp != null)
                {
                    Prop p = oldTile.AttachedProp;
                    bool switchCategories = false;
                    if (     currentEditSubMode == EditSubModes.PropStatic && p.category != PropCategory.Static         ||
                            (currentEditSubMode == EditSubModes.PropInteractive && p.category != PropCategory.Interactive)  ||
                            (currentEditSubMode == EditSubModes.PropDestructible && p.category != PropCategory.Destructible)  ||
                            (currentEditSubMode == EditSubModes.PropLoot && p.category != PropCategory.Chests)  ||
                            (currentEditSubMode == EditSubModes.PropBridge && p.category != PropCategory.Bridges) ||
                            (currentEditSubMode == EditSubModes.PropSteps && p.category != PropCategory.Steps)
                       )
                    {
                        switchCategories = true;
                    }

                    if (switchCategories)
                    {
                        if (p.category == PropCategory.Static)
                            currentEditSubMode = EditSubModes.PropStatic;
                        else if (p.category == PropCategory.Interactive)
                            currentEditSubMode = EditSubModes.PropInteractive;
                        else if (p.category == PropCategory.Destructible)
                            currentEditSubMode = EditSubModes.PropDestructible;
                        else if (p.category == PropCategory.Chests)
                            currentEditSubMode = EditSubModes.PropLoot;
                        else if (p.category == PropCategory.Bridges)
                            currentEditSubMode = EditSubModes.PropBridge;
                        else if (p.category == PropCategory.Steps)
                            currentEditSubMode = EditSubModes.PropSteps;
                    }
                    
                    eyeDropperTabname = p.type.ToString().ToUpper();
                    UIToolbar.current.cachedProp = eyeDropperProp = p;
                    UIToolbar.current.PopulateInitial();
                    if (PropManager.inst.spawnedPropPreview != null)
                        Destroy(PropManager.inst.spawnedPropPreview.gameObject);
                }
                else
                {
                    UIEditorErrorPanel.inst.AddError("CAN'T EYEDROP THIS TILE");
                }
                break;
        }
    }
    
    Vector3 ProcessTileRay()
    {
        if (GM.theCharacter.inputMode == InputMode.Mouse)
        {
            ray = Camera.main.ScreenPointToRay(new Vector3( Input.mousePosition.x, Input.mousePosition.y, 0 ));
            CameraManager.inst.targetTransform[0] = CameraManager.inst._transform[0];
        }
        else if (GM.theCharacter.inputMode == InputMode.Controller)
        {
            ray.origin = indicator.position + Vector3.up * 100;
            ray.direction = -Vector3.up;
        }
        
        Vector3 hitPos = Vector3.zero;

        if (GM.theCharacter.inputMode == InputMode.Controller)
        {
            rayHitStack = Physics.RaycastAll(ray, 200, selectionMaskCraft);
        }
        else
        {
            rayHitStack = null;
        }

        Vector3 rayhitInfo = Vector3.zero;

        if (rayHitStack != null && rayHitStack.Length > 0 && rayHitStack[0].collider != null)
        {
            bool isBridge = rayHitStack[0].collider.name.Contains("Bridge");
            bool isStep = rayHitStack[0].collider.name.Contains("Step");

            if (currentEditMode == EditModes.Enemies)
                isBridge = isStep = false;
            
            if (rayHitStack.Length == 1 && !isBridge && !isStep)
            {
                rayHitCollider = rayHitStack[0].collider;
                rayhitInfo = TileHelper.FindCenter(rayHitStack[0].point, true);
            }
            else if (rayHitStack.Length > 1 || isBridge || isStep)
            {
                stackLevel = Mathf.Clamp(stackLevel, 0, rayHitStack.Length - 1);

                rayHitCollider = GetTileColliderFromStack(stackLevel);

                rayhitInfo = TileHelper.FindCenter(rayHitStack[stackLevel].point, true);
            }
        }

        if (GM.theCharacter.inputMode == InputMode.Mouse)
        {

            RaycastHit tempRayHit;
            Physics.Raycast(ray, out tempRayHit, 200, selectionMaskCraft);
            rayHitCollider = tempRayHit.collider;
            rayhitInfo = tempRayHit.point;
        }

        rayHit = rayhitInfo;
        if (rayHitCollider != null)
        {
            if (rayHitCollider.CompareTag("Tile"))
            {
                if (oldTile == null || oldCollider != rayHitCollider)
                {
                    if (oldTile != null)
                        oldTile.ShowHighlight(false);

                    oldTile = rayHitCollider.GetComponent<Tile>();
                    oldCollider = rayHitCollider;

                    if (oldTile != null)
                    {
                        if (GM.theCharacter.inputMode != InputMode.Mouse)
                            oldTile.ShowHighlight(true);
                        else if(!CameraManager.inst.isRightMouseDragging  && !CameraManager.inst.isMiddleMouseDragging)
                            oldTile.ShowHighlight(true);
                        
                    }

                    if (indicatorPreview.activeSelf)
                        indicatorPreview.SetActive(false);

                    OnSelectedNewTile();
                }

                if (oldTile != null && GM.theCharacter.inputMode == InputMode.Mouse)
                    rayHit = oldTile._centerTop;
            }
            else
            {
                if (rayHitCollider.CompareTag("Ground"))
                {
                    if (!indicatorPreview.activeSelf)
                        indicatorPreview.SetActive(true);
                }

                if (oldTile != null)
                {
                    oldTile.ShowHighlight(false);
                }

                bool isNull = oldTile != null;

                if(GM.theCharacter.inputMode == InputMode.Mouse)
                    rayHit = TileHelper.FindCenter(rayHit, true);

                oldTile = null;
                oldCollider = null;

                if (isNull)
                    OnSelectedNewTile();
            }
        }

        if(oldTile != null)
        {
            indicator.position = new Vector3(indicator.position.x, oldTile._centerTop.y, indicator.position.z);
            if (currentEditMode == EditModes.Design)
            {
                if (GetHighlightButton())
                {
                    AddSelected(oldTile);
                }
                else if (GetDeselectButton())
                {
                    RemoveSelected(oldTile);
                    if (GM.theCharacter.inputMode == InputMode.Controller)
                    {
                        removeSelectedTimer += Time.deltaTime;
                        if (removeSelectedTimer > 1.0f)
                        {
                            removeSelectedTimer = 0;
                            RemoveAllSelected();
                        }
                    }

                }
                else
                {
                    removeSelectedTimer = 0;
                }

#if UNITY_EDITOR
                DoTempKeyboardStuff();
#endif
            }

        }
        else
        {
            indicator.position = new Vector3(indicator.position.x, 0, indicator.position.z);
        }

        if (GM.theCharacter.inputMode == InputMode.Mouse && Input.GetKeyUp( KeyCode.Q ) && !Input.GetKey( KeyCode.LeftShift ))
        {
            float timeSinceLastTap = Time.time - lastQTap;
            if (timeSinceLastTap < 0.3f)
            {
                RemoveAllSelected();
            }
            lastQTap = Time.time;
        }

        rayhitInfo = rayHit;
        return rayhitInfo;
    }

    [ContextMenu("Calculate completion")]
    public float GetLevelCompletion()
    {
        int totalEnemies = 0;
        int totalEnemiesKilled = 0;

        for (int i = 0; i < EnemyManager.inst.enemyMarkers.Count; i++)
        {
            totalEnemies++;
            if (EnemyManager.inst.enemyMarkers[i].spawnedEnemy == null && !EnemyManager.inst.enemyMarkers[i].suspendSpawn)
                totalEnemiesKilled++;
        }

        float floatEnemiesKilled = (float)totalEnemiesKilled;
        float floatEnemies = (float)totalEnemies;
        float percentageKilled = floatEnemiesKilled / floatEnemies;
        Debug.Log(string.Format("Completion: {0} / {1} = {2}", totalEnemiesKilled, totalEnemies, percentageKilled));

        return percentageKilled;
    }

    [ContextMenu("Get Total Loot Points")]
    public float GetLootPoints()
    {
        float value = 0;

        for (int i = 0; i < EnemyManager.inst.enemyMarkers.Count; i++)
        {
            if (EnemyManager.inst.enemyMarkers[i].spawnedEnemy != null && EnemyManager.inst.enemyMarkers[i].spawnedEnemy.analyticKey != EnemyAnalyticsKey.RatMelee && EnemyManager.inst.enemyMarkers[i].spawnedEnemy.analyticKey != EnemyAnalyticsKey.ScarabMelee)
                value += EnemyManager.inst.enemyMarkers[i].spawnedEnemy.lootValue * 1.5f;
        }

        Debug.Log(string.Format("{0} Total: {1}", AdventureManager.inst.currentAdventure.name, value));

        return value;
    }

    private void DoTempKeyboardStuff()
    {
        
    }

    System.Collections.IEnumerator DeployDrag()
    {
        yield return null;
        Vector3 endPos = indicator.position;
        Vector3 start = new Vector3(Mathf.Min(Mathf.Round(endPos.x), Mathf.Round(startDragPos.x)), 0, Mathf.Min(Mathf.Round(endPos.z), Mathf.Round(startDragPos.z)));
        Vector3 end = new Vector3(Mathf.Max(Mathf.Round(endPos.x), Mathf.Round(startDragPos.x)), 0, Mathf.Max(Mathf.Round(endPos.z), Mathf.Round(startDragPos.z)));

        Bounds bounds = new Bounds((endPos + startDragPos) / 2f, new Vector3(Mathf.Abs(startDragPos.x - endPos.x) + 0.25f, 10, Mathf.Abs(startDragPos.z - endPos.z) + 0.25f));

        if (draggedOnEmpty)
        {
            if (CheckMaterialTileCount())
            {
                List<Vector3> occupiedList = MeshBuilder.inst.GetTilePositionsWithinBounds(bounds);
                List<Vector3> buildList = new List<Vector3>();
                for (float x = start.x; x <= end.x; x++)
                {
                    for (float z = start.z; z <= end.z; z++)
                    {
                        bool ok = true;
                        Vector3 pos = new Vector3(x, 0, z);
                        for (int i = 0; i < occupiedList.Count; i++)
                        {
                            if (ok && occupiedList[i] == pos)
                                ok = false;
                        }
                        if (ok)
                            buildList.Add(pos);
                    }
                }

                RemoveAllSelected();
                int MAX = currentEditSubMode == EditSubModes.SculptWater || currentEditSubMode == EditSubModes.SculptLava || currentEditSubMode == EditSubModes.SculptToxic || 
                          currentEditSubMode == EditSubModes.SculptMud || currentEditSubMode == EditSubModes.SculptDarkWater || currentEditSubMode == EditSubModes.SculptSwamp ||
						  currentEditSubMode == EditSubModes.SculptBrownWater ? MAX_WATER_TILE_COUNT : MAX_TILE_COUNT;
                
                int numPossibleTilesDueToCap = Mathf.Abs(MAX - (MeshBuilder.inst.tileCount.ContainsKey(currentMeshID) ? MeshBuilder.inst.tileCount[currentMeshID] : 0));

                numPossibleTilesDueToCap--;
                for (int i = buildList.Count - 1; i >= 0; i--)
                {
                    if (numPossibleTilesDueToCap >= 0)
                    {
                        
                        if (CanAdd(1))
                        {
                            var go = currentEditSubMode == EditSubModes.Sculpt ? (GameObject)Instantiate(tilePrefab, buildList[i], Quaternion.identity) :
                                     currentEditSubMode == EditSubModes.SculptWater ? (GameObject)Instantiate(tileWaterPrefab, buildList[i], Quaternion.identity) :
											currentEditSubMode == EditSubModes.SculptDarkWater ? (GameObject)Instantiate(tileDarkWaterPrefab, buildList[i], Quaternion.identity) :
                                            currentEditSubMode == EditSubModes.SculptSwamp ? (GameObject)Instantiate(tileSwampPrefab, buildList[i], Quaternion.identity) :
                                            currentEditSubMode == EditSubModes.SculptBrownWater ? (GameObject)Instantiate(tileBrownWaterPrefab, buildList[i], Quaternion.identity) :
                                            currentEditSubMode == EditSubModes.SculptLava ? (GameObject)Instantiate(tileLavaPrefab, buildList[i], Quaternion.identity) :
                                            currentEditSubMode == EditSubModes.SculptToxic ? (GameObject)Instantiate(tileToxicPrefab, buildList[i], Quaternion.identity) :
                                            currentEditSubMode == EditSubModes.SculptMud ? (GameObject)Instantiate(tileMudPrefab, buildList[i], Quaternion.identity) :
                                            null;

                            Tile t = go.GetComponent<Tile>();

                            if (t != null)
                            {
                                t.Instantiate(false);

                                if (oldTile != null)
                                    oldTile.ShowHighlight(false);

                                oldTile = t;
                                AddSelected(t);
                                oldTile.ShowHighlight(true);
                                AddPoints(1);
                                numPossibleTilesDueToCap--;
                            }
                        }
                    }
                    else
                    {
                        UIEditorErrorPanel.inst.AddError("COULD NOT ADD ALL TILES - MAX TILE COUNT FOR THIS PAINT REACHED!");
                        break;
                    }
                }
                startDragPos = indicator.position;
                MeshBuilder.inst.BuildMesh();
            }
        }
        else
        {
            RemoveAllSelected();
            List<Tile> occupied = MeshBuilder.inst.GetTilesWithinBounds(bounds);

            foreach (Tile t in occupied)
            {
                AddSelected(t);
            }

            startDragPos = indicator.position;
        }
        yield return null;

        UIEditorStats.inst.UpdateStats();
    }
}
