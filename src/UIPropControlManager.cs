/*
 * Drives the editor panel for whichever prop is stored in Prop.currentProp. Refresh reads that
 * prop and fills the name, type and category labels. It then shows one section for each component
 * the prop carries: logic gate inputs, switch targets, door key, chest, gate or sliding events,
 * player spawn, teleporter and healer marker. For controller input it also moves the container's
 * highlighted control into a section. The button handlers change the prop and then call Refresh,
 * so the labels always come from the prop itself. Some handlers hide the panel and hand off to
 * another edit sub mode or to UIEventActionPicker, which calls FinishedEditingEvents to bring the
 * panel back.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPropControlManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Other code and OnSelectLogicConnection reach the panel through this static
    /// reference.
    /// </summary>
    public static UIPropControlManager inst;

    [InspectorNote("Cached Controls")]
    public bool noteControls;
    public GameObject root;
    public UIControlPosition positionControl;
    public UIContainer container;
    public UILabel variationLabel;

    [InspectorNote("Prop UI")]
    public bool notePropUI;
    public UILabel propName;
    public UILabel propType;
    public UILabel propCat;
    public GameObject mkbRoot;

    [InspectorNote("Logic UI")]
    public bool noteLogicUI;
    public GameObject logicDetails;
    public UILabel logicCycleLabel;
    /// <summary>
    /// One row per logic gate input slot. Rows beyond the gate's input count are hidden, and inputs
    /// beyond the row count are not shown.
    /// </summary>
    public UIPropLogicConnection[] logicConnections;
    public UIControllerKeys logicFirstKey;

    [InspectorNote("Targets UI")]
    public bool noteTargetsUI;
    public GameObject targetDetails;
    /// <summary>
    /// One row per switch target. The first row past the last target becomes an add sign, and any
    /// rows after it are hidden.
    /// </summary>
    public UIPropLogicConnection[] targetConnections;
    public UIControllerKeys targetFirstKey;

    [InspectorNote("Keys UI")]
    public bool noteRatioUI;
    public GameObject canKey;
    public UILabel keyLabel;
    public UIControllerKeys keysFirstKey;
    public UIControllerKeys requiresKey;
    public UILabel lockedLabel;
    public GameObject keysBlocker;
    /// <summary>
    /// Hidden while the panel has container focus and shown again when it loses focus, through
    /// ToggleBlockers.
    /// </summary>
    public GameObject[] blockingObjects;
    public GameObject logicConnectionDisplay;
    public GameObject logicConnectionCloseButton;
    public GameObject chestEventRoot;
    public UIControllerKeys chestKeys;
    public UILabel chestEventLabel;
    public GameObject gateEventRoot;
    public UILabel gateOpenedLabel;
    public UILabel gateClosedLabel;
    public GameObject spawnerEventRoot;
    public UILabel spawnerEventLabel;
    public UILabel spawnerRespawnLabel;
    public UIControllerKeys spawnerKeys;

    public GameObject teleporterRoot;
    public UILabel teleporterConnectionLabel;
    public UILabel teleporterUseByLabel;
    public UILabel onTeleportedLabel;
    public UILabel teleporterTransitType;
    public UIControllerKeys teleporterKeys;

    public GameObject healingPortalRoot;
    public UILabel healingPortalRespawnLabel;
    public UILabel healingPortalAwardLifeLabel;
    public UIControllerKeys healingPortalKeys;

    /// <summary>
    /// Set true only after a logic connection pick has started, and cleared whenever Show(false)
    /// runs.
    /// </summary>
    private bool editing = false;
    /// <summary>
    /// The 1-based slot number chosen in OnSelectLogicConnection.
    /// </summary>
    private int editingConnection = 1;
    /// <summary>
    /// Stays true while UIEventActionPicker is open, so that OnLostContainerFocus returns early and
    /// keeps the cached edit sub mode. FinishedEditingEvents clears it.
    /// </summary>
    private bool blockLostFocus;

    /// <summary>
    /// HideInInspector applies only to editingSwitch. editingTeleporter stays visible in the
    /// inspector.
    /// </summary>
    [HideInInspector]
    public Switch editingSwitch;
    public Teleporter editingTeleporter;

    /// <summary>
    /// Registers the singleton and starts with the panel closed.
    /// </summary>
    void Awake()
    {
        inst = this;
        Show(false);
    }

    public void Show(bool state = true)
    {
        // Hiding also ends any logic-connection edit. Showing hides the "picking a connection"
        // display, which OnSelectLogicConnection left on.
        if (!state)
        {
            editing = false;
        }
        else
        {
            logicConnectionDisplay.SetActive(false);
        }

        root.SetActive(state);

        // Only the first matching component gets its event list cleaned, because of the else-if
        // chain: chest first, then gate, then sliding. The list is passed by ref, so
        // CleanupOldConnections may replace the list instance the prop holds.
        if (state && Prop.currentProp != null)
        {
            if (Prop.currentProp.attachedChest != null)
            {
                EventReceiver.CleanupOldConnections(ref Prop.currentProp.attachedChest.onChestOpened);
            }
            else if (Prop.currentProp._gate != null)
            {
                EventReceiver.CleanupOldConnections(ref Prop.currentProp._gate.onOpened);
            }
            else if (Prop.currentProp._sliding != null)
            {
                EventReceiver.CleanupOldConnections(ref Prop.currentProp._sliding.onOpened);
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole panel from Prop.currentProp. Every handler below ends here, so new UI
    /// state belongs in this method.
    /// </summary>
    public void Refresh()
    {
        // While the user is picking a target for a switch, the panel must stay hidden. Returning
        // early keeps the Show(false) from OnSelectLogicConnection in force.
        if (LevelManager.inst.currentEditSubMode == EditSubModes.PropInteractiveConnection)
        {
            return;
        }

        if (Prop.currentProp != null && Prop.currentProp.lookAtPos != null && !Prop.currentProp.isPreview)
        {
            // HIDDEN props get the panel only when they are the player spawn or carry a healer
            // marker. Any other hidden prop closes it.
            if (Prop.currentProp.type != PropType.HIDDEN || Prop.currentProp.isPlayerSpawn || Prop.currentProp.attachedHealerMarker != null)
            {
                if (!root.activeSelf)
                {
                    Show(true);
                }
                // Reused by the spawner, teleporter and healer sections to tell whether the
                // section has only just opened.
                bool wasActive = false;

                IC.inst.ConsumeClick();

                positionControl.SetTarget(Prop.currentProp.lookAtPos);

                if (Prop.currentProp.isPlayerSpawn)
                {
                    // The bracketed hex codes are colour tags: a grey caption followed by a white
                    // value.
                    propName.text = "[aaaaaa]NAME [FFFFFF]PLAYER SPAWN";
                    propType.text = "[aaaaaa]TYPE [FFFFFF]SPAWN";
                    propCat.text = "[aaaaaa]CATEGORY [FFFFFF]UTILITY";
                }
                else if (Prop.currentProp.attachedHealerMarker != null)
                {
                    propName.text = "[aaaaaa]NAME [FFFFFF]CHECKPOINT";
                    propType.text = "[aaaaaa]TYPE [FFFFFF]SPAWN";
                    propCat.text = "[aaaaaa]CATEGORY [FFFFFF]UTILITY";
                }
                else
                {
                    propName.text = string.Format("[aaaaaa]NAME [FFFFFF]{0}", Prop.currentProp.tileSize.ToUpper());
                    propType.text = string.Format("[aaaaaa]TYPE [FFFFFF]{0}", Prop.currentProp.type.ToString().ToUpper());
                    propCat.text = string.Format("[aaaaaa]CATEGORY [FFFFFF]{0}", Prop.currentProp.category.ToString().ToUpper());
                }

                // variationIndex is zero-based and -1 means the prop has none. For example, index
                // 2 with 4 variations shows "VARIATION 3 of 4".
                if (Prop.currentProp.variationIndex > -1)
                {
                    variationLabel.text = string.Format("[999999]VARIATION [ffffff]{0} [999999]of [ffffff]{1}", Prop.currentProp.variationIndex + 1, Prop.currentProp.variations.Length);
                }
                else
                {
                    variationLabel.text = "NO VARIATIONS AVAILABLE";
                }

                logicDetails.SetActive(Prop.currentProp.logicGate != null);
                if (logicDetails.activeSelf)
                {
                    Switch sw = null;
                    for (int i = 0; i < logicConnections.Length; i++)
                    {
                        // The `as` cast gives null for an input that is not a Switch, and Populate
                        // then receives null.
                        if (i < Prop.currentProp.logicGate.inputs.Count)
                        {
                            sw = Prop.currentProp.logicGate.inputs[i] as Switch;
                            logicConnections[i].Populate(sw);
                        }
                        else
                        {
                            logicConnections[i].SetActive(false);
                        }
                    }

                    // Turns off the previously highlighted control before replacing it, so only
                    // one control shows as active.
                    if (container.currentControl != null)
                    {
                        container.currentControl.SetState(false);
                    }

                    container.currentControl = logicFirstKey;

                    logicCycleLabel.text = Prop.currentProp.logicGate.logicRules.ToString();
                }

                // Example with 3 rows and a switch that has 1 target: row 0 shows the target, row
                // 1 the add sign, and row 2 is hidden. With 3 or more targets no add sign appears.
                // If the prop has no Switch component, the rows keep whatever they showed before.
                targetDetails.SetActive(Prop.currentProp.type == PropType.SWITCH);
                if (targetDetails.activeSelf)
                {
                    Switch sw = Prop.currentProp.GetComponent<Switch>();
                    bool setAdd = false;
                    if (sw != null)
                    {
                        for (int i = 0; i < targetConnections.Length; i++)
                        {
                            if (i < sw.targets.Count)
                            {
                                targetConnections[i].Populate(sw.targets[i].GetComponent<LogicGate>());
                            }
                            else
                            {
                                if (setAdd)
                                {
                                    targetConnections[i].SetActive(false);
                                }
                                else
                                {
                                    setAdd = true;
                                    targetConnections[i].PopulateAddSign();
                                }
                            }
                        }
                    }

                    if (container.currentControl != null)
                    {
                        container.currentControl.SetState(false);
                    }

                    container.currentControl = targetFirstKey;
                }

                // Only props with a door get the key section. requiresKey is cast to LockKeys for
                // the label, and a perma-locked door disables the key picker and shows the blocker
                // over it.
                canKey.SetActive(Prop.currentProp._door != null);

                if (canKey.activeSelf)
                {
                    keyLabel.text = string.Format("{0} KEY", (LockKeys)Prop.currentProp._door.requiresKey);
                    lockedLabel.text = string.Format("LOCKED [999999]{0}", Prop.currentProp._door.permaLocked ? "ON" : "OFF");
                    requiresKey.SetDisabled(Prop.currentProp._door.permaLocked);
                    keysBlocker.SetActive(Prop.currentProp._door.permaLocked);

                    // The sections run in a fixed order: logic, targets, keys, chest, spawner,
                    // teleporter, healer. A later active section can overwrite the control chosen
                    // by an earlier one, and this only happens for controller input.
                    if (container.currentControl != keysFirstKey && GM.theCharacter.inputMode == InputMode.Controller)
                    {
                        container.currentControl = keysFirstKey;
                    }
                }

                chestEventRoot.SetActive(Prop.currentProp.attachedChest != null);
                // The chest section takes the highlight on every refresh under controller input,
                // not just when it first opens.
                if (chestEventRoot.activeInHierarchy)
                {
                    if (GM.theCharacter.inputMode == InputMode.Controller)
                    {
                        container.currentControl = chestKeys;
                    }

                    chestEventLabel.text = string.Format("[996699]ON OPENED [ffffff]{0} [999999]ACTIONS", Prop.currentProp.attachedChest.onChestOpened.Count);
                }

                // If a prop has both a gate and a sliding component, the gate's lists are the ones
                // shown.
                gateEventRoot.SetActive(Prop.currentProp._gate != null || Prop.currentProp._sliding != null);
                if (gateEventRoot.activeInHierarchy)
                {
                    if (Prop.currentProp._gate != null)
                    {
                        gateOpenedLabel.text = string.Format("[996699]ON OPENED [ffffff]{0} [999999]ACTIONS", Prop.currentProp._gate.onOpened.Count);
                        gateClosedLabel.text = string.Format("[996699]ON CLOSED [ffffff]{0} [999999]ACTIONS", Prop.currentProp._gate.onClosed.Count);
                    }
                    else if (Prop.currentProp._sliding != null)
                    {
                        gateOpenedLabel.text = string.Format("[996699]ON OPENED [ffffff]{0} [999999]ACTIONS", Prop.currentProp._sliding.onOpened.Count);
                        gateClosedLabel.text = string.Format("[996699]ON CLOSED [ffffff]{0} [999999]ACTIONS", Prop.currentProp._sliding.onClosed.Count);
                    }
                }

                // Captured before SetActive so the highlight moves only when the section has just
                // appeared. A refresh after pressing a button inside the section then leaves the
                // highlight where it was.
                wasActive = spawnerEventRoot.activeInHierarchy;
                spawnerEventRoot.SetActive(Prop.currentProp.isPlayerSpawn);
                if (spawnerEventRoot.activeInHierarchy)
                {
                    spawnerEventLabel.text = string.Format("[996699]ON GAME START [ffffff]{0} [999999]ACTIONS", MarkerPlayerSpawn.inst.onGameStart.Count);
                    spawnerRespawnLabel.text = string.Format("[996699]ON RESPAWN [ffffff]{0} [999999]ACTIONS", MarkerPlayerSpawn.inst.onRespawn.Count);

                    if (GM.theCharacter.inputMode == InputMode.Controller && !wasActive)
                    {
                        container.SetCurrentControl(spawnerKeys);
                    }
                }

                wasActive = teleporterRoot.activeInHierarchy;
                teleporterRoot.SetActive(Prop.currentProp.attachedTeleporter != null);
                if (teleporterRoot.activeInHierarchy)
                {
                    teleporterUseByLabel.text = Prop.currentProp.attachedTeleporter.use.ToString().ToUpper();
                    // Only shows whether a link exists, not which teleporter it leads to.
                    if (Prop.currentProp.attachedTeleporter.connection == null)
                    {
                        teleporterConnectionLabel.text = "NONE";
                    }
                    else
                    {
                        teleporterConnectionLabel.text = "TELEPORTER";
                    }
                    onTeleportedLabel.text = string.Format("[996699]ON TELEPORTED [ffffff]{0} [999999]ACTIONS", Prop.currentProp.attachedTeleporter.onTeleported.Count);

                    if (Prop.currentProp.attachedTeleporter.transitType == TransitType.Bidirectional)
                    {
                        teleporterTransitType.text = "BIDIRECTIONAL";
                    }
                    else if (Prop.currentProp.attachedTeleporter.transitType == TransitType.OnlyReceive)
                    {
                        teleporterTransitType.text = "ONLY RECEIVE";
                    }
                    else if (Prop.currentProp.attachedTeleporter.transitType == TransitType.OnlySend)
                    {
                        teleporterTransitType.text = "ONLY SEND";
                    }

                    if (GM.theCharacter.inputMode == InputMode.Controller && !wasActive)
                    {
                        container.SetCurrentControl(teleporterKeys);
                    }
                }

                wasActive = healingPortalRoot.activeInHierarchy;
                healingPortalRoot.SetActive(Prop.currentProp.attachedHealerMarker != null);
                if (healingPortalRoot.activeInHierarchy)
                {
                    healingPortalAwardLifeLabel.text = string.Format("[996699]ON AWARDED LIFE [ffffff]{0} [999999]ACTIONS", Prop.currentProp.attachedHealerMarker.onAwardedLife.Count);
                    healingPortalRespawnLabel.text = string.Format("[996699]ON RESPAWN [ffffff]{0} [999999]ACTIONS", Prop.currentProp.attachedHealerMarker.onRespawned.Count);

                    if (GM.theCharacter.inputMode == InputMode.Controller && !wasActive)
                    {
                        container.SetCurrentControl(healingPortalKeys);
                    }
                }
            }
            else
            {
                Show(false);
            }
        }
        else
        {
            Show(false);
        }
    }

    public void CycleLogicComboLeft()
    {
        // The three ComboState values are wrapped as ints 0 to 2. Example: 0 minus 1 is -1, which
        // wraps to 2.
        int index = (int)Prop.currentProp.logicGate.logicRules;
        index--;

        if (index < 0)
        {
            index = 2;
        }
        else if (index > 2)
        {
            index = 0;
        }

        Prop.currentProp.logicGate.logicRules = (ComboState)index;
        logicCycleLabel.text = Prop.currentProp.logicGate.logicRules.ToString();
    }

    public void CycleLogicComboRight()
    {
        // Example: 2 plus 1 is 3, which wraps to 0.
        int index = (int)Prop.currentProp.logicGate.logicRules;
        index++;

        if (index < 0)
        {
            index = 2;
        }
        else if (index > 2)
        {
            index = 0;
        }

        Prop.currentProp.logicGate.logicRules = (ComboState)index;
        logicCycleLabel.text = Prop.currentProp.logicGate.logicRules.ToString();
    }

    /// <summary>
    /// Called when the panel's container gains focus. Mouse and keyboard controls appear only when
    /// the input is not a controller.
    /// </summary>
    public void OnSetContainerFocus()
    {
        mkbRoot.SetActive(GM.theCharacter.inputMode != InputMode.Controller);

        ToggleBlockers(false);

        // Caches the edit sub mode only if nothing is cached yet. Repeated focus calls therefore
        // keep the first mode, which OnLostContainerFocus restores.
        if (LevelManager.inst.cachedEditSubMode == EditSubModes.None)
        {
            LevelManager.inst.cachedEditSubMode = LevelManager.inst.currentEditSubMode;
        }

        if (UIToolbar.current != null)
        {
            UIToolbar.current.ToggleRootDisplay(false);
        }
    }

    public void OnLostContainerFocus()
    {
        // Skipped while the event picker is open, so handing focus to the picker does not undo the
        // cached mode or the blockers.
        if (blockLostFocus) { return; }

        mkbRoot.SetActive(false);
        LevelManager.inst.uiOpen = false;
        LevelManager.inst.currentEditSubMode = LevelManager.inst.cachedEditSubMode;
        ToggleBlockers(true);

        // The toolbar stays hidden when returning to the player marker or save marker sub modes.
        if (UIToolbar.current != null && LevelManager.inst.cachedEditSubMode != EditSubModes.MarkerPlayer && LevelManager.inst.cachedEditSubMode != EditSubModes.MarkerSave)
        {
            UIToolbar.current.ToggleRootDisplay(true);
        }

        // Reset so the next OnSetContainerFocus caches a fresh mode.
        LevelManager.inst.cachedEditSubMode = EditSubModes.None;
    }

    void ToggleBlockers(bool state)
    {
        for (int i = 0; i < blockingObjects.Length; i++)
        {
            blockingObjects[i].SetActive(state);
        }
    }

    /// <summary>
    /// requiresKey cycles through 0 to 5. Stepping left from 0 goes to -1, which wraps to 5. The
    /// door's key display is refreshed before the label is rewritten.
    /// </summary>
    public void OnCycleKeyLeft()
    {
        Prop.currentProp._door.requiresKey--;

        if (Prop.currentProp._door.requiresKey < 0)
        {
            Prop.currentProp._door.requiresKey = 5;
        }

        Prop.currentProp._door.ShowDoorKey(true, false);
        keyLabel.text = string.Format("{0} KEY", (LockKeys)Prop.currentProp._door.requiresKey);
    }

    public void OnCycleKeyRight()
    {
        Prop.currentProp._door.requiresKey++;

        // Example: 5 plus 1 is 6, which wraps to 0.
        if (Prop.currentProp._door.requiresKey > 5)
        {
            Prop.currentProp._door.requiresKey = 0;
        }

        Prop.currentProp._door.ShowDoorKey(true, false);
        keyLabel.text = string.Format("{0} KEY", (LockKeys)Prop.currentProp._door.requiresKey);
    }

    /// <summary>
    /// Toggling the lock also resets the key to 0. A full Refresh then updates the lock label, the
    /// disabled key picker and the blocker together.
    /// </summary>
    public void OnClickedDoorLock()
    {
        Prop.currentProp._door.permaLocked = !Prop.currentProp._door.permaLocked;
        Prop.currentProp._door.requiresKey = 0;
        Prop.currentProp._door.ShowDoorKey(true, false);

        Refresh();
    }

    public void OnClickedCancelConnection()
    {
        LevelManager.inst.CancelLogicConnection();
    }

    /// <summary>
    /// Parameterless entry points for UI buttons. Each passes its 1-based row number.
    /// </summary>
    public void OnSelectLogicConnection1()
    {
        OnSelectLogicConnection(1);
    }

    public void OnSelectLogicConnection2()
    {
        OnSelectLogicConnection(2);
    }

    public void OnSelectLogicConnection3()
    {
        OnSelectLogicConnection(3);
    }

    /// <summary>
    /// A pick starts only for a slot at or past the end of the switch's target list. Example with 2
    /// targets: slot 3 gives 2 &lt;= 2, so the pick starts; slot 1 gives 2 &lt;= 0, so nothing
    /// happens. "No switch" is logged when either the Switch or its target list is null.
    /// </summary>
    void OnSelectLogicConnection(int connection)
    {
        if (Prop.currentProp != null)
        {
            Switch sw = Prop.currentProp.GetComponent<Switch>();
            if (sw != null && sw.targets != null)
            {
                if (sw.targets.Count <= connection - 1)
                {
                    Debug.Log("Adding a new connection");
                    editingSwitch = sw;
                    LevelManager.inst.uiOpen = false;
                    editingConnection = connection;
                    // Changing the sub mode makes Refresh return early while the target is picked.
                    LevelManager.inst.currentEditSubMode = EditSubModes.PropInteractiveConnection;
                    Switch.selectedSwitch = editingSwitch;
                    PropManager.inst.UpdatePreviewProp();
                    IC.inst.ConsumeClick();
                    LevelManager.inst.UpdateEditorControllerDisplay(true);
                    logicConnectionDisplay.gameObject.SetActive(true);
                    logicConnectionCloseButton.gameObject.SetActive(GM.theCharacter.inputMode == InputMode.Mouse);
                    // `editing` must be set after Show(false), because Show(false) clears it.
                    inst.Show(false);
                    editing = true;
                }
            }
            else
            {
                Debug.Log("No switch");
            }
        }
    }

    public void OnDeleteLogicConnection1()
    {
        OnDeleteLogicConnection(1);
    }

    public void OnDeleteLogicConnection2()
    {
        OnDeleteLogicConnection(2);
    }

    public void OnDeleteLogicConnection3()
    {
        OnDeleteLogicConnection(3);
    }

    /// <summary>
    /// Converts the 1-based row to an index, which must be valid for the list it indexes. On a
    /// switch, the target is removed only if it carries a LogicGate. On a logic gate, the input
    /// switch is unlinked in both directions. The gate then rebuilds its connections.
    /// </summary>
    void OnDeleteLogicConnection(int connection)
    {
        connection--;
        if (Prop.currentProp.type == PropType.SWITCH)
        {
            Switch sw = Prop.currentProp.GetComponent<Switch>();
            if (sw != null)
            {
                LogicGate connection_gate = sw.targets[connection].GetComponent<LogicGate>();
                if (connection_gate != null)
                {
                    sw.targets.RemoveAt(connection);

                    if (connection_gate.inputs.Contains(sw))
                    {
                        connection_gate.inputs.Remove(sw);
                    }

                    connection_gate.RebuildConnections();
                }
            }
        }
        else if (Prop.currentProp.logicGate != null)
        {
            LogicGate g = Prop.currentProp.logicGate as LogicGate;
            Switch sw = g.inputs[connection];

            if (sw.targets.Contains(g.gameObject))
            {
                sw.targets.Remove(g.gameObject);
            }

            if (g.inputs.Contains(sw))
            {
                g.inputs.Remove(sw);
            }

            g.RebuildConnections();

        }

        Refresh();
        // Refresh may have replaced container.currentControl, so the new control is highlighted
        // explicitly.
        container.currentControl.SetState(true);
    }

    /// <summary>
    /// Enters the teleporter-connection sub mode. Only root is hidden, so Show's state reset and
    /// event cleanup do not run.
    /// </summary>
    public void OnSelectTeleporterConnection()
    {
        LevelManager.inst.uiOpen = false;
        editingTeleporter = Prop.currentProp.attachedTeleporter;
        LevelManager.inst.currentEditSubMode = EditSubModes.TeleporterConnection;
        LevelManager.inst.teleporterConnectionDisplay.SetActive(true);
        PropManager.inst.UpdatePreviewProp();
        root.SetActive(false);
    }

    public void OnClickedDeleteTeleporterConnection()
    {
        // The panel is rebuilt afterwards, so the connection label reads from the teleporter
        // again.
        Prop.currentProp.attachedTeleporter.DeleteConnections();
        Refresh();
    }

    /// <summary>
    /// Left cycles Player to Enemies to Everyone and back to Player. A linked teleporter is given
    /// the same setting, so both ends match.
    /// </summary>
    public void OnCycleUsedByLeft()
    {
        if (Prop.currentProp.attachedTeleporter.use == TeleportUse.Player)
        {
            Prop.currentProp.attachedTeleporter.use = TeleportUse.Enemies;
        }
        else if (Prop.currentProp.attachedTeleporter.use == TeleportUse.Enemies)
        {
            Prop.currentProp.attachedTeleporter.use = TeleportUse.Everyone;
        }
        else
        {
            Prop.currentProp.attachedTeleporter.use = TeleportUse.Player;
        }

        if (Prop.currentProp.attachedTeleporter.connection != null)
        {
            Prop.currentProp.attachedTeleporter.connection.use = Prop.currentProp.attachedTeleporter.use;
        }

        Refresh();
    }

    public void OnCycleUsedByRight()
    {
        // Right cycles in reverse: Player to Everyone to Enemies and back to Player. The line
        // colours are updated after the linked end is synced.
        if (Prop.currentProp.attachedTeleporter.use == TeleportUse.Player)
        {
            Prop.currentProp.attachedTeleporter.use = TeleportUse.Everyone;
        }
        else if (Prop.currentProp.attachedTeleporter.use == TeleportUse.Enemies)
        {
            Prop.currentProp.attachedTeleporter.use = TeleportUse.Player;
        }
        else
        {
            Prop.currentProp.attachedTeleporter.use = TeleportUse.Enemies;
        }

        if (Prop.currentProp.attachedTeleporter.connection != null)
        {
            Prop.currentProp.attachedTeleporter.connection.use = Prop.currentProp.attachedTeleporter.use;
        }

        Prop.currentProp.attachedTeleporter.SetLineColors();

        Refresh();
    }

    /// <summary>
    /// Wraps the three transit types as ints 0 to 2. The linked teleporter gets the mirror value:
    /// if this end only receives, the other only sends, and Bidirectional is copied as is.
    /// </summary>
    public void OnCycleTransitTypeLeft()
    {
        int index = (int)Prop.currentProp.attachedTeleporter.transitType;
        index--;

        if (index < 0)
        {
            index = 2;
        }

        Prop.currentProp.attachedTeleporter.transitType = (TransitType)index;
        if (Prop.currentProp.attachedTeleporter.connection != null)
        {
            if (Prop.currentProp.attachedTeleporter.transitType == TransitType.Bidirectional)
            {
                Prop.currentProp.attachedTeleporter.connection.transitType = TransitType.Bidirectional;
            }
            else if (Prop.currentProp.attachedTeleporter.transitType == TransitType.OnlyReceive)
            {
                Prop.currentProp.attachedTeleporter.connection.transitType = TransitType.OnlySend;
            }
            else
            {
                Prop.currentProp.attachedTeleporter.connection.transitType = TransitType.OnlyReceive;
            }
        }

        Prop.currentProp.attachedTeleporter.SetLineColors();

        Refresh();
    }

    public void OnCycleTransitTypeRight()
    {
        // Same mirroring as the left cycle. Example: 2 plus 1 wraps to 0.
        int index = (int)Prop.currentProp.attachedTeleporter.transitType;
        index++;

        if (index > 2)
        {
            index = 0;
        }

        Prop.currentProp.attachedTeleporter.transitType = (TransitType)index;
        if (Prop.currentProp.attachedTeleporter.connection != null)
        {
            if (Prop.currentProp.attachedTeleporter.transitType == TransitType.Bidirectional)
            {
                Prop.currentProp.attachedTeleporter.connection.transitType = TransitType.Bidirectional;
            }
            else if (Prop.currentProp.attachedTeleporter.transitType == TransitType.OnlyReceive)
            {
                Prop.currentProp.attachedTeleporter.connection.transitType = TransitType.OnlySend;
            }
            else
            {
                Prop.currentProp.attachedTeleporter.connection.transitType = TransitType.OnlyReceive;
            }
        }

        Refresh();
    }

    /// <summary>
    /// Each event editor follows the same order. It first blocks the focus-loss handler, then opens
    /// the picker with the prop's action list and FinishedEditingEvents as the callback, then hides
    /// the panel and marks the UI as open.
    /// </summary>
    public void OnClickedEditChestOnOpened()
    {
        blockLostFocus = true;
        UIEventActionPicker.inst.Toggle(true, Prop.currentProp.attachedChest.onChestOpened, FinishedEditingEvents, Prop.currentProp._transform, "ON OPENED", false);
        root.SetActive(false);
        LevelManager.inst.uiOpen = true;
    }

    public void OnClickedEditGateOnOpened()
    {
        blockLostFocus = true;
        // Gate is preferred over sliding, matching the choice Refresh makes.
        if (Prop.currentProp._gate != null)
        {
            UIEventActionPicker.inst.Toggle(true, Prop.currentProp._gate.onOpened, FinishedEditingEvents, Prop.currentProp._transform, "ON OPENED", true);
        }
        else if (Prop.currentProp._sliding != null)
        {
            UIEventActionPicker.inst.Toggle(true, Prop.currentProp._sliding.onOpened, FinishedEditingEvents, Prop.currentProp._transform, "ON OPENED", true);
        }
        root.SetActive(false);
        LevelManager.inst.uiOpen = true;
    }

    public void OnClickedEditGateOnClosed()
    {
        blockLostFocus = true;
        if (Prop.currentProp._gate != null)
        {
            UIEventActionPicker.inst.Toggle(true, Prop.currentProp._gate.onClosed, FinishedEditingEvents, Prop.currentProp._transform, "ON CLOSED", true);
        }
        else if (Prop.currentProp._sliding != null)
        {
            UIEventActionPicker.inst.Toggle(true, Prop.currentProp._sliding.onClosed, FinishedEditingEvents, Prop.currentProp._transform, "ON CLOSED", true);
        }
        root.SetActive(false);
        LevelManager.inst.uiOpen = true;
    }

    public void OnClickedEditOnPlayerSpawn()
    {
        blockLostFocus = true;
        UIEventActionPicker.inst.Toggle(true, MarkerPlayerSpawn.inst.onGameStart, FinishedEditingEvents, Prop.currentProp._transform, "ON GAME START", false);
        root.SetActive(false);
        LevelManager.inst.uiOpen = true;
    }

    public void OnClickedEditOnPlayerStartRespawn()
    {
        blockLostFocus = true;
        UIEventActionPicker.inst.Toggle(true, MarkerPlayerSpawn.inst.onRespawn, FinishedEditingEvents, Prop.currentProp._transform, "ON RESPAWN", true);
        root.SetActive(false);
        LevelManager.inst.uiOpen = true;
    }

    public void OnClickedEditOnTeleported()
    {
        blockLostFocus = true;
        UIEventActionPicker.inst.Toggle(true, Prop.currentProp.attachedTeleporter.onTeleported, FinishedEditingEvents, Prop.currentProp._transform, "ON TELEPORTED", true);
        root.SetActive(false);
        LevelManager.inst.uiOpen = true;
    }

    public void OnClickedEditOnRespawn()
    {
        blockLostFocus = true;
        UIEventActionPicker.inst.Toggle(true, Prop.currentProp.attachedHealerMarker.onRespawned, FinishedEditingEvents, Prop.currentProp._transform, "ON RESPAWNED", true);
        root.SetActive(false);
        LevelManager.inst.uiOpen = true;
    }

    public void OnClickedEditOnAwardLife()
    {
        blockLostFocus = true;
        UIEventActionPicker.inst.Toggle(true, Prop.currentProp.attachedHealerMarker.onAwardedLife, FinishedEditingEvents, Prop.currentProp._transform, "ON AWARDED LIFE", false);
        root.SetActive(false);
        LevelManager.inst.uiOpen = true;
    }

    /// <summary>
    /// Callback from UIEventActionPicker. It lets focus loss through again, shows the panel,
    /// returns gamepad control of the panel's container to the player's controller, and rebuilds
    /// the panel so the action counts are current.
    /// </summary>
    public void FinishedEditingEvents()
    {
        blockLostFocus = false;
        root.SetActive(true);
        GamepadManager.inst.SetUIContainer(GM.theCharacter.controllerID, container, false, false, false);
        Refresh();
    }

    public void ClosePanelMouse()
    {
        // Releases the gamepad's container before hiding, so controller input no longer targets
        // the closed panel.
        GamepadManager.inst.SetUIContainer((UIContainer)null, false);
        Show(false);
    }
}
