/*
 * Renders an item card and, when given a second item, marks where the first is better or worse.
 * Populate switches between the filled and empty roots, then takes one of two paths. Dragon rings
 * and boosters show their timed modifiers and blank every loot-only row before returning early.
 * Other items fill rarity, power, bonus stats, requirements and modifiers. The cached item lets
 * CanEquip exempt rings and boosters; otherwise CanEquip and FlashEquipIssue defer to the
 * requirements panel that Populate filled.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIInventoryCard : MonoBehaviour 
{

	/// <summary>
	/// roots[0] holds the filled card; the optional roots[1] holds the empty state.
	/// </summary>
	public GameObject[] roots;
	
	public UILabel nameLabel;
	public UILabel rarityLabel;
	public UILabel levelLabel;
	public UILabel valueLabel;
	
	public UILabel powerLabel;
	public UILabel powerNameLabel;
	
	public GameObject lootHeader;
	public GameObject ringHeader;

	public UILabel ringValueLabel;
	public UILabel ringTimerLabel;

	public UIWidget cardBack;

	public GameObject cardClassesGO;

	public GameObject[] classFighter;
	public GameObject[] classFirelord;
	public GameObject[] classIcewizard;
	public GameObject[] classRogue;

	/// <summary>
	/// Card back widths with and without the class badge row; the row is shown only for items with
	/// a damage range.
	/// </summary>
	public int cardBackSizeOpen = 659;
	public int cardBackSizeClosed = 612;

	public UIInventoryAttribute[] attributes;

	public UISprite miniIcon;

	public GameObject[] rarityComparision;
    public UISprite[] itemHandedness;

	public UIInventoryModifier[] modifiers;
	public UIInventoryModifier[] ringModifiers;

	public GameObject altEmptyDescriptionRoot;

	public UIInventoryRequirements requirements;

	/// <summary>
	/// Kept from the last Populate so CanEquip can tell ring and booster items apart.
	/// </summary>
	private Item cachedItem;
	private List<GameObject> spawnedPrefabs = new List<GameObject>();

	public void Populate(Item item, Item compare = null, Character character = null)
	{
		cachedItem = item;

		NGUITools.SetActive(roots[0], item != null);
		if (roots.Length > 1)
		{
			NGUITools.SetActive(roots[1], item == null);
		}

		if (item != null)
		{
			SetClassBadges(item);

			// Rings and boosters skip level, rarity colours, stats and requirements, so every
			// loot-only widget is cleared here before the early return.
			if (item.itemType == ItemType.DragonRing || item.itemType == ItemType.Booster)
			{
				lootHeader.SetActive(false);
				nameLabel.text = item.itemName.ToUpper();

				ringValueLabel.text = item.itemValue.ToString();

			if (item.itemType == ItemType.DragonRing)
			{
				rarityLabel.text = "DRAGON FORGED";
				// An active ring gets a full red icon; an inactive one gets a dimmed,
				// half-transparent red icon.
				if(item.GetTimedItem().itemActive)
				{
				
					rarityLabel.color = miniIcon.color = Color.red;
					
				}else{

					rarityLabel.color = Color.red;
					miniIcon.color = new Color(0.8f,0.0f,0.0f,0.5f);
				}

			}else{

				rarityLabel.text = "BOOSTER";
				rarityLabel.color = miniIcon.color = Color.yellow;
			}

				ringHeader.SetActive(true);

				if(cardClassesGO != null)
				{
					NGUITools.SetActive(cardClassesGO, false);
					cardBack.width = cardBackSizeClosed;
				}


				TimedItem ringItem = item.GetTimedItem();

				// Reading the class modifiers needs a non-null character whenever the item has
				// timed data.
				if (ringItem != null)
				{
					ringModifiers[0].Populate(ringItem.GetPositiveModifier(character.charClass), 0, 0, true);
					ringModifiers[1].Populate(ringItem.GetNegativeModifier(character.charClass), 0, 0, true);

					ringTimerLabel.text = ringItem.formattedTime;
				}

				modifiers[0].Populate(string.Empty, 0, 0, true);
				modifiers[1].Populate(string.Empty, 0, 0, true);
				modifiers[2].Populate(string.Empty, 0, 0, true);

				for (int i = 0; i < attributes.Length; i++)
				{
					attributes[i].Populate(0, 0, 0, true);
				}

				if (requirements != null && requirements.gameObject.activeSelf)
				{
					requirements.gameObject.SetActive(false);
				}

				if (rarityComparision.Length > 0)
				{
					rarityComparision[0].SetActive(false);
					rarityComparision[1].SetActive(false);
				}
			
				if(itemHandedness.Length>0)
				{
					NGUITools.SetActive(itemHandedness[0].cachedGameObject, false);
					NGUITools.SetActive(itemHandedness[1].cachedGameObject, false);
				}

				miniIcon.spriteName = item.itemSpriteName64;
				return;
			}

			ringHeader.SetActive(false);
			
			nameLabel.text = item.itemName.ToUpper();
						
			rarityLabel.text = item.itemRarity.ToString().ToUpper();	
		
			levelLabel.text = item.itemLevel.ToString();

			valueLabel.text = item.itemValue.ToString();

			// The rarity enum value indexes both colour tables, so each table needs an entry for
			// every rarity.
			int r = (int)item.itemRarity;
			
			miniIcon.color = ItemProgressManager.inst.itemRarityColors[r];

			rarityLabel.color = ItemProgressManager.inst.itemRarityTextColors[r];
			
			lootHeader.SetActive(true);

			Vector2 power = item.GetDamageRange();

			// A non-zero upper damage bound shows the damage range, handedness and class badges.
			// Otherwise protection is shown instead, as a one-decimal value for shields and as the
			// raw value for other items.
			if (power.y != 0)
			{
				powerLabel.text = string.Format("{0}-{1}", power.x, power.y);
				powerNameLabel.text = "DAMAGE";

				if(itemHandedness.Length>0)
				{
					itemHandedness[0].color = miniIcon.color;
					itemHandedness[1].color = miniIcon.color;
					
					NGUITools.SetActive(itemHandedness[0].cachedGameObject, !item.isTwoHanded);
					NGUITools.SetActive(itemHandedness[1].cachedGameObject, item.isTwoHanded);
				}


				if(cardClassesGO!=null)
				{
					NGUITools.SetActive(cardClassesGO, true);
					cardBack.width = cardBackSizeOpen;
				}

			}
			else
			{
			
				if(itemHandedness.Length>0)
				{
					NGUITools.SetActive(itemHandedness[0].cachedGameObject, false);
					NGUITools.SetActive(itemHandedness[1].cachedGameObject, false);
				}

				if(cardClassesGO!=null)
				{
					NGUITools.SetActive(cardClassesGO, false);
					cardBack.width = cardBackSizeClosed;
				}

				if (item.itemType == ItemType.Shield)
				{
					powerLabel.text = string.Format("{0:0.0}", item.GetShieldActiveProtection());
					powerNameLabel.text = "PROTECT";
				}
				else
				{
					powerLabel.text = string.Format("{0}", item.itemProtection);
					powerNameLabel.text = "PROTECT";
				}
			}

			if (compare != null)
			{
				// Arrow 0 shows when this item's rarity is lower than the compared item's, arrow 1
				// when it is higher, and neither when they are equal.
				if (rarityComparision.Length == 2)
				{
					int z = (int)item.itemRarity;
					int y = (int)compare.itemRarity;

					rarityComparision[0].SetActive(z < y);
					rarityComparision[1].SetActive(z > y);
				}
			}

			// Counts the visible rows so non-zero stats stack 27 units apart with no gaps: with
			// bonuses only in stats 1 and 3, they land at 0 and -27.
			int totalAttributes = 0;

			if (compare == null)
			{
				for (int i = 0; i < attributes.Length; i++)
				{
					// Attribute slot i maps to StatType i, so the attributes array follows the
					// enum order.
					int v = item.itemBonusStats.Get((StatType)i);
					if(v != 0)
					{
						attributes[i].Populate(v, (totalAttributes++) * -27 , 0, true);
					}
					else
					{
						attributes[i].Populate(0, (totalAttributes) * -27 , 0, true);
					}
				}
			}
			else
			{
				for (int i = 0; i < attributes.Length; i++)
				{
					int v = item.itemBonusStats.Get((StatType)i);
					int w = compare.itemBonusStats.Get((StatType)i);

					// c is 1 when this item's stat is higher, -1 when lower and 0 when equal; it
					// is only passed on when both items have the stat.
					int c = CheckVal(v, w);

					if (v != 0 && w != 0)
					{
						attributes[i].Populate(v, (totalAttributes++) * -27 , c, false);
					}
					else if (v != 0)
					{
						attributes[i].Populate(v, (totalAttributes++) * -27 , 0, false);
					}
					else
					{
						attributes[i].Populate(0, (totalAttributes) * -27 , 0, false);
					}
				}
			}

			if (requirements != null)
			{
				if (!requirements.gameObject.activeSelf)
				{
					requirements.gameObject.SetActive(true);
				}
			

				bool levelIssue = false;
				bool statIssue = false;

				bool playerStatTyeIssue = false;

				// The out flags mark which rows turn red; only the level and stat flags are used
				// below.
				bool canEquip = character.CanEquip(item, out levelIssue, out statIssue, out playerStatTyeIssue);

				requirements.canEquip = canEquip;

				requirements.Populate(0, "LVL", item.minimumLevel, levelIssue);
				requirements.Populate(1, Character.StatShortenedString(item.requiredStatType), item.requiredStat, statIssue);
				// An empty heading hides rows 2 and 3.
				requirements.Populate(2, string.Empty, 0, false);
				requirements.Populate(3, string.Empty, 0, false);
				
				requirements.SetRequiremetsBackgroundState(!canEquip);
			}
			
			// Next free modifier row; rows from r2 onward are cleared after the loop.
			int r2 = 0;

			if (modifiers.Length > 0)
			{
				if (compare == null)
				{
					if (item.modifiers != null)
					{
						for (int i = 0; i < item.modifiers.Count; i++)
						{
							if (item.modifiers[i] != null && modifiers[r2] != null)
							{
								// A modifier line is greyed when it does not apply to the
								// character's class, and its class badges come from rClass.
								modifiers[r2++].Populate(item.modifiers[i].GetDescription(character.charClass), 0, item.modifiers[i].rClass, item.modifiers[i].ClassContains(character.charClass));
							}
						}
					}
				}
				else
				{
					if (item.modifiers != null)
					{
						for (int i = 0; i < item.modifiers.Count; i++)
						{
							if (item.modifiers[i] == null) continue;
							// Compared modifiers carry a plus or minus marker from
							// CompareAModifierAgainst.
							int c = item.CompareAModifierAgainst(item.modifiers[i].type, compare);

							modifiers[r2++].Populate(item.modifiers[i].GetDescription(character.charClass), c, item.modifiers[i].rClass, item.modifiers[i].ClassContains(character.charClass));
						}
					}
				}
			}
			
			// Clears rows left over from a previous item that had more modifiers.
			for (int i = r2; i < modifiers.Length; i++)
			{
				modifiers[i].Populate(null, 0, 0, true);
			}

			ringModifiers[0].Populate(string.Empty, 0, 0, true);
			ringModifiers[1].Populate(string.Empty, 0, 0, true);

			miniIcon.spriteName = item.itemSpriteName64;
		}
	}

	/// <summary>
	/// Each class has two badges: index 0 is shown when that class cannot use the item, and index 1
	/// when it can.
	/// </summary>
	void SetClassBadges(Item i)
	{
		if (classFighter.Length==0)
		{
			Debug.LogError("******* missinv class specific inventory item hookups!");
			Debug.LogError("******* missinv class specific inventory item hookups!");
			Debug.LogError("******* missinv class specific inventory item hookups!");
			return;
		}

		NGUITools.SetActive(classFighter[0], !i.ValidClassArray[(int)PlayerClass.Fighter]);
		NGUITools.SetActive(classFighter[1], i.ValidClassArray[(int)PlayerClass.Fighter]);

		NGUITools.SetActive(classFirelord[0], !i.ValidClassArray[(int)PlayerClass.Firelord]);
		NGUITools.SetActive(classFirelord[1], i.ValidClassArray[(int)PlayerClass.Firelord]);

		NGUITools.SetActive(classIcewizard[0], !i.ValidClassArray[(int)PlayerClass.Icewizard]);
		NGUITools.SetActive(classIcewizard[1], i.ValidClassArray[(int)PlayerClass.Icewizard]);

		NGUITools.SetActive(classRogue[0], !i.ValidClassArray[(int)PlayerClass.Rogue]);
		NGUITools.SetActive(classRogue[1], i.ValidClassArray[(int)PlayerClass.Rogue]);
	}

	public int CheckVal(int a, int b)
	{
		if (a > b)
		{
			return 1;
		}
		else if (a < b)
		{
			return -1;
		}
		return 0;
	}

	public void PopulateEmpty()
	{
		nameLabel.text = "Nothing Equipped!";
	}

	/// <summary>
	/// Rings and boosters can always be equipped. Other items use the requirements panel's last
	/// result, or true when the card has no panel.
	/// </summary>
	public bool CanEquip()
	{
		if (cachedItem != null)
		{
			if (cachedItem.itemType == ItemType.DragonRing || cachedItem.itemType == ItemType.Booster)
			{
				return true;
			}
		}

		if (requirements != null)
		{
			return requirements.meetsRequirements;
		}

		return true;
	}

	public void FlashEquipIssue()
	{
		if (requirements != null)
		{
			requirements.FlashEquipIssue();
		}
	}
}
