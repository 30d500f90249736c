using UnityEngine;

/// <summary>
/// Error report that the player must acknowledge: it takes gamepad focus until OK is pressed and
/// then gives focus back to the container that had it.
/// </summary>
public class UIACKError : MonoBehaviour
{
	public static UIACKError inst;

	public GameObject root;
	public UILabel message;
	public UIContainer container;

	private UIContainer lastContainer;
	private int playerIndex;

	void Awake()
	{
		UIACKError.inst = this;
	}

	/// <summary>
	/// playerId 0 means the master controller.
	/// </summary>
	public void ShowError(string error, int playerId)
	{
		this.message.text = error;
		NGUITools.SetActive(this.root, true);
		this.playerIndex = (playerId == 0) ? IC.inst.masterID : playerId;
		this.lastContainer = GamepadManager.inst.GetUIContainer(this.playerIndex);
		GamepadManager.inst.SetUIContainer(this.playerIndex, this.container, false, false, true);
	}

	public void OnClickedOK()
	{
		NGUITools.SetActive(this.root, false);
		GamepadManager.inst.SetUIContainer(this.playerIndex, this.lastContainer, false, false, true);
	}
}
