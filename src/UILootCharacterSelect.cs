/*
 * Fills one character slot in a selection list. Populate shows a character's name, class and
 * level, colors the slot's key and picks its icon from CharacterClassSelect by class and gender;
 * for null it hides the slot and uses the empty colors. The delete button appears only while the
 * user has more than one character.
 */
using UnityEngine;

public class UILootCharacterSelect : MonoBehaviour 
{	
	public UIControllerKeys key;
	public GameObject root;
	public GameObject deleteButton;
	public UILabel nameLabel;
	public UILabel classLabel;
	public UILabel lvlLabel;
	public UITexture icon;
	public int id;
	
	Character cachedChar;
	
	float nextClick;

	public void Populate(Character c)
	{
		if(c == null)
		{
			// Each color array holds the base, selected and flash colors at indices 0, 1 and 2.
			key.baseColor = CharacterClassSelect.inst.colorEmpty[0];
			key.selectedColor = CharacterClassSelect.inst.colorEmpty[1];
			key.flashColor = CharacterClassSelect.inst.colorEmpty[2];
			
			if(deleteButton != null)
				deleteButton.SetActive(false);
			
			root.SetActive(false);
		}
		else
		{
			if(deleteButton != null)
			{
				// With one character or none, the delete button is hidden.
				if(UserManager.master.characters.Count > 1)
					deleteButton.SetActive(true);
				else
					deleteButton.SetActive(false);
			}
			
			root.SetActive(true);
			nameLabel.text = c.name;
			classLabel.text = c.charClass.ToString().ToUpper();
			lvlLabel.text = c.level.ToString();
			
			// A class other than these four keeps whatever colors and icon the slot last had.
			switch(c.charClass)
			{
				case Classes.Fighter:
					key.baseColor = CharacterClassSelect.inst.colorClassFighter[0];
					key.selectedColor = CharacterClassSelect.inst.colorClassFighter[1];
					key.flashColor = CharacterClassSelect.inst.colorClassFighter[2];				
					// Any gender other than MALE gets the F icon variant.
					if(c.charGender == Gender.MALE)
						icon.mainTexture = CharacterClassSelect.inst.classIconFighter;
					else
						icon.mainTexture = CharacterClassSelect.inst.classIconFighterF;
					break;
				case Classes.FireLord:
					key.baseColor = CharacterClassSelect.inst.colorClassFiremage[0];
					key.selectedColor = CharacterClassSelect.inst.colorClassFiremage[1];
					key.flashColor = CharacterClassSelect.inst.colorClassFiremage[2];
					if(c.charGender == Gender.MALE)
						icon.mainTexture = CharacterClassSelect.inst.classIconFiremage;
					else
						icon.mainTexture = CharacterClassSelect.inst.classIconFiremageF;
					break;
				case Classes.IceWizard:
					key.baseColor = CharacterClassSelect.inst.colorClassIceWizzard[0];
					key.selectedColor = CharacterClassSelect.inst.colorClassIceWizzard[1];
					key.flashColor = CharacterClassSelect.inst.colorClassIceWizzard[2];
					if(c.charGender == Gender.MALE)
						icon.mainTexture = CharacterClassSelect.inst.classIconIceWizzard;
					else
						icon.mainTexture = CharacterClassSelect.inst.classIconIceWizzardF;
					break;
				case Classes.Rogue:
					key.baseColor = CharacterClassSelect.inst.colorClassRogue[0];
					key.selectedColor = CharacterClassSelect.inst.colorClassRogue[1];
					key.flashColor = CharacterClassSelect.inst.colorClassRogue[2];
					if(c.charGender == Gender.MALE)
						icon.mainTexture = CharacterClassSelect.inst.classIconRogue;
					else
						icon.mainTexture = CharacterClassSelect.inst.classIconRogueF;
					break;
			}
		}
		
		cachedChar = c;
	}
	
	public void OnClickedCharacter()
	{
		// Clicks within half a second of the last accepted one are ignored; an accepted click only
		// pushes that window forward.
		if(nextClick < Time.time)
		{
			nextClick = Time.time + 0.5f;
		}
	}
	
	public void OnClickedDelete()
	{
	}
}
