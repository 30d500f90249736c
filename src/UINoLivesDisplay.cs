using UnityEngine;

/// <summary>
/// Shown in a view whose player is out of lives: names the player being spectated and shows the
/// cycle prompt for that player's input.
/// </summary>
public class UINoLivesDisplay : MonoBehaviour
{
	public static UINoLivesDisplay[] inst = new UINoLivesDisplay[2];

	public int id;
	public GameObject root;
	public UILabel spectatingLabel;
	public GameObject controllerPrompt;
	public GameObject mousePrompt;

	void Awake()
	{
		UINoLivesDisplay.inst[this.id] = this;
	}

	public void Toggle(bool state)
	{
		NGUITools.SetActive(this.root, state);
	}

	public void Populate(CharController spectating, InputMode inputMode, CharController owner)
	{
		this.spectatingLabel.text = (spectating == owner) ? "NO LIVES LEFT" : string.Format("SPECTATING {0}", spectating.rpgCharacter.name.ToUpper());
		NGUITools.SetActive(this.controllerPrompt, inputMode == InputMode.Controller);
		NGUITools.SetActive(this.mousePrompt, inputMode != InputMode.Controller);
	}
}
