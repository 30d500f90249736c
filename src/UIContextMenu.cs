/*
 * Builds and runs the level editor's context menu, anchored to the tile indicator.
 * ToggleContextMenu shows the menu, fills it and changes the camera locks while it is open.
 * Populate hides every pooled button, then claims free ones in a fixed order for each action that
 * fits the current edit sub-mode and the tile under the indicator. A button click routes back to
 * ProcessContext, which performs the action, closes the menu and restores the camera locks and
 * gamepad focus. Mode changes go through SwitchMode, which fake-clicks the edit-mode UI keys so
 * the toolbar matches the new mode.
 */
using UnityEngine;

public class UIContextMenu : MonoBehaviour
{
    public GameObject root;
    public UIContainer container;
    public UIControlPosition positionControl;
    /// <summary>
    /// Fixed pool of menu entries; an entry counts as free while its GameObject is inactive in the
    /// hierarchy.
    /// </summary>
    public UIContextButton[] buttons;

    /// <summary>
    /// Action behind each button; ProcessContext has one case per value.
    /// </summary>
    public enum ContextType
    {
        Eyedropper,
        PaintSculptSwitch,
        InteractivePropSwitch,
        LootSwitch,
        DecalSwitch,
        StaticPropSwitch,
        Copy,
        Paste,
        ClearCopy,
        EnemySwitch,
        StepsSwitch,
        RenameTrigger,
        RenameLogicBlock,
        RenameLogicSwitch,
        RenameNotification,
        RenameProp,
        RenameRandom,
        RenameCameraShake,
        RenameAudioClip,
        RenameLogicVFX,
    }

    /// <summary>
    /// Set in Awake. UIContextButton.OnClick reaches the menu through this field, so only the last
    /// awakened instance receives clicks.
    /// </summary>
    public static UIContextMenu inst = null;

    void Awake()
    {
        inst = this;
    }

    /// <summary>
    /// Opening passes false to all three CameraManager locks and sets the uiOpen and contextOpen
    /// flags; closing reverses both. Populate runs after the root is activated because
    /// GetAvailableButton tests activeInHierarchy. Under an inactive root every button would look
    /// free, and each call would return the first one.
    /// </summary>
    public void ToggleContextMenu(bool state)
    {
        root.SetActive(state);

        if (state)
            Populate();

        CameraManager.inst.SetLocks(!state, !state, !state);
        LevelManager.inst.uiOpen = state;
        LevelManager.inst.contextOpen = state;
    }

    public void Populate()
    {
        // With no indicator there is nothing to anchor to, so the method returns before hiding
        // anything and the previously active buttons stay as they were.
        if (LevelManager.inst == null || LevelManager.inst.indicator == null)
            return;

        positionControl.SetTarget(LevelManager.inst.indicator);

        // Hiding all entries first lets GetAvailableButton hand them out again from the start of
        // the array.
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i] != null)
                buttons[i].gameObject.SetActive(false);
        }

        UIContextButton b = null;

        // Eyedrop is offered only in Paint or Sculpt, and only when there is a tile under the
        // indicator.
        if (LevelManager.inst.currentEditSubMode == EditSubModes.Paint || LevelManager.inst.currentEditSubMode == EditSubModes.Sculpt)
        {
            if (LevelManager.inst.OldTile != null)
            {
                b = GetAvailableButton();
                if (b != null)
                    b.Populate("EYEDROP", ContextType.Eyedropper);
            }
        }

        b = null;

        if (LevelManager.inst.currentEditSubMode == EditSubModes.Paint || LevelManager.inst.currentEditSubMode == EditSubModes.Sculpt)
        {
            b = GetAvailableButton();
            if (b != null)
            {
                // The label names the other mode: Paint offers Sculpt and Sculpt offers Paint.
                b.Populate(LevelManager.inst.currentEditSubMode == EditSubModes.Paint ? "SWITCH TO: SCULPT" : "SWITCH TO: PAINT", ContextType.PaintSculptSwitch);
                b = null;
            }
        }

        // A prop on the tile offers at most one mode switch, chosen by the first matching rule in
        // this order: interactive, loot, decals, steps, static. A rule is passed over when the
        // editor is already in its mode. If no rule applies, the claimed button is handed back.
        if (LevelManager.inst.OldTile != null && LevelManager.inst.OldTile.AttachedProp != null)
        {
            b = GetAvailableButton();
            Prop prop = LevelManager.inst.OldTile.AttachedProp;

            if (b != null)
            {
                // Any prop with a logic gate counts as interactive whatever its type, so this test
                // runs before the loot and decal checks.
                if ((prop.logicGate != null || prop.type == PropType.SWITCH || prop.type == PropType.MOVEABLE || prop.type == PropType.DOOR || prop.type == PropType.TRAP || prop.type == PropType.TRAVERSABLE)
                    && LevelManager.inst.currentEditSubMode != EditSubModes.PropInteractive)
                {
                    b.Populate("SWITCH TO: INTERACTIVE PROP", ContextType.InteractivePropSwitch);
                }
                else if ((prop.type == PropType.LOOT || prop.type == PropType.POTIONS || prop.type == PropType.KEYS || prop.type == PropType.TREASURE)
                    && LevelManager.inst.currentEditSubMode != EditSubModes.PropLoot)
                {
                    b.Populate("SWITCH TO: LOOT", ContextType.LootSwitch);
                }
                else if ((prop.type == PropType.GROUNDDECAL || prop.type == PropType.WALLGLYPH)
                    && LevelManager.inst.currentEditSubMode != EditSubModes.Decals)
                {
                    b.Populate("SWITCH TO: DECALS", ContextType.DecalSwitch);
                }
                else if (prop.type == PropType.STEPS && LevelManager.inst.currentEditSubMode != EditSubModes.PropSteps)
                {
                    b.Populate("SWITCH TO: STEPS", ContextType.StepsSwitch);
                }
                else if (LevelManager.inst.currentEditSubMode != EditSubModes.PropStatic && prop.category == PropCategory.Static)
                {
                    b.Populate("SWITCH TO: STATIC PROP", ContextType.StaticPropSwitch);
                }
                else
                {
                    // Deactivating returns the button to the pool for the next GetAvailableButton
                    // call.
                    b.gameObject.SetActive(false);
                }
            }
        }

        b = null;

        // Outside Paint and Sculpt, a tile under the indicator offers a jump to Sculpt. It reuses
        // the Paint/Sculpt action, which goes to Sculpt from any sub-mode other than Sculpt.
        if (LevelManager.inst.OldTile != null && LevelManager.inst.currentEditSubMode != EditSubModes.Sculpt && LevelManager.inst.currentEditSubMode != EditSubModes.Paint)
        {
            b = GetAvailableButton();
            {
                if (b != null)
                    b.Populate("SWITCH TO: SCULPT", ContextType.PaintSculptSwitch);
            }
        }

        b = null;

        // A selection of more than one tile offers Copy and takes priority over the clipboard.
        // Otherwise a non-empty clipboard offers Paste and Clear Copy together, using two buttons.
        if (LevelManager.inst._selectedtiles != null && LevelManager.inst._selectedtiles.Count > 1)
        {
            b = GetAvailableButton();
            if (b != null)
                b.Populate("COPY", ContextType.Copy);
        }
        else if (LevelTools.clipboardData != null && LevelTools.clipboardData.Count > 0)
        {
            b = GetAvailableButton();
            if (b != null)
                b.Populate("PASTE", ContextType.Paste);

            b = null;
            b = GetAvailableButton();
            if (b != null)
                b.Populate("CLEAR COPY", ContextType.ClearCopy);
        }
        else
        {
            Debug.Log(string.Format("OldTile is null: {0} Clipboard count: {1}", LevelManager.inst.OldTile == null, LevelTools.clipboardData.Count > 0));
        }

        // Only enemy markers get a switch entry, and not while the editor is already in the
        // Enemies sub-mode.
        if (LevelManager.inst.OldTile != null && LevelManager.inst.OldTile._marker != null)
        {
            if (LevelManager.inst.OldTile._marker.markerType == MarkerType.Enemy && LevelManager.inst.currentEditSubMode != EditSubModes.Enemies)
            {
                b = GetAvailableButton();
                if (b != null)
                    b.Populate("SWITCH TO: ENEMIES", ContextType.EnemySwitch);
            }
        }

        // Each named logic object on the tile adds its own rename entry, so one tile can show
        // several. When the pool runs out, GetAvailableButton logs an error and returns null, and
        // that entry is dropped.
        if (LevelManager.inst.OldTile != null)
        {
            if (LevelManager.inst.OldTile._trigger != null)
            {
                b = GetAvailableButton();
                if (b != null)
                    b.Populate("RENAME TRIGGER", ContextType.RenameTrigger);
            }

            if (LevelManager.inst.OldTile._logicBlock != null)
            {
                b = GetAvailableButton();
                if (b != null)
                    b.Populate("RENAME LOGIC BLOCK", ContextType.RenameLogicBlock);
            }

            if (LevelManager.inst.OldTile._logicSwitch != null)
            {
                b = GetAvailableButton();
                if (b != null)
                    b.Populate("RENAME LOGIC SWITCH", ContextType.RenameLogicSwitch);
            }

            if (LevelManager.inst.OldTile._notificationNode != null)
            {
                b = GetAvailableButton();
                if (b != null)
                    b.Populate("RENAME NOTIFICATION", ContextType.RenameNotification);
            }

            // A prop gets a rename entry only when its canRename flag allows it.
            if (LevelManager.inst.OldTile.AttachedProp != null && LevelManager.inst.OldTile.AttachedProp.canRename)
            {
                b = GetAvailableButton();
                if (b != null)
                    b.Populate("RENAME PROP", ContextType.RenameProp);
            }

            if (LevelManager.inst.OldTile._logicRandom != null)
            {
                b = GetAvailableButton();
                if (b != null)
                    b.Populate("RENAME RANDOM", ContextType.RenameRandom);
            }

            if (LevelManager.inst.OldTile._logicCameraShake != null)
            {
                b = GetAvailableButton();
                if (b != null)
                    b.Populate("RENAME CAMERA SHAKE", ContextType.RenameCameraShake);
            }

            if (LevelManager.inst.OldTile._logicVFX != null)
            {
                b = GetAvailableButton();
                if (b != null)
                    b.Populate("RENAME VFX & TOD", ContextType.RenameLogicVFX);
            }

            if (LevelManager.inst.OldTile._logicAudioClip != null)
            {
                b = GetAvailableButton();
                if (b != null)
                    b.Populate("RENAME AUDIO CLIP", ContextType.RenameAudioClip);
            }
        }

        // After the entries change, focus returns to the container's default control.
        container.SetCurrentControl(container.defaultControl);
    }

    /// <summary>
    /// Returns the first pooled button whose GameObject is inactive in the hierarchy and activates
    /// it, so entries appear in the order they are claimed. With every button in use, it logs an
    /// error and returns null, which every caller in Populate checks.
    /// </summary>
    public UIContextButton GetAvailableButton()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            if (!buttons[i].gameObject.activeInHierarchy)
            {
                buttons[i].gameObject.SetActive(true);
                return buttons[i];
            }
        }

        Debug.LogError("Ran out of context buttons!");

        return null;
    }

    public void ProcessContext(ContextType context)
    {
        // Rename actions open the name dialog and keep gamepad focus there, so they clear this
        // flag; every other action releases the gamepad UI container afterwards.
        bool resetContainer = true;

        switch (context)
        {
            case ContextType.Eyedropper:
                {
                    LevelManager.inst.TriggerEyeDropper();
                    break;
                }
            case ContextType.PaintSculptSwitch:
                {
                    // Decides before switching whether to eyedrop afterwards: true whenever the
                    // sub-mode is not Paint. The mode is read before SwitchMode changes it.
                    bool triggerDropper = false;
                    if (LevelManager.inst.currentEditSubMode != EditSubModes.Paint && LevelManager.inst.currentEditSubMode != EditSubModes.Paint)
                        triggerDropper = true;

                    // Sculpt goes to Paint; any other sub-mode, Paint included, goes to Sculpt.
                    EditSubModes target = LevelManager.inst.currentEditSubMode == EditSubModes.Sculpt ? EditSubModes.Paint : EditSubModes.Sculpt;

                    SwitchMode(EditModes.Design, target);

                    if (triggerDropper)
                        LevelManager.inst.TriggerEyeDropper();

                    break;
                }
            case ContextType.InteractivePropSwitch:
                {
                    SwitchMode(EditModes.Props, EditSubModes.PropInteractive);
                    // Runs after SwitchMode, so the eyedropper acts in the new sub-mode.
                    LevelManager.inst.TriggerEyeDropper();
                    break;
                }
            case ContextType.LootSwitch:
                {
                    // Clears the current prop selection before entering loot mode; after the
                    // eyedrop, LevelManager is told a new tile was selected.
                    if (Prop.currentProp != null)
                        Prop.currentProp.SetSelected(false);
                    Prop.currentProp = null;
                    SwitchMode(EditModes.Props, EditSubModes.PropLoot);
                    LevelManager.inst.TriggerEyeDropper();
                    LevelManager.inst.OnSelectedNewTile();
                    break;
                }
            case ContextType.StaticPropSwitch:
                {
                    SwitchMode(EditModes.Props, EditSubModes.PropStatic);
                    LevelManager.inst.TriggerEyeDropper();
                    break;
                }
            case ContextType.StepsSwitch:
                {
                    SwitchMode(EditModes.Props, EditSubModes.PropSteps);
                    LevelManager.inst.TriggerEyeDropper();
                    break;
                }
            case ContextType.Copy:
                {
                    // Copies relative to the indicator position, then clears the tile selection.
                    LevelTools.CopyTiles(LevelManager.inst.indicator.position, null);
                    LevelManager.inst.RemoveAllSelected();

                    break;
                }
            case ContextType.Paste:
                {
                    // Paste enters a preview sub-mode. The preview box is scaled to the copied
                    // size plus 0.1 on each axis and shifted by the copy's centre offset, e.g. a
                    // 3×1×2 copy shows a 3.1×1.1×2.1 box.
                    LevelManager.inst.currentEditSubMode = EditSubModes.Paste;
                    LevelManager.inst.pastePreview.gameObject.SetActive(true);
                    LevelManager.inst.pasteScaler.localScale = LevelTools.copySize.size + Vector3.one * 0.1f;
                    LevelManager.inst.pasteScaler.localPosition = LevelTools.centreOffset;
                    break;
                }
            case ContextType.ClearCopy:
                {
                    LevelTools.ClearClipboard();
                    break;
                }
            case ContextType.EnemySwitch:
                {
                    SwitchMode(EditModes.Markers, EditSubModes.Enemies);
                    break;
                }
            // Each rename case hands the dialog the object to edit, a heading and that object's
            // current name. The middle argument is empty except for props, which pass their
            // tileSize.
            case ContextType.RenameTrigger:
                {
                    UIItemNameChange.inst.editingTrigger = LevelManager.inst.OldTile._trigger;
                    UIItemNameChange.inst.PopulateDetails("TRIGGER", string.Empty, LevelManager.inst.OldTile._trigger.customName);
                    UIItemNameChange.inst.Toggle(true);
                    resetContainer = false;
                    break;
                }
            case ContextType.RenameLogicBlock:
                {
                    UIItemNameChange.inst.editingLogicBlock = LevelManager.inst.OldTile._logicBlock;
                    UIItemNameChange.inst.PopulateDetails("LOGIC BLOCK", string.Empty, LevelManager.inst.OldTile._logicBlock.customName);
                    UIItemNameChange.inst.Toggle(true);
                    resetContainer = false;
                    break;
                }
            case ContextType.RenameLogicSwitch:
                {
                    UIItemNameChange.inst.editingLogicSwitch = LevelManager.inst.OldTile._logicSwitch;
                    UIItemNameChange.inst.PopulateDetails("LOGIC SWITCH", string.Empty, LevelManager.inst.OldTile._logicSwitch.customName);
                    UIItemNameChange.inst.Toggle(true);
                    resetContainer = false;
                    break;
                }
            case ContextType.RenameNotification:
                {
                    UIItemNameChange.inst.editingNotificationNode = LevelManager.inst.OldTile._notificationNode;
                    UIItemNameChange.inst.PopulateDetails("NOTIFICATION", string.Empty, LevelManager.inst.OldTile._notificationNode.customName);
                    UIItemNameChange.inst.Toggle(true);
                    resetContainer = false;
                    break;
                }
            case ContextType.RenameProp:
                {
                    UIItemNameChange.inst.editingProp = LevelManager.inst.OldTile.AttachedProp;
                    UIItemNameChange.inst.PopulateDetails("PROP", LevelManager.inst.OldTile.AttachedProp.tileSize, LevelManager.inst.OldTile.AttachedProp.internalName);
                    UIItemNameChange.inst.Toggle(true);
                    resetContainer = false;
                    break;
                }
            case ContextType.RenameRandom:
                {
                    UIItemNameChange.inst.editingRandom = LevelManager.inst.OldTile._logicRandom;
                    UIItemNameChange.inst.PopulateDetails("RANDOM", string.Empty, LevelManager.inst.OldTile._logicRandom.customName);
                    UIItemNameChange.inst.Toggle(true);
                    resetContainer = false;
                    break;
                }
            case ContextType.RenameCameraShake:
                {
                    UIItemNameChange.inst.editingCameraShake = LevelManager.inst.OldTile._logicCameraShake;
                    UIItemNameChange.inst.PopulateDetails("CAMERA SHAKE", string.Empty, LevelManager.inst.OldTile._logicCameraShake.customName);
                    UIItemNameChange.inst.Toggle(true);
                    resetContainer = false;
                    break;
                }
            case ContextType.RenameLogicVFX:
                {
                    UIItemNameChange.inst.editingLogicVFX = LevelManager.inst.OldTile._logicVFX;
                    UIItemNameChange.inst.PopulateDetails("VFX & TOD", string.Empty, LevelManager.inst.OldTile._logicVFX.customName);
                    UIItemNameChange.inst.Toggle(true);
                    resetContainer = false;
                    break;
                }
            case ContextType.RenameAudioClip:
                {
                    UIItemNameChange.inst.editingAudioClip = LevelManager.inst.OldTile._logicAudioClip;
                    UIItemNameChange.inst.PopulateDetails("AUDIO CLIP", string.Empty, LevelManager.inst.OldTile._logicAudioClip.customName);
                    UIItemNameChange.inst.Toggle(true);
                    resetContainer = false;
                    break;
                }
        }

        ToggleContextMenu(false);
        // Sets all three camera locks to true after closing; ToggleContextMenu(false) has already
        // passed true to the same call.
        CameraManager.inst.SetLocks(true, true, true);

        // Non-rename actions drop the gamepad UI container. After a rename, uiOpen is set back on
        // if the master player still has a container, because closing the menu just above cleared
        // it.
        if (resetContainer)
            GamepadManager.inst.SetUIContainer(null, false);
        else
        {
            if (GamepadManager.inst.GetUIContainer(IC.inst.masterID) != null)
                LevelManager.inst.uiOpen = true;
        }

        LevelManager.inst.UpdateEditorControllerDisplay(false);
        IC.inst.ConsumeClick();
        UIEditorStats.inst.UpdateStats();
    }

    /// <summary>
    /// Resumes the master player's gamepad stack for the change and pauses it again at the end. The
    /// top-level key for the edit mode gets the UI container and focus and is fake-clicked. Focus
    /// then moves to the key for the chosen sub-mode within that key's own container.
    /// </summary>
    static void SwitchMode(EditModes editMode, EditSubModes subMode)
    {
        LevelManager.inst.SetCurrentEditMode(editMode, subMode, false);
        GamepadManager.inst.ResumeStack(IC.inst.masterID);

        UIControllerKeys key = UIControllerEditMode.GetController(editMode, EditSubModes.None);
        if (key != null)
        {
            GamepadManager.inst.SetUIContainer(key.parentContainer, true);
            key.parentContainer.SetCurrentControl(key);
            key.OnFakeClick();

            key = UIControllerEditMode.GetController(editMode, subMode);
            key.parentContainer.SetCurrentControl(key);
        }
        else
        {
            Debug.LogError("COULD NOT FIND VALID KEY ON EYEDROPPER!");
        }

        GamepadManager.inst.PauseStack(IC.inst.masterID);

        // Refreshes the preview prop and the editor stats for the new mode.
        PropManager.inst.UpdatePreviewProp();

        UIEditorStats.inst.UpdateStats();
    }

    /// <summary>
    /// Closes the menu without running any action; ToggleContextMenu(false) restores the camera
    /// locks and clears the open flags.
    /// </summary>
    public void OnB()
    {
        ToggleContextMenu(false);
    }
}
