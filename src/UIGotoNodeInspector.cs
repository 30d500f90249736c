/*
 * Edits the go-to node on the tile the level editor has selected. Refresh takes the node from
 * LevelManager's OldTile into cachedNode and writes its type and target into the labels. The type,
 * cycle and delete handlers change cachedNode and then call Refresh again. Toggle opens or closes
 * the panel and gives gamepad focus to container. Losing that focus turns the back blocker on and
 * puts the editor back in GoToNodePlacement mode. OnClickedConnection hides root and switches to
 * GoToNodeConnection mode, and FinishedEditing shows root again and restores focus, so the two
 * calls work as a pair.
 */
using UnityEngine;

public class UIGotoNodeInspector : MonoBehaviour {
    public static UIGotoNodeInspector inst = null;

    public GameObject root, backBlocker, mkbRoot;
    public UIControlPosition positionControl;
    public UIContainer container;
    public UILabel nodeTypeLabel, connectionLabel;
    public GameObject cancelConnectionRoot;
    public UILabel onArrivedEventLabel;
    public GoToNode cachedNode;
    /// <summary>
    /// Records whether Show last opened the panel, so that a close request on a panel that is
    /// already closed returns early.
    /// </summary>
    private bool visualState = false;

    private void Awake() {
        inst = this;
    }

    public void OnSetContainerFocus() {
        // The keyboard/mouse root is shown for every input mode except Controller.
        mkbRoot.SetActive(GM.theCharacter.inputMode != InputMode.Controller);

        NGUITools.SetActive( backBlocker, false );
    }

    public void OnLostContainerFocus() {
        LevelManager.inst.uiOpen = false;
        LevelManager.inst.currentEditSubMode = EditSubModes.GoToNodePlacement;
        if (LevelTrigger.currentTrigger != null) LevelTrigger.currentTrigger.SetMaterial(false);

        NGUITools.SetActive( backBlocker, true );

        LevelManager.inst.OnSelectedNewTile();
        LevelManager.inst.UpdateEditorControllerDisplay(true);
    }

    public void ClosePanelMouse() {
        GamepadManager.inst.SetUIContainer(null, false);

        if (LevelTrigger.currentTrigger != null) LevelTrigger.currentTrigger.SetMaterial(false);
        Show(false);
        LevelManager.inst.OnSelectedNewTile();
    }

    public void Refresh() {
        // cachedNode is only replaced when the selected tile has a node; otherwise the node from
        // the previous Refresh stays in use.
        if (LevelManager.inst.OldTile != null && LevelManager.inst.OldTile._goToNode != null)
            cachedNode = LevelManager.inst.OldTile._goToNode;

        if (cachedNode == null) {
            return;
        }

        positionControl.SetTarget(cachedNode._transform);

        nodeTypeLabel.text = cachedNode.nodeType.ToString().ToUpper();

        connectionLabel.text = cachedNode.GetTargetString();
        // The cancel-connection button is shown only while the node has an enemy or NPC target.
        cancelConnectionRoot.SetActive(cachedNode.targetEnemy != null || cachedNode.targetNPC != null);
    }

    public void Toggle(bool state) {
        LevelManager.inst.uiOpen = state;
        Show(state);
        if (state) {
            IC.inst.ConsumeClick();
            // Focus goes to IC's masterID here, but FinishedEditing hands it to GM.theCharacter's
            // controllerID.
            GamepadManager.inst.SetUIContainer(IC.inst.masterID, container, false, false, true);
        }
    }

    public void Show(bool state) {
        Debug.Log("showing: " + state);
        if (!state && !visualState) return;
        visualState = state;
        root.SetActive(state);
        if (state) Refresh();

        // This line runs on both open and close, so the blocker always ends up active; only
        // OnSetContainerFocus turns it off.
        NGUITools.SetActive(backBlocker, true);
    }

    public void OnCycledNodeTypeLeft() {
        // Enemy becomes NPC and any other type becomes Enemy; the right-hand handler does the
        // mirror image.
        if (cachedNode.nodeType == GoToNodeType.Enemy) cachedNode.nodeType = GoToNodeType.NPC;
        else cachedNode.nodeType = GoToNodeType.Enemy;
        Refresh();
    }

    public void OnCycledNodeTypeRight() {
        if (cachedNode.nodeType == GoToNodeType.NPC) cachedNode.nodeType = GoToNodeType.Enemy;
        else cachedNode.nodeType = GoToNodeType.NPC;
        Refresh();
    }

    public void OnClickedConnection() {
        LevelManager.inst.uiOpen = false;
        LevelManager.inst.currentEditSubMode = EditSubModes.GoToNodeConnection;
        // Only root is hidden and visualState stays true, so FinishedEditing can reactivate root
        // directly without going through Show.
        root.SetActive(false);
    }

    public void OnClickedDeleteConnection() {
        cachedNode.ClearTarget();
        Refresh();
    }

    public void OnClickedOnArrivedEvent() {
    }

    public void FinishedEditing() {
        root.SetActive(true);
        GamepadManager.inst.SetUIContainer(GM.theCharacter.controllerID, container, false, false, false);
        Refresh();
    }
}
