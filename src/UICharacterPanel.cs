using UnityEngine;

/// <summary>
/// One player's in-game character and inventory panel. The id picks its slot in the static
/// characterPanels array.
/// </summary>
public class UICharacterPanel : MonoBehaviour
{
	public static UICharacterPanel[] characterPanels = new UICharacterPanel[2];

	public int id;
	public GameObject root;
	public UIContainer categoryContainer;
	public UIContainer container;
	public UIInventoryIcon[] inventoryIcons;

	public CharController owner;
	public bool isVisible;

	void Awake()
	{
		UICharacterPanel.characterPanels[this.id] = this;
	}

	/// <summary>
	/// Shows or hides the whole panel of a player slot; ids without a panel are ignored.
	/// </summary>
	public static void SetVisibility(int id, bool state)
	{
		if (id >= 0 && id < UICharacterPanel.characterPanels.Length && UICharacterPanel.characterPanels[id] != null)
		{
			NGUITools.SetActive(UICharacterPanel.characterPanels[id].gameObject, state);
		}
	}

	public void RegisterCharacter(CharController c)
	{
		this.owner = c;
	}

	/// <summary>
	/// Opening gives the owner's controller focus on the categories; closing takes focus away if
	/// the panel still holds it.
	/// </summary>
	public void TogglePanel(bool state)
	{
		this.isVisible = state;
		NGUITools.SetActive(this.root, state);
		if (this.owner == null)
		{
			return;
		}
		if (state)
		{
			GamepadManager.inst.SetUIContainer(this.owner.rpgCharacter.controllerID, this.categoryContainer, false, false, true);
		}
		else if (this.categoryContainer.hasFocus || this.container.hasFocus)
		{
			GamepadManager.inst.SetUIContainer(this.owner.rpgCharacter.controllerID, null, false, false, true);
		}
	}

	/// <summary>
	/// Back on the panel closes it and hands the owner back to play.
	/// </summary>
	public void OnB()
	{
		if (!this.isVisible || this.owner == null)
		{
			return;
		}
		this.TogglePanel(false);
		this.owner.inMenu = false;
		this.owner.OnCloseCharacterPanel();
		this.owner.SetInventoryRotation(false);
	}
}
