/*
 * Editor dialog that renames a selected level object. A caller sets one or more editing* fields,
 * fills the labels and input box through PopulateDetails, and opens the dialog with Toggle(true),
 * which gives gamepad focus to container. SetItemName uppercases and trims the input, passes it to
 * each non-null target, then runs the same restore steps as Close. Close and OnB leave the targets
 * unchanged. Every exit ends in Toggle(false), which clears all targets.
 */
using UnityEngine;

public class UIItemNameChange : MonoBehaviour {
	public UIContainer container;

	public GameObject root;
	public UIInputData inputField;
	public UIControllerKeys buttonSet;
	public UILabel itemTypeLabel;
	public UILabel itemNameLabel;
	public GameObject itemNameGo;

	public LevelTrigger editingTrigger;
	public LogicBlock editingLogicBlock;
	public LogicSwitch editingLogicSwitch;
	public NotificationNode editingNotificationNode;
	public Prop editingProp;
	public LogicRandom editingRandom;
	public LogicCameraShake editingCameraShake;
	public LogicVFX editingLogicVFX;
	public LogicAudioClip editingAudioClip;

	/// <summary>
	/// Singleton set in Awake; the last instance to wake wins.
	/// </summary>
	public static UIItemNameChange inst = null;

	void Awake()
	{
		UIItemNameChange.inst = this;
	}

	public void Toggle(bool state)
	{
		root.SetActive(state);

		// Closing clears every target so the next open cannot rename a stale object.
		if (state)
		{
			GamepadManager.inst.SetUIContainer(container, false);
		}
		else
		{
			editingTrigger = null;
			editingLogicBlock = null;
			editingLogicSwitch = null;
			editingNotificationNode = null;
			editingProp = null;
			editingRandom = null;
			editingCameraShake = null;
			editingLogicVFX = null;
			editingAudioClip = null;
		}
	}

	public void PopulateDetails(string itemType, string itemName, string customName)
	{
		itemTypeLabel.text = string.Format("ITEM TYPE: {0}", itemType);

		// The name row is hidden when itemName is null or empty.
		if (!string.IsNullOrEmpty(itemName))
		{
			itemNameGo.SetActive(true);
			itemNameLabel.text = itemName;
		}
		else
		{
			itemNameGo.SetActive(false);
		}

		// Prefills the box with the current custom name so it can be edited in place.
		inputField.uiInput.value = customName;
	}


	public void Close()
	{
		// Restores editor state: closes the context menu, resets the camera locks, releases
		// gamepad focus, refreshes the controller display, consumes the pending click and updates
		// the stats.
		UIContextMenu.inst.ToggleContextMenu(false);
		CameraManager.inst.SetLocks(true, true, true);
		GamepadManager.inst.SetUIContainer(null, false);
		LevelManager.inst.UpdateEditorControllerDisplay(true);
		IC.inst.ConsumeClick();
		UIEditorStats.inst.UpdateStats();
		Toggle(false);
	}

	public void SetItemName()
	{
		// The normalised text is written back to the input, so "  door a " is saved as "DOOR A".
		inputField.uiInput.value = inputField.uiInput.value.ToUpper().Trim();
		// The targets are not exclusive; every non-null target receives the same name.
		if (editingTrigger != null)
		{
			editingTrigger.SetCustomName(inputField.uiInput.value.ToUpper());
		}
		if (editingLogicBlock != null)
		{
			editingLogicBlock.SetCustomName(inputField.uiInput.value.ToUpper());
		}
		if (editingLogicSwitch != null)
		{
			editingLogicSwitch.SetCustomName(inputField.uiInput.value.ToUpper());
		}
		if (editingNotificationNode != null)
		{
			editingNotificationNode.SetCustomName(inputField.uiInput.value.ToUpper());
		}
		if (editingProp != null)
		{
			editingProp.SetCustomName(inputField.uiInput.value.ToUpper());
		}
		if (editingRandom != null)
		{
			editingRandom.SetCustomName(inputField.uiInput.value.ToUpper());
		}
		if (editingCameraShake != null)
		{
			editingCameraShake.SetCustomName(inputField.uiInput.value.ToUpper());
		}
		if (editingLogicVFX != null)
		{
			editingLogicVFX.SetCustomName(inputField.uiInput.value.ToUpper());
		}
		if (editingAudioClip != null)
		{
			editingAudioClip.SetCustomName(inputField.uiInput.value.ToUpper());
		}

		UIContextMenu.inst.ToggleContextMenu(false);
		CameraManager.inst.SetLocks(true, true, true);
		GamepadManager.inst.SetUIContainer(null, false);
		LevelManager.inst.UpdateEditorControllerDisplay(true);
		IC.inst.ConsumeClick();

		UIEditorStats.inst.UpdateStats();

		Toggle(false);
	}

	/// <summary>
	/// The B button cancels without renaming.
	/// </summary>
	public void OnB()
	{
		Close();
	}
}
