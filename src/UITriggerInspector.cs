using UnityEngine;

/// <summary>
/// Inspector for the level trigger on the tile last selected in the level editor: its name, the
/// once-only flag and the enter and exit action lists. One instance, reached through inst.
/// </summary>
public class UITriggerInspector : MonoBehaviour
{
	public static UITriggerInspector inst = null;

	public GameObject root, backBlocker, mkbRoot;
	public UIControlPosition positionControl;
	public UIContainer container;
	public UIInputData nameInput;
	public UILabel onEnterLabel, onExitLabel;
	public GameObject firesOnceCheck;
	/// <summary>
	/// Effect, time of day and music settings; only generic triggers use them.
	/// </summary>
	public GameObject genericRoot;
	public UIWidget background;
	public int baseHeight = 240;
	public int genericHeight = 260;
	public LevelTrigger cachedTrigger;
	private bool visualState = false;

	void Awake()
	{
		inst = this;
	}

	public void OnSetContainerFocus()
	{
		mkbRoot.SetActive(GM.theCharacter.inputMode != InputMode.Controller);
		NGUITools.SetActive(backBlocker, false);
	}

	public void OnLostContainerFocus()
	{
		LevelManager.inst.uiOpen = false;
		LevelManager.inst.currentEditSubMode = EditSubModes.TriggerPlacement;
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
	/// Keeps the previous trigger when the selected tile has none (or holds a blocker), so the panel
	/// keeps showing the last trigger rather than clearing.
	/// </summary>
	public void Refresh()
	{
		Tile t = LevelManager.inst.OldTile;
		if (t != null && t._trigger != null && !t._trigger.IsBlocker)
			cachedTrigger = t._trigger;

		if (cachedTrigger == null)
			return;

		positionControl.SetTarget(cachedTrigger._transform);
		nameInput.uiInput.value = cachedTrigger.customName;
		firesOnceCheck.SetActive(cachedTrigger.firesOnce);
		onEnterLabel.text = string.Format("[996699]ON ENTER [ffffff]{0} [999999]ACTIONS", cachedTrigger.onTriggerEnter.Count);
		onExitLabel.text = string.Format("[996699]ON EXIT [ffffff]{0} [999999]ACTIONS", cachedTrigger.onTriggerExit.Count);
		SetPanelSize();
	}

	/// <summary>
	/// Fits the background to the sections shown: the generic settings only for a generic trigger.
	/// </summary>
	public void SetPanelSize()
	{
		bool generic = cachedTrigger != null && cachedTrigger._type == TriggerType.Generic;
		NGUITools.SetActive(genericRoot, generic);
		background.height = baseHeight + (generic ? genericHeight : 0);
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
		// Hiding an already hidden panel returns early, so closing twice does not rerun the work.
		if (!state && !visualState) return;
		visualState = state;
		root.SetActive(state);
		if (state) Refresh();
		NGUITools.SetActive(backBlocker, true);
	}

	/// <summary>
	/// Names are stored upper-cased; an invalid name leaves the stored one.
	/// </summary>
	public void OnSubmitName()
	{
		if (cachedTrigger != null && nameInput.isValid)
			cachedTrigger.SetCustomName(nameInput.uiInput.value.ToUpper());
		Refresh();
	}

	public void OnToggledFiresOnce()
	{
		cachedTrigger.firesOnce = !cachedTrigger.firesOnce;
		Refresh();
	}

	public void OnClickedEditOnEnter()
	{
		UIEventActionPicker.inst.Toggle(true, cachedTrigger.onTriggerEnter, FinishedEditing, cachedTrigger.transform, "ON ENTER", true);
		root.SetActive(false);
		LevelManager.inst.uiOpen = true;
	}

	public void OnClickedEditOnExit()
	{
		UIEventActionPicker.inst.Toggle(true, cachedTrigger.onTriggerExit, FinishedEditing, cachedTrigger.transform, "ON EXIT", true);
		root.SetActive(false);
		LevelManager.inst.uiOpen = true;
	}

	public void FinishedEditing()
	{
		root.SetActive(true);
		GamepadManager.inst.SetUIContainer(GM.theCharacter.controllerID, container, false, false, false);
		visualState = true;
		Refresh();
	}
}
