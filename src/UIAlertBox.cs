/*
 * A modal message box with an OK button and an optional cancel button. It takes gamepad focus for
 * one player and reports the choice through a callback. Populate and PopulatePS4 save the current
 * container and the back-block flag, fill the labels, and push the box's container for that
 * player. ReturnChoice runs the callback and hides the box. If requested, it then restores the
 * earlier container in the menu or goes back in game, and restores the saved flag.
 * OnLevelWasLoaded does the same restore, without calling the callback, if a scene loads while the
 * box is open.
 */
using System;
using UnityEngine;

public class UIAlertBox : MonoBehaviour
{
	public static UIAlertBox inst;

	public GameObject root;

	public UIContainer container;

	/// <summary>
	/// The container that had focus before the box opened. It is restored on close.
	/// </summary>
	private UIContainer currentContainer;

	/// <summary>
	/// The value of GamepadManager.inst.blockBack when the box opened, so it can be restored on
	/// close.
	/// </summary>
	private bool blockBack;

	public UILabel heading;

	public UILabel message;

	public UILabel buttonCancelLabel;

	public UILabel buttonOKLabel;

	public UIControllerKeys buttonCancel;

	public UIControllerKeys buttonConfirm;

	public bool open;

	private bool setContainers;

	public Action<bool> theCallback;

	public string cachedString = string.Empty;

	public int cachedInt = -1;

	public float cachedFloat = -1f;

	/// <summary>
	/// A controller index passed to GamepadManager, which is not necessarily the player slot.
	/// </summary>
	private int playerIndex;

	private Vector3 buttenCancelPos = new Vector3(-100f, -85f, 0f);

	private Vector3 buttenOklPos = new Vector3(100f, -85f, 0f);

	private void Awake()
	{
		UIAlertBox.inst = this;
	}

	private void OnLevelWasLoaded(int level)
	{
		if (this.open)
		{
			UnityEngine.Debug.LogError("BOOOOOM!");
			this.open = false;
			this.root.SetActive(false);
			if (this.setContainers)
			{
				if (GM.inst.state == GameState.Menu)
				{
					GamepadManager.inst.SetUIContainer(IC.inst.masterID, this.currentContainer, false, false, true);
				}
				else
				{
					GamepadManager.inst.ProcessBack(IC.inst.masterID, false);
				}
				GamepadManager.inst.blockBack = this.blockBack;
			}
		}
	}

	public void Populate(string m, string cancel = null, string ok = "OK", Action<bool> callback = null, string title = "IMPORTANT!", bool setContainersOnEnd = true, int playerId = 0)
	{
		// Player 0 uses the shared container. Any other player marks the container as multiplayer
		// and sets its id to that player.
		this.container.mpContainer = (playerId != 0);
		if (this.container.mpContainer)
		{
			this.container.id = playerId;
		}
		this.playerIndex = playerId;
		// In split screen, a player slot is mapped to its character's controllerID. For example,
		// slot 1 with controllerID 3 gives playerIndex 3.
		if (CameraManager.inst != null && CameraManager.inst.isSplitscreen && GM.theCharacters.Count > playerId && GM.theCharacters[playerId] != null)
		{
			this.playerIndex = GM.theCharacters[playerId].controllerID;
		}
		// Player 0 always uses the master controller, which overrides the split-screen mapping.
		if (playerId == 0)
		{
			this.playerIndex = IC.inst.masterID;
		}
		this.open = true;
		// Saved before being forced to true, so closing can restore the original value.
		this.blockBack = GamepadManager.inst.blockBack;
		GamepadManager.inst.blockBack = true;
		this.setContainers = setContainersOnEnd;
		this.message.text = m;
		this.heading.text = title;
		// If there is no cancel text, the cancel button is hidden and OK is centred at x 0.
		// Otherwise OK moves to (100, -85).
		if (string.IsNullOrEmpty(cancel))
		{
			this.buttonCancelLabel.transform.parent.gameObject.SetActive(false);
			this.buttonOKLabel.transform.parent.localPosition = new Vector3(0f, this.buttonOKLabel.transform.parent.localPosition.y, 0f);
		}
		else
		{
			this.buttonCancelLabel.text = cancel;
			this.buttonCancelLabel.transform.parent.gameObject.SetActive(true);
			this.buttonOKLabel.transform.parent.localPosition = this.buttenOklPos;
		}
		this.buttonOKLabel.text = ok;
		this.theCallback = callback;
		this.root.SetActive(true);
		this.currentContainer = GamepadManager.inst.GetUIContainer(this.playerIndex);
		// In the menu the box sits at stack level 0. In game it goes one level above the current
		// container, or keeps its old level if there is no current container.
		if (GM.inst.state == GameState.Menu)
		{
			this.container.useStack = true;
			this.container.stackLevel = 0;
		}
		else
		{
			this.container.useStack = true;
			if (this.currentContainer != null)
			{
				this.container.stackLevel = this.currentContainer.stackLevel + 1;
			}
		}
		if (this.currentContainer != null)
		{
			GamepadManager.inst.SetUIContainer(this.playerIndex, this.container, this.currentContainer.useStack, false, true);
		}
		else
		{
			GamepadManager.inst.SetUIContainer(this.playerIndex, this.container, false, false, true);
		}
		if (this.buttonCancel != null && this.buttonConfirm != null)
		{
			// The cancel button is selected first when it is present, otherwise the confirm
			// button.
			if (string.IsNullOrEmpty(cancel))
			{
				this.container.SetCurrentControl(this.buttonConfirm);
			}
			else
			{
				this.container.SetCurrentControl(this.buttonCancel);
			}
		}
	}

	public void PopulatePS4(User u, string m, string cancel, string ok, Action<bool> callback, string title = "IMPORTANT!", bool setContainersOnEnd = true)
	{
		// The user is mapped to a slot, 0 for master and 1 for slave. Any other user keeps the
		// previous playerIndex for the multiplayer check.
		if (u == UserManager.master)
		{
			this.playerIndex = 0;
		}
		else if (u == UserManager.slave)
		{
			this.playerIndex = 1;
		}
		this.container.mpContainer = (this.playerIndex != 0);
		if (this.container.mpContainer)
		{
			this.container.id = this.playerIndex;
		}
		// After the container id is set, the slot is replaced by the user's controller ID for
		// gamepad calls.
		this.playerIndex = u.ps4User.controllerID;
		this.open = true;
		this.blockBack = GamepadManager.inst.blockBack;
		GamepadManager.inst.blockBack = true;
		this.setContainers = setContainersOnEnd;
		this.message.text = m;
		this.heading.text = title;
		if (string.IsNullOrEmpty(cancel))
		{
			this.buttonCancelLabel.transform.parent.gameObject.SetActive(false);
			this.buttonOKLabel.transform.parent.localPosition = new Vector3(0f, this.buttonOKLabel.transform.parent.localPosition.y, 0f);
		}
		else
		{
			this.buttonCancelLabel.text = cancel;
			this.buttonCancelLabel.transform.parent.gameObject.SetActive(true);
			this.buttonOKLabel.transform.parent.localPosition = this.buttenOklPos;
		}
		this.buttonOKLabel.text = ok;
		this.theCallback = callback;
		this.root.SetActive(true);
		this.currentContainer = GamepadManager.inst.GetUIContainer(this.playerIndex);
		if (GM.inst.state == GameState.Menu)
		{
			this.container.useStack = true;
			this.container.stackLevel = 0;
		}
		else
		{
			this.container.useStack = true;
			if (this.currentContainer != null)
			{
				this.container.stackLevel = this.currentContainer.stackLevel + 1;
			}
		}
		if (this.currentContainer != null)
		{
			GamepadManager.inst.SetUIContainer(this.playerIndex, this.container, this.currentContainer.useStack, false, true);
		}
		else
		{
			GamepadManager.inst.SetUIContainer(this.playerIndex, this.container, false, false, true);
		}
		if (this.buttonCancel != null && this.buttonConfirm != null)
		{
			if (string.IsNullOrEmpty(cancel))
			{
				this.container.SetCurrentControl(this.buttonConfirm);
			}
			else
			{
				this.container.SetCurrentControl(this.buttonCancel);
			}
		}
	}

	public void ReturnChoice(bool choice)
	{
		this.open = false;
		if (this.theCallback != null)
		{
			// The callback runs while the box is still visible. Hiding it and restoring focus
			// happen afterwards.
			this.theCallback(choice);
		}
		this.root.SetActive(false);
		if (this.setContainers)
		{
			if (GM.inst.state == GameState.Menu)
			{
				GamepadManager.inst.SetUIContainer(this.playerIndex, this.currentContainer, false, false, true);
			}
			else
			{
				// In game, ProcessBack leaves the box's container instead of setting the saved
				// container again.
				GamepadManager.inst.ProcessBack(this.playerIndex, false);
			}
			GamepadManager.inst.blockBack = this.blockBack;
		}
	}

	public void Close()
	{
		// Does nothing when the box is not open. Otherwise it answers false, the same as cancel.
		if (!this.open)
		{
			return;
		}
		this.ReturnChoice(false);
	}
}
