using UnityEngine;

/// <summary>
/// One player's in-game pause menu; the id picks its slot in the static inst array, one per
/// view.
/// </summary>
public class UIPauseMenu : MonoBehaviour
{
	public static UIPauseMenu[] inst = new UIPauseMenu[2];

	public int id;
	public GameObject root;
	public UIContainer container;
	public UIControllerKeys openModeratorButton;

	public CharController cachedCharacter;

	// Set while a panel opened from this menu (report, moderation) has it hidden; resuming waits
	// until that panel hands the menu back.
	public bool usingQuit;

	void Awake()
	{
		UIPauseMenu.inst[this.id] = this;
	}

	public void Toggle(bool state, CharController c)
	{
		this.cachedCharacter = c;
		NGUITools.SetActive(this.root, state);
		if (state)
		{
			GamepadManager.inst.SetUIContainer(c.rpgCharacter.controllerID, this.container, false, false, true);
		}
	}

	public void OnClickedResume()
	{
		if (this.usingQuit || this.cachedCharacter == null)
		{
			return;
		}
		this.CloseTeleport();
		this.Toggle(false, this.cachedCharacter);
		GamepadManager.inst.SetUIContainer(this.cachedCharacter.rpgCharacter.controllerID, null, false, false, true);
		this.cachedCharacter.isPaused = false;
		// Stops the press that resumed from pausing again straight away.
		this.cachedCharacter.nextMenuTransition = Time.time + 0.5f;
		LevelManager.inst.TogglePause(false, false);
	}

	/// <summary>
	/// Back closes the teleport panel when it is open, otherwise it resumes.
	/// </summary>
	public void OnB()
	{
		if (UITeleportPlayerManager.inst != null && UITeleportPlayerManager.inst.isOpen)
		{
			this.CloseTeleport();
		}
		else
		{
			this.OnClickedResume();
		}
	}

	public void OnClickedTeleport()
	{
		UITeleportPlayerManager.inst.Toggle(true, this.cachedCharacter);
	}

	public void CloseTeleport()
	{
		if (UITeleportPlayerManager.inst != null && UITeleportPlayerManager.inst.isOpen)
		{
			UITeleportPlayerManager.inst.Toggle(false, this.cachedCharacter);
			GamepadManager.inst.SetUIContainer(this.cachedCharacter.rpgCharacter.controllerID, this.container, false, false, true);
		}
	}

	public void OnClickedModerator()
	{
		this.usingQuit = true;
		NGUITools.SetActive(this.root, false);
		UIModeratorPanel.inst.pauseMenu = this;
		UIModeratorPanel.inst.Toggle(true);
	}

	public void OnClickedReport()
	{
		this.usingQuit = true;
		NGUITools.SetActive(this.root, false);
		UIReportAdventure.inst.pauseMenu = this;
		UIReportAdventure.inst.Show(true);
	}
}
