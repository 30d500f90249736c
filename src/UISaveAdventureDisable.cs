/*
 * When enabled, the save button is disabled and unchecked if no adventure is loaded or the current
 * one is a demo. An error is then reported, and selection moves to the button right of save, taken
 * as cancel.
 */
using UnityEngine;

public class UISaveAdventureDisable : MonoBehaviour
{
	public UIControllerKeys saveButton;
	public UIControllerKeys cancelButton;

	void OnEnable()
	{
		cancelButton = saveButton.selectOnRight;

		bool checkState = AdventureManager.inst.currentAdventure == null || AdventureManager.inst.currentAdventure.demo;
		saveButton.SetState(checkState);

		saveButton.SetDisabled(AdventureManager.inst.currentAdventure == null || AdventureManager.inst.currentAdventure.demo);
		if (saveButton.disabled)
		{
			saveButton.checkmark.enabled = false;
			UIEditorErrorPanel.inst.AddError("YOU CANNOT SAVE A DEMO ADVENTURE!");
			saveButton.SetCurrent(cancelButton);
		}
	}
}
