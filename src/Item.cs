/*
 * Defines the serializable base for every generated item and the static pipeline that creates,
 * names, prices, saves and spawns items. The main GetNewItem overload takes a concrete subclass
 * from GetBlankItem and rolls its slot, level, rarity, value, bonus stats, and either weapon
 * damage or protection, plus level and stat requirements. It then picks a visual, runs
 * CalculateShieldProtection for shields, then AssignModifiers, then AssignName, then sets the
 * sprite. Visual lookups read two static collections that LoadItemVisuals and BuildItemDatabase
 * fill once. The CreateWorld methods trigger that build lazily if it has not run. Saved items go
 * out as JsonFx text and come back through LoadData, which rebuilds the right subclass from
 * itemType; subclasses supply damage, shield and timed behaviour by overriding the virtual hooks.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

#region Item
public class Item {
	
	/// <summary>
	/// Replaced by AssignName during generation, or by the subclass's own GetItemName for rings and
	/// boosters.
	/// </summary>
	public string itemName = "Unnamed Item";
	public ItemType itemType;
	public Rarity itemRarity = Rarity.Common;
	/// <summary>
	/// Key into loadedItemVisuals. FindItemVisual writes it through its out parameter, and
	/// CreateWorldItemPickup returns null when the key is not in the dictionary.
	/// </summary>
	public string itemVisual = "None";
	/// <summary>
	/// Filled at the end of GetNewItem, either from the visual's override sprite or from GetSprite.
	/// LoadData repairs it for hammers and frost staves.
	/// </summary>
	public string itemSpriteName = string.Empty;
	public int itemLevel = 1;
	/// <summary>
	/// Built up in several steps in GetNewItem: base value, a ±10% jitter, a rarity adjustment,
	/// five per bonus stat point, and each modifier's value from AssignModifiers. Only the last
	/// step clamps it to MIN_ITEM_VALUE..MAX_ITEM_VALUE.
	/// </summary>
	public int itemValue;
	public EquipmentSlot equipmentSlot;
	/// <summary>
	/// Rolled for non-weapons in GetNewItem. For shields, CalculateShieldProtection later
	/// overwrites it with the truncated active protection.
	/// </summary>
	public int itemProtection;

	public bool isPriority;
	public bool isNew = true;
	public int order = -1;
	/// <summary>
	/// MIN_ITEM_VALUE and MAX_ITEM_VALUE bound itemValue only at the very end of GetNewItem; the
	/// intermediate sums may go past them.
	/// </summary>
	public const int MIN_ITEM_VALUE = 10;
	public const int MAX_ITEM_VALUE = 9999;
	public bool inventoryLocked = false;
	/// <summary>
	/// Rolled in GetNewItem from a window a few levels below itemLevel, then clamped to 1..60.
	/// </summary>
	public int minimumLevel = 1;
	/// <summary>
	/// Stays -1 for Junk and Common items, because GetNewItem only sets a required stat when the
	/// rarity is above Common.
	/// </summary>
	public int requiredStat = -1;

	/// <summary>
	/// Set true at the end of BuildItemDatabase, once itemStrings holds the shuffled visual keys.
	/// </summary>
	public static bool itemsReady = false;
	/// <summary>
	/// Overwritten by every successful GetNewItem call with the generated item's type.
	/// </summary>
	public static ItemType lastDroppedItem = ItemType.Item;

	public StatType requiredStatType;

	/// <summary>
	/// Bonus stats rolled in GetNewItem, with one CharacterStats.Set call per generated stat type.
	/// </summary>
	public CharacterStats itemBonusStats = new CharacterStats();

	public Item()
	{
		// Base items report ItemType.Item; subclasses are expected to set their own type, since
		// LoadData and GetSlot branch on it.
		itemType = ItemType.Item;
	}

	/// <summary>
	/// Derived from itemSpriteName and never saved: "hammer" becomes "hammer_64".
	/// </summary>
	[JsonIgnore]
	public string itemSpriteName64
	{
		get
		{
			return string.Format("{0}_64", itemSpriteName);
		}
	}

	/// <summary>
	/// Excluded from JSON, so a reloaded item always starts with dropped false.
	/// </summary>
	[JsonIgnore]
	public bool dropped = false;

	/// <summary>
	/// Stays null until AssignModifiers rolls at least one modifier. Every reader in this class
	/// checks for null before use.
	/// </summary>
	public List<ItemModifier> modifiers;

	/// <summary>
	/// GetNewItem casts any item whose type is listed here to Weapon. Every type added to this list
	/// must therefore map, in GetBlankItem, to a Weapon subclass, or the cast throws
	/// InvalidCastException.
	/// </summary>
	public static List<ItemType> weaponTypes = new List<ItemType>() { ItemType.Axe, ItemType.Bow, ItemType.Club, ItemType.Crossbow, ItemType.Sword, ItemType.Hammer, ItemType.Spear, ItemType.Greatsword, ItemType.FireStaff, ItemType.FrostStaff, ItemType.Daggers, ItemType.ShortSwords, ItemType.Hatchet, ItemType.Shuriken, ItemType.Crystal, ItemType.Wand};
	public static List<ItemType> luckTypes = new List<ItemType>() {ItemType.Sword, ItemType.Crossbow, ItemType.Axe, ItemType.Club, ItemType.Bow, ItemType.Shield, ItemType.Helmet, ItemType.Chest, ItemType.Shoulders, ItemType.Gloves, ItemType.Boots, ItemType.Hammer, ItemType.Spear, ItemType.Greatsword, ItemType.FireStaff, ItemType.FrostStaff};
	public static List<MagicAbility> magicTypes = new List<MagicAbility>() { MagicAbility.Electric, MagicAbility.Fire, MagicAbility.Ice};

	/// <summary>
	/// Loot pacing for RequestItemForDrop: a timed drop is refused until lootTimeDelay seconds have
	/// passed since lastLootDispensed. The timestamp only moves when a drop actually happens.
	/// </summary>
	public static float lastLootDispensed = 0f;
	public static float lootTimeDelay = 20f;
	/// <summary>
	/// lastRarity and dispensedAtRarity track a streak: the counter goes up when a drop repeats the
	/// previous rarity and resets to 0 when the rarity changes.
	/// </summary>
	public static Rarity lastRarity = Rarity.Junk;
	public static int dispensedAtRarity = 0;

	/// <summary>
	/// Every key of loadedItemVisuals, shuffled into random order by BuildItemDatabase;
	/// FindItemVisual walks this list.
	/// </summary>
	public static List<string> itemStrings = new List<string>();
	/// <summary>
	/// Maps visual names to prefabs. LoadItemVisuals replaces the whole dictionary, so anything
	/// holding the old one keeps stale data.
	/// </summary>
	public static Dictionary<string, ItemVisual> loadedItemVisuals = new Dictionary<string, ItemVisual>();
	/// <summary>
	/// Builds a fresh list on each read, so callers may change it freely. The base version allows
	/// all four classes. CanBeEquippedBy and AssignModifiers' class-lock step read it.
	/// </summary>
	public virtual List<Classes> ValidClasses
	{
		get
		{
			List<Classes> validClasses = new List<Classes>();
			validClasses.Add(Classes.Fighter);
			validClasses.Add(Classes.FireLord);
			validClasses.Add(Classes.IceWizard);
			validClasses.Add(Classes.Rogue);
			return validClasses;
		}
	}

	/// <summary>
	/// Base version reports four true flags; subclasses override it together with ValidClasses.
	/// </summary>
	public virtual bool[] ValidClassArray
	{
		get
		{
			return new bool[] { true, true, true, true };
		}
	}

	/// <summary>
	/// The base multiplier of 1 leaves ranged force unchanged; ranged subclasses can override it.
	/// </summary>
	public virtual float GetRangedForceMultiplier()
	{
		return 1f;
	}

	/// <summary>
	/// Membership test against the ValidClasses list, which is rebuilt on every call.
	/// </summary>
	public bool CanBeEquippedBy(Classes targetClass)
	{
		return ValidClasses.Contains(targetClass);
	}


	#region Database
	/// <summary>
	/// Word tables for AssignName. Prefixes exist only for Junk and Common, because GetPrefix is
	/// only used for those rarities. GetSuffix picks from the table matching the item's rarity.
	/// </summary>
	public static string[] junkPrefixes = new string[] { "FLIMSY", "FEEBLE", "WOBBLY", "RICKETY", "WEAK", "CHEAP", "INFERIOR", "RAGGED", "RUSTY", "SLOW", "DULL" };
	public static string[] junkSuffixes = new string[] { "UNCERTAINTY", "LAZINESS", "QUEASINESS", "FRAGILITY", "DOUBT" };

	public static string[] commonPrefixes = new string[] { "STURDY", "RUGGED", "HARDY", "AVERAGE", "MODEST", "CLEAN", "POLISHED", "STOCK", "PLAIN" };
	public static string[] commonSuffixes = new string[] { "BLANDNESS", "AVERAGENESS", "RELIABILITY", "VALUE" };

	public static string[] rareSuffixes = new string[] { "SHARPNESS", "SPEED", "AGGRESSION", "MIGHT", "VIGOR" };
	public static string[] extraordinarySuffixes = new string[] { "STRENGTH", "HEROISM", "VISION" };

	public static string[] legendarySuffixes = new string[] { "LEGENDS", "GODLINESS", "POWER", "MYTH" };
	#endregion

	#region Functions
	/// <summary>
	/// Serializes the runtime object, including subclass fields, through JsonFx and trims
	/// surrounding whitespace. Members marked JsonIgnore are left out. The output is meant to be
	/// read back with LoadData.
	/// </summary>
	public string SerializedData()
	{
		StringBuilder sb = new StringBuilder();
		JsonWriter jw = new JsonWriter(sb);

		
		jw.Write(this);
		string returnAble = sb.ToString().Trim();
		return returnAble;
	}

	/// <summary>
	/// Writes the same JSON as SerializedData, without trimming, and passes the text to
	/// ZipHelper.CompressString. The bytes must be decompressed before LoadData can read them.
	/// </summary>
	public byte[] SerializedDataBytes()
	{
		StringBuilder sb = new StringBuilder();
		JsonWriter jw = new JsonWriter(sb);


		jw.Write(this);
		byte[] returnAble = ZipHelper.CompressString(sb.ToString());
		return returnAble;
	}

	/// <summary>
	/// Reads the data in two passes. It first deserializes as a plain Item only to read itemType,
	/// then deserializes the same text again as the matching subclass, so subclass fields are
	/// filled in. If the first pass yields null, that null is returned. If the type has no case,
	/// loadedItem stays null and null is returned, even though the first pass succeeded.
	/// </summary>
	public static Item LoadData(string data)
	{
		Item testItem = JsonReader.Deserialize<Item>(data);

		//Let's see if we can give a specific item type
		if (testItem != null)
		{
			Item loadedItem = null;

			switch (testItem.itemType)
			{
				case ItemType.Item:
					loadedItem = JsonReader.Deserialize<Item>(data);
					break;
				case ItemType.Weapon:
					loadedItem = JsonReader.Deserialize<Weapon>(data);
					break;
				case ItemType.Sword:
					loadedItem = JsonReader.Deserialize<Sword>(data);
					break;
				case ItemType.Crossbow:
					loadedItem = JsonReader.Deserialize<Crossbow>(data);
					break;
				case ItemType.Bow:
					loadedItem = JsonReader.Deserialize<Bow>(data);
					break;
				case ItemType.Shield:
					loadedItem = JsonReader.Deserialize<Shield>(data);
					break;
				case ItemType.Club:
					loadedItem = JsonReader.Deserialize<Club>(data);
					break;
				case ItemType.Axe:
					loadedItem = JsonReader.Deserialize<Axe>(data);
					break;
				case ItemType.Helmet:
					loadedItem = JsonReader.Deserialize<Helmet>(data);
					break;
				case ItemType.Shoulders:
					loadedItem = JsonReader.Deserialize<Shoulders>(data);
					break;
				case ItemType.Chest:
					loadedItem = JsonReader.Deserialize<ChestPiece>(data);
					break;
				case ItemType.Boots:
					loadedItem = JsonReader.Deserialize<Boots>(data);
					break;
				case ItemType.Gloves:
					loadedItem = JsonReader.Deserialize<Gloves>(data);
					break;
				case ItemType.TimedItem:
					loadedItem = JsonReader.Deserialize<TimedItem>(data);
					break;
				case ItemType.Hammer:
					loadedItem = JsonReader.Deserialize<Hammer>(data);
					break;
				case ItemType.Spear:
					loadedItem = JsonReader.Deserialize<Spear>(data);
					break;
				case ItemType.Greatsword:
					loadedItem = JsonReader.Deserialize<Greatsword>(data);
					break;
				case ItemType.FireStaff:
					loadedItem = JsonReader.Deserialize<FireStaff>(data);
					break;
				case ItemType.FrostStaff:
					loadedItem = JsonReader.Deserialize<FrostStaff>(data);
					break;
				case ItemType.Daggers:
					loadedItem = JsonReader.Deserialize<Daggers>(data);
					break;
				case ItemType.ShortSwords:
					loadedItem = JsonReader.Deserialize<ShortSwords>(data);
					break;
				case ItemType.Hatchet:
					loadedItem = JsonReader.Deserialize<Hatchet>(data);
					break;
				case ItemType.DragonRing:
					loadedItem = JsonReader.Deserialize<DragonRing>(data);
					break;
				case ItemType.Booster:
					loadedItem = JsonReader.Deserialize<Booster>(data);
					break;
				case ItemType.Shuriken:
					loadedItem = JsonReader.Deserialize<Shuriken>(data);
					break;
				case ItemType.Crystal:
					loadedItem = JsonReader.Deserialize<Crystal>(data);
					break;
				case ItemType.Wand:
					loadedItem = JsonReader.Deserialize<Wand>(data);
					break;
				case ItemType.Tome:
					loadedItem = JsonReader.Deserialize<Tome>(data);
					break;

				default:
					break;
			}

			if (loadedItem != null)
			{
				// Only fills the hammer sprite when it is empty. This matches the name GetSprite
				// gives hammers.
				if (loadedItem.itemType == ItemType.Hammer && string.IsNullOrEmpty(loadedItem.itemSpriteName))
				{
					loadedItem.itemSpriteName = "hammer";
				}
				else if (loadedItem.itemType == ItemType.Shield)
				{
					// Makes sure every loaded shield carries a ShieldRegen modifier. If one is
					// missing, a new one is rolled at 3 to 5. It is appended when the shield has
					// fewer than 3 modifiers; otherwise it replaces index 0, so [A, B, C] becomes
					// [ShieldRegen, B, C] and the count does not grow past 3.
					if(loadedItem.modifiers == null || loadedItem.modifiers.Find(p => { return p.type == ModifierType.ShieldRegen; }) == null)
					{
						ItemModifier shieldMod = new ItemModifier(ModifierType.ShieldRegen);
						shieldMod.mFlt = UnityEngine.Random.Range(3f, 5f);
						if (loadedItem.modifiers != null)
						{
							if (loadedItem.modifiers.Count < 3)
							{
								loadedItem.modifiers.Add(shieldMod);
							}
							else
							{
								loadedItem.modifiers[0] = shieldMod;
							}
						}
						else
						{
							loadedItem.modifiers = new List<ItemModifier>();
							loadedItem.modifiers.Add(shieldMod);
						}
					}
				}
				else if (loadedItem.itemType == ItemType.FrostStaff)
				{
					// Unlike the hammer case, frost staves always get "staff_ice", replacing any
					// saved sprite name.
					loadedItem.itemSpriteName = "staff_ice";
				}
			}
			return loadedItem;
		}
		return testItem;
	}

	/// <summary>
	/// Maps a type to its base sprite name. TimedItem, DragonRing and Booster share "dragon-ring",
	/// and any unlisted type falls back to "sword_standard".
	/// </summary>
	public static string GetSprite(ItemType itemType)
	{
		switch(itemType)
		{
			case ItemType.Sword:
				return "sword_standard";
			case ItemType.Axe:
				return "axe_woodsman";
			case ItemType.Club:
				return "mace_spiked";
			case ItemType.Shield:
				return "shield_standard";
			case ItemType.Bow:
				return "bow";
			case ItemType.Helmet:
				return "helmet";
			case ItemType.Shoulders:
				return "shoulders";
			case ItemType.Chest:
				return "chest";
			case ItemType.Crossbow:
				return "crossbow";
			case ItemType.Boots:
				return "boots";
			case ItemType.Gloves:
				return "gloves";
			case ItemType.TimedItem:
				return "dragon-ring";
			case ItemType.Hammer:
				return "hammer";
			case ItemType.Spear:
				return "spear";
			case ItemType.Greatsword:
				return "sword_great";
			case ItemType.FireStaff:
				return "staff";
			case ItemType.FrostStaff:
				return "staff_ice";
			case ItemType.Daggers:
				return "dagger_double";
			case ItemType.ShortSwords:
				return "sword_double";
			case ItemType.Hatchet:
				return "hatchet";
			case ItemType.DragonRing:
				return "dragon-ring";
			case ItemType.Booster:
				return "dragon-ring";
			case ItemType.Shuriken:
				return "shuriken";
			case ItemType.Crystal:
				return "crystal";
			case ItemType.Wand:
				return "wand";
			case ItemType.Tome:
				return "tome";
			default:
				return "sword_standard";
		}
	}

	/// <summary>
	/// Builds the sprite from the enum member's name, so MagicAbility.Fire gives "shield_Fire".
	/// </summary>
	public void SetShieldSprite(MagicAbility magicType)
	{
		itemSpriteName = string.Format("shield_{0}", magicType.ToString());
	}

	/// <summary>
	/// Weapons go to the right hand, Shield and Tome to the left hand, and the three timed types to
	/// the TimedItem slot. Any other type, including ItemType.Item and ItemType.Weapon, defaults to
	/// RightHand.
	/// </summary>
	public static EquipmentSlot GetSlot(ItemType type)
	{
		switch(type)
		{
			case ItemType.Helmet:
				return EquipmentSlot.Helmet;
			case ItemType.Sword:
			case ItemType.Crossbow:
			case ItemType.Axe:
			case ItemType.Club:
			case ItemType.Bow:
			case ItemType.Hammer:
			case ItemType.Spear:
			case ItemType.Greatsword:
			case ItemType.FireStaff:
			case ItemType.FrostStaff:
			case ItemType.Daggers:
			case ItemType.ShortSwords:
			case ItemType.Hatchet:
			case ItemType.Shuriken:
			case ItemType.Crystal:
			case ItemType.Wand:
				return EquipmentSlot.RightHand;
			case ItemType.Shield:
			case ItemType.Tome:
				return EquipmentSlot.LeftHand;
			case ItemType.Chest:
				return EquipmentSlot.Chest;
			case ItemType.Shoulders:
				return EquipmentSlot.Shoulders;
			case ItemType.Boots:
				return EquipmentSlot.Boots;
			case ItemType.Gloves:
				return EquipmentSlot.Gloves;
			case ItemType.TimedItem:
			case ItemType.Booster:
			case ItemType.DragonRing:
				return EquipmentSlot.TimedItem;
			default:
				return EquipmentSlot.RightHand;
		}
	}

	/// <summary>
	/// Names the item in upper case. The type word is the visual's replacement text when
	/// replaceType is true, and otherwise the enum name. Junk and Common use either the prefix form
	/// or the "of suffix" form. Higher rarities always end "of suffix" and may lead with the prefix
	/// from a modifier. GetNewItem calls this after AssignModifiers so those prefixes are
	/// available.
	/// </summary>
	public void AssignName(bool replaceType, string replacement)
	{
		string replaceString = string.Empty;
		if (replaceType)
		{
			replaceString = replacement;
		}
		else
		{
			replaceString = itemType.ToString();
		}
		if (itemRarity <= Rarity.Common)
		{
			// Random.Range(0, 10) returns 0..9, and only 6..9 pass, so 40% of low-rarity items get
			// a prefix form such as "STURDY SWORD". The other 60% get a form such as "SWORD OF
			// VALUE".
			if (UnityEngine.Random.Range(0, 10) > 5)
			{
				itemName = string.Format("{0} {1}", GetPrefix(itemRarity), replaceString).ToUpper();
			}
			else
			{
				itemName = string.Format("{0} of {1}", replaceString, GetSuffix(itemRarity)).ToUpper();
			}
		}
		else
		{
			string prefixMod = string.Empty;
			string suffixMod = string.Empty;
			//Special overrides over rarity
			if (modifiers != null && modifiers.Count > 0)
			{
				// Keeps the first non-empty prefix found in modifier order, so the earliest
				// modifier that has a prefix names the item, as in "<PREFIX> AXE OF MIGHT".
				for (int i = 0; i < modifiers.Count; i++)
				{
					if (string.IsNullOrEmpty(prefixMod))
					{
						prefixMod = ItemModifier.GetModifierPrefix(modifiers[i].type);
					}
					if (string.IsNullOrEmpty(suffixMod))
					{
						suffixMod = ItemModifier.GetModifierSuffix(modifiers[i].type);
					}
				}
			}
			if (!string.IsNullOrEmpty(prefixMod))
			{
				itemName = string.Format("{0} {1} of {2}", prefixMod, replaceString, GetSuffix(itemRarity)).ToUpper();
			}
			else
				itemName = string.Format("{0} of {1}", replaceString, GetSuffix(itemRarity)).ToUpper();
		}
	}

	/// <summary>
	/// Rolls the item's modifiers. The count starts from the rarity, clamped to 1..3; low-rarity
	/// items may lose all of them; fullStats forces 3. Each pass adds one modifier: first a
	/// ShieldRegen for shields, then active types for right-hand items and passive types for
	/// everything else. Its strength is scaled by rarity. Afterwards the value of every modifier is
	/// added to itemValue.
	/// </summary>
	public void AssignModifiers(bool fullStats = false)
	{
		int numberOfMods = (int)itemRarity - 1;
		numberOfMods = Mathf.Clamp(numberOfMods, 1, 3);
		//Don't roll a modifier for junk or common items unless they're above level 10, in which scaling chances apply
		if (itemRarity <= Rarity.Common)
		{
			// Junk and Common items below level 10 lose their modifiers outright. From level 10
			// on, Range(0, 70) yields 0..69 and the modifiers are lost when the roll exceeds
			// itemLevel. At level 40, rolls 41..69 (29 of 70, about 41%) suppress them; from level
			// 69 they are never suppressed.
			if(itemLevel < 10 || UnityEngine.Random.Range(0, 70) > itemLevel)
			{
				// Suppressed shields still get one pass, which the loop below always spends on
				// ShieldRegen.
				if (itemType == ItemType.Shield)
				{
					numberOfMods = 1;
				}
				else
				{
					numberOfMods = 0;
				}
			}
		}
		if (fullStats)
		{
			numberOfMods = 3;
		}

		if (numberOfMods > 0)
		{
			// A fresh list replaces any existing modifiers, but only when at least one is to be
			// rolled. With a count of zero, the existing list (null on a new item) is kept.
			modifiers = new List<ItemModifier>();
			// Each type added here is excluded from later picks, so one item never carries the
			// same modifier type twice. The list is also passed to the random pickers for that
			// purpose.
			List<ModifierType> killTypes = new List<ModifierType>();
			//First we grab our modifier type
			for (int i = 0; i < numberOfMods; i++)
			{
				ItemModifier newMod = null;
				//first we have a chance to add the shield regen
				if (itemType == ItemType.Shield && !killTypes.Contains(ModifierType.ShieldRegen))
				{
					killTypes.Add(ModifierType.ShieldRegen);
					newMod = new ItemModifier(ModifierType.ShieldRegen);
					modifiers.Add(newMod);
					float ss = 1f;
					if(itemRarity == Rarity.Junk)
					{
						ss = UnityEngine.Random.Range(8f, 10f);
					}
					else if(itemRarity == Rarity.Common)
					{
						ss = UnityEngine.Random.Range(7f, 9f);
					}
					else if (itemRarity == Rarity.Rare)
					{
						ss = UnityEngine.Random.Range(6f, 8f);
					}
					else if (itemRarity == Rarity.Extraordinary)
					{
						ss = UnityEngine.Random.Range(5f, 7f);
					}
					else if (itemRarity == Rarity.Legendary)
					{
						ss = UnityEngine.Random.Range(4f, 6f);
					}
					// Divides the shield's active protection by a rarity divisor, where rarer
					// shields use smaller divisors. With active protection 300 and a Rare divisor
					// of 6..8, mFlt is 37.5..50. GetNewItem runs CalculateShieldProtection before
					// this, so the value divided here is the freshly rolled one.
					newMod.mFlt = GetShieldActiveProtection() / ss;
				}
				else if(equipmentSlot == EquipmentSlot.RightHand)
				{
					// If the picker returns None, this pass adds nothing, so an item can end with
					// fewer modifiers than numberOfMods.
					ModifierType newType = ItemModifier.GetRandomActiveModifier(killTypes, this.itemLevel, this);

					//If we get back a real answer...
					if (newType != ModifierType.None)
					{
						killTypes.Add(newType);
						newMod = new ItemModifier(newType);
						modifiers.Add(newMod);
						int offsetter = Mathf.Clamp(GetRarityOffset(itemRarity), 1, 5);
						//if we're talking percentages of player damage...
						if (newType == ModifierType.ActiveDamage || newType == ModifierType.ActiveThresholdExtraDamage)
						{
							if (newType == ModifierType.ActiveThresholdExtraDamage)
							{
								// Random.Range with int bounds excludes the upper bound, so the
								// threshold is 20..69.
								newMod.mInt = UnityEngine.Random.Range(20, 70);
							}

							float averageDamage = GetAverageDamage();
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = (averageDamage) * UnityEngine.Random.Range(0.005f, 0.015f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = (averageDamage) * UnityEngine.Random.Range(0.005f, 0.02f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = (averageDamage) * UnityEngine.Random.Range(0.015f, 0.040f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = (averageDamage) * UnityEngine.Random.Range(0.035f, 0.07f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = (averageDamage) * UnityEngine.Random.Range(0.06f, 0.11f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if (newType == ModifierType.ActiveCritChance)
						{
							//Get our average damage
							float averageDamage = GetAverageDamage();

							if (itemRarity == Rarity.Junk)
							{
								newMod.mInt = UnityEngine.Random.Range(1, 10);
								newMod.mFlt = (averageDamage) * UnityEngine.Random.Range(0.115f, 0.145f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mInt = UnityEngine.Random.Range(10, 20);
								newMod.mFlt = (averageDamage) * UnityEngine.Random.Range(0.115f, 0.160f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mInt = UnityEngine.Random.Range(20, 30);
								newMod.mFlt = (averageDamage) * UnityEngine.Random.Range(0.145f, 0.22f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mInt = UnityEngine.Random.Range(30, 40);
								newMod.mFlt = (averageDamage) * UnityEngine.Random.Range(0.25f, 0.41f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mInt = UnityEngine.Random.Range(40, 60);
								newMod.mFlt = (averageDamage) * UnityEngine.Random.Range(0.28f, 0.53f);
							}
						}
						else if (newType == ModifierType.ActiveHeal)
						{
							//We don't want to scale with character health with this item, use avgDamage
							float avg = GetAverageDamage();
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.005f, 0.015f) * avg;
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.025f) * avg;
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.015f, 0.03f) * avg;
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.025f, 0.045f) * avg;
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.035f, 0.070f) * avg;
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if (newType == ModifierType.ActiveHealthOnKill)
						{
							// Same shape as the heal branch, with wider bands. An average of 100
							// at Extraordinary gives 5..9.
							float avg = GetAverageDamage();
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.03f) * avg;
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.02f, 0.05f) * avg;
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.03f, 0.06f) * avg;
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.05f, 0.09f) * avg;
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.07f, 0.14f) * avg;
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if (newType == ModifierType.ActiveStaminaOnKill)
						{
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(2f, 6f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(4f, 10f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(6f, 12f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(10f, 18f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(14f, 28f);
							}
							newMod.mFlt = Mathf.Clamp(Mathf.Round(newMod.mFlt), 1f, 100f);
						}
						else if (newType == ModifierType.ActiveExplodeOnKill)
						{
							//First we calculate damage, we'll use it in a couple places
							float damageOutput = GetAverageDamage();
							if (itemRarity == Rarity.Junk)
							{
								newMod.mInt = UnityEngine.Random.Range(1, 5);
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.03f) * damageOutput;
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mInt = UnityEngine.Random.Range(3, 8);
								newMod.mFlt = UnityEngine.Random.Range(0.02f, 0.05f) * damageOutput;
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mInt = UnityEngine.Random.Range(5, 10);
								newMod.mFlt = UnityEngine.Random.Range(0.03f, 0.06f) * damageOutput;
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mInt = UnityEngine.Random.Range(8, 12);
								newMod.mFlt = UnityEngine.Random.Range(0.05f, 0.09f) * damageOutput;
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mInt = UnityEngine.Random.Range(10, 15);
								newMod.mFlt = UnityEngine.Random.Range(0.07f, 0.14f) * damageOutput;
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, float.MaxValue);
						}
						else if (newType == ModifierType.ActiveFire || newType == ModifierType.ActiveIce || newType == ModifierType.ActiveLightning || newType == ModifierType.ActiveStun)
						{
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.01f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.02f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.03f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.03f, 0.08f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.08f, 0.16f);
							}
						}
						else if (newType == ModifierType.ActiveHeavyAttack)
						{
							//Get our average damage
							float averageDamage = GetAverageDamage();

							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.01f, 0.03f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.01f, 0.04f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.03f, 0.1f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.08f, 0.15f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.13f, 0.24f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if(newType == ModifierType.ActiveSkeletonDamage || newType == ModifierType.ActiveOrcDamage || newType == ModifierType.ActiveRatDamage || newType == ModifierType.ActiveSlugDamage)
						{
							float averageDamage = GetAverageDamage();
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.03f, 0.3f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.05f, 0.12f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.08f, 0.15f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.1f, 0.2f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.18f, 0.3f);
							}
							newMod.mFlt = Mathf.Round(newMod.mFlt);
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if (newType == ModifierType.ActiveFireDamage || newType == ModifierType.ActiveIceDamage)
						{
							//Get our average damage
							float averageDamage = GetAverageDamage();

							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.05f, 0.15f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.08f, 0.15f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.12f, 0.19f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.14f, 0.24f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.22f, 0.34f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if(newType == ModifierType.ActivePoisonOverTime || newType == ModifierType.ActiveLightningOverTime || newType == ModifierType.ActiveFireOverTime)
						{
							//Get our average damage
							float averageDamage = GetAverageDamage();

							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.005f, 0.015f);
								newMod.mInt = UnityEngine.Random.Range(1, 2);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.005f, 0.03f);
								newMod.mInt = UnityEngine.Random.Range(2, 4);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.025f, 0.05f);
								newMod.mInt = UnityEngine.Random.Range(3, 6);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.045f, 0.08f);
								newMod.mInt = UnityEngine.Random.Range(5, 8);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.07f, 0.12f);
								newMod.mInt = UnityEngine.Random.Range(6, 9);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if(newType == ModifierType.ActiveAttackSpeedIncrease)
						{
							//First we'll grab from the speed curve
							float wut = ItemProgressManager.inst.attackSpeedIncrease.Evaluate((float)itemLevel);
							wut -= UnityEngine.Random.Range(0f, wut * 0.2f);
							newMod.mFlt = Mathf.Clamp(wut, 0.01f, 0.5f);
						}
					}
				}
				else
				{
					ModifierType newType = ItemModifier.GetRandomPassiveModifier(killTypes, this.itemLevel, this);

					//If we get back a real answer...
					if (newType != ModifierType.None)
					{
						killTypes.Add(newType);
						newMod = new ItemModifier(newType);
						modifiers.Add(newMod);
						if (newType == ModifierType.PassiveSpeed)
						{
							//We want to calculate this as an "increase by x%", which we do in-game
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.015f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.02f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.025f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.025f, 0.05f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.05f, 0.075f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 0.01f, 1f);
						}
						else if(newType == ModifierType.PassiveSpeedInMud)
						{
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.05f, 0.075f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.05f, 0.100f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.05f, 0.125f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.125f, 0.250f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.25f, 0.375f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 0.01f, 1f);
						}
						else if (newType == ModifierType.PassiveThorns)
						{
							newMod.mFlt = ItemProgressManager.inst.GetHealthAmount(itemLevel, Classes.None) * UnityEngine.Random.Range(0.02f, 0.01f * (int)itemRarity);
							// Scales with the health expected at the item's level rather than with
							// damage. With 500 health, Rare (0.03..0.04) gives 15..20.
							float healthValue = ItemProgressManager.inst.GetHealthAmount(itemLevel, Classes.None);
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.01f) * healthValue;
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.02f, 0.03f) * healthValue;
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.03f, 0.04f) * healthValue;
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.04f, 0.06f) * healthValue;
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.05f, 0.07f) * healthValue;
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if (newType == ModifierType.PassiveHealth)
						{
							//We don't want to scale with our hp, instead we want to scale with level
							int characterHealth = ItemProgressManager.inst.GetHealthAmount(itemLevel, Classes.None);
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = characterHealth * UnityEngine.Random.Range(0.005f, 0.025f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = characterHealth * UnityEngine.Random.Range(0.005f, 0.025f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = characterHealth * UnityEngine.Random.Range(0.0025f, 0.003f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = characterHealth * UnityEngine.Random.Range(0.005f, 0.01f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = characterHealth * UnityEngine.Random.Range(0.006f, 0.012f);
							}
							newMod.mFlt = Mathf.Round(newMod.mFlt);
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if (newType == ModifierType.PassiveXP)
						{
							//Calculate the xp required to next level with respect to the item level
							int levelsDifference = ItemProgressManager.inst.GetXPLevelDifference(itemLevel);
							if(itemRarity == Rarity.Junk)
							{
								newMod.mFlt = levelsDifference * UnityEngine.Random.Range(0.001f, 0.0015f);
							}
							else if(itemRarity == Rarity.Common)
							{
								newMod.mFlt = levelsDifference * UnityEngine.Random.Range(0.001f, 0.002f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = levelsDifference * UnityEngine.Random.Range(0.001f, 0.003f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = levelsDifference * UnityEngine.Random.Range(0.002f, 0.004f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = levelsDifference * UnityEngine.Random.Range(0.003f, 0.005f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if (newType == ModifierType.PassiveKnockback)
						{
							// Stored as a fraction and clamped to 0.01..1.
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.015f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.020f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.030f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.05f, 0.060f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.100f, 0.090f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 0.01f, 1f);
						}
						else if (newType == ModifierType.PassiveHeal)
						{
							// Scales with level health. Its floor is 0.1, not 1, so low-level
							// items keep small fractional values. With 400 health, Legendary gives
							// 1..5.
							int totalHealth = ItemProgressManager.inst.GetHealthAmount(itemLevel, Classes.None);
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(totalHealth * 0.0025f, totalHealth * 0.0025f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(totalHealth * 0.0025f, totalHealth * 0.00375f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(totalHealth * 0.0025f, totalHealth * 0.0050f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(totalHealth * 0.0025f, totalHealth * 0.0075f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(totalHealth * 0.0025f, totalHealth * 0.0125f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 0.1f, 999f);
						}
						else if (newType == ModifierType.PassiveDodge)
						{
							// Fractions clamped to 0.01..1; Junk is always exactly 0.01.
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.01f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.02f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.03f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.02f, 0.05f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.04f, 0.08f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 0.01f, 1f);
						}
						else if (newType == ModifierType.PassiveDodgeCost)
						{
							// Every band starts at 0.01, and higher rarities only raise the
							// ceiling, up to 0.08 for Legendary.
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.015f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.020f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.030f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.05f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.080f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 0.01f, 1f);
						}
						else if (newType == ModifierType.PassiveStamina)
						{
							// Flat amounts with no clamp. Junk is always exactly 1, and Legendary
							// ranges 10..20.
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(1f, 1f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(1f, 2f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(3f, 5f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(5f, 10f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(10f, 20f);
							}
						}
						else if (newType == ModifierType.PassiveHealthRestore || newType == ModifierType.PassiveManaRestore)
						{
							//We're going to scale this with the health expected at the item level
							int characterHealth = ItemProgressManager.inst.GetHealthAmount(itemLevel, Classes.None);
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(characterHealth * 0.01f, characterHealth * 0.05f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(characterHealth * 0.04f, characterHealth * 0.018f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(characterHealth * 0.05f, characterHealth * 0.100f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(characterHealth * 0.09f, characterHealth * 0.15f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(characterHealth * 0.14f, characterHealth * 0.2f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if (newType == ModifierType.PassivePoisonResist || newType == ModifierType.PassiveFireResist)
						{
							//We're going to scale this with the health expected at the item level
							int characterHealth = ItemProgressManager.inst.GetHealthAmount(itemLevel, Classes.None);
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(characterHealth * 0.01f, characterHealth * 0.05f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(characterHealth * 0.04f, characterHealth * 0.018f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(characterHealth * 0.05f, characterHealth * 0.100f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(characterHealth * 0.09f, characterHealth * 0.15f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(characterHealth * 0.14f, characterHealth * 0.2f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if (newType == ModifierType.PassiveFireChance || newType == ModifierType.PassivePoisonChance || newType == ModifierType.PassiveElectricChance)
						{
							newMod.mFlt = ItemProgressManager.inst.GetHealthAmount(itemLevel, Classes.None) * UnityEngine.Random.Range(0.02f, 0.01f * (int)itemRarity);

							// mFlt is a fraction of level health and mInt an integer band with the
							// upper bound excluded; Junk mInt is always 1. With 500 health, Rare
							// gives mFlt 15..20 and mInt 3..5.
							float healthValue = ItemProgressManager.inst.GetHealthAmount(itemLevel, Classes.None);
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.01f, 0.01f) * healthValue;
								newMod.mInt = UnityEngine.Random.Range(1, 2);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.02f, 0.03f) * healthValue;
								newMod.mInt = UnityEngine.Random.Range(2, 4);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.03f, 0.04f) * healthValue;
								newMod.mInt = UnityEngine.Random.Range(3, 6);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.04f, 0.06f) * healthValue;
								newMod.mInt = UnityEngine.Random.Range(5, 8);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.05f, 0.07f) * healthValue;
								newMod.mInt = UnityEngine.Random.Range(6, 9);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if (newType == ModifierType.PassiveFreezeChance)
						{
							newMod.mFlt = ItemProgressManager.inst.GetHealthAmount(itemLevel, Classes.None) * UnityEngine.Random.Range(0.02f, 0.01f * (int)itemRarity);

							// Flat amounts, then clamped to at least 1. Junk's 0.5..1 roll
							// therefore always ends as 1, while mInt follows the same bands as the
							// chance types.
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = UnityEngine.Random.Range(0.5f, 1f);
								newMod.mInt = UnityEngine.Random.Range(1, 2);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = UnityEngine.Random.Range(1f, 2f);
								newMod.mInt = UnityEngine.Random.Range(2, 4);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = UnityEngine.Random.Range(1.5f, 2.5f);
								newMod.mInt = UnityEngine.Random.Range(3, 6);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = UnityEngine.Random.Range(2f, 3f);
								newMod.mInt = UnityEngine.Random.Range(5, 8);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = UnityEngine.Random.Range(2.5f, 4.5f);
								newMod.mInt = UnityEngine.Random.Range(6, 9);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if (newType == ModifierType.PassiveExtraFireDamage)
						{
							// Uses the progress manager's average damage for the level instead of
							// the item's own GetAverageDamage. Armour, which has no damage of its
							// own, still gets a level-appropriate amount.
							float averageDamage = ItemProgressManager.inst.GetAverageDamageValue(itemLevel, 2f, 2f);
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.005f, 0.015f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.005f, 0.03f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.025f, 0.050f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.045f, 0.08f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.07f, 0.12f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if (newType == ModifierType.PassiveHealthRegenOnShieldBlock)
						{
							// Scales with the health a Fighter would have at this level. 800
							// health at Legendary (0.08..0.1) gives 64..80.
							float totalHealth = ItemProgressManager.inst.GetHealthAmount(itemLevel, Classes.Fighter);
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = totalHealth * UnityEngine.Random.Range(0.01f, 0.02f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = totalHealth * UnityEngine.Random.Range(0.01f, 0.04f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = totalHealth * UnityEngine.Random.Range(0.04f, 0.07f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = totalHealth * UnityEngine.Random.Range(0.06f, 0.08f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = totalHealth * UnityEngine.Random.Range(0.08f, 0.1f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
						else if (newType == ModifierType.PassiveSpearDamage || newType == ModifierType.PassiveSwordDamage || newType == ModifierType.PassiveAxeDamage || newType == ModifierType.PassiveClubDamage ||
							newType == ModifierType.PassiveCrossbowDamage || newType == ModifierType.PassiveGreatswordDamage || newType == ModifierType.PassiveHammerDamage || newType == ModifierType.PassiveFireStaffDamage
							|| newType == ModifierType.PassiveFrostStaffDamage || newType == ModifierType.PassiveShortSwordDamage || newType == ModifierType.PassiveCrystalDamage || newType == ModifierType.PassiveWandsDamage
							|| newType == ModifierType.PassiveDaggerDamage || newType == ModifierType.PassiveHatchetDamage || newType == ModifierType.PassiveShurikenDamage || newType == ModifierType.PassiveTomeDamage)
						{
							// The sixteen weapon-specific passives share one table based on the
							// level's average damage. An average of 200 at Extraordinary gives
							// 9..16.
							float averageDamage = ItemProgressManager.inst.GetAverageDamageValue(itemLevel, 2f, 2f);
							if (itemRarity == Rarity.Junk)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.005f, 0.015f);
							}
							else if (itemRarity == Rarity.Common)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.005f, 0.03f);
							}
							else if (itemRarity == Rarity.Rare)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.025f, 0.050f);
							}
							else if (itemRarity == Rarity.Extraordinary)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.045f, 0.08f);
							}
							else if (itemRarity == Rarity.Legendary)
							{
								newMod.mFlt = averageDamage * UnityEngine.Random.Range(0.07f, 0.12f);
							}
							newMod.mFlt = Mathf.Clamp(newMod.mFlt, 1f, 999f);
						}
					}
				}
			}
		}
		// The class list is read once, because each read of ValidClasses builds a new list.
		List<Classes> validClassesForItem = this.ValidClasses;

		if (modifiers != null)
		{
			for(int i = 0; i < modifiers.Count; i++)
			{
				// Adds the value of every modifier in the list, whether rolled in this call or
				// kept from before. itemValue is only increased here, never reset.
				itemValue += ItemModifier.GetModifierValue(modifiers[i], itemLevel);
				//We have a chance to make this class specific
				if (UnityEngine.Random.Range(0, 100) < 10 && itemLevel > 10)
				{
					if (validClassesForItem.Count > 1 && modifiers[i].CanHaveRequirements())
					{
						modifiers[i].SetClassRequirements(validClassesForItem[UnityEngine.Random.Range(0, validClassesForItem.Count)]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true on the first non-null modifier of the given type. A null list or null entries
	/// simply count as no match.
	/// </summary>
	public bool HasModifierOfType(ModifierType type)
	{
		if (modifiers != null)
		{
			for(int i = 0; i < modifiers.Count; i++)
			{
				if(modifiers[i] != null && modifiers[i].type == type)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Spawns the pickup form of this item. It builds the visuals on first use, then clones the
	/// prefab for itemVisual. It attaches a linked ItemPickup and InteractiveObject, a physics box
	/// and rigidbody sized from the visual, and a larger proximity trigger. It returns null, after
	/// logging, when the visual key is unknown.
	/// </summary>
	public ItemPickup CreateWorldItemPickup(Vector3 pos, bool network = false)
	{
		if(!itemsLoaded)
		{
			uTools.Log("Triggering early item database, we need items now", Color.yellow);
			LoadItemVisuals();
		}
		if (!loadedItemVisuals.ContainsKey(itemVisual))
		{
			Debug.LogError(string.Format("ITEM: {0} COULD NOT FIND ITEM WITH VISUAL: {1}", itemName, itemVisual));
			return null;
		}

		ItemVisual prefab = loadedItemVisuals[itemVisual];

		ItemVisual clone = MonoBehaviour.Instantiate(prefab, pos, Quaternion.identity) as ItemVisual;

		//Objects to set up
		ItemPickup pickup = clone.gameObject.AddComponent<ItemPickup>();
		InteractiveObject io = clone.gameObject.AddComponent<InteractiveObject>();
		io.linkedPickup = pickup;
		io.objectType = InteractiveObject.InteractiveObjectType.ItemPickup;
		io.adjective = "PICK UP";
		pickup.interactiveObject = io;

		//If it has a null object, set it and deactivate all others
		if (clone.pickupNull != null)
		{
			for (int i = 0; i < clone.transform.childCount; i++)
			{
				clone.transform.GetChild(i).gameObject.SetActive(false);
			}
			clone.pickupNull.SetActive(true);
		}

		//Build the collider
		BoxCollider collider = clone.gameObject.AddComponent<BoxCollider>();
		// The solid box is sized from bounds stored on the visual and becomes the pickup's
		// collider.
		collider.size = clone.colliderBoundsSize;
		collider.center = clone.colliderBoundsCenter;
		pickup._collider = collider;

		Rigidbody body = clone.gameObject.AddComponent<Rigidbody>();
		body.mass = clone.rigidbodyMass;
		pickup._rigidbody = body;
		io._rigidbody = body;

		//Build the trigger box
		GameObject triggerBox = new GameObject("Trigger");
		triggerBox.transform.parent = clone.transform;
		triggerBox.transform.localPosition = clone.colliderBoundsCenter;
		triggerBox.layer = LayerMask.NameToLayer("PlayerProximity");
		SphereCollider trigger = triggerBox.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = clone.pickupTriggerRadius * 1.2f;

		clone.gameObject.layer = LayerMask.NameToLayer("Items");
		clone.transform.rotation = UnityEngine.Random.rotation;

		//Set the trigger to the io-collider
		io._collider = trigger;
		pickup.heldItem = this;
		// The rarity's integer value drives the glow, and the network flag is passed through
		// unchanged.
		clone.ToggleGlow(true, (int)itemRarity, network);
		clone.RemoveItemVisual();

		return pickup;
	}

	/// <summary>
	/// Spawns a plain visual, not a pickup, with attachedItem pointing back to this item. A
	/// non-empty overrideString selects a different prefab key, but the presence check above is
	/// made against itemVisual.
	/// </summary>
	public ItemVisual CreateWorldItemVisual(Vector3 pos, string overrideString = null)
	{
		if (!itemsLoaded)
		{
			uTools.Log("Triggering early item database, we need items now", Color.yellow);
			LoadItemVisuals();
		}
		if (!loadedItemVisuals.ContainsKey(itemVisual))
		{
			return null;
		}
		ItemVisual prefab = loadedItemVisuals[string.IsNullOrEmpty(overrideString) ? itemVisual : overrideString];
		if (prefab == null)
		{
			Debug.LogError("Can't find prefab!");
			return null;
		}
		ItemVisual clone = MonoBehaviour.Instantiate(prefab, pos, Quaternion.identity) as ItemVisual;

		clone.attachedItem = this;
		return clone;
	}

	/// <summary>
	/// The base item deals no damage. Weapon subclasses override GetDamageRange and
	/// GetAverageDamage, and AssignModifiers scales most active modifiers by the average.
	/// </summary>
	public virtual Vector2 GetDamageRange()
	{
		return new Vector2(0f, 0f);
	}

	public virtual float GetAverageDamage()
	{
		return 0f;
	}

	public virtual void ResetTome()
	{

	}

	/// <summary>
	/// The shield hooks do nothing on the base item. CalculateShieldProtection and the ShieldRegen
	/// roll in AssignModifiers read and write through them, so on a non-shield they yield 0.
	/// </summary>
	public virtual void SetShieldActiveProtection(float amount)
	{
	}

	public virtual float GetShieldActiveProtection()
	{
		return 0f;
	}

	public virtual float GetCurrentShieldProtection()
	{
		return 0f;
	}

	public virtual void SetCurrentShieldProtection(float amount)
	{

	}

	public virtual float GetNormalisedShieldProtection()
	{
		return 0f;
	}

	/// <summary>
	/// These typed accessors return null on the base item, so callers can reach a subclass without
	/// casting.
	/// </summary>
	public virtual TimedItem GetTimedItem()
	{
		return null;
	}

	public virtual DragonRing GetDragonRing()
	{
		return null;
	}

	public virtual Booster GetBooster()
	{
		return null;
	}

	public virtual Shield GetShield()
	{
		return null;
	}

	public virtual Tome _Tome
	{
		get
		{
			return null;
		}
	}

	/// <summary>
	/// Kill tracking is a no-op here, and GetKills reports 0, unless a subclass overrides them.
	/// </summary>
	public virtual void AddKills(int amount)
	{
	}

	public virtual int GetKills()
	{
		return 0;
	}

	/// <summary>
	/// GetNewItem draws bonus stats from this pool. The base returns an empty array, and subclasses
	/// supply the stats they allow.
	/// </summary>
	public virtual StatType[] GetValidStats()
	{
		return new StatType[0];
	}

	/// <summary>
	/// Computed per subclass and excluded from JSON.
	/// </summary>
	[JsonIgnore]
	public virtual bool isTwoHanded
	{
		get
		{
			return false;
		}
	}

	[JsonIgnore]
	public virtual bool isRanged
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Upper-case labels for the four abilities, including Poison. Any other value gives "NA".
	/// </summary>
	public static string GetUpperMagicType(MagicAbility magic)
	{
		switch(magic)
		{
			case MagicAbility.Electric:
				return "ELECTRIC";
			case MagicAbility.Fire:
				return "FIRE";
			case MagicAbility.Ice:
				return "ICE";
			case MagicAbility.Poison:
				return "POISON";
			default:
				return "NA";
		}
	}

	/// <summary>
	/// Turns a 0..1 roll into a rarity: below 0.5 Junk, below 0.8 Common, below 0.9 Rare, below
	/// 0.98 Extraordinary, otherwise Legendary (50/30/10/8/2%). A -1 roll means roll now. A branch
	/// below minRarity is skipped, so with minRarity Rare a roll of 0.3 gives Rare and 0.95 gives
	/// Extraordinary.
	/// </summary>
	public static Rarity SetRarity(Rarity minRarity = Rarity.Junk, float roll = -1f)
	{
		Rarity rarity = Rarity.Junk;
		if(roll == -1f)
		{
			roll = UnityEngine.Random.Range(0f, 1f);
		}
		
		rarity = Rarity.Common;
		if(roll < 0.5f && minRarity <= Rarity.Junk)
		{
			rarity = Rarity.Junk;
		}
		else if(roll < 0.8f && minRarity <= Rarity.Common)
		{
			rarity = Rarity.Common;
		}
		else if(roll < 0.9f && minRarity <= Rarity.Rare)
		{
			rarity = Rarity.Rare;
		}
		else if(roll < 0.98f && minRarity <= Rarity.Extraordinary)
		{
			rarity = Rarity.Extraordinary;
		}
		else
		{
			rarity = Rarity.Legendary;
		}
		return rarity;
	}

	/// <summary>
	/// Caps rarity by item level: up to level 5 at Common, up to 10 at Rare, up to 15 at
	/// Extraordinary, and above 15 no cap. A Legendary rolled at level 8 becomes Rare, while lower
	/// rarities pass through unchanged.
	/// </summary>
	public static Rarity ClampRarity(Rarity source, int level)
	{
		int rarityCast = (int)source;
		if (level <= 5)
		{
			if ((int)source > (int)Rarity.Common)
			{
				rarityCast = (int)Rarity.Common;
			}
		}
		else if (level <= 10)
		{
			if ((int)source > (int)Rarity.Rare)
			{
				rarityCast = (int)Rarity.Rare;
			}
		}
		else if (level <= 15)
		{
			if ((int)source > (int)Rarity.Extraordinary)
			{
				rarityCast = (int)Rarity.Extraordinary;
			}
		}
		return (Rarity)rarityCast;
	}

	/// <summary>
	/// Starts at a random index of the shuffled itemStrings and checks each entry once, wrapping
	/// past the end. It stops at the first visual whose type matches and whose valid rarities
	/// include the requested one. visualName receives that key, or an empty string when nothing
	/// matches and null is returned. An empty list also returns null.
	/// </summary>
	public static ItemVisual FindItemVisual(ItemType type, Rarity rarity, out string visualName)
	{
		//First we look, tried Dictionary.TryGetValue but can't find by value!
		string foundVisual = string.Empty;

		int currentIndex = UnityEngine.Random.Range(0, itemStrings.Count);

		//Traverse the list starting at a random point and wrapping around
		bool breakout = false;
		int c = 0;
		for (int i = 0; i < itemStrings.Count; i++)
		{
			c++;
			if(currentIndex > itemStrings.Count - 1)
			{
				currentIndex = 0;
			}
			if (loadedItemVisuals.ContainsKey(itemStrings[currentIndex]))
			{
				// Which matching visual wins depends on the random start, so repeated calls with
				// the same type and rarity can return different visuals.
				if (loadedItemVisuals[itemStrings[currentIndex]].itemType == type && loadedItemVisuals[itemStrings[currentIndex]].validRarities.Contains(rarity))
				{
					foundVisual = itemStrings[currentIndex];
					breakout = true;
					break;
				}
			} else
			{
				Debug.LogError("List had an item that the loaded visuals was missing! - " + itemStrings[currentIndex]);
			}
			currentIndex++;
		}
		visualName = foundVisual;

		if (breakout)
			return loadedItemVisuals[foundVisual];

		Debug.Log(string.Format("Bad item visual call. Type: {0} Rarity: {1} Searched: {2}/{3}", type, rarity, c, itemStrings.Count));
		return null;
	}

	/// <summary>
	/// A lookup that returns null for unknown keys instead of throwing.
	/// </summary>
	public static ItemVisual GetItemVisual(string visual)
	{
		if (loadedItemVisuals.ContainsKey(visual))
		{
			return loadedItemVisuals[visual];
		}
		return null;
	}

	/// <summary>
	/// Returns the first visual in dictionary enumeration order whose set and slot both match, or
	/// null. GetStringSetItemVisual does the same but returns the key, or an empty string.
	/// </summary>
	public static ItemVisual GetSetItemVisual(ArmourSet set, EquipmentSlot slot)
	{
		foreach(KeyValuePair<string, ItemVisual> pair in loadedItemVisuals)
		{
			if(pair.Value.set == set && pair.Value.itemSlot == slot)
			{
				return pair.Value;
			}
		}
		return null;
	}

	public static string GetStringSetItemVisual(ArmourSet set, EquipmentSlot slot)
	{
		foreach(KeyValuePair<string, ItemVisual> pair in loadedItemVisuals)
		{
			if(pair.Value.set == set && pair.Value.itemSlot == slot)
			{
				return pair.Key;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Misleading function name. Returns the value required to offset the item's min/max stat bonus/secondary damage.
	/// </summary>
	/// <param name="r"></param>
	/// <returns></returns>
	public static int GetRarityOffset(Rarity r)
	{
		switch (r)
		{
			case Rarity.Junk:
				return -1;
			case Rarity.Common:
				return 0;
			case Rarity.Rare:
				return 1;
			case Rarity.Extraordinary:
				return 2;
			case Rarity.Legendary:
				return 3;
		}
		return 0;
	}

	/// <summary>
	/// Builds a bare item of a random listed type that only gets a visual; level, rarity, value and
	/// modifiers keep their defaults. FindItemVisual writes the chosen key straight into
	/// newItem.itemVisual through the out parameter. A missing visual is logged, but the item is
	/// still returned.
	/// </summary>
	public static Item GetNewItemShallow(ItemType[] validTypes)
	{
		Item newItem = GetBlankItem(validTypes[UnityEngine.Random.Range(0, validTypes.Length)]);
		if(newItem != null)
		{
			ItemVisual spriteVisual = FindItemVisual(newItem.itemType, newItem.itemRarity, out newItem.itemVisual);
			if (spriteVisual == null)
			{
				Debug.LogError("BAD WEAPON FOR ENEMY!");
			}
		}
		return newItem;
	}

	/// <summary>
	/// Dispenses one loot item, or null. A level manager and a player controller are required.
	/// Unless useTimer is false, lootTimeDelay seconds must have passed since the last drop, and
	/// the progress manager must return a cost other than -1 for the rarity it picks. On success it
	/// spends the points, stamps the time and generates the item. It then updates the streak and
	/// per-rarity drop counts and resets the coin multiplier.
	/// </summary>
	public static Item RequestItemForDrop(int baseLevel, int levelRange, Rarity minRarity, bool useTimer, Character targetCharacter, bool ignorePoints = false)
	{
		if (LevelManager.inst != null && GM.theCharacter.controller != null)
		{
			// ignorePoints substitutes a budget of 999 and also skips deducting the cost below.
			float points = ignorePoints ? 999f : LevelManager.inst.lootPoints;
			if (Time.time > lastLootDispensed + lootTimeDelay || !useTimer)
			{
				float cost = -1f;
				Rarity rarity = ItemProgressManager.inst.GetRandomRarity(points, baseLevel, minRarity, out cost);
				if (cost != -1f)
				{
					if (!ignorePoints)
					{
						LevelManager.inst.lootPoints -= cost;
					}
					lastLootDispensed = Time.time;
					Item newItem = Item.GetNewItem(ItemProgressManager.inst.GetRandomValidItemType(baseLevel, targetCharacter), baseLevel, levelRange, rarity, false, false, targetCharacter);
					if (newItem.itemRarity == lastRarity)
					{
						dispensedAtRarity++;
					}
					else
					{
						lastRarity = newItem.itemRarity;
						dispensedAtRarity = 0;
					}
					LevelManager.inst.lootItemsDropped += 1;
					if (LevelManager.inst.dropRates.ContainsKey(newItem.itemRarity))
					{
						LevelManager.inst.dropRates[newItem.itemRarity]++;
					}
					if (EnemyManager.inst != null)
					{
						EnemyManager.inst.coinMultiplier = 1f;
					}
					return newItem;
				}
			}
		}
		return null;
	}

	//Generated for a specific class
	public static Item GetNewItem(Character c, int levelRange, params Rarity[] validRarities)
	{
		// Picks a type valid for the character at its level and one of the given rarities at
		// random, then runs the full pipeline for that character. An empty rarity list logs and
		// returns null.
		if(validRarities.Length == 0)
		{
			Debug.LogError("Can't request an item with no valid rarities!");
			return null;
		}
		return GetNewItem(ItemProgressManager.inst.GetRandomValidItemType(c.level, c), c.level, levelRange, validRarities[UnityEngine.Random.Range(0, validRarities.Length)], false, false, c);
	}

	//Generated on minimum rarity with a selection of item types
	public static Item GetNewItem(ItemType[] validTypes, int baseLevel, int levelRange, Rarity minRarity)
	{
		// Chooses a random type from the array and draws a rarity with SetRarity, so minRarity
		// only sets the lowest possible rarity.
		return GetNewItem(validTypes[UnityEngine.Random.Range(0, validTypes.Length)], baseLevel, levelRange, SetRarity(minRarity));
	}

	//Generated with system
	public static Item GetNewItem(ItemType type, int baseLevel, int levelRange, Rarity rarity, bool fullStats = false, bool ignoreRarityLevelLimits = false, Character forCharacter = null)
	{
		// The whole pipeline depends on the progress manager for values, stats, damage, protection
		// and health, so nothing is built without it.
		if (ItemProgressManager.inst == null)
		{
			Debug.LogError("No progress manager! Can't produce items!");
			return null;
		}
		Item item = null;

		item = GetBlankItem(type);
		if (item != null)
		{
			//Equipment Slot
			item.equipmentSlot = GetSlot(item.itemType);
			//Assign an item level around the base level
			item.itemLevel = Mathf.Clamp(UnityEngine.Random.Range(baseLevel - levelRange, baseLevel + levelRange), 1, 60);
			//Rarity Clamping
			if (!ignoreRarityLevelLimits)
			{
				// Rarity is clamped after the level is rolled, because the cap depends on that
				// level.
				rarity = Item.ClampRarity(rarity, item.itemLevel);
			}
			item.itemRarity = rarity;
			//Before magic pass
			item.itemValue += ItemProgressManager.inst.GetItemValue(item.itemLevel);
			// A ±10% jitter on the base value, then a rarity adjustment, with none for Common. A
			// base of 200 jittered to 210 becomes 241 for a Legendary (210 + 31) and 189 for Junk.
			item.itemValue += (int)UnityEngine.Random.Range(-(item.itemValue * 0.1f), (item.itemValue * 0.1f));
			switch (item.itemRarity)
			{
				case Rarity.Junk:
					item.itemValue -= (int)((float)item.itemValue * 0.1f);
					break;
				case Rarity.Rare:
					item.itemValue += (int)((float)item.itemValue * 0.05f);
					break;
				case Rarity.Extraordinary:
					item.itemValue += (int)((float)item.itemValue * 0.1f);
					break;
				case Rarity.Legendary:
					item.itemValue += (int)((float)item.itemValue * 0.15f);
					break;
			}
			item.itemValue = Mathf.Clamp(item.itemValue, 1, int.MaxValue);
			//Stats every now and again
			StatType[] validStats = item.GetValidStats();
			List<StatType> generatedStats = new List<StatType>();
			int stats = 0;
			// Bonus stat count by rarity: Junk 0, Common 1 with 20% chance (a float roll above
			// 0.8), Rare 0 or 1, Extraordinary 1 or 2, Legendary 2 or 3, since the int upper bound
			// is excluded.
			if(item.itemRarity == Rarity.Common)
			{
				if(UnityEngine.Random.Range(0f, 1f) > 0.8f)
				{
					stats = 1;
				}
			}
			else if(item.itemRarity == Rarity.Rare)
			{
				stats = UnityEngine.Random.Range(0, 2);
			}
			else if(item.itemRarity == Rarity.Extraordinary)
			{
				stats = UnityEngine.Random.Range(1, 3);
			}
			else if(item.itemRarity == Rarity.Legendary)
			{
				stats = UnityEngine.Random.Range(2, 4);
			}

			// Takes consecutive pool entries after a random start, wrapping around. With pool
			// [Str, End, Luck, Def], a start of 3 and 2 stats, it takes indices 0 and 1 (Str,
			// End). Duplicates are skipped, so a pool smaller than the count gives fewer stats.
			int lastIndex = UnityEngine.Random.Range(0, validStats.Length);
			for (int i = 0; i < stats; i++)
			{
				lastIndex++;
				if (lastIndex >= validStats.Length)
				{
					lastIndex = 0;
				}
				if (!generatedStats.Contains(validStats[lastIndex]))
				{
					generatedStats.Add(validStats[lastIndex]);
				}
			}
			for (int i = 0; i < generatedStats.Count; i++)
			{
				int value = 0;

				// The value comes from the stat curve at itemLevel plus the rarity offset, then a
				// ±10% jitter, and it is clamped to at least 1. Only the four listed stat types
				// get curve values; any other type ends at 1. Each point adds 5 to itemValue, so a
				// 12-point stat adds 60.
				if (generatedStats[i] == StatType.Strength)
				{
					value = ItemProgressManager.inst.GetValue(StatType.Strength, item.itemLevel + Item.GetRarityOffset(item.itemRarity), 1f, 2f);
					value += (int)UnityEngine.Random.Range(-(value * 0.1f), (value * 0.1f));
				}
				else if (generatedStats[i] == StatType.Endurance)
				{
					value = ItemProgressManager.inst.GetValue(StatType.Endurance, item.itemLevel + Item.GetRarityOffset(item.itemRarity), 1f, 2f);
					value += (int)UnityEngine.Random.Range(-(value * 0.1f), (value * 0.1f));
				}
				else if (generatedStats[i] == StatType.Luck)
				{
					value = ItemProgressManager.inst.GetValue(StatType.Luck, item.itemLevel + Item.GetRarityOffset(item.itemRarity), 1f, 2f);
					value += (int)UnityEngine.Random.Range(-(value * 0.1f), (value * 0.1f));
				}
				else if(generatedStats[i] == StatType.Defense)
				{
					value = ItemProgressManager.inst.GetValue(StatType.Defense, item.itemLevel + Item.GetRarityOffset(item.itemRarity), 1f, 2f);
					value += (int)UnityEngine.Random.Range(-(value * 0.1f), (value * 0.1f));
				}
				value = Mathf.Clamp(value, 1, int.MaxValue);
				item.itemBonusStats.Set(generatedStats[i], value);
				item.itemValue += (value * 5);
			}

			//If this is a weapon lets give it weapon stuff
			if (weaponTypes.Contains(item.itemType))
			{
				Weapon weaponItem = (Weapon)item;
				//Secondary Damage
				int secMin = 0;
				int secMax = 0;
				// The average term is the level capped at 15, since Min(5, level) never exceeds
				// the level. Level 3 gives 3, level 10 gives 10, and level 30 gives 15.
				float avg = Mathf.Clamp(item.itemLevel, Mathf.Min(5, item.itemLevel), 15);
				int level = item.itemLevel;
				// The damage level is shifted by the same amounts as GetRarityOffset and clamped
				// to 1..100. A level 20 Legendary looks up damage at 23.
				switch (item.itemRarity)
				{
					case Rarity.Junk:
						level -= 1;
						break;
					case Rarity.Rare:
						level += 1;
						break;
					case Rarity.Extraordinary:
						level += 2;
						break;
					case Rarity.Legendary:
						level += 3;
						break;
				}
				level = Mathf.Clamp(level, 1, 100);
				ItemProgressManager.inst.GetDamageValue(level, avg + (Item.GetRarityOffset(item.itemRarity) + 1), avg + (Item.GetRarityOffset(item.itemRarity) + 1), out secMin, out secMax);
				weaponItem.dMin = secMin;
				weaponItem.dMax = secMax;

				//Scale damage with type (harden + soften bad weapon types)
				switch (item.itemType)
				{
					case ItemType.Sword:
						weaponItem.dMin = (int)(weaponItem.dMin * 0.95f);
						weaponItem.dMax = (int)(weaponItem.dMax * 0.95f);
						break;
					case ItemType.Daggers:
					case ItemType.ShortSwords:
						weaponItem.dMin = (int)(weaponItem.dMin * 0.5f);
						weaponItem.dMax = (int)(weaponItem.dMax * 0.5f);
						break;
					case ItemType.Hammer:
						weaponItem.dMin = (int)(weaponItem.dMin * 1.5f);
						weaponItem.dMax = (int)(weaponItem.dMax * 1.7f);
						break;
					case ItemType.Spear:
					case ItemType.Greatsword:
						weaponItem.dMin = (int)(weaponItem.dMin * 1.4f);
						weaponItem.dMax = (int)(weaponItem.dMax * 1.6f);
						break;
					case ItemType.Shuriken:
						weaponItem.dMin = (int)(weaponItem.dMin * 0.7f);
						weaponItem.dMax = (int)(weaponItem.dMax * 0.7f);
						break;
					case ItemType.Hatchet:
						weaponItem.dMin = (int)(weaponItem.dMin * 1.2f);
						weaponItem.dMax = (int)(weaponItem.dMax * 1.2f);
						break;
					case ItemType.Crossbow:
					case ItemType.FireStaff:
					case ItemType.FrostStaff:
						weaponItem.dMin = (int)(weaponItem.dMin * 1.1f);
						weaponItem.dMax = (int)(weaponItem.dMax * 1.1f);
						break;
					case ItemType.Crystal:
					case ItemType.Wand:
						weaponItem.dMin = (int)(weaponItem.dMin * 0.7f);
						weaponItem.dMax = (int)(weaponItem.dMax * 0.7f);
						break;
				}
			}
			else
			{
				// Non-weapons, shields included, roll protection at their level. Rarity then
				// removes a share: Common up to 5%, Rare 5..10%, Extraordinary 10..15%, Legendary
				// 15..20%. The result is clamped to 1..999. A Legendary rolled at 100 subtracts
				// 15..19 and ends at 81..85.
				item.itemProtection = ItemProgressManager.inst.GetProtectionValue(item.itemLevel, 5f);
				switch (item.itemRarity)
				{
					case Rarity.Junk:
						item.itemProtection -= UnityEngine.Random.Range((int)(item.itemProtection * 0.25f), (int)(item.itemProtection * 0.15f));
						break;
					case Rarity.Common:
						item.itemProtection -= UnityEngine.Random.Range(0, (int)(item.itemProtection * 0.05f));
						break;
					case Rarity.Rare:
						item.itemProtection -= UnityEngine.Random.Range((int)(item.itemProtection * 0.05f), (int)(item.itemProtection * 0.1f));
						break;
					case Rarity.Extraordinary:
						item.itemProtection -= UnityEngine.Random.Range((int)(item.itemProtection * 0.1f), (int)(item.itemProtection * 0.15f));
						break;
					case Rarity.Legendary:
						item.itemProtection -= UnityEngine.Random.Range((int)(item.itemProtection * 0.15f), (int)(item.itemProtection * 0.2f));
						break;
				}
				item.itemProtection = Mathf.Clamp(item.itemProtection, 1, 999);
			}

			int lvlRemove = item.itemLevel;
			int lvlAdd = item.itemLevel;
			// Because the int upper bound is excluded, the minimum-level window is: Junk and
			// Common level-5..level-4, Rare level-4..level-3, Extraordinary level-3..level-2,
			// Legendary level-2..level-1. A level 20 Legendary requires level 18 or 19, clamped to
			// at least 1.
			switch (item.itemRarity)
			{
				case Rarity.Junk:
					lvlRemove = item.itemLevel - 5;
					lvlAdd = item.itemLevel - 3;
					break;
				case Rarity.Common:
					lvlRemove = item.itemLevel - 5;
					lvlAdd = item.itemLevel - 3;
					break;
				case Rarity.Rare:
					lvlRemove = item.itemLevel - 4;
					lvlAdd = item.itemLevel - 2;
					break;
				case Rarity.Extraordinary:
					lvlRemove = item.itemLevel - 3;
					lvlAdd = item.itemLevel - 1;
					break;
				case Rarity.Legendary:
					lvlRemove = item.itemLevel - 2;
					lvlAdd = item.itemLevel;
					break;
			}
			item.minimumLevel = Mathf.Clamp(UnityEngine.Random.Range(lvlRemove, lvlAdd), 1, 60);
			//Assigning of required variables happens here, as we have item level still
			if ((int)item.itemRarity > (int)Rarity.Common)
			{
				//Get a random type of all generated stats, or a random type
				StatType reqType = StatType.Strength;
				// The required stat is one of the item's own bonus stats when it has any, and
				// Strength otherwise.
				if(generatedStats.Count > 0)
				{
					reqType = generatedStats[UnityEngine.Random.Range(0, generatedStats.Count)];
				}
				item.requiredStatType = reqType;

				// The window half-width is the level modulo 5, clamped to 2..5, which in practice
				// means 2..4. Level 23 gives 3, while levels 20 and 21 give 2.
				int cap = item.itemLevel % 5;
				cap = Mathf.Clamp(cap, 2, 5);

				//If character is assigned, our logic changes from required to all above and/or equal
				if(forCharacter != null)
				{
					// For a known character the requirement centres on their current stat. With a
					// stat of 10 and a cap of 3 the roll is 7..12, then clamped to 2..13, so it
					// stays within reach.
					item.requiredStat = UnityEngine.Random.Range(forCharacter.stats.Get(item.requiredStatType) - cap, forCharacter.stats.Get(item.requiredStatType) + cap);
					item.requiredStat = Mathf.Clamp(item.requiredStat, 2, forCharacter.stats.Get(item.requiredStatType) + 3);
				}
				else
				{
					// Without a character the progress manager's curve is read three levels lower
					// (clamped 1..50), and the result is limited to 2..itemLevel.
					item.requiredStat = ItemProgressManager.inst.GetRequiredStat(Mathf.Clamp(item.itemLevel - 3, 1, 50), cap, cap);
					item.requiredStat = Mathf.Clamp(item.requiredStat, 2, item.itemLevel);
				}
			}

			// The visual is chosen after rarity is final, because FindItemVisual filters on
			// rarity. The shield's protection must exist before AssignModifiers divides it for
			// ShieldRegen.
			ItemVisual useVisual = FindItemVisual(item.itemType, item.itemRarity, out item.itemVisual);
			if(item.itemType == ItemType.Shield)
			{
				CalculateShieldProtection(item);
			}
			//Modifiers?
			item.AssignModifiers(fullStats);
			//Name after, so we can take adv. of modifier names
			item.AssignName(useVisual != null && useVisual.replaceType, useVisual != null ? useVisual.typeReplacement : null);
			if (useVisual == null || string.IsNullOrEmpty(useVisual.itemOverrideSprite))
			{
				item.itemSpriteName = GetSprite(item.itemType);
			}
			else
			{
				item.itemSpriteName = useVisual.itemOverrideSprite;
			}

			// The final clamp to MIN_ITEM_VALUE..MAX_ITEM_VALUE covers the stat and modifier
			// additions made after the earlier floor of 1.
			item.itemValue = Mathf.Clamp(item.itemValue, MIN_ITEM_VALUE, MAX_ITEM_VALUE);
			lastDroppedItem = item.itemType;
			if (forCharacter != null)
			{
				forCharacter.LogLootDrop(item.itemType);
			}
			return item;
		}
		Debug.LogError("Failed to create item!");
		Debug.Break();
		return null;
	}


	/// <summary>
	/// Sets a shield's active protection as a share of the health expected at its level: Junk
	/// 10..30% up to Legendary 55..70%. With 500 health, Rare gives 175..250. itemProtection then
	/// shows the truncated value. It works only through the virtual shield hooks, so on a
	/// non-shield the result is 0.
	/// </summary>
	public static void CalculateShieldProtection(Item item)
	{
		//Protection = ACTIVE, basically used interally
		float healthValue = ItemProgressManager.inst.GetHealthAmount(item.itemLevel, Classes.None);
		switch (item.itemRarity)
		{
			case Rarity.Junk:
				item.SetShieldActiveProtection(UnityEngine.Random.Range(0.1f, 0.3f) * healthValue);
				break;
			case Rarity.Common:
				item.SetShieldActiveProtection(UnityEngine.Random.Range(0.25f, 0.4f) * healthValue);
				break;
			case Rarity.Rare:
				item.SetShieldActiveProtection(UnityEngine.Random.Range(0.35f, 0.5f) * healthValue);
				break;
			case Rarity.Extraordinary:
				item.SetShieldActiveProtection(UnityEngine.Random.Range(0.45f, 0.6f) * healthValue);
				break;
			case Rarity.Legendary:
				item.SetShieldActiveProtection(UnityEngine.Random.Range(0.55f, 0.7f) * healthValue);
				break;
		}

		//ITEM PROTECTION, SHOWN IN ITEM
		item.itemProtection = (int)item.GetShieldActiveProtection();
	}

	public static DragonRing GetNewRing()
	{
		// Picks a random perk from the DragonRing table and builds a ring for it.
		return GetNewRing(DragonRing.availableRingsPerks[UnityEngine.Random.Range(0, DragonRing.availableRingsPerks.Length)]);
	}

	public static DragonRing GetNewRing(RingPerk perk)
	{
		DragonRing ring = new DragonRing();
		ring.equipmentSlot = EquipmentSlot.TimedItem;
		ring.perk = perk;
		// Both bounds are ints, so the roll is 0..99. Above 90 (9%), 61..90 (30%), 31..60 (30%)
		// and 0..30 (31%) choose the four Setup tiers.
		float roll = UnityEngine.Random.Range(0, 100);
		//let's do some magic cap
		if (roll > 90)
		{
			ring.Setup(2700f, 4500);
		}
		else if (roll > 60)
		{
			ring.Setup(1800f, 3000);
		}
		else if (roll > 30)
		{
			ring.Setup(1200f, 2000);
		}
		else
		{
			ring.Setup(900f, 1500);
		}
		// Name, sprite and visual come from the ring's own methods and GetSprite, not from the
		// generation pipeline.
		ring.itemName = ring.GetItemName();
		ring.itemSpriteName = GetSprite(ring.itemType);
		ring.itemVisual = ring.GetItemVisual();

		return ring;
	}

	public static Booster GetNewBooster()
	{
		Booster ring = new Booster();
		ring.equipmentSlot = EquipmentSlot.TimedItem;
		ring.perk = BoosterPerk.XPBooster;
		// Every booster is an XP booster with a time of 600, set as ten times sixty.
		ring.time = 10f * 60f;
		ring.itemName = ring.GetItemName();
		ring.itemSpriteName = GetSprite(ring.itemType);
		ring.itemVisual = ring.GetItemVisual();

		return ring;
	}

	/// <summary>
	/// Never returns null. Any type without its own branch, including ItemType.Item, Weapon and
	/// TimedItem, becomes a Sword.
	/// </summary>
	public static Item GetBlankItem(ItemType type)
	{
		Item item = null;
		if (type == ItemType.Sword)
		{
			item = new Sword();
		}
		else if (type == ItemType.Crossbow)
		{
			item = new Crossbow();
		}
		else if (type == ItemType.Axe)
		{
			item = new Axe();
		}
		else if (type == ItemType.Club)
		{
			item = new Club();
		}
		else if (type == ItemType.Bow)
		{
			item = new Bow();
		}
		else if (type == ItemType.Shield)
		{
			item = new Shield();
		}
		else if (type == ItemType.Helmet)
		{
			item = new Helmet();
		}
		else if (type == ItemType.Shoulders)
		{
			item = new Shoulders();
		}
		else if (type == ItemType.Chest)
		{
			item = new ChestPiece();
		}
		else if (type == ItemType.Boots)
		{
			item = new Boots();
		}
		else if (type == ItemType.Gloves)
		{
			item = new Gloves();
		}
		else if (type == ItemType.Hammer)
		{
			item = new Hammer();
		}
		else if (type == ItemType.Spear)
		{
			item = new Spear();
		}
		else if (type == ItemType.Greatsword)
		{
			item = new Greatsword();
		}
		else if (type == ItemType.FireStaff)
		{
			item = new FireStaff();
		}
		else if (type == ItemType.FrostStaff)
		{
			item = new FrostStaff();
		}
		else if (type == ItemType.Daggers)
		{
			item = new Daggers();
		}
		else if (type == ItemType.ShortSwords)
		{
			item = new ShortSwords();
		}
		else if (type == ItemType.Hatchet)
		{
			item = new Hatchet();
		}
		else if (type == ItemType.Booster)
		{
			item = new Booster();
		}
		else if (type == ItemType.DragonRing)
		{
			item = new DragonRing();
		}
		else if (type == ItemType.Shuriken)
		{
			item = new Shuriken();
		}
		else if (type == ItemType.Crystal)
		{
			item = new Crystal();
		}
		else if (type == ItemType.Wand)
		{
			item = new Wand();
		}
		else if (type == ItemType.Tome)
		{
			item = new Tome();
		}
		else
		{
			item = new Sword();
		}
		return item;
	}

	/// <summary>
	/// Guards LoadItemVisuals so it runs once. The CreateWorld methods check it to build the
	/// visuals on demand.
	/// </summary>
	public static bool itemsLoaded = false;
	/// <summary>
	/// Copies the progress manager's cached prefabs into loadedItemVisuals, keyed by object name;
	/// Dictionary.Add throws on a duplicate name. It then builds the shuffled key list, updates the
	/// loading icon, and drops the cache. The flag is set first, so after this no second build can
	/// read the cache.
	/// </summary>
	public static void LoadItemVisuals()
	{
		if (itemsLoaded)
		{
			Debug.LogWarning("Item databse already assembled, skipping...");
			return;
		}
		itemsLoaded = true;
		// The stopwatch started here is stopped in BuildItemDatabase, so that method must run
		// after this one, or sw is still null.
		sw = new System.Diagnostics.Stopwatch();
		sw.Start();
		loadedItemVisuals = new Dictionary<string, ItemVisual>();
		for (int index = 0; index < ItemProgressManager.inst._cachedItems.Count; index++)
		{
			loadedItemVisuals.Add(ItemProgressManager.inst._cachedItems[index].name, ItemProgressManager.inst._cachedItems[index]);
		}
		uTools.Log("--------> Loaded item " + loadedItemVisuals.Count + " visuals", Color.yellow);

		BuildItemDatabase();

		LoadingIcon.inst.ForceRotate();

		//We don't need the cache at this point, remove it
		ItemProgressManager.inst._cachedItems.Clear();
		ItemProgressManager.inst._cachedItems = null;
	}

	public static System.Diagnostics.Stopwatch sw = null;
	/// <summary>
	/// Shuffles every visual key into a random slot of itemStrings. It fills the list with empty
	/// strings first, then places each key by redrawing random slots until it hits an unused one.
	/// The last keys may need many redraws when most slots are taken. It finishes by stopping the
	/// timer and setting itemsReady.
	/// </summary>
	public static void BuildItemDatabase()
	{
		//Scramble the item keys into random slots
		bool[] scrambleState = new bool[loadedItemVisuals.Count];
		itemStrings = new List<string>(scrambleState.Length);
		for (int i = 0; i < loadedItemVisuals.Count; i++)
		{
			itemStrings.Add(string.Empty);
		}

		foreach(string s in loadedItemVisuals.Keys)
		{
			int r = UnityEngine.Random.Range(0, scrambleState.Length);
			while (scrambleState[r] == true)
			{
				r = UnityEngine.Random.Range(0, scrambleState.Length);
			}
			itemStrings[r] = s;
			scrambleState[r] = true;
		}

		sw.Stop();
		uTools.Log(string.Format("--------> Item Database Built - {0}s", (sw.ElapsedMilliseconds / 1000f)), Color.yellow);
		itemsReady = true;
	}

	/// <summary>
	/// Compares the first modifier type both items share; 1 if this item's is higher, -1 if lower, otherwise 0
	/// </summary>
	/// <param name="compare"></param>
	/// <returns></returns>
	public int CompareModifierAgainst(Item compare)
	{
		//Loops through for finding matchers
		if (modifiers != null && compare != null && compare.modifiers != null)
		{
			for (int i = 0; i < modifiers.Count; i++)
			{
				for (int comp = 0; comp < compare.modifiers.Count; comp++)
				{
					//We have found a match, do the math & break out
					if (modifiers[i].type == compare.modifiers[comp].type)
					{
						//Greater than...
						if (modifiers[i].mFlt > compare.modifiers[comp].mFlt)
						{
							return 1;
						}
						else if (modifiers[i].mFlt < compare.modifiers[comp].mFlt)
						{
							return -1;
						}
						return 0;
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Compares only the first modifier of the given type on each side, using mFlt. It returns 0
	/// when either item lacks that type or either list is null.
	/// </summary>
	public int CompareAModifierAgainst(ModifierType type, Item compare)
	{
		//Loops through for finding matchers
		if (modifiers != null && compare != null && compare.modifiers != null)
		{
			for (int i = 0; i < modifiers.Count; i++)
			{
				if (modifiers[i].type == type)
				{
					for (int comp = 0; comp < compare.modifiers.Count; comp++)
					{
						//We have found a match, do the math & break out
						if (type == compare.modifiers[comp].type)
						{
							//Greater than...
							if (modifiers[i].mFlt > compare.modifiers[comp].mFlt)
							{
								return 1;
							}
							else if (modifiers[i].mFlt < compare.modifiers[comp].mFlt)
							{
								return -1;
							}
							return 0;
						}
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Draws a random word from the table for the rarity, and an empty string for any other value.
	/// </summary>
	public static string GetSuffix(Rarity rarity)
	{
		string suffix = string.Empty;
		switch (rarity)
		{
			case Rarity.Junk:
				suffix = junkSuffixes[UnityEngine.Random.Range(0, junkSuffixes.Length)];
				break;
			case Rarity.Common:
				suffix = commonSuffixes[UnityEngine.Random.Range(0, commonSuffixes.Length)];
				break;
			case Rarity.Rare:
				suffix = rareSuffixes[UnityEngine.Random.Range(0, rareSuffixes.Length)];
				break;
			case Rarity.Extraordinary:
				suffix = extraordinarySuffixes[UnityEngine.Random.Range(0, extraordinarySuffixes.Length)];
				break;
			case Rarity.Legendary:
				suffix = legendarySuffixes[UnityEngine.Random.Range(0, legendarySuffixes.Length)];
				break;
		}
		return suffix;
	}

	/// <summary>
	/// Only Junk and Common have prefix tables; any other rarity gives an empty string.
	/// </summary>
	public static string GetPrefix(Rarity rarity)
	{
		string prefix = string.Empty;
		switch (rarity)
		{
			case Rarity.Junk:
				prefix = junkPrefixes[UnityEngine.Random.Range(0, junkPrefixes.Length)];
				break;
			case Rarity.Common:
				prefix = commonPrefixes[UnityEngine.Random.Range(0, commonPrefixes.Length)];
				break;
		}
		return prefix;
	}
	#endregion
}
#endregion
