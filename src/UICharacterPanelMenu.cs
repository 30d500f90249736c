using UnityEngine;

/// <summary>
/// A player's character panel in the menu world. The id picks its slot in the static
/// characterPanelsMenu array.
/// </summary>
public class UICharacterPanelMenu : MonoBehaviour
{
	public static UICharacterPanelMenu[] characterPanelsMenu = new UICharacterPanelMenu[2];

	public int id;
	public GameObject root;

	void Awake()
	{
		UICharacterPanelMenu.characterPanelsMenu[this.id] = this;
	}

	public void TogglePanel(bool state)
	{
		NGUITools.SetActive(this.root, state);
	}
}
