/*
 * Displays one character ability in a loadout slot, or an empty unlocked slot, or a slot locked
 * until a given level, and forwards clicks, back input and hover to the UILoadout singleton.
 * Populate sets the first display by comparing the required level with the selected character's
 * level. UpdateSlot assigns an ability, swapping it with whichever slot held it before. SetFocus
 * and ResetFocus toggle the cover and the static current pointer that OnClick uses to toggle
 * selection.
 */
using UnityEngine;

public class UILoadout_Slots : MonoBehaviour
{
	public int slotID;

	public UIControllerKeys key;
	public UISprite _icon;
	public UISprite backFill;
	public Color colorAdded;
	public Color colorSelected;
	public Color colorMystery;
	public Color colorMysterySelected;

	public GameObject unlockRoot;
	public UILabel unlockLabel;
	public UILabel slotLabel;
	public GameObject cover;

	public CharacterAbility ability;
	public AbilityType type;

    /// <summary>
    /// Shared by all slots; holds the slot that last took focus, so clicking that slot again clears
    /// the selection.
    /// </summary>
    public static UILoadout_Slots current = null;

	public void Populate(CharacterAbility ab, int requiredLevel, int slot)
	{
		ability = ab;
		slotLabel.text = (slot + 1).ToString();

		if (ab != null)
		{
			type = ab.abilityType;
			_icon.spriteName = ab.uiSpriteName;
			_icon.cachedGameObject.SetActive(true);
			key.baseColor = colorAdded;
			key.selectedColor = colorSelected;
			key.SetDisabled(false);
			unlockRoot.SetActive(false);
		}
		else if (requiredLevel <= UILoadout.inst.selectedCharacter.level)
		{
			// For example, a required level of 5 with a character at level 5 gives an empty but
			// usable slot; a character at level 4 falls to the locked branch.
			type = AbilityType.Unlocked;
			_icon.spriteName = string.Empty;
			_icon.cachedGameObject.SetActive(false);
			key.baseColor = colorAdded;
			key.selectedColor = colorSelected;
			key.SetDisabled(false);
			unlockRoot.SetActive(false);
		}
		else
		{
			type = AbilityType.None;
			unlockLabel.text = string.Format("LEVEL {0}", requiredLevel);
			unlockRoot.SetActive(true);
			_icon.cachedGameObject.SetActive(false);
			key.baseColor = colorMystery;
			key.selectedColor = colorMysterySelected;
			key.SetDisabled(true);
		}

		cover.SetActive(false);
	}

	public void UpdateSlot(CharacterAbility ab, bool recursive = true)
	{
		if (recursive && ab != null)
		{
			UILoadout.inst.UequipAttackAbility(ability); // deequip (EXCLUDING THIS ONE).
			
			// find slot with ab and swap.
			var other = UILoadout.inst.GetSlotWithAbility(ab);
			if (other != null)
			{
				UILoadout.inst.AnimateIconB(_icon.spriteName, _icon.worldCenter, other);
				// The other slot gets this slot's previous ability with recursive false, so the
				// swap does not bounce back here.
				other.UpdateSlot(ability, false);
			}
		}

		if (ab != null)
		{
			UILoadout.inst.SetCharacterAbilityInSlot(slotID, ab.abilityType);
			ability = ab;
			_icon.spriteName = ab.uiSpriteName;
			_icon.cachedGameObject.SetActive(true);
			type = ab.abilityType;
		}
		else
		{
			UILoadout.inst.SetCharacterAbilityInSlot(slotID, AbilityType.None);
			ability = null;
			_icon.spriteName = string.Empty;
			type = AbilityType.Unlocked;
		}

		unlockRoot.SetActive(false);
		// Selection is cleared after every assignment, whether an ability was set or removed.
		UILoadout.inst.SetThisSlot(null);
	}

	public void OnClick()
	{
        if (current != this)
        {
            UILoadout.inst.SetThisSlot(this);
        }
        else
        {
            UILoadout.inst.SetThisSlot(null);
        }
	}

	public void OnB()
	{
		UILoadout.inst.OnLostContainerFocus();
	}

	public void OnHighlightStateChange(bool hover)
	{
		if (ability != null) UILoadout.inst.SetDetails(this.ability, true);
	}

	public void SetFocus(bool state)
	{
		key.SetDisabled(!state);
		cover.SetActive(!state);
        if (state) current = this;
	}
    public void ResetFocus()
    {
        cover.SetActive(false);
        current = null;
        // Only locked slots, with no ability and type None, stay disabled after losing focus.
        key.SetDisabled(ability == null && type == AbilityType.None);
    }
}
