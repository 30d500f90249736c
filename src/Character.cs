/*
 * Holds one player character's state: identity, class and gender, level and experience, core
 * stats, gold, backpack, equipped items, appearance ids and per-character analytics. Fields and
 * properties without JsonIgnore are what Serialize and Deserialize pass through JsonFx, with
 * converters for the obscured number wrappers, items, item lists and int-keyed dictionaries;
 * JsonIgnore members are set up at runtime instead. Equipment changes go through SetEquippedItem,
 * which marks the slot dirty and re-checks inventory achievements. UpdateWorkingStats then
 * combines base stats with the active weapon set's bonuses and finishes by rebuilding the modifier
 * table that the health, stamina and speed getters read. Each LogStat method feeds three stat sets
 * at once: the saved playerStats, the unsaved tempPlayerStats and the global stats on
 * UserManager.master, and each is gated by CanRecordStats.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using System.Text;
using Pathfinding.Serialization.JsonFx;
using Pathfinding.Serialization;
/// <summary>
/// A plain class with no base type; it reaches the scene only through controller and reaches
/// achievements only through _user, and both are assigned from outside.
/// </summary>
public class Character {

  #region Constants

  /// <summary>
  /// Capacity threshold used by the ULTIPACKRAT check; the constructor creates the backpack with 20
  /// slots, below this value.
  /// </summary>
  [JsonIgnore]
  public const int MAX_BACKPACK_SIZE = 30;
  /// <summary>
  /// Highest level AwardXP advances to; at this level AwardXP pins experience to the current
  /// requirement, and CheckLevellingAchievements grants LEGENDARY.
  /// </summary>
  public const int LEVELCAP = 60;

  #endregion

  #region Character Version

  /// <summary>
  /// Set from GM.version by the constructor and saved with the character.
  /// </summary>
  public float version;

  #endregion

  #region Housekeeping

  [JsonIgnore]
  public bool removeMe = false;

  /// <summary>
  /// Owning user, used for every Awarded and Award call; it is not saved, so after Deserialize it
  /// stays null until assigned, and while it is null CheckInventoryAchievements does nothing.
  /// </summary>
  [JsonIgnore]
  public User _user;

  #endregion

  #region Essentials

  /// <summary>
  /// The constructor assigns a new GUID string here; because of JsonIgnore the id is not written to
  /// the save.
  /// </summary>
  [JsonIgnore]
  public string charID = string.Empty;
  public string playerID;
  public string name;
  [JsonIgnore]
  public string ownerName;
  [JsonIgnore]
  public int networkID;

  public Classes charClass;
  public Gender charGender;

  [JsonIgnore]
  public int index;

  [JsonIgnore]
  public int controllerID;
  [JsonIgnore]
  public int _cameraID;

  [JsonIgnore]
  public bool isLocal;

  /// <summary>
  /// Remote characters report -1 whatever is stored, while the setter stores unconditionally, so a
  /// value set while isLocal is false shows up once isLocal becomes true.
  /// </summary>
  [JsonIgnore]
  public int cameraID {
    get {
      if(isLocal) {
        return _cameraID;
      } else {
        return -1;
      }
    }
    set {
      _cameraID = value;
    }
  }

  [JsonIgnore]
  public CharController controller;

  /// <summary>
  /// Saved with the character; the constructor starts it at InputMode.Controller.
  /// </summary>
  public InputMode inputMode;

  #endregion

  #region Character Level and Progression

  /// <summary>
  /// Obscured wrappers keep these counts encoded in memory; they are not saved, and the constructor
  /// starts them at 2 lives and no vials of either kind.
  /// </summary>
  [JsonIgnore]
  public ObscuredInt lives;
  [JsonIgnore]
  public ObscuredInt healthVials;
  [JsonIgnore]
  public ObscuredInt manaVials;

  /* Character Gameplay Progression */
  [JsonIgnore]
  public ObscuredUint _experience;
  [JsonIgnore]
  public ObscuredInt _level;
  [JsonIgnore]
  public ObscuredInt _pointsToSpend;
  [JsonIgnore]
  public ObscuredUint _gold;
  [JsonIgnore]
  public ObscuredInt _bonusHealth;
  [JsonIgnore]
  public ObscuredInt _bonusStamina;

  /// <summary>
  /// Four ability slots; SetClass and ProcessLegacyAbilities both build it with exactly four
  /// entries, and ProcessLegacyAbilities rebuilds it when it is null or any other length.
  /// </summary>
  public List<AbilityType> currentLoadout;

  /* Character Stats */

  public CharacterStats stats;

  /// <summary>
  /// Saved per-character counters fed by every LogStat call; tempPlayerStats receives the same
  /// increments but is not saved and starts empty in each constructed character.
  /// </summary>
  public PlayerStats playerStats;
  [JsonIgnore]
  public PlayerStats tempPlayerStats;

  public string _headid;
  public string _skinid;
  public string _hairid;

  /// <summary>
  /// Colour is saved as three floats because the Color property is JsonIgnore; the constructor sets
  /// each channel to 0.59.
  /// </summary>
  public float skinToneR;
  public float skinToneG;
  public float skinToneB;
  /// <summary>
  /// The getter always builds alpha as 0 and the setter drops alpha, so only the RGB channels
  /// round-trip.
  /// </summary>
  [JsonIgnore]
  public Color skinTone {
    get {
      return new Color(skinToneR, skinToneG, skinToneB, 0f);
    }
    set {
      skinToneR = value.r;
      skinToneG = value.g;
      skinToneB = value.b;
    }
  }

  /// <summary>
  /// Per-slot visibility flags indexed by the EquipmentSlot integer value; IsHidden and SetHidden
  /// ignore slot values at or beyond the array length, which is 10 for a new character.
  /// </summary>
  public bool[] hidden;

  /// <summary>
  /// Plain-typed facade over the obscured backing field; this property, not the JsonIgnore backing
  /// field, is what gets written and read, so the save holds the plain number. The other
  /// progression properties below follow the same pattern.
  /// </summary>
  public uint experience {
    get { return (uint)_experience; }
    set { _experience = (ObscuredUint)value; }
  }

  public int level {
    get { return (int)_level; }
    set { _level = (ObscuredInt)value; }
  }

  public int pointsToSpend {
    get { return (int)_pointsToSpend; }
    set { _pointsToSpend = (ObscuredInt)value; }
  }

  public uint gold {
    get { return (uint)_gold; }
    set { _gold = (ObscuredUint)value; }
  }

  public int bonusHealth {
    get { return (int)_bonusHealth; }
    set { _bonusHealth = (ObscuredInt)value; }
  }

  public int bonusStamina {
    get { return (int)_bonusStamina; }
    set { _bonusStamina = (ObscuredInt)value; }
  }

  /* Backpack */

  public Container backpack;

  #endregion

  #region Character Equipment

  /// <summary>
  /// Sum of itemProtection over equipped items outside the three hand slots, rebuilt by
  /// UpdateWorkingStats.
  /// </summary>
  [JsonIgnore]
  public int itemProtection;
  [JsonIgnore]
  public float characterAdditionalDamage;
  [JsonIgnore]
  public float damageMitigation;
  /// <summary>
  /// Set by UpdateWorkingStats from the active weapon slot; while true, the left-hand item's stats
  /// and modifiers are left out of both totals.
  /// </summary>
  [JsonIgnore]
  public bool twoHandEquipped;

  public LootShrine shrine = new LootShrine();

  /// <summary>
  /// Saved drop counts keyed by the ItemType integer value; IntKeyDictionaryConverter is registered
  /// in both Serialize and Deserialize to handle this int-keyed dictionary.
  /// </summary>
  public Dictionary<int, int> lootDrops = new Dictionary<int, int>();
  /// <summary>
  /// totalDrops is -1 until CheckLootDrops sums lootDrops; it is not saved, so a loaded character
  /// starts at -1 and the first LogLootDrop or GetLootPercentage call rebuilds it from the
  /// dictionary.
  /// </summary>
  [JsonIgnore]
  private int totalDrops = -1;

  /// <summary>
  /// The lookups stop at the first entry whose equipmentSlot matches, while SetEquippedItem
  /// overwrites every matching entry.
  /// </summary>
  public List<Item> equippedItems = new List<Item>();
  /// <summary>
  /// Selects the active weapon set: true uses the RightHand item, false uses the RightHandAlt item,
  /// in both the stat totals and the modifier table.
  /// </summary>
  public bool primaryWeapon = true;
  /// <summary>
  /// Slots changed by SetEquippedItem; each slot is listed at most once because it is added only
  /// when absent.
  /// </summary>
  [JsonIgnore]
  public List<EquipmentSlot> dirtySlots = new List<EquipmentSlot>();
  /// <summary>
  /// Replaced wholesale by UpdateActiveModifiers, holding one combined ItemModifier per modifier
  /// type.
  /// </summary>
  [JsonIgnore]
  public Dictionary<ModifierType, ItemModifier> activeModifiers = new Dictionary<ModifierType, ItemModifier>();
  /// <summary>
  /// moveMultiplier and mudMoveMultiplier are reset to 1.0 and then raised by the PassiveSpeed and
  /// PassiveSpeedInMud totals in UpdateActiveModifiers; effectMoveMultiplier is not touched in this
  /// class.
  /// </summary>
  [JsonIgnore]
  public float moveMultiplier = 1.0f;
  [JsonIgnore]
  public float mudMoveMultiplier = 1.0f;
  [JsonIgnore]
  public float effectMoveMultiplier = 1.0f;

  #endregion

  #region Character Misc

  [JsonIgnore]
  public string backupCharacter = string.Empty;
  /// <summary>
  /// Base stats plus the active equipment's bonuses, rebuilt by UpdateWorkingStats; GetMaxStamina
  /// reads Endurance from here, so its result reflects the last rebuild.
  /// </summary>
  [JsonIgnore]
  public CharacterStats workingStats = new CharacterStats();
  /// <summary>
  /// Only the equipment part of workingStats, rebuilt alongside it.
  /// </summary>
  [JsonIgnore]
  public CharacterStats itemOnly = new CharacterStats();
  /// <summary>
  /// Entry most recently chosen or created by LoadOrCreateCustomDetails or CreateCustomDetails; it
  /// is the same object stored in customItemDetails, so edits made through it are saved.
  /// </summary>
  [JsonIgnore]
  public SerialisedItemDetails currentCustomItemDetails;

  public List<SerialisedItemDetails> customItemDetails = new List<SerialisedItemDetails>();

  /// <summary>
  /// Builds a new level 1 local character with a 20-slot backpack, two lives and a fresh GUID. Each
  /// of the four core stats starts at 1, so TotalSpentStatPoints returns 0 until points are spent.
  /// </summary>
  public Character() {
    charID = Pathfinding.Util.Guid.NewGuid().ToString();

    removeMe = false;

    version = GM.version;

    playerID = string.Empty;
    name = string.Empty;
    isLocal = true;

    controllerID = -1;

    // Goes through the property setter, which stores the value regardless of isLocal.
    cameraID = 0;
    index = 0;

    lives = 2;
    healthVials = 0;
    manaVials = 0;

    inputMode = InputMode.Controller;
    charClass = Classes.None;
    charGender = Gender.MALE;

    playerStats = new PlayerStats();
    tempPlayerStats = new PlayerStats();

    experience = 0;
    level = 1;
    pointsToSpend = 0;

    stats = new CharacterStats();
    stats.Set(StatType.Defense, 1);
    stats.Set(StatType.Endurance, 1);
    stats.Set(StatType.Luck, 1);
    stats.Set(StatType.Strength, 1);

    _headid = string.Empty;
    _hairid = string.Empty;
    _skinid = string.Empty;

    skinToneR = 0.59f;
    skinToneB = 0.59f;
    skinToneG = 0.59f;

    hidden = new bool[10];
    for(int i = 0; i < hidden.Length; i++) {
      hidden[i] = false;
    }

    bonusHealth = 0;
    bonusStamina = 0;

    gold = 0;

    backpack = new Container(20);

    primaryWeapon = true;
    equippedItems = new List<Item>();
  }

  /// <summary>
  /// Picks the prefab by class and gender, and any gender other than MALE gets the _Female variant.
  /// Classes without a case, including None and Cleric, log a message and fall back to the male
  /// fighter prefab.
  /// </summary>
  public String prefabName {
    get {
      switch(charClass) {
        default: Debug.Log("Player tried to spawn a character with no class! This shouldn't happen!"); return "Player_Fighter";
        case Classes.Fighter: return charGender == Gender.MALE ? "Player_Fighter" : "Player_Fighter_Female";
        case Classes.FireLord: return charGender == Gender.MALE ? "Player_FireLord" : "Player_FireLord_Female";
        case Classes.IceWizard: return charGender == Gender.MALE ? "Player_IceWizard" : "Player_IceWizard_Female";
        case Classes.Rogue: return charGender == Gender.MALE ? "Player_Rogue" : "Player_Rogue_Female";
      }
    }
  }
  
  #endregion

  #region JSON Serialisation

  /// <summary>
  /// Registers the same six converters as Serialize; a member written by one of those converters
  /// can only be read back if the reader has the matching converter.
  /// </summary>
  public static Character Deserialize(string s) {
    JsonReaderSettings r = new JsonReaderSettings();
    r.AddTypeConverter(new IntKeyDictionaryConverter());
    r.AddTypeConverter(new ItemConverter());
    r.AddTypeConverter(new ItemListConverter());
    r.AddTypeConverter(new OUintConverter());
    r.AddTypeConverter(new OIntConverter());
    r.AddTypeConverter(new OIntConverterArray());
    Character result = null;
    JsonReader reader = new JsonReader(s, r);
    result = (Character)reader.Deserialize(typeof(Character));
    return result;
  }

  /// <summary>
  /// Writes public members not marked JsonIgnore; for example experience is written through its
  /// uint property, and the obscured _experience field behind it is skipped.
  /// </summary>
  public static string Serialize(Character c) {
    StringBuilder sb = new StringBuilder();
    JsonWriterSettings w = new JsonWriterSettings();
    w.AddTypeConverter(new IntKeyDictionaryConverter());
    w.AddTypeConverter(new ItemListConverter());
    w.AddTypeConverter(new ItemConverter());
    w.AddTypeConverter(new OUintConverter());
    w.AddTypeConverter(new OIntConverter());
    w.AddTypeConverter(new OIntConverterArray());

    JsonWriter writer = new JsonWriter(sb, w);
    writer.Write(c);
    return sb.ToString();
  }

  #endregion

  #region Character Setup and Customisation

  /// <summary>
  /// With applyDefaultAbility true, any previous loadout is discarded and replaced by four slots:
  /// the first upgrade's ability from the class unlock sequence, then three None entries. Pass
  /// false to change class while leaving the loadout untouched.
  /// </summary>
  public void SetClass(Classes c, bool applyDefaultAbility = true) {
    charClass = c;
    uTools.Log(name + " is now a " + charClass.ToString(), Color.green);
    if(applyDefaultAbility) {
      currentLoadout = new List<AbilityType>() {
        ItemProgressManager.inst.GetClassUnlockSequence(c).upgrades[0].unlockedAbility,
        AbilityType.None,
        AbilityType.None,
        AbilityType.None,
      };
    }
  }

  public void SetGender(Gender g) {
    charGender = g;
    uTools.Log(name + " is now " + charGender.ToString(), Color.green);
  }

  /// <summary>
  /// Sets only identity; class, gender and visual defaults are applied by separate calls.
  /// </summary>
  public void SetupNew(string pID, string cname) {
    playerID = pID;
    name = cname;
  }

  /// <summary>
  /// Fills only the head, hair and skin ids that are empty, using the defaults for the current
  /// class and gender, and leaves ids already set alone. It does nothing for None or for classes
  /// without a case. Call it after SetClass and SetGender, since the choice depends on both.
  /// </summary>
  public void GetDefaultVisualItems() {
    if(charClass == Classes.None)
      return;

    switch(charClass) {
      case Classes.Fighter:
        if(charGender == Gender.MALE) {
          _headid = string.IsNullOrEmpty(_headid) ? ("36dad33d94d1cd89-2ae1247ac024795e") : _headid;
          _hairid = string.IsNullOrEmpty(_hairid) ? ("8360f7c36f63902c-24d53ad5bcb15763") : _hairid;
          _skinid = string.IsNullOrEmpty(_skinid) ? ("21a6e795e28dae71-2d135b5f9d396685") : _skinid;
        } else {
          _headid = string.IsNullOrEmpty(_headid) ? ("6d02103980e4cf1d-ca330242d7992776") : _headid;
          _hairid = string.IsNullOrEmpty(_hairid) ? ("8cf5f82c862542c3-4e01e6cb97790b66") : _hairid;
          _skinid = string.IsNullOrEmpty(_skinid) ? ("e8198dda8727be30-2d380e5c9c0c03cf") : _skinid;
        }
        break;
      case Classes.FireLord:
        if(charGender == Gender.MALE) {
          _headid = string.IsNullOrEmpty(_headid) ? ("c4e32edc213f8234-5b1f1466a5401df5") : _headid;
          _hairid = string.IsNullOrEmpty(_hairid) ? ("fa35b933b5402f2d-861fb19b959418dd") : _hairid;
          _skinid = string.IsNullOrEmpty(_skinid) ? ("d3670a4bf5547623-ed7cb09b6525e0d7") : _skinid;
        } else {
          _headid = string.IsNullOrEmpty(_headid) ? ("b0bef2f50f22ee2e-d881bf61d4c12b42") : _headid;
          _hairid = string.IsNullOrEmpty(_hairid) ? ("de065cb5620c244b-b4ceb864ac6d5a0b") : _hairid;
          _skinid = string.IsNullOrEmpty(_skinid) ? ("54330e5690ea4217-181707dd1275befb") : _skinid;
        }
        break;
      case Classes.IceWizard:
        if(charGender == Gender.MALE) {
          _headid = string.IsNullOrEmpty(_headid) ? ("2ab56cca94341277-1e77f54a0dc48922") : _headid;
          _hairid = string.IsNullOrEmpty(_hairid) ? ("fa83edcb6be2781a-b5cded3b46a4e1c4") : _hairid;
          _skinid = string.IsNullOrEmpty(_skinid) ? ("f23ed7a32e811bbe-fb23babe11b73efe") : _skinid;
        } else {
          _headid = string.IsNullOrEmpty(_headid) ? ("11f656119c5c6711-199a4921256078fc") : _headid;
          _hairid = string.IsNullOrEmpty(_hairid) ? ("6d4c5ba921f134df-8885b9254497652f") : _hairid;
          _skinid = string.IsNullOrEmpty(_skinid) ? ("00ee3c9700e41e69-9a4517223736d000") : _skinid;
        }
        break;
      case Classes.Rogue:
        if(charGender == Gender.MALE) {
          _headid = string.IsNullOrEmpty(_headid) ? ("557b8d104793c1bd-8e5b208ff3c916e6") : _headid;
          _hairid = string.IsNullOrEmpty(_hairid) ? ("545cfa6ba8c5c965-e40727f999ca19eb") : _hairid;
          _skinid = string.IsNullOrEmpty(_skinid) ? ("e088e69705d0b432-ea9ea3c223d1e813") : _skinid;
        } else {
          _headid = string.IsNullOrEmpty(_headid) ? ("c4b381bc1634a56f-912feb42e8f9f2be") : _headid;
          _hairid = string.IsNullOrEmpty(_hairid) ? ("0ea24c0afebc5639-54fb02803e3e5053") : _hairid;
          _skinid = string.IsNullOrEmpty(_skinid) ? ("d4250fbf98444c92-96d9cfea2415040b") : _skinid;
        }
        break;
    }
  }

  /// <summary>
  /// Unlike GetDefaultVisualItems, this overwrites the skin id unconditionally with the class and
  /// gender default. ResetDefaultHair and ResetDefaultHead follow the same pattern with the same
  /// default ids, so any change to a default must be kept in step across all four methods.
  /// </summary>
  public void ResetDefaultSkin() {
    if(charClass == Classes.None)
      return;

    switch(charClass) {
      case Classes.Fighter:
        if(charGender == Gender.MALE) {
          _skinid = "21a6e795e28dae71-2d135b5f9d396685";
        } else {
          _skinid = "e8198dda8727be30-2d380e5c9c0c03cf";
        }
        break;
      case Classes.FireLord:
        if(charGender == Gender.MALE) {
          _skinid = "d3670a4bf5547623-ed7cb09b6525e0d7";
        } else {
          _skinid = "54330e5690ea4217-181707dd1275befb";
        }
        break;
      case Classes.IceWizard:
        if(charGender == Gender.MALE) {
          _skinid = "f23ed7a32e811bbe-fb23babe11b73efe";
        } else {
          _skinid = "00ee3c9700e41e69-9a4517223736d000";
        }
        break;
      case Classes.Rogue:
        if(charGender == Gender.MALE) {
          _skinid = "e088e69705d0b432-ea9ea3c223d1e813";
        } else {
          _skinid = "d4250fbf98444c92-96d9cfea2415040b";
        }
        break;
    }
  }

  /// <summary>
  /// Unconditional hair reset; the ids match the hair defaults in GetDefaultVisualItems.
  /// </summary>
  public void ResetDefaultHair() {
    if(charClass == Classes.None)
      return;

    switch(charClass) {
      case Classes.Fighter:
        if(charGender == Gender.MALE) {
          _hairid = "8360f7c36f63902c-24d53ad5bcb15763";
        } else {
          _hairid = "8cf5f82c862542c3-4e01e6cb97790b66";
        }
        break;
      case Classes.FireLord:
        if(charGender == Gender.MALE) {
          _hairid = "fa35b933b5402f2d-861fb19b959418dd";
        } else {
          _hairid = "de065cb5620c244b-b4ceb864ac6d5a0b";
        }
        break;
      case Classes.IceWizard:
        if(charGender == Gender.MALE) {
          _hairid = "fa83edcb6be2781a-b5cded3b46a4e1c4";
        } else {
          _hairid = "6d4c5ba921f134df-8885b9254497652f";
        }
        break;
      case Classes.Rogue:
        if(charGender == Gender.MALE) {
          _hairid = "545cfa6ba8c5c965-e40727f999ca19eb";
        } else {
          _hairid = "0ea24c0afebc5639-54fb02803e3e5053";
        }
        break;
    }
  }

  /// <summary>
  /// Unconditional head reset; the ids match the head defaults in GetDefaultVisualItems.
  /// </summary>
  public void ResetDefaultHead() {
    if(charClass == Classes.None)
      return;

    switch(charClass) {
      case Classes.Fighter:
        if(charGender == Gender.MALE) {
          _headid = "36dad33d94d1cd89-2ae1247ac024795e";
        } else {
          _headid = "6d02103980e4cf1d-ca330242d7992776";
        }
        break;
      case Classes.FireLord:
        if(charGender == Gender.MALE) {
          _headid = "c4e32edc213f8234-5b1f1466a5401df5";
        } else {
          _headid = "b0bef2f50f22ee2e-d881bf61d4c12b42";
        }
        break;
      case Classes.IceWizard:
        if(charGender == Gender.MALE) {
          _headid = "2ab56cca94341277-1e77f54a0dc48922";
        } else {
          _headid = "11f656119c5c6711-199a4921256078fc";
        }
        break;
      case Classes.Rogue:
        if(charGender == Gender.MALE) {
          _headid = "557b8d104793c1bd-8e5b208ff3c916e6";
        } else {
          _headid = "c4b381bc1634a56f-912feb42e8f9f2be";
        }
        break;
    }
  }
  #endregion

  #region Rewards

  /// <summary>
  /// Gold is always added, but the analytics call returns early outside gameplay, so gold earned
  /// then does not count toward the gold stat.
  /// </summary>
  public void EarnGold(uint val) {
    gold += val;
    LogStat_GoldCollected((int)val);
  }

  #endregion

  #region Custom Item Details
  /// <summary>
  /// Returns the first entry with a matching id, or null when there is none;
  /// currentCustomItemDetails is not changed.
  /// </summary>
  public SerialisedItemDetails LoadCustomDetails(string id) {
    return customItemDetails.Find(p => p.id == id);
  }

  /// <summary>
  /// Reuses the stored entry for item.id when one exists, otherwise builds one from the item and
  /// appends it, so repeated calls for the same id add no duplicates. A null item skips the lookup
  /// and always leads to a new entry being stored.
  /// </summary>
  public void LoadOrCreateCustomDetails(CustomisationItem item) {
    if(item != null) {
      currentCustomItemDetails = customItemDetails.Find(p => p.id == item.id);      
    } else {
      currentCustomItemDetails = null;
    }

    if(currentCustomItemDetails == null) {
      currentCustomItemDetails = new SerialisedItemDetails();
      currentCustomItemDetails.SerialiseFrom(item);
      customItemDetails.Add(currentCustomItemDetails);
    }
  }

  /// <summary>
  /// Appends without checking for an existing id, so two calls with one id leave two entries and
  /// LoadCustomDetails returns the first.
  /// </summary>
  public void CreateCustomDetails(string id) {
    currentCustomItemDetails = new SerialisedItemDetails();
    currentCustomItemDetails.id = id;
    customItemDetails.Add(currentCustomItemDetails);
  }

  /// <summary>
  /// Removes every entry with that id; currentCustomItemDetails is left pointing at whatever it
  /// held.
  /// </summary>
  public void DeleteCustomDetails(string id) {
    customItemDetails.RemoveAll(p => p.id == id);
  }

  #endregion

  #region Inventory

  #region Equipment Query

  /// <summary>
  /// An item with minimumLevel -1 is never equippable here and reports no issue flags. Otherwise
  /// all three checks run and each is reported separately, so a caller can show every reason at
  /// once; e.g. a level 8 character with Strength 3, facing an item that needs level 10 and
  /// Strength 5, gets both levelIssue and statIssue true.
  /// </summary>
  public bool CanEquip(Item item, out bool levelIssue, out bool statIssue, out bool classIssue) {
    levelIssue = statIssue = classIssue = false;
    if(item.minimumLevel != -1) {
      classIssue = !item.CanBeEquippedBy(charClass);
      if(stats.Get(item.requiredStatType) < item.requiredStat) {
        statIssue = true;
      }
      if(level < item.minimumLevel) {
        levelIssue = true;
      }
      if(!statIssue && !levelIssue && !classIssue) {
        return true;
      } else {
        return false;
      }
    }
    return false;
  }

  /// <summary>
  /// Same rules as the overload above, without reporting which check failed.
  /// </summary>
  public bool CanEquip(Item item) {
    bool levelIssue = false;
    bool statIssue = false;
    bool classIssue = false;
    if(item.minimumLevel != -1) {
      classIssue = !item.CanBeEquippedBy(charClass);
      if(stats.Get(item.requiredStatType) < item.requiredStat) {
        statIssue = true;
      }
      if(level < item.minimumLevel) {
        levelIssue = true;
      }
      if(!statIssue && !levelIssue && !classIssue) {
        return true;
      } else {
        return false;
      }
    }
    return false;
  }

  /// <summary>
  /// Swaps in place: the item takes its slot, and whatever GetEquippedItem returned goes into the
  /// backpack index the item vacated. For an empty RightHand or LeftHand, GetEquippedItem first
  /// equips a default sword or shield, and that default is what ends up in the backpack. For other
  /// empty slots, null is written into the backpack list.
  /// </summary>
  public void EquipInventoryItem(Item item) {
    int index = backpack.items.IndexOf(item);
    if(index != -1) {
      EquipmentSlot s = item.equipmentSlot;
      Item newItem = backpack.items[index];
      Item oldItem = GetEquippedItem(s);

      Debug.Log("(WEAPON SWAP) - Equipping item via inventory");
      SetEquippedItem(s, newItem);
      backpack.items[index] = oldItem;

      CheckInventoryAchievements();
    } else {
      Debug.LogError(name + " tried to equip " + item.itemName + " but it wasn't in their inventory!");
    }
  }

  /// <summary>
  /// When the backpack is full the item is not added, unless force is true, which lets the count
  /// exceed capacity; achievements are checked either way.
  /// </summary>
  public void AddItemToBackpack(Item i, bool force = false) {
    if(backpack.items.Count < backpack.capacity || force) {
      backpack.items.Add(i);
    }
    CheckInventoryAchievements();
  }

  /// <summary>
  /// Each award is guarded by Awarded, so calls after it is earned only re-test the conditions.
  /// WELLDRESSED needs exactly nine equipped entries; ULTIPACKRAT needs a full backpack whose
  /// capacity has reached MAX_BACKPACK_SIZE.
  /// </summary>
  public void CheckInventoryAchievements() {
    if(_user == null) return;

    if(!_user.Awarded("WELLDRESSED") && equippedItems.Count == 9) {
      _user.Award("WELLDRESSED");
    }

    if(!_user.Awarded("SOSHINY")) {
      for(int i = 0; i < equippedItems.Count; i++) {
        if(equippedItems[i] != null && equippedItems[i].itemRarity == Rarity.Legendary) {
          _user.Award("SOSHINY");
          break;
        }
      }
    }

    if(!_user.Awarded("PACKRAT") && backpack.items.Count >= backpack.capacity) {
      _user.Award("PACKRAT");
    }

    if(!_user.Awarded("ULTIPACKRAT") && backpack.items.Count >= backpack.capacity && backpack.capacity >= MAX_BACKPACK_SIZE) {
      _user.Award("ULTIPACKRAT");
    }
  }

  /// <summary>
  /// Removes the item, flags it dropped and spawns a world pickup at pos; the position is only used
  /// for that pickup.
  /// </summary>
  public void DiscardInventoryItem(Item item, Vector3 pos) {
    int index = backpack.items.IndexOf(item);
    if(index != -1) {
      Item itemToDiscard = backpack.items[index];
      backpack.RemoveItem(item);
      itemToDiscard.dropped = true;
      itemToDiscard.CreateWorldItemPickup(pos);
      CheckInventoryAchievements();
      Debug.Log(name + " discarded " + item.itemName + " - " + item.GetType().ToString());
    } else {
      Debug.LogError(name + " tried to discard " + item.itemName + " but it wasn't in their inventory!");
    }
  }

  /// <summary>
  /// Same as DiscardInventoryItem without spawning a pickup.
  /// </summary>
  public void DiscardInventoryItemNoPickup(Item item) {
    int index = backpack.items.IndexOf(item);
    if(index != -1) {
      Item itemToDiscard = backpack.items[index];
      backpack.RemoveItem(item);
      itemToDiscard.dropped = true;
      CheckInventoryAchievements();
      Debug.Log(name + " discarded " + item.itemName + " - " + item.GetType().ToString());
    } else {
      Debug.LogError(name + " tried to discard " + item.itemName + " but it wasn't in their inventory!");
    }
  }

  /// <summary>
  /// Unlike GetEquippedItem, this never creates default gear, so it returns false for an empty hand
  /// slot.
  /// </summary>
  public bool HasEquippedItem(EquipmentSlot slot) {
    if(equippedItems == null)
      equippedItems = new List<Item>();
    for(int i = 0; i < equippedItems.Count; i++) {
      if(equippedItems[i].equipmentSlot == slot) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Returns the first entry for the slot. An empty RightHand or LeftHand is filled on the spot
  /// with a level 1 common sword or shield whose four bonus stats are zeroed, and that item is
  /// added to equippedItems. The getter therefore changes state and does not return null for those
  /// two slots; any other empty slot returns null.
  /// </summary>
  public Item GetEquippedItem(EquipmentSlot slot) {
    Item temp = null;

    if(equippedItems == null)
      equippedItems = new List<Item>();

    for(int i = 0; i < equippedItems.Count; i++) {
      if(equippedItems[i].equipmentSlot == slot) {
        temp = equippedItems[i];
        break;
      }
    }

    if(temp == null && slot == EquipmentSlot.RightHand) {
      Debug.LogWarning("Giving the player a sword since they have no weapons in their right hand slot");
      temp = Item.GetNewItem(ItemType.Sword, 1, 1, Rarity.Common);
      temp.itemBonusStats.Set(StatType.Defense, 0);
      temp.itemBonusStats.Set(StatType.Endurance, 0);
      temp.itemBonusStats.Set(StatType.Luck, 0);
      temp.itemBonusStats.Set(StatType.Strength, 0);
      temp.itemVisual = "SwordSteelShort";
      equippedItems.Add(temp);
    } else if(temp == null && slot == EquipmentSlot.LeftHand) {
      Debug.LogWarning("Giving the player a shield because they had no shield in their inventory");
      temp = Item.GetNewItem(ItemType.Shield, 1, 1, Rarity.Common);
      temp.itemBonusStats.Set(StatType.Defense, 0);
      temp.itemBonusStats.Set(StatType.Endurance, 0);
      temp.itemBonusStats.Set(StatType.Luck, 0);
      temp.itemBonusStats.Set(StatType.Strength, 0);
      temp.itemVisual = "ShieldWoodRound";
      temp.itemSpriteName = "shield_round";
      equippedItems.Add(temp);
    }

    return temp;
  }

  /// <summary>
  /// Replaces every entry whose slot matches, or appends when none does. A right-hand item is also
  /// flagged as the priority weapon, and the slot joins dirtySlots once.
  /// </summary>
  public void SetEquippedItem(EquipmentSlot slot, Item item) {
    bool found = false;
    for(int i = 0; i < equippedItems.Count; i++) {
      if(equippedItems[i].equipmentSlot == slot) {
        found = true;
        equippedItems[i] = item;
      }
    }

    if(!found) {
      equippedItems.Add(item);
    }

    if(item != null && item.equipmentSlot == EquipmentSlot.RightHand) {
      item.isPriority = true;
    }

    if(!dirtySlots.Contains(slot)) {
      dirtySlots.Add(slot);
    }

    CheckInventoryAchievements();
  }

  #endregion

  #region Priority Swapping

  /// <summary>
  /// Returns the first flagged item among the first backpack.contains entries. If none is flagged,
  /// it picks a random right-hand item from the backpack, so consecutive calls can return different
  /// items; it returns null when the backpack holds no right-hand items.
  /// </summary>
  public Item GetPriorityItem() {
    Item item = null;
    for(int i = 0; i < backpack.contains; i++) {
      if(backpack.items[i] != null) {
        if(backpack.items[i].isPriority) {
          item = backpack.items[i];
          break;
        }
      }
    }

    if(item == null) {
      if(backpack.GetItemsForSlot(EquipmentSlot.RightHand) > 0) {
        List<Item> invWeapons = backpack.GetAllItemsForSlot(EquipmentSlot.RightHand);
        item = invWeapons[UnityEngine.Random.Range(0, invWeapons.Count)];
      }
    }
    return item;
  }

  /// <summary>
  /// The current priority item, which may be the random fallback from GetPriorityItem, has its flag
  /// cleared and takes item's order value before item is flagged.
  /// </summary>
  public void SetPriorityItem(Item item) {
    Item obj = GetPriorityItem();
    if(obj != null) {
      obj.isPriority = false;
      obj.order = item.order;
    }
    item.isPriority = true;
    Debug.Log("Item " + item.itemName + " is now the priority weapon!");
  }

  /// <summary>
  /// Moves the priority item into RightHand and adds the previous right-hand weapon to the
  /// backpack, returning false when there is no candidate. The outgoing weapon was flagged when
  /// SetEquippedItem equipped it, so it can be the flagged item found on the next call, letting
  /// repeated calls toggle between two weapons.
  /// </summary>
  public bool SwapWeaponWithPriorityItem() {
    Item item = GetPriorityItem();
    if(item != null) {
      Item oldWeapon = GetEquippedItem(EquipmentSlot.RightHand);
      Debug.Log("(WEAPON SWAP) - Equipping item via priority swap");
      SetEquippedItem(EquipmentSlot.RightHand, item);
      backpack.RemoveItem(item);
      backpack.AddItemToContainer(oldWeapon);
      return true;
    }
    return false;
  }

  #endregion

  #endregion

  #region Character Stats

  /// <summary>
  /// Counts points above the starting value of 1 in each core stat; e.g. Defense 3, Endurance 1,
  /// Luck 2 and Strength 5 give 2 + 0 + 1 + 4 = 7.
  /// </summary>
  public int TotalSpentStatPoints() {
    int i = 0;
    i += (stats.Get(StatType.Defense) - 1);
    i += (stats.Get(StatType.Endurance) - 1);
    i += (stats.Get(StatType.Luck) - 1);
    i += (stats.Get(StatType.Strength) - 1);
    return i;
  }

  /// <summary>
  /// Rebuilds workingStats as base stats plus equipment bonuses, and itemOnly as the bonuses alone.
  /// Only the active weapon counts, the left hand counts only when that weapon is not two-handed,
  /// and itemProtection comes only from slots outside the hands. It ends by rebuilding modifiers
  /// with the same two-hand result so both totals agree. With primaryWeapon true and an empty
  /// RightHand, the GetEquippedItem call here equips a default sword.
  /// </summary>
  public void UpdateWorkingStats() {
    workingStats = new CharacterStats();
    itemOnly = new CharacterStats();
    workingStats.Add(stats);

    twoHandEquipped = false;
    if(primaryWeapon && GetEquippedItem(EquipmentSlot.RightHand) != null) {
      if(GetEquippedItem(EquipmentSlot.RightHand).isTwoHanded) {
        twoHandEquipped = true;
      }
    } else if(!primaryWeapon && GetEquippedItem(EquipmentSlot.RightHandAlt) != null) {
      if(GetEquippedItem(EquipmentSlot.RightHandAlt).isTwoHanded) {
        twoHandEquipped = true;
      }
    }

    itemProtection = 0;
    for(int i = 0; i < equippedItems.Count; i++) {
      if(equippedItems[i] != null) {
        if(equippedItems[i].equipmentSlot == EquipmentSlot.LeftHand) {
          if(!twoHandEquipped) {
            workingStats.Add(equippedItems[i].itemBonusStats);
            itemOnly.Add(equippedItems[i].itemBonusStats);
          }
        } else if(equippedItems[i].equipmentSlot == EquipmentSlot.RightHand || equippedItems[i].equipmentSlot == EquipmentSlot.RightHandAlt) {
          if((equippedItems[i].equipmentSlot == EquipmentSlot.RightHand && primaryWeapon) || (equippedItems[i].equipmentSlot == EquipmentSlot.RightHandAlt && !primaryWeapon)) {
            workingStats.Add(equippedItems[i].itemBonusStats);
            itemOnly.Add(equippedItems[i].itemBonusStats);
          }
        } else {
          workingStats.Add(equippedItems[i].itemBonusStats);
          itemOnly.Add(equippedItems[i].itemBonusStats);
          itemProtection += equippedItems[i].itemProtection;
        }
      }
    }

    UpdateActiveModifiers(twoHandEquipped);
  }

  /// <summary>
  /// Moves one unspent point into the chosen stat and does nothing when none are left; AwardXP
  /// grants one point per level gained.
  /// </summary>
  public void SpendExperiencePoint(StatType type) {
    if(pointsToSpend > 0) {
      stats.Set(type, stats.Get(type) + 1);
      pointsToSpend -= 1;
      Debug.Log(name + " spent 1 point on " + type.ToString());
    }
  }

  /// <summary>
  /// godMode returns a fixed very large value. Otherwise damage is base Strength times 0.25, e.g.
  /// Strength 40 gives 10; it reads stats, not workingStats, so item Strength bonuses are not
  /// included.
  /// </summary>
  public float GetAttackDamage(CharController owner) {
    if(owner.godMode)
      return 9999999;

    float baseDamage = (stats.Get(StatType.Strength)) * 0.25f; // No base starts at strength 0, 100 strength adds 25 damage

    return baseDamage;
  }

  /// <summary>
  /// Health for the class and level from ItemProgressManager, plus the PassiveHealth total
  /// truncated to int, plus bonusHealth; e.g. 120 + (int)7.9 + 5 gives 132.
  /// </summary>
  public int GetTotalHealth(CharController owner) {
    int health = ItemProgressManager.inst.GetHealthAmount(level, charClass);
    if(activeModifiers.ContainsKey(ModifierType.PassiveHealth)) {
      health += (int)activeModifiers[ModifierType.PassiveHealth].mFlt;
    }
    health += bonusHealth;
    return health;
  }

  /// <summary>
  /// Class base plus one point per Endurance above 1 in workingStats, so equipment Endurance
  /// counts, then the PassiveStamina total and bonusStamina; e.g. a base of 10 with Endurance 4
  /// gives 13 before those additions.
  /// </summary>
  public float GetMaxStamina(CharController owner) {
    float stamina = ItemProgressManager.inst.GetStaminaClassModifier(charClass) + (workingStats.Get(StatType.Endurance) - 1) * 1.0f;
    if(activeModifiers.ContainsKey(ModifierType.PassiveStamina)) {
      stamina += activeModifiers[ModifierType.PassiveStamina].mFlt;
    }
    stamina += bonusStamina;
    return stamina;
  }
  #endregion


  #region Modifiers

  /// <summary>
  /// Rebuilds the table from equipped items, skipping the left hand under a two-handed weapon and
  /// skipping the inactive weapon slot. Each modifier whose class list includes charClass is merged
  /// into a single ItemModifier per type through ItemModifier.Add; modifiers for other classes are
  /// ignored. The speed multipliers are then 1 plus the merged mFlt, e.g. 0.25 gives 1.25.
  /// </summary>
  public void UpdateActiveModifiers(bool twoHandEquipped) {
    activeModifiers = new Dictionary<ModifierType, ItemModifier>();

    foreach(Item i in equippedItems) {
      if(i.equipmentSlot == EquipmentSlot.LeftHand && twoHandEquipped)
        continue;

      if((i.equipmentSlot == EquipmentSlot.RightHand && !primaryWeapon) || (i.equipmentSlot == EquipmentSlot.RightHandAlt && primaryWeapon))
        continue;

      if(i.modifiers != null) {
        for(int k = 0; k < i.modifiers.Count; k++) {
          bool classApplies = i.modifiers[k].ClassContains(charClass);
          if(activeModifiers.ContainsKey(i.modifiers[k].type) && classApplies) {
            activeModifiers[i.modifiers[k].type].Add(i.modifiers[k]);
          } else if(classApplies) {
            ItemModifier im = new ItemModifier(i.modifiers[k].type);
            im.Add(i.modifiers[k]);
            activeModifiers.Add(im.type, im);
          }
        }
      }
    }

    moveMultiplier = 1.0f;
    if(activeModifiers.ContainsKey(ModifierType.PassiveSpeed)) {
      moveMultiplier += activeModifiers[ModifierType.PassiveSpeed].mFlt;
    }

    mudMoveMultiplier = 1.0f;
    if(activeModifiers.ContainsKey(ModifierType.PassiveSpeedInMud)) {
      mudMoveMultiplier += activeModifiers[ModifierType.PassiveSpeedInMud].mFlt;
    }
  }

  /// <summary>
  /// These three queries read the table from the last UpdateActiveModifiers call; a missing type
  /// gives false or 0.
  /// </summary>
  public bool HasActiveModifier(ModifierType type) {
    return activeModifiers.ContainsKey(type);
  }

  public float GetModifierValueFloat(ModifierType type) {
    if(activeModifiers.ContainsKey(type)) {
      return activeModifiers[type].mFlt;
    } else {
      return 0.0f;
    }
  }

  public int GetModifierValueInt(ModifierType type) {
    if(activeModifiers.ContainsKey(type)) {
      return activeModifiers[type].mInt;
    } else {
      return 0;
    }
  }
  #endregion

  #region Character Experience & Progression  
  /// <summary>
  /// A level of 0 is first treated as 1. Below the cap the amount is added and the next threshold
  /// is checked once, so one call raises the level by at most one even if the amount covers more.
  /// Each level gained adds a stat point, logs the level-up and plays controller effects. E.g. at
  /// level 3 with a level 4 threshold of 500 and 480 XP, awarding 30 gives 510 and level 4. At the
  /// cap the amount is discarded, though it is still logged.
  /// </summary>
  public void AwardXP(uint amount) {
    if(level == 0) {
      level = 1;
    }

    if(level < LEVELCAP) {
      experience += amount;
      if(experience >= RequiredExperience(level + 1)) {
        Debug.LogWarning(string.Format("{0} levelled up to level {1}!", name, level + 1));
        level++;
        pointsToSpend++;

        LogStat_LevelUp();

        if(controller != null) {
          controller.LevelUpEffects();
        } else {
          Debug.LogError("---> OH OH, we are missing our reference to our CharController!");
        }
      }
    } else {
      experience = RequiredExperience(level);
    }

    LogStat_IncrementXP((int)amount);
  }

  /// <summary>
  /// Tickets are counted on the shared user data under UserManager.master rather than on the
  /// character; the scroll stat is logged with its default amount of 1.
  /// </summary>
  public void AwardDragonTicket() {
    UserManager.master.s.dragonTickets++;
    LogStat_DragonScrollCollected();
    Debug.Log(string.Format("{0} earned a Dragon Ticket. Now has {1} tickets", name, UserManager.master.s.dragonTickets));
  }

  /// <summary>
  /// Fraction of the way from the current level's threshold to the next; e.g. thresholds 400 and
  /// 600 with 450 XP give 50 / 200 = 0.25. The unsigned subtraction expects experience to be at
  /// least the current threshold.
  /// </summary>
  public float NormalizedLevelProgress() {
    float progress = 0.0f;

    uint currentLevelXP = RequiredExperience(this.level);
    if(currentLevelXP < 0) {
      currentLevelXP = 0;
    }
    uint characterProgressAgainstLevel = this.experience - currentLevelXP;
    uint neededProgressAgainstLevel = RequiredExperience(this.level + 1) - currentLevelXP;

    progress = (float)(characterProgressAgainstLevel) / (float)(neededProgressAgainstLevel);

    return progress;
  }

  /// <summary>
  /// Level 1 needs 0; other levels come from ItemProgressManager and are compared in AwardXP with
  /// total accumulated experience.
  /// </summary>
  public uint RequiredExperience(int checkLevel) {
    if(checkLevel == 1) {
      return 0;
    } else {
      return (uint)ItemProgressManager.inst.GetRequiredXPAmount(checkLevel);
    }
  }
  #endregion

  #region Analytics

  /// <summary>
  /// False only when a GM instance exists and its state is not Game; with no GM instance at all,
  /// stats are recorded.
  /// </summary>
  private bool CanRecordStats {
    get {
      if(GM.inst != null) {
        if(GM.inst.state != GameState.Game) {
          return false;
        }
      }
      return true;
    }
  }

  public void LogStat_HealthPotionConsumed() {
    if(!CanRecordStats) return;

    playerStats.AddHealthPotionConsumed();
    tempPlayerStats.AddHealthPotionConsumed();
    UserManager.master.s.globalStats.AddHealthPotionConsumed();
  }

  public void LogStat_ManaPotionConsumed() {
    if(!CanRecordStats) return;

    playerStats.AddManaPotionConsumed();
    tempPlayerStats.AddManaPotionConsumed();
    UserManager.master.s.globalStats.AddManaPotionConsumed();
  }

  public void LogStat_IncrementXP(int amount) {
    if(!CanRecordStats) return;

    playerStats.AddXPEarned(amount);
    tempPlayerStats.AddXPEarned(amount);
    UserManager.master.s.globalStats.AddXPEarned(amount);
  }

  public void LogStat_IncrementPlayTime(float time) {
    if(!CanRecordStats) return;

    playerStats.IncrementPlayTime(time);
    tempPlayerStats.IncrementPlayTime(time);
    UserManager.master.s.globalStats.IncrementPlayTime(time);
  }

  /// <summary>
  /// After recording the kill, it tests only the weapon award whose branch matches itemType, using
  /// global kill counts at 300, and WIZARDWARS uses fire and frost staff kills combined. The
  /// Hammer, Sword and Spear awards also pass this character's own kills for that weapon divided by
  /// 300.
  /// </summary>
  public void LogStat_EnemyKill(EnemyAnalyticsKey type, ItemType itemType) {
    if(!CanRecordStats) return;

    playerStats.AddEnemyKill(type, itemType, charClass);
    tempPlayerStats.AddEnemyKill(type, itemType, charClass);
    UserManager.master.s.globalStats.AddEnemyKill(type, itemType, charClass);

    // Achievement code for weapon usage
    if(itemType == ItemType.Hammer && !_user.Awarded("HAMMERTIME") && UserManager.master.s.globalStats.GetKillsWithItemType(ItemType.Hammer) >= 300) {
      _user.Award("HAMMERTIME", playerStats.GetKillsWithItemType(ItemType.Hammer) / 300);
    } else if(itemType == ItemType.Sword && !_user.Awarded("SHARP") && UserManager.master.s.globalStats.GetKillsWithItemType(ItemType.Sword) >= 300) {
      _user.Award("SHARP", playerStats.GetKillsWithItemType(ItemType.Sword) / 300);
    } else if(itemType == ItemType.Spear && !_user.Awarded("KEEPDIST") && UserManager.master.s.globalStats.GetKillsWithItemType(ItemType.Spear) >= 300) {
      _user.Award("KEEPDIST", playerStats.GetKillsWithItemType(ItemType.Spear) / 300);
    } else if(itemType == ItemType.Daggers && !_user.Awarded("STABSTAB") && UserManager.master.s.globalStats.GetKillsWithItemType(ItemType.Daggers) >= 300) {
      _user.Award("STABSTAB");
    } else if(itemType == ItemType.FireStaff || itemType == ItemType.FrostStaff) {
      if(!_user.Awarded("WIZARDWARS") && (UserManager.master.s.globalStats.GetKillsWithItemType(ItemType.FireStaff) + UserManager.master.s.globalStats.GetKillsWithItemType(ItemType.FrostStaff)) >= 300) {
        _user.Award("WIZARDWARS");
      }
    } else if(itemType == ItemType.Axe && !_user.Awarded("AXING") && UserManager.master.s.globalStats.GetKillsWithItemType(ItemType.Axe) >= 300) {
      _user.Award("AXING");
    } else if(itemType == ItemType.Hatchet && !_user.Awarded("LUMBERJACK") && UserManager.master.s.globalStats.GetKillsWithItemType(ItemType.Hatchet) >= 300) {
      _user.Award("LUMBERJACK");
    } else if(itemType == ItemType.Shuriken && !_user.Awarded("NINJA") && UserManager.master.s.globalStats.GetKillsWithItemType(ItemType.Shuriken) >= 300) {
      _user.Award("NINJA");
    } else if(itemType == ItemType.Crossbow && !_user.Awarded("BULLSEYE") && UserManager.master.s.globalStats.GetKillsWithItemType(ItemType.Crossbow) >= 300) {
      _user.Award("BULLSEYE");
    } else if(itemType == ItemType.ShortSwords && !_user.Awarded("DOUBLEFUN") && UserManager.master.s.globalStats.GetKillsWithItemType(ItemType.ShortSwords) >= 300) {
      _user.Award("DOUBLEFUN");
    } else if(itemType == ItemType.Crystal && !_user.Awarded("CRYSTALLINE") && UserManager.master.s.globalStats.GetKillsWithItemType(ItemType.Crystal) >= 300) {
      _user.Award("CRYSTALLINE");
    }

    // favourites
    if(!_user.Awarded("FAVOURITES")) {
      // Reads the kill count on the active weapon in the set chosen by primaryWeapon.
      if(GetEquippedItem(primaryWeapon ? EquipmentSlot.RightHand : EquipmentSlot.RightHandAlt).GetKills() >= 300) {
        _user.Award("FAVOURITES");
      }
    }

    // Enemy Kills
    if(!_user.Awarded("BRAWLER") && UserManager.master.s.globalStats.fKills >= 500) {
      _user.Award("BRAWLER");
    }
    if(!_user.Awarded("PYROMANIAC") && UserManager.master.s.globalStats.flKills >= 500) {
      _user.Award("PYROMANIAC");
    }
    if(!_user.Awarded("COLDSHOULDER") && UserManager.master.s.globalStats.iwKills >= 500) {
      _user.Award("COLDSHOULDER");
    }
    if(!_user.Awarded("STABDARK") && UserManager.master.s.globalStats.rKills >= 500) {
      _user.Award("STABDARK");
    }

    // Magic Use
    if(!_user.Awarded("PRESTO") && UserManager.master.s.globalStats.GetKillsWithItemType(ItemType.Wand) >= 300) {
      _user.Award("PRESTO");
    }
    if(!_user.Awarded("BOOKWORM") && UserManager.master.s.globalStats.GetKillsWithItemType(ItemType.Tome) >= 50) {
      _user.Award("BOOKWORM");
    }
  }

  public void LogStat_KilledBy(EnemyAnalyticsKey type) {
    if(!CanRecordStats) return;

    playerStats.AddKilledBy(type);
    tempPlayerStats.AddKilledBy(type);
    UserManager.master.s.globalStats.AddKilledBy(type);
  }

  /// <summary>
  /// Every death raises the total, but a per-cause counter is added only for the listed damage
  /// types, so any other type counts toward the total alone; enemyAnalyticsKey is used only for
  /// enemy deaths.
  /// </summary>
  public void LogStat_DeathBy(CharController.DamageType lastDamageType, EnemyAnalyticsKey enemyAnalyticsKey) {
    if(!CanRecordStats) return;

    playerStats.AddPlayerDeath();
    tempPlayerStats.AddPlayerDeath();
    UserManager.master.s.globalStats.AddPlayerDeath();

    if(lastDamageType == CharController.DamageType.Enemy) {
      playerStats.AddDeathViaEnemy(enemyAnalyticsKey);
      tempPlayerStats.AddDeathViaEnemy(enemyAnalyticsKey);
      UserManager.master.s.globalStats.AddDeathViaEnemy(enemyAnalyticsKey);
    } else if(lastDamageType == CharController.DamageType.Fall) {
      playerStats.AddDeathViaFall();
      tempPlayerStats.AddDeathViaFall();
      UserManager.master.s.globalStats.AddDeathViaFall();
    } else if(lastDamageType == CharController.DamageType.Lava) {
      playerStats.AddDeathViaLava();
      tempPlayerStats.AddDeathViaLava();
      UserManager.master.s.globalStats.AddDeathViaLava();
    } else if(lastDamageType == CharController.DamageType.Self) {
      playerStats.AddDeathViaSelf();
      tempPlayerStats.AddDeathViaSelf();
      UserManager.master.s.globalStats.AddDeathViaSelf();
    } else if(lastDamageType == CharController.DamageType.Trap) {
      playerStats.AddDeathViaTrap();
      tempPlayerStats.AddDeathViaTrap();
      UserManager.master.s.globalStats.AddDeathViaTrap();
    } else if(lastDamageType == CharController.DamageType.Water) {
      playerStats.AddDeathViaWater();
      tempPlayerStats.AddDeathViaWater();
      UserManager.master.s.globalStats.AddDeathViaWater();
    } else if(lastDamageType == CharController.DamageType.Dragon) {
      playerStats.AddDeathViaDragon();
      tempPlayerStats.AddDeathViaDragon();
      UserManager.master.s.globalStats.AddDeathViaDragon();
    }
  }

  public void LogStat_DamageDealt(float amount) {
    if(!CanRecordStats) return;

    playerStats.AddDamageDealt(amount);
    tempPlayerStats.AddDamageDealt(amount);
    UserManager.master.s.globalStats.AddDamageDealt(amount);
  }

  public void LogStat_DamageReceived(float amount) {
    if(!CanRecordStats) return;

    playerStats.AddDamageReceived(amount);
    tempPlayerStats.AddDamageReceived(amount);
    UserManager.master.s.globalStats.AddDamageReceived(amount);
  }

  public void LogStat_PrimaryAttack() {
    if(!CanRecordStats) return;

    playerStats.AddPrimaryAttack();
    tempPlayerStats.AddPrimaryAttack();
    UserManager.master.s.globalStats.AddPrimaryAttack();
  }

  public void LogStat_SecondaryAttack() {
    if(!CanRecordStats) return;

    playerStats.AddSecondaryAttack();
    tempPlayerStats.AddSecondaryAttack();
    UserManager.master.s.globalStats.AddSecondaryAttack();
  }

  public void LogStat_SpecialAttack() {
    if(!CanRecordStats) return;

    playerStats.AddSpecialAttack();
    tempPlayerStats.AddSpecialAttack();
    UserManager.master.s.globalStats.AddSpecialAttack();
  }

  public void LogStat_TimeSprinting(float amount) {
    if(!CanRecordStats) return;

    playerStats.AddTimeSprinting(amount);
    tempPlayerStats.AddTimeSprinting(amount);
    UserManager.master.s.globalStats.AddTimeSprinting(amount);
  }

  public void LogStat_ChestOpened() {
    if(!CanRecordStats) return;

    playerStats.AddChestOpened();
    tempPlayerStats.AddChestOpened();
    UserManager.master.s.globalStats.AddChestOpened();
  }

  public void LogStat_TimeInLava(float amount) {
    if(!CanRecordStats) return;

    playerStats.AddTimeInLava(amount);
    tempPlayerStats.AddTimeInLava(amount);
    UserManager.master.s.globalStats.AddTimeInLava(amount);
  }

  public void LogStat_ShortClimb() {
    if(!CanRecordStats) return;

    playerStats.AddShortClimb();
    tempPlayerStats.AddShortClimb();
    UserManager.master.s.globalStats.AddShortClimb();
  }

  public void LogStat_HighClimb() {
    if(!CanRecordStats) return;

    playerStats.AddHighClimb();
    tempPlayerStats.AddHighClimb();
    UserManager.master.s.globalStats.AddHighClimb();
  }

  public void LogStat_Jump() {
    if(!CanRecordStats) return;

    playerStats.AddJump();
    tempPlayerStats.AddJump();
    UserManager.master.s.globalStats.AddJump();
  }

  /// <summary>
  /// CASHEDUP is checked against the global gold stat at 2000, so amounts passed while
  /// CanRecordStats is false neither count toward it nor trigger it.
  /// </summary>
  public void LogStat_GoldCollected(int amount) {
    if(!CanRecordStats) return;

    playerStats.AddGoldCollected(amount);
    tempPlayerStats.AddGoldCollected(amount);
    UserManager.master.s.globalStats.AddGoldCollected(amount);

    if(UserManager.master.s.globalStats.gold >= 2000 && !_user.Awarded("CASHEDUP")) {
      _user.Award("CASHEDUP");
    }
  }

  public void LogStat_DragonScrollCollected(int amount = 1) {
    if(!CanRecordStats) return;

    playerStats.AddDragonScrollCollected(amount);
    tempPlayerStats.AddDragonScrollCollected(amount);
    UserManager.master.s.globalStats.AddDragonScrollCollected(amount);
  }

  public void LogStat_LootPickedUp(int amount = 1) {
    if(!CanRecordStats) return;

    playerStats.AddLootPickup(amount);
    tempPlayerStats.AddLootPickup(amount);
    UserManager.master.s.globalStats.AddLootPickup(amount);
  }

  /// <summary>
  /// Level achievements are checked from here after the stat update, so they see the level AwardXP
  /// has already raised.
  /// </summary>
  public void LogStat_LevelUp() {
    if(!CanRecordStats) return;

    playerStats.AddLevelUp();
    tempPlayerStats.AddLevelUp();
    UserManager.master.s.globalStats.AddLevelUp();

    CheckLevellingAchievements();
  }

  /// <summary>
  /// Thresholds are cumulative, so reaching level 15 checks the class's 5, 10 and 15 awards plus
  /// NOVICE in one call. Class-specific awards exist for Fighter, FireLord, IceWizard and Rogue
  /// only; other classes can earn just the shared ones.
  /// </summary>
  public void CheckLevellingAchievements() {
    if(!CanRecordStats) return;
    // Apprentice & Journeyman Awards
    if(level >= 5) {
      if(this.charClass == Classes.Fighter) {
        if(!_user.Award("APRFIGHTER")) {
          _user.Award("APRFIGHTER");
        }
      } else if(this.charClass == Classes.FireLord) {
        if(!_user.Award("APRFLORD")) {
          _user.Award("APRFLORD");
        }
      } else if(this.charClass == Classes.IceWizard) {
        if(!_user.Award("APRWIZ")) {
          _user.Award("APRWIZ");
        }
      } else if(this.charClass == Classes.Rogue) {
        if(!_user.Award("APRROGUE")) {
          _user.Award("APRROGUE");
        }
      }
    }
    if(level >= 10) {
      if(!_user.Awarded("NOVICE")) {
        _user.Award("NOVICE");
      }
      if(this.charClass == Classes.Fighter) {
        if(!_user.Award("EXPFIGHTER")) {
          _user.Award("EXPFIGHTER");
        }
      } else if(this.charClass == Classes.FireLord) {
        if(!_user.Award("EXPFLORD")) {
          _user.Award("EXPFLORD");
        }
      } else if(this.charClass == Classes.IceWizard) {
        if(!_user.Award("EXPWIZ")) {
          _user.Award("EXPWIZ");
        }
      } else if(this.charClass == Classes.Rogue) {
        if(!_user.Award("EXPROGUE")) {
          _user.Award("EXPROGUE");
        }
      }
    }
    if(level >= 15) {
      if(this.charClass == Classes.Fighter) {
        if(!_user.Award("MTRFIGHTER")) {
          _user.Award("MTRFIGHTER");
        }
      } else if(this.charClass == Classes.FireLord) {
        if(!_user.Award("MTRFLORD")) {
          _user.Award("MTRFLORD");
        }
      } else if(this.charClass == Classes.IceWizard) {
        if(!_user.Award("MTRWIZ")) {
          _user.Award("MTRWIZ");
        }
      } else if(this.charClass == Classes.Rogue) {
        if(!_user.Award("MTRROGUE")) {
          _user.Award("MTRROGUE");
        }
      }
    }

    // Veteran Awards
    if(level >= 20) {
      if(!_user.Awarded("PRACTISED")) {
        _user.Award("PRACTISED");
      }
    }

    // Reaching level 30 earns PERSISTENT.
    if(level >= 30) {
      if(!_user.Awarded("PERSISTENT")) {
        _user.Award("PERSISTENT");
      }
    }

    // Master Awards
    if(level >= 40) {
      if(!_user.Awarded("SEASONED")) {
        _user.Award("SEASONED");
      }
    }
    if(level >= 50) {
      if(!_user.Awarded("EXPERIENCED")) {
        _user.Award("EXPERIENCED");
      }
    }
    if(level >= LEVELCAP) {
      if(!_user.Awarded("LEGENDARY")) {
        _user.Award("LEGENDARY");
      }
    }
  }

  public void LogStat_SwitchPulled() {
    if(!CanRecordStats) return;

    playerStats.AddSwitchPulled();
    tempPlayerStats.AddSwitchPulled();
    UserManager.master.s.globalStats.AddSwitchPulled();
  }

  public void LogStat_BarrelPickedUp() {
    if(!CanRecordStats) return;

    playerStats.AddBarrelPickedUp();
    tempPlayerStats.AddBarrelPickedUp();
    UserManager.master.s.globalStats.AddBarrelPickedUp();
  }

  public void LogStat_NPCSpokenTo() {
    if(!CanRecordStats) return;

    playerStats.AddNPCSpokenTo();
    tempPlayerStats.AddNPCSpokenTo();
    UserManager.master.s.globalStats.AddNPCSpokenTo();

    // GIFTGAB uses this character's own count of 200, unlike most awards here, which use global
    // stats.
    if(playerStats.npcsSpokenTo >= 200 && !_user.Awarded("GIFTGAB")) {
      _user.Award("GIFTGAB");
    }
  }

  public void LogStat_CheckpointActivated() {
    if(!CanRecordStats) return;

    playerStats.AddCheckpointActivated();
    tempPlayerStats.AddCheckpointActivated();
    UserManager.master.s.globalStats.AddCheckpointActivated();
  }
  #endregion

  /// <summary>
  /// Slot values outside the array read as not hidden.
  /// </summary>
  public bool IsHidden(EquipmentSlot slot) {
    int slotID = (int)slot;
    if(hidden.Length > slotID) {
      return hidden[slotID];
    }
    return false;
  }

  /// <summary>
  /// Writes to slot values outside the array are ignored.
  /// </summary>
  public void SetHidden(EquipmentSlot slot, bool state) {
    int slotID = (int)slot;
    if(hidden.Length > slotID) {
      hidden[slotID] = state;
    }
  }

  /// <summary>
  /// Linear search of the loadout; a null or empty loadout gives false, and searching for
  /// AbilityType.None matches empty slots.
  /// </summary>
  public bool IsAbilityInSlot(AbilityType type) {
    if(currentLoadout != null && currentLoadout.Count > 0) {
      for(int i = 0; i < currentLoadout.Count; i++) {
        if(currentLoadout[i] == type) {
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// CheckLootDrops runs first so totalDrops equals the sum of saved counts before this drop adds
  /// one; the per-type count and the total move together.
  /// </summary>
  public void LogLootDrop(ItemType type) {
    CheckLootDrops();

    if(lootDrops.ContainsKey((int)type)) {
      lootDrops[(int)type]++;
    } else {
      lootDrops.Add((int)type, 1);
    }
    totalDrops++;
  }

  /// <summary>
  /// Share of all drops that were this type, e.g. 3 swords out of 12 drops gives 0.25; a type never
  /// dropped gives 0.
  /// </summary>
  public float GetLootPercentage(ItemType type) {
    CheckLootDrops();

    if(lootDrops.ContainsKey((int)type)) {
      return (float)lootDrops[(int)type] / (float)totalDrops;
    } else {
      return 0.0f;
    }
  }

  public void PrintLootDropPercentages() {
  }

  /// <summary>
  /// Repairs a loadout that is null or not four slots long by rebuilding it from class and level:
  /// slot 0 gets the class's starting ability, and slots 1 to 3 fill at levels 5, 10 and 15. E.g. a
  /// level 12 Rogue gets Stealth, StunMine, BladeWhirl and None. A four-slot loadout is left as it
  /// is, whatever it contains, and classes without a case keep four None entries.
  /// </summary>
  public void ProcessLegacyAbilities() {
    bool modified = false;
    if(this.currentLoadout == null) {
      this.currentLoadout = new List<AbilityType> { AbilityType.None, AbilityType.None, AbilityType.None, AbilityType.None };
      modified = true;
      Debug.Log("Loadout is null, rebuilding...");
    }
    if(this.currentLoadout.Count != 4) {
      this.currentLoadout = new List<AbilityType> { AbilityType.None, AbilityType.None, AbilityType.None, AbilityType.None };
      modified = true;
      Debug.Log("Loadout is incorrectly sized, rebuilding... ");
    }

    if(modified) {
      switch(charClass) {
        case Classes.Fighter:
          this.currentLoadout[0] = AbilityType.ShieldPush;
          if(level >= 5) this.currentLoadout[1] = AbilityType.Vortex;
          if(level >= 10) this.currentLoadout[2] = AbilityType.Whirlwind;
          if(level >= 15) this.currentLoadout[3] = AbilityType.Beserk;
          break;
        case Classes.FireLord:
          this.currentLoadout[0] = AbilityType.Ignite;
          if(level >= 5) this.currentLoadout[1] = AbilityType.FireSpin;
          if(level >= 10) this.currentLoadout[2] = AbilityType.AimedFlames;
          if(level >= 15) this.currentLoadout[3] = AbilityType.FireRain;
          break;
        case Classes.IceWizard:
          this.currentLoadout[0] = AbilityType.FlashFreeze;
          if(level >= 5) this.currentLoadout[1] = AbilityType.IceSpin;
          if(level >= 10) this.currentLoadout[2] = AbilityType.AimedIce;
          if(level >= 15) this.currentLoadout[3] = AbilityType.IceRain;
          break;
        case Classes.Rogue:
          this.currentLoadout[0] = AbilityType.Stealth;
          if(level >= 5) this.currentLoadout[1] = AbilityType.StunMine;
          if(level >= 10) this.currentLoadout[2] = AbilityType.BladeWhirl;
          if(level >= 15) this.currentLoadout[3] = AbilityType.FlashPowder;
          break;
      }

      Debug.LogWarning(string.Format("Rebuilt ability loadout for {0}:", name));
      for(int i = 0; i < this.currentLoadout.Count; i++) {
        Debug.LogWarning(string.Format("{0}:{1}", i, this.currentLoadout[i]));
      }
    }
  }

  #region Helpers
  /// <summary>
  /// Once the total is not -1 it is left as it is, and only LogLootDrop changes it afterwards.
  /// </summary>
  private void CheckLootDrops() {
    if(totalDrops == -1) { // Loaded Character, need to reobtain total drop count
      totalDrops = 0;
      foreach(KeyValuePair<int, int> entry in lootDrops) {
        totalDrops += entry.Value;
      }
    }
  }

  /// <summary>
  /// Three-letter labels for the four core stats; any other value returns the placeholder text.
  /// </summary>
  public static string StatShortenedString(StatType type) {
    switch(type) {
      default: return "THIS SHOULDN'T HAPPEN";
      case StatType.Strength: return "STR";
      case StatType.Defense: return "DEF";
      case StatType.Endurance: return "END";
      case StatType.Luck: return "LUC";
    }
  }

  /// <summary>
  /// Label of the special-attack resource for each class; classes without a case, such as None, get
  /// MANA.
  /// </summary>
  public static string GetSpecialAttackConsumableString(Classes targetClass) {
    switch(targetClass) {
      default: return "MANA";
      case Classes.Fighter: return "RAGE";
      case Classes.IceWizard: return "FROST";
      case Classes.FireLord: return "EMBER";
      case Classes.Rogue: return "SHADOW";
      case Classes.Cleric: return "GLORY";
    }
  }
  #endregion
}
