/*
 * Moderator tools for the current adventure. Opening finds or creates the adventure's
 * AdventureModeration record, and every button label mirrors that record. Each of the four
 * category buttons opens a vote sub-panel prefilled with its stored reason and wired to submit or
 * clear. VoteNow and ClearVoteNow post a form, update the record before the reply arrives, and
 * VoteNow_Complete reverts the flag on failure. Closing saves the moderation list and returns
 * gamepad focus to the pause menu or the game-over panel.
 */
using UnityEngine;

public class UIModeratorPanel : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it refers to the most recently awoken instance.
	/// </summary>
	public static UIModeratorPanel inst;


	public GameObject _root;
	public UIContainer _container;
	public bool open;
	public UIPauseMenu pauseMenu;

	[InspectorNote("Main Panel", "")]
	public bool noteMain;
	public UIControllerKeys promoteKey;
	public UILabel promoteLabel;
	public UILabel voteContentLabel;
	public UIControllerKeys voteContentKey;
	public UILabel voteExploitLabel;
	public UIControllerKeys voteExploitKey;
	public UILabel voteCompleteLabel;
	public UIControllerKeys voteCompleteKey;
	public UILabel votePointlessLabel;
	public UIControllerKeys votePointlessKey;
	public UILabel voteOKLabel;
	public UIControllerKeys closeKey;
	/// <summary>
	/// The category button that opened the vote sub-panel; CloseVote returns focus to it.
	/// </summary>
	UIControllerKeys lastKey;

	[InspectorNote("Voting Panel", "")]
	public bool noteVote;
	public GameObject voteRoot;
	public UIControllerKeys voteDescriptionKey;
	public UIInputData voteDescription;
	public UILabel voteHeading;
	public UIControllerKeys voteSubmitKey;
	public UIControllerKeys clearSubmitKey;
	public UIControllerKeys cancelKey;
	public GameObject buttonVote, buttonClear;
	/// <summary>
	/// 0 to 3 for the four block categories and 10 for the OK vote; sent as reportid and used to
	/// pick which flag to revert.
	/// </summary>
	int currentVoteType;
	/// <summary>
	/// Set before each request so a failure can restore the flag: a failed vote reverts to false,
	/// and a failed clear reverts to true.
	/// </summary>
	bool lastVoteCleared;


	AdventureModeration mod;


	[InspectorNote("General UI", "")]
	public bool noteGeneral;
	public GameObject frontBlocker;











	void Awake() {
		inst = this;
	}

	public void Toggle(bool state) {
		if(state) {

			if(pauseMenu != null) {
				// When opened from the pause menu, the container is bound to that character's
				// controller.
				GamepadManager.inst.SetUIContainer(pauseMenu.cachedCharacter.rpgCharacter.controllerID, _container, false, false, true);
			} else GamepadManager.inst.SetUIContainer(_container, false);

			mod = AdventureManager.inst.moderation.Find(p => p.id == AdventureManager.inst.currentAdventure.id);
			// A missing record is created and added to the shared list, so votes made now are kept
			// by Save_Moderation on close.
			if(mod == null) {
				mod = new AdventureModeration();
				mod.id = AdventureManager.inst.currentAdventure.id;
				AdventureManager.inst.moderation.Add(mod);
			}

			UpdateButtonVisuals();

		} else {

			if(pauseMenu != null) {
				// Focus is restored to the button that opened this panel before the pause menu
				// reopens.
				pauseMenu.container.currentControl = pauseMenu.openModeratorButton;
				pauseMenu.Toggle(true, pauseMenu.cachedCharacter);
				pauseMenu.usingQuit = false;
			} else GamepadManager.inst.SetUIContainer(UIGameOverPanel.inst.container, false);
		
		}

		_root.SetActive(state);
		open = state;
	}

	void UpdateButtonVisuals() {
		// Each label offers the available action: remove once voted, vote otherwise.
		voteContentLabel.text = (mod.vote0 ? "[00ff00]REMOVE VOTE" : "[ff0000]VOTE TO BLOCK");
		voteExploitLabel.text = (mod.vote1 ? "[00ff00]REMOVE VOTE" : "[ff0000]VOTE TO BLOCK");
		voteCompleteLabel.text = (mod.vote2 ? "[00ff00]REMOVE VOTE" : "[ff0000]VOTE TO BLOCK");
		votePointlessLabel.text = (mod.vote3 ? "[00ff00]REMOVE VOTE" : "[ff0000]VOTE TO BLOCK");
		voteOKLabel.text = (mod.voteOK ? "[ff0000]REMOVE OK VOTE" : "[00ff00]VOTE AS OK");
		// Promotion is one-shot per record, so the key stays disabled once promoted.
		promoteKey.SetDisabled(mod.promoted);
		promoteLabel.text = (mod.promoted ? "ALREADY PROMOTED" : "PROMOTE ADVENTURE");
	}

	public void Toggle() {
		Toggle(!open);
	}


	public void ToggleVote(bool state) {
		voteRoot.SetActive(state);
		_container.SetCurrentControl(voteDescriptionKey);
	}

	public void CloseVote() {
		voteRoot.SetActive(false);
		_container.SetCurrentControl(lastKey);
	}

	public void OnVoteContent() {
		if(mod.vote0) {
			// Links cancel to whichever of submit or clear is visible, so gamepad navigation never
			// lands on the hidden button.
			cancelKey.selectOnRight = clearSubmitKey;
			clearSubmitKey.selectOnLeft = cancelKey;
			buttonVote.SetActive(false);
			buttonClear.SetActive(true);
		} else {
			cancelKey.selectOnRight = voteSubmitKey;
			voteSubmitKey.selectOnLeft = cancelKey;
			buttonVote.SetActive(true);
			buttonClear.SetActive(false);
		}

		voteHeading.text = "[999999]VOTE FOR [ffffff]OFFENSIVE CONTENT";
		// Prefills the stored reason so an existing vote shows what was sent.
		voteDescription.uiInput.value = mod.voteDescription0;
		lastKey = voteContentKey;
		currentVoteType = 0;
		ToggleVote(true);

	}
	public void OnVoteExploit() {
		if(mod.vote1) {
			cancelKey.selectOnRight = clearSubmitKey;
			clearSubmitKey.selectOnLeft = cancelKey;
			buttonVote.SetActive(false);
			buttonClear.SetActive(true);
		} else {
			cancelKey.selectOnRight = voteSubmitKey;
			voteSubmitKey.selectOnLeft = cancelKey;
			buttonVote.SetActive(true);
			buttonClear.SetActive(false);
		}

		voteHeading.text = "[999999]VOTE FOR [ffffff]EXPLOIT OR GRINDING";
		voteDescription.uiInput.value = mod.voteDescription1;
		lastKey = voteExploitKey;
		currentVoteType = 1;
		ToggleVote(true);
	}

	public void OnB() {
		OnClose();
	}
	public void OnVoteComplete() {
		if(mod.vote2) {
			cancelKey.selectOnRight = clearSubmitKey;
			clearSubmitKey.selectOnLeft = cancelKey;
			buttonVote.SetActive(false);
			buttonClear.SetActive(true);
		} else {
			cancelKey.selectOnRight = voteSubmitKey;
			voteSubmitKey.selectOnLeft = cancelKey;
			buttonVote.SetActive(true);
			buttonClear.SetActive(false);
		}

		voteHeading.text = "[999999]VOTE FOR [ffffff]CANNOT COMPLETE";
		voteDescription.uiInput.value = mod.voteDescription2;
		lastKey = voteCompleteKey;
		currentVoteType = 2;
		ToggleVote(true);
	}
	public void OnVotePointless() {
		if(mod.vote3) {
			cancelKey.selectOnRight = clearSubmitKey;
			clearSubmitKey.selectOnLeft = cancelKey;
			buttonVote.SetActive(false);
			buttonClear.SetActive(true);
		} else {
			cancelKey.selectOnRight = voteSubmitKey;
			voteSubmitKey.selectOnLeft = cancelKey;
			buttonVote.SetActive(true);
			buttonClear.SetActive(false);
		}

		voteHeading.text = "[999999]VOTE FOR [ffffff]POINTLESS";
		voteDescription.uiInput.value = mod.voteDescription3;
		lastKey = votePointlessKey;
		currentVoteType = 3;
		ToggleVote(true);
	}

	public void OnVoteOK() {
		// No sub-panel is used: the flag is toggled first, then a vote or a clear is sent with a
		// fixed reason.
		mod.voteOK = !mod.voteOK;
		currentVoteType = 10;
		voteDescription.uiInput.value = "ADVENTURE APPROVED";
		if(mod.voteOK) VoteNow();
		else ClearVoteNow();
	}




	public void VoteNow() {
		// The blocker stays up until the server callback clears it.
		frontBlocker.SetActive(true);
		WWWForm form = new WWWForm();
		lastVoteCleared = false;
		form.AddField(" action", "report");
		form.AddField("moderatorid", UserManager.master.identifier);
		form.AddField("id", mod.id);
		form.AddField("reportid", currentVoteType);
		form.AddField("reportreason", voteDescription.uiInput.value);
		CoroutineHandler.DataConnection(form, "http://game-server.example/tools/mod_tools_v1.php", VoteNow_Complete);
		// Type 10 matches no case because OnVoteOK has already toggled voteOK; the flags are set
		// before the reply arrives.
		switch(currentVoteType) {
		case 0:
			mod.vote0 = true;
			mod.voteDescription0 = voteDescription.uiInput.value;
			break;
		case 1:
			mod.vote1 = true;
			mod.voteDescription1 = voteDescription.uiInput.value;
			break;
		case 2:
			mod.vote2 = true;
			mod.voteDescription2 = voteDescription.uiInput.value;
			break;
		case 3:
			mod.vote3 = true;
			mod.voteDescription3 = voteDescription.uiInput.value;
			break;
		}
		UpdateButtonVisuals();

	}
	public void ClearVoteNow() {
		frontBlocker.SetActive(true);
		WWWForm form = new WWWForm();
		lastVoteCleared = true;
		// A clear request carries no reason, and the stored reason is emptied.
		form.AddField(" action", "removereport");
		form.AddField("moderatorid", UserManager.master.identifier);
		form.AddField("id", mod.id);
		form.AddField("reportid", currentVoteType);
		CoroutineHandler.DataConnection(form, "http://game-server.example/tools/mod_tools_v1.php", VoteNow_Complete);
		switch(currentVoteType) {
		case 0:
			mod.vote0 = false;
			mod.voteDescription0 = string.Empty;
			break;
		case 1:
			mod.vote1 = false;
			mod.voteDescription1 = string.Empty;
			break;
		case 2:
			mod.vote2 = false;
			mod.voteDescription2 = string.Empty;
			break;
		case 3:
			mod.vote3 = false;
			mod.voteDescription3 = string.Empty;
			break;
		}
		UpdateButtonVisuals();
	}

	public void VoteNow_Complete(string data, bool success) {
		Debug.Log("result : " + data);
		frontBlocker.SetActive(false);
		// On success, the vote sub-panel closes; on failure, only the flag for the current type is
		// restored.
		if(success) {
			CloseVote();
		} else {
			switch(currentVoteType) {
			case 0: mod.vote0 = lastVoteCleared; break;
			case 1: mod.vote1 = lastVoteCleared; break;
			case 2: mod.vote2 = lastVoteCleared; break;
			case 3: mod.vote3 = lastVoteCleared; break;
			case 10: mod.voteOK = lastVoteCleared; break;
			}
			UpdateButtonVisuals();
		}
	}

	public void OnClose() {
		// Saves the moderation list before leaving, so the optimistic vote flags persist.
		AdventureManager.inst.adventureTools.Save_Moderation();
		Toggle(false);
	}

	public void OnClickPriority() {
		frontBlocker.SetActive(true);
		// Disabling promote and moving focus to close prevents a repeat request while one is
		// pending.
		promoteKey.SetDisabled(true);
		_container.SetCurrentControl(closeKey);

		WWWForm form = new WWWForm();
		form.AddField ("userid", UserManager.master.identifier);
		form.AddField ("id", AdventureManager.inst.currentAdventure.id);
		CoroutineHandler.DataConnection (form, "http://game-server.example/tools/adventure_bump.php", Bump_Complete);
	}

	public void Bump_Complete(string data, bool success) {
		frontBlocker.SetActive(false);
		if(success) {
			mod.promoted = true;
			GM.inst.ShowMessage("ADVENTURE PROMOTED", 0, 2f, false);
		}
		// If the request failed, promoted stays false, so this re-enables the promote key.
		UpdateButtonVisuals();
	}
}
