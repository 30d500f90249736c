/*
 * Runs one slot of the character customisation UI that shows an item's icon. A static field shared
 * by all slots names the selected one, which shows its arrow and marker and has
 * UICustomiseCharacter fill the palette for the item's type, class, gender and key. With mouse
 * input, clicking the selected slot again deselects it and closes the palette. Populate must run
 * before any click, since OnClick reads item.
 */
using UnityEngine;

public class UICurrentCharacterMod : MonoBehaviour
{
	public UITexture icon;
	public CustomisationItem item;
	public GameObject arrow;
	public GameObject def;
	public UIControllerKeys key;
	public int index;

	public GameObject selected;

	/// <summary>
	/// Holds the slot last selected by a click, or null after a mouse click deselects it.
	/// </summary>
	public static UICurrentCharacterMod current = null;

	public void Populate(CustomisationItem i)
	{
		item = i;
		if(item != null && item.icon != null)
			icon.mainTexture = item.icon;
		else
		{
			Debug.Log("item? " + (item != null));
			Debug.Log("icon? " + (item.icon != null));
		}

		icon.color = new Color(1, 1, 1, 1);

		NGUITools.SetActive(def, i.isDefault);

		// A reused slot that is not selected loses any arrow or marker left from earlier.
		if(current != this)
		{
			SetArrow(false);
			SetSelected(false);
		}
	}

	public void OnClick()
	{
		if(GM.theCharacter.inputMode == InputMode.Mouse)
		{
			bool off = false;
			if(current != null)
			{
				if(current == this)
					off = true;
				current.SetArrow(false);
				current.SetSelected(false);
				current = null;
			}
			if(!off)
			{
				current = this;
				SetSelected(true);
				UICustomiseCharacter.inst.PopulatePallete(item.type, item.forclass, item.forgender, key);
				current.SetArrow(true);
			}
			else
				UICustomiseCharacter.inst.ClosePalette();
		}
		else
		{
			// Other input never deselects, so pressing the selected slot again just fills the
			// palette again.
			if(current != null && current != this)
			{
				current.SetArrow(false);
				current.SetSelected(false);
				current = null;
			}

			current = this;
			SetSelected(true);
			UICustomiseCharacter.inst.PopulatePallete(item.type, item.forclass, item.forgender, key);
			current.SetArrow(true);
		}
	}

	public void SetSelected(bool state)
	{
		if(selected != null)
			NGUITools.SetActive(selected, state);
	}

	public void SetArrow(bool state)
	{
		if(arrow != null)
			NGUITools.SetActive(arrow, state);
	}

	public void OnB()
	{
		UICustomiseCharacter.inst.ToggleOff();
	}

	public void OnHighlightStateChange(bool state)
	{
		if(state)
		{
			// With the mouse, hovering a slot while a palette is open closes it.
			if(UICustomiseCharacter.inst.paletteOpen && GM.theCharacter.inputMode == InputMode.Mouse)
			{
				SetArrow(false);
				SetSelected(false);
				UICustomiseCharacter.inst.ClosePalette();
			}
		}
	}

}
