/*
 * Handles the editor's load and save menu actions: saving, clearing, creating, loading, publishing
 * and leaving an adventure through AdventureManager, then backing the gamepad menu out through
 * GamepadManager. Confirmation dialogs call CreateAdventure and ExitToMenuNow, which act only when
 * passed true. SaveAdventure records the saved id, which LoadPrevious uses to reopen that
 * adventure.
 */
using UnityEngine;
using System;

public class FileIOManager : MonoBehaviour {

    public UIInputData saveInputField;
	public GameObject screenShotSystem = null;
	public GameObject quickSaveInfo = null;

	private void OnEnable() {
		// Shows the quick-save info each time this menu is enabled.
		quickSaveInfo.SetActive(true);
	}

    /// <summary>
    /// Returns without saving if there is no input field, and shows an alert if the name is
    /// invalid. Otherwise the name is uppercased, the id is stored as lastLoaded for LoadPrevious
    /// and the adventure is saved; the menu backs out even when no adventure is current.
    /// </summary>
    public void SaveAdventure() {
		if (saveInputField == null) {
			return;
		}
		if (saveInputField.isValid == false) {
			UIAlertBox.inst.Populate("INVALID ADVENTURE NAME!");
			return;
		} else {
			// Save to the local zone
            if (AdventureManager.inst.currentAdventure != null) {
                AdventureManager.inst.currentAdventure.name = saveInputField.uiInput.value.ToUpper();
                GM.inst.ShowMessage(string.Format("SAVING {0}", AdventureManager.inst.currentAdventure.name));
                UserManager.master.s.lastLoaded = AdventureManager.inst.currentAdventure.id;
                AdventureManager.inst.Save_Adventure();
            }
            GamepadManager.inst.ProcessBack(IC.inst.masterID);
        }
    }

    public void ClearAdventure() {
        if (LevelManager.inst != null) {
            LevelManager.inst.TurnOffMarquee();
        }

        AdventureManager.inst.ClearCurrentAdventure();
        // The label is written after clearing, so it shows the remaining adventure's name marked
        // CLEARED, or UNSAVED ADVENTURE when there is none.
        if (AdventureManager.inst.currentAdventure != null) {
			UIEditorStats.inst.adventureLabel.text = string.Format("{0} (CLEARED)", AdventureManager.inst.currentAdventure.name.ToUpper());
        } else {
			UIEditorStats.inst.adventureLabel.text = "UNSAVED ADVENTURE";
        }
    }

    public void CreateNewAdventure() {
        UIAlertBox.inst.Populate("ARE YOU SURE YOU WANT TO CREATE A NEW ADVENTURE?", "NO", "YES", new Action<bool>(CreateAdventure));
    }

	/// <summary>
	/// Turns off the marquee and empties the clipboard, then creates a fresh adventure; does
	/// nothing when success is false.
	/// </summary>
	public void CreateAdventure(bool success = true) {
		if (success) {
			if (LevelManager.inst != null) {
                LevelManager.inst.TurnOffMarquee();
            }
			LevelTools.ClearClipboard();
			AdventureManager.inst.CreateAdventure();
			UIEditorStats.inst.adventureLabel.text = "NEW UNSAVED ADVENTURE";
		}
	}

    public void PublishLevel() {
        GamepadManager.inst.ProcessBack(IC.inst.masterID);
        AdventureManager.inst.Publish();
    }

    public void Cancel() {
        LevelManager.inst.currentEditMode = EditModes.LoadSave;
        GamepadManager.inst.ProcessBack(IC.inst.masterID);
    }

    public void LoadPrevious() {
        Debug.Log("Load previous!");
        LevelTools.ClearClipboard();
        // Finds the local adventure whose id matches the one SaveAdventure stored; if none
        // matches, nothing happens.
        Adventure file = AdventureManager.inst.adventuresLocal.Find(p => p.id == UserManager.master.s.lastLoaded);
        if (file != null) {
			GM.inst.ShowMessage(string.Format("LOADING {0}", file.name.ToUpper()), 0, 0);
            AdventureManager.inst.LoadAdventure(file);
            GamepadManager.inst.ProcessBack(IC.inst.masterID, true);
            UIEditorStats.inst.adventureLabel.text = string.Format("{0} ({1})", file.name, file.state);
        }
    }

	public void TakeScreenshot() {
		LevelManager.inst.ToggleEditorMenu(true);
		screenShotSystem.SetActive(true);
    }

    public void ExitToMenu() {
        // If either load-level panel is active, it is hidden and the gamepad is returned to layer
        // 0 before the quit confirmation appears.
        if (UIPanelLoadLevelMenu.inst != null && UIPanelLoadLevelMenu.inst.gameObject.activeInHierarchy) {
            UIPanelLoadLevelMenu.inst.gameObject.SetActive(false);
            GamepadManager.inst.ProcessBackToLayer(IC.inst.masterID, 0);
        } else if (UIPanelLoadLevelModerator.inst != null && UIPanelLoadLevelModerator.inst.gameObject.activeInHierarchy) {
            UIPanelLoadLevelModerator.inst.gameObject.SetActive(false);
            GamepadManager.inst.ProcessBackToLayer(IC.inst.masterID, 0);
        }
        UIAlertBox.inst.Populate("ARE YOU SURE YOU WANT TO QUIT THE ACK?", "NO", "YES", new Action<bool>(ExitToMenuNow));
    }

    public void ExitToMenuNow(bool success) {
        // Loads the _Menu scene only when the dialog passes true.
        if (success) {
            GM.inst.LoadLevel("_Menu");
        }
    }
}
