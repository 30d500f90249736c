/*
 * Shows one character's achievement list and fades it in and out. Toggle(state, cID) records which
 * character owns the panel, puts that player into menu state and blocks the gamepad back action.
 * On open it rebuilds one widget per sorted achievement from the master user's records. On close
 * it fades out, and a coroutine hides the root half a second later. Close buttons, the B handler
 * and the controller script all close the panel by calling Toggle(false).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAchievementPanel : MonoBehaviour
{
	/// <summary>
	/// Set in Awake so that other scripts, such as the achievement panel controller, can reach this
	/// panel.
	/// </summary>
	public static UIAchievementPanel inst = null;

	public User currentUser;

	public GameObject _root;

	public Transform achievementParent;

	public UIGrid grid;

	public UIScrollView scrollView;

	public UIPanel _panel;

	public UIAchievementWidget widgetPrefab;

	public UILabel completeLabel;

	public GameObject closeButton;

	public GameObject mouseBlocker;

	private InputHelpData helpData;

	private List<UIAchievementWidget> spawnedWidgets = new List<UIAchievementWidget>();

	/// <summary>
	/// Index into GM.theCharacters of the character that opened the panel. It is kept after
	/// closing, so the parameterless Toggle reopens the panel for the same character.
	/// </summary>
	public int cachedCID;

	private void Awake()
	{
		UIAchievementPanel.inst = this;
		this.helpData = new InputHelpData();
		this.helpData.AddGamepadEntry(GamePadInput.LEFTSTICK, "SCROLL");
		this.helpData.AddGamepadEntry(GamePadInput.B, "BACK");
		this._panel.alpha = 0f;
	}

	public void Toggle()
	{
		// Opens or closes depending on whether the root is active, and reuses the last character
		// index.
		this.Toggle(!this._root.activeSelf, this.cachedCID);
	}

	public void Toggle(bool state, int cID = 0)
	{
		if (state)
		{
			// The character index is only taken on open. On close the cID argument is ignored and
			// the stored index is used, so the same player's menu state and display are released.
			this.cachedCID = cID;
			this._panel.alpha = 0f;
			this.currentUser = UserManager.master;
		}
		GM.inst.SetPlayersMenuState(this.cachedCID, state);
		GamepadManager.inst.blockBack = state;
		if (state)
		{
			this.Populate();
			this._root.SetActive(true);
			TweenAlpha.Begin(this._panel.cachedGameObject, 0.6f, 1f);
			if (GM.theCharacters[this.cachedCID].inputMode == InputMode.Controller)
			{
				UIControllerDisplay.displays[this.cachedCID].UpdateDisplay(this.helpData, 0f, true);
			}
			// The mouse blocker is active only when the character at index 1 owns the panel.
			this.mouseBlocker.SetActive(this.cachedCID == 1);
		}
		else
		{
			TweenAlpha.Begin(this._panel.cachedGameObject, 0.4f, 0f);
			UIControllerDisplay.displays[this.cachedCID].HideDisplay();
			this.mouseBlocker.SetActive(false);
			// The 0.4 second fade-out finishes before CloseTimer deactivates the root after its
			// 0.5 second wait.
			base.StartCoroutine(this.CloseTimer());
		}
	}

	private IEnumerator CloseTimer()
	{
		yield return new WaitForSeconds(0.5f);
		this._root.SetActive(false);
		UIItemDisplay.inst(this.cachedCID).RePosition(0f);
		yield break;
	}

	private void Populate()
	{
		NGUITools.SetActive(this.closeButton, GM.theCharacters[this.cachedCID].inputMode != InputMode.Controller);
		for (int i = 0; i < this.spawnedWidgets.Count; i++)
		{
			if (this.spawnedWidgets[i] != null)
			{
				UnityEngine.Object.Destroy(this.spawnedWidgets[i].gameObject);
			}
		}
		// Old widgets are destroyed before new ones are spawned. Null entries are skipped in case
		// a widget was already destroyed.
		this.spawnedWidgets.Clear();
		this.grid.Reposition();
		this.grid.repositionNow = true;
		this.scrollView.ResetPosition();
		for (int j = 0; j < AchievementManager.achievementsSorted.Count; j++)
		{
			Achievement achievement = this.currentUser.achievements[AchievementManager.achievementsSorted[j]];
			GameObject widgetObject = NGUITools.AddChild(this.achievementParent.gameObject, this.widgetPrefab.gameObject);
			UIAchievementWidget widget = widgetObject.GetComponent<UIAchievementWidget>();
			if (widget != null)
			{
				this.spawnedWidgets.Add(widget);
				NGUITools.SetActive(widget.gameObject, true);
				widget.Populate(achievement, GM.theCharacters[this.cachedCID]);
			}
		}
		this.grid.Reposition();
		this.grid.repositionNow = true;
		this.scrollView.ResetPosition();
		this.scrollView.verticalScrollBar.value = 0f;
		// Builds a counter such as "UNLOCKED 3/20" from the master user's totals.
		this.completeLabel.text = string.Format("UNLOCKED {0}/{1}", UserManager.master.CountAllAchievements(), UserManager.master.achievements.Count);
		base.StartCoroutine(this.DelayReposition());
	}

	private IEnumerator DelayReposition()
	{
		// Waits one frame and then runs the layout again, after the spawned widgets have existed
		// for a frame.
		yield return null;
		this.grid.Reposition();
		this.grid.repositionNow = true;
		this.scrollView.ResetPosition();
		yield break;
	}

	public void OnClickedClose()
	{
		UnityEngine.Debug.LogError("Clicked CLosed");
		this.Toggle(false, this.cachedCID);
	}

	public void OnB()
	{
		UnityEngine.Debug.LogError("OnB");
		this.Toggle(false, this.cachedCID);
	}
}
