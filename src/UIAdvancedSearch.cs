/*
 * Slides an advanced search panel and its open button in and out with Go tweens between set local
 * positions. It also mirrors the saved search order in six toggles. Opening gives gamepad focus to
 * the panel's container and marks the character as in a menu. Closing tweens the panel out, and
 * CloseMenu deactivates it when that tween completes. OnToggle_Setorder saves the index of the
 * order toggle that was just switched on into the master user's settings.
 */
using System;
using UnityEngine;

public class UIAdvancedSearch : MonoBehaviour
{
	public static UIAdvancedSearch inst = null;

	public GameObject root;

	public UIContainer container;

	public GameObject openButton;

	public GameObject openButtonIcon;

	public GameObject[] mkbRoots;

	public Vector3 buttonOpen;

	public Vector3 buttonClose;

	public Vector3 panelOpen;

	public Vector3 panelClose;

	public bool isButtonVisible;

	public UIToggle[] searchOrder;

	public UIToggle searchIncludeDev;

	public UIToggle searchIncludeUser;

	public UIToggle searchIncludeOwn;

	[HideInInspector]
	public bool open;

	private void Awake()
	{
		UIAdvancedSearch.inst = this;
		// The panel starts at its closed position.
		this.root.transform.localPosition = this.panelClose;
		if (UserManager.master != null)
		{
			// If advSearchOrder is between 0 and 5, exactly one toggle is switched on. Any other
			// value leaves all six off.
			this.searchOrder[0].value = (UserManager.master.s.advSearchOrder == 0);
			this.searchOrder[1].value = (UserManager.master.s.advSearchOrder == 1);
			this.searchOrder[2].value = (UserManager.master.s.advSearchOrder == 2);
			this.searchOrder[3].value = (UserManager.master.s.advSearchOrder == 3);
			this.searchOrder[4].value = (UserManager.master.s.advSearchOrder == 4);
			this.searchOrder[5].value = (UserManager.master.s.advSearchOrder == 5);
		}
	}

	public void Toggle()
	{
		this.Toggle(!this.open);
	}

	public void Toggle(bool state)
	{
		this.open = state;
		if (GM.theCharacter.controller != null)
		{
			GM.theCharacter.controller.inMenu = state;
		}
		if (state)
		{
			// An open context menu is closed before the panel takes focus.
			if (MenuManager.inst.showingContextMenu)
			{
				MapManager.inst.mapInfo.ContextmenuClose();
			}
			GamepadManager.inst.SetUIContainer(this.container, false);
			// Any running tween on the panel is stopped before the opening tween starts.
			Go.killAllTweensWithTarget(this.root.transform);
			this.root.SetActive(true);
			Go.to(this.root.transform, 0.5f, new GoTweenConfig().localPosition(this.panelOpen, false).setEaseType(GoEaseType.QuadOut));
		}
		else
		{
			Go.to(this.root.transform, 0.5f, new GoTweenConfig().localPosition(this.panelClose, false).setEaseType(GoEaseType.QuadIn).onComplete(new Action<AbstractGoTween>(this.CloseMenu)));
			MenuManager.inst.UpdateControllerHelp(true);
		}
	}

	public void ShowButton(bool state)
	{
		if (this.openButton == null)
		{
			return;
		}
		// Stops any tween already moving the button before starting a new one.
		Go.killAllTweensWithTarget(this.openButton.transform);
		if (state)
		{
			Go.to(this.openButton.transform, 0.5f, new GoTweenConfig().localPosition(this.buttonOpen, false).setEaseType(GoEaseType.QuadOut));
			if (GM.theCharacter != null && this.openButtonIcon)
			{
				// The button's icon is shown only when the character uses a controller.
				NGUITools.SetActive(this.openButtonIcon, GM.theCharacter.inputMode == InputMode.Controller);
			}
		}
		else
		{
			Go.to(this.openButton.transform, 0.5f, new GoTweenConfig().localPosition(this.buttonClose, false).setEaseType(GoEaseType.QuadIn));
		}
		this.isButtonVisible = state;
	}

	public void CloseMenu(AbstractGoTween tween)
	{
		this.root.SetActive(false);
	}

	public void OnLostContainerFocus()
	{
		this.Toggle(false);
		// Losing gamepad focus closes the panel and brings the open button back.
		this.ShowButton(true);
	}

	public void OnToggle_IncludeUser()
	{
	}

	public void OnToggle_IncludeOwn()
	{
	}

	public void OnToggle_Setorder()
	{
		// UIToggle.current is the toggle whose change fired this callback. A toggle switching off
		// matches no branch, so only the newly selected toggle updates the setting.
		if (UIToggle.current == this.searchOrder[0] && UIToggle.current.value)
		{
			UserManager.master.s.advSearchOrder = 0;
		}
		else if (UIToggle.current == this.searchOrder[1] && UIToggle.current.value)
		{
			UserManager.master.s.advSearchOrder = 1;
		}
		else if (UIToggle.current == this.searchOrder[2] && UIToggle.current.value)
		{
			UserManager.master.s.advSearchOrder = 2;
		}
		else if (UIToggle.current == this.searchOrder[3] && UIToggle.current.value)
		{
			UserManager.master.s.advSearchOrder = 3;
		}
		else if (UIToggle.current == this.searchOrder[4] && UIToggle.current.value)
		{
			UserManager.master.s.advSearchOrder = 4;
		}
		else if (UIToggle.current == this.searchOrder[5] && UIToggle.current.value)
		{
			UserManager.master.s.advSearchOrder = 5;
		}
	}

	public void OnButton_ManagerFavourites()
	{
		UIEditorErrorPanel.inst.AddError("COMING SOON!");
	}

	public void OnButton_Search()
	{
		UIEditorErrorPanel.inst.AddError("COMING SOON!");
	}
}
