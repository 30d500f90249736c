/*
 * Edits a LevelBlocker's name and starting state from the level editor. Toggle marks the level UI
 * as open, shows the root, which refreshes from the selected tile, and gives the master
 * controller's focus to the container. Losing that focus puts the editor back into blocker
 * placement and reselects the tile. visualState records whether the root is shown, so Show skips
 * hiding a panel that is already hidden.
 */
using UnityEngine;

/// <summary>
/// Inspector for the blocker on the tile last selected in the level editor: its name and whether it
/// starts blocked. One instance, reached through inst.
/// </summary>
public class UIBlockerInspector : MonoBehaviour
{
	public static UIBlockerInspector inst = null;

	public GameObject root, backBlocker, mkbRoot;
	public UIControlPosition positionControl;
	public UIContainer container;
	public UIInputData nameInput;
	public UILabel startStateLabel;
	public LevelBlocker cachedBlocker;
	private bool visualState = false;

	void Awake()
	{
		inst = this;
	}

	public void OnSetContainerFocus()
	{
		// The mouse and keyboard controls appear only when the character is not in controller
		// mode.
		mkbRoot.SetActive(GM.theCharacter.inputMode != InputMode.Controller);
		// The back blocker stays hidden while the container has focus. OnLostContainerFocus and
		// Show turn it back on.
		NGUITools.SetActive(backBlocker, false);
	}

	public void OnLostContainerFocus()
	{
		LevelManager.inst.uiOpen = false;
		LevelManager.inst.currentEditSubMode = EditSubModes.BlockerPlacement;
		if (LevelTrigger.currentTrigger != null) LevelTrigger.currentTrigger.SetMaterial(false);

		NGUITools.SetActive(backBlocker, true);

		LevelManager.inst.OnSelectedNewTile();
		LevelManager.inst.UpdateEditorControllerDisplay(true);
	}

	public void ClosePanelMouse()
	{
		GamepadManager.inst.SetUIContainer(null, false);
		if (LevelTrigger.currentTrigger != null) LevelTrigger.currentTrigger.SetMaterial(false);
		Show(false);
		LevelManager.inst.OnSelectedNewTile();
	}

	/// <summary>
	/// Keeps the previous blocker when the selected tile has none.
	/// </summary>
	public void Refresh()
	{
		Tile t = LevelManager.inst.OldTile;
		if (t != null && t._trigger != null && t._trigger.IsBlocker)
			cachedBlocker = t._trigger.Blocker;

		if (cachedBlocker == null)
			return;

		positionControl.SetTarget(cachedBlocker._transform);
		nameInput.uiInput.value = cachedBlocker.customName;
		startStateLabel.text = string.Format("[999999]STARTS [ffffff]{0}", cachedBlocker.startsBlocked ? "BLOCKED" : "OPEN");
	}

	public void Toggle(bool state)
	{
		LevelManager.inst.uiOpen = state;
		if (state != visualState)
			Show(state);
		if (state)
		{
			IC.inst.ConsumeClick();
			GamepadManager.inst.SetUIContainer(IC.inst.masterID, container, false, false, true);
		}
	}

	public void Show(bool state)
	{
		// Hiding an already hidden panel returns here, so the back blocker is left as it is.
		if (!state && !visualState) return;
		visualState = state;
		root.SetActive(state);
		if (state) Refresh();
		NGUITools.SetActive(backBlocker, true);
	}

	public void OnSubmitName()
	{
		// The name is stored in upper case, and only when the input is valid. The Refresh that
		// follows reloads the stored name, so an invalid entry is replaced by the current name.
		if (cachedBlocker != null && nameInput.isValid)
			cachedBlocker.SetCustomName(nameInput.uiInput.value.ToUpper());
		Refresh();
	}

	public void OnToggledStartsBlocked()
	{
		cachedBlocker.startsBlocked = !cachedBlocker.startsBlocked;
		// After the flag flips, Refresh rewrites the label to read STARTS BLOCKED or STARTS OPEN.
		Refresh();
	}
}
