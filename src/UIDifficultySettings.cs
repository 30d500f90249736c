/*
 * Singleton panel that hosts the difficulty rows and shows the combined XP multiplier. While open,
 * it marks the character as in a menu, blocks the gamepad back action and takes gamepad focus.
 * Accept, B and mouse close all lead to Toggle(false). When this client is master of an online
 * game, closing copies the master settings into the networked copy.
 */
using UnityEngine;

public class UIDifficultySettings : MonoBehaviour {

	public static UIDifficultySettings inst = null;
	
	public GameObject _root;
	public UIContainer _container;
	public UILabel totalLabel;
	public UIDifficultyOption[] options;
	
	void Awake() {
		inst = this;
	}
	
	public void Toggle(bool state) {
		// Opening or closing is skipped until the character, its controller and IC exist.
		if(GM.theCharacter == null || GM.theCharacter.controller == null || IC.inst == null)
			return;
		_root.SetActive(state);
		GM.theCharacter.controller.inMenu = state;
		GamepadManager.inst.blockBack = state;
		if(state) {
			// Gamepad focus goes to this panel's container for the master controller.
			GamepadManager.inst.SetUIContainer(IC.inst.masterID, _container, false, false, false);
			Populate();
		} else {
			if(NM.inst.isOnlineGame && PhotonNetwork.isMasterClient) {
				AdventureManager.inst.networkDifficultySettings.CopyFrom(UserManager.master.s.difficultySettings);
			}
		}
	}
	
	void RefreshAll() {
		for(int i = 0; i < options.Length; i++) {
			if(options[i] != null)
				options[i].Populate();
		}
	}
	
	public void OnClickedAccept() {
		MouseClose();
	}
	
	public void OnClickedReset() {
		// Replaces the settings with a fresh object. The rows read settings through a property, so
		// RefreshAll shows the new values.
		UserManager.master.s.difficultySettings = new DifficultySettings();
		RefreshAll();
		Populate();
	}
	
	public void Populate() {
		// Rounded to a whole percent: a modifier of 1.15 shows "XP MULTIPLIER: 115%".
		totalLabel.text = string.Format("XP MULTIPLIER: {0}%", Mathf.RoundToInt(UserManager.master.s.difficultySettings.globalDifficultyModifier * 100f));
	}
	
	public void OnB() {
		Toggle(false);
	}
	
	public void MouseClose() {
		Toggle(false);
	}
}
