/*
 * Holds one stat modifier on an item: a ModifierType, a main amount (mFlt), a second amount (mInt)
 * that some types use as a percent chance or threshold, and a class bit code (rClass). Static
 * helpers pick a random active or passive type from two static lists, filtering by item level,
 * item type and rarity. Another static helper prices a modifier on top of a level-based item
 * value. Instances build their tooltip text with GetDescription and merge amounts of the same type
 * with Add. They also record which classes may use them as bits that ClassContains tests, where a
 * code of 0 means no class restriction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class ItemModifier {
    /// <summary>
    /// Second amount. In GetDescription it is the percent chance for the over-time, chance and crit
    /// types, and the HP percent threshold for ActiveThresholdExtraDamage.
    /// </summary>
    public int mInt;
    /// <summary>
    /// Main amount: a flat value such as damage or HP for most types, or a fraction shown times 100
    /// as a percent for types like PassiveSpeed, PassiveKnockback and ActiveAttackSpeedIncrease.
    /// </summary>
    public float mFlt;
    public ModifierType type;
    /// <summary>
    /// Bit code of allowed classes built by SetClassRequirements; ClassContains reads 0 as open to
    /// every class.
    /// </summary>
    public int rClass;

    /// <summary>
    /// Pools the random pickers draw from. Types outside both lists, such as ActiveFire,
    /// ActiveLightning, ActiveStun, ActiveExplodeOnKill and ShieldRegen, are never returned by the
    /// pickers, though GetDescription still has text for each of them.
    /// </summary>
    public static List<ModifierType> activeModifiers;
    public static List<ModifierType> passiveModifiers;

    /// <summary>
    /// Fills both lists once, before the class is first used. List order decides which entry the
    /// random pickers reach from a given start index.
    /// </summary>
    static ItemModifier() {
        activeModifiers = new List<ModifierType>{
            ModifierType.ActiveDamage,
            ModifierType.ActiveHeal,
            ModifierType.ActiveIce,
            ModifierType.ActiveHeavyAttack,
            ModifierType.ActiveSkeletonDamage,
            ModifierType.ActiveOrcDamage,
            ModifierType.ActiveRatDamage,
            ModifierType.ActiveSlugDamage,
            ModifierType.ActiveFireDamage,
            ModifierType.ActiveIceDamage,
            ModifierType.ActivePoisonOverTime,
            ModifierType.ActiveFireOverTime,
            ModifierType.ActiveLightningOverTime,
            ModifierType.ActiveThresholdExtraDamage,
            ModifierType.ActiveHealthOnKill,
            ModifierType.ActiveStaminaOnKill,
            ModifierType.ActiveCritChance,
            ModifierType.ActiveAttackSpeedIncrease
        };

        passiveModifiers = new List<ModifierType> {
            ModifierType.PassiveThorns,
            ModifierType.PassiveSpeed,
            ModifierType.PassiveHealth,
            ModifierType.PassiveXP,
            ModifierType.PassiveKnockback,
            ModifierType.PassiveHeal,
            ModifierType.PassiveDodge,
            ModifierType.PassiveDodgeCost,
            ModifierType.PassiveHealthRestore,
            ModifierType.PassiveStamina,
            ModifierType.PassivePoisonResist,
            ModifierType.PassiveFireResist,
            ModifierType.PassiveManaRestore,
            ModifierType.PassiveFireChance,
            ModifierType.PassiveElectricChance,
            ModifierType.PassivePoisonChance,
            ModifierType.PassiveFreezeChance,
            ModifierType.PassiveExtraFireDamage,
            ModifierType.PassiveHealthRegenOnShieldBlock,
            ModifierType.PassiveSpearDamage,
            ModifierType.PassiveSwordDamage,
            ModifierType.PassiveAxeDamage,
            ModifierType.PassiveClubDamage,
            ModifierType.PassiveCrossbowDamage,
            ModifierType.PassiveGreatswordDamage,
            ModifierType.PassiveHammerDamage,
            ModifierType.PassiveFireStaffDamage,
            ModifierType.PassiveFrostStaffDamage,
            ModifierType.PassiveCrystalDamage,
            ModifierType.PassiveWandsDamage,
            ModifierType.PassiveDaggerDamage,
            ModifierType.PassiveShortSwordDamage,
            ModifierType.PassiveSpeedInMud,
            ModifierType.PassiveShurikenDamage,
            ModifierType.PassiveTomeDamage,
            ModifierType.PassiveHatchetDamage };
    }

    /// <summary>
    /// Gates both heal types behind item level 10: level 9 gives false and level 10 gives true.
    /// Every other type passes at any level.
    /// </summary>
    public static bool CheckLevel(ModifierType m, int level) {

        if (m == ModifierType.PassiveHeal && level < 10)
            return false;

        if (m == ModifierType.ActiveHeal && level < 10)
            return false;

        return true;
    }

    /// <summary>
    /// Restrictions by item type. The shield-block regen type is allowed only on shields, and
    /// shields and tomes each reject their own set of weapon-specific damage types. Active types
    /// are never rejected here, and item types with no rule accept everything.
    /// </summary>
    public static bool CheckType(ModifierType m, ItemType type) {

        if (m == ModifierType.PassiveHealthRegenOnShieldBlock && type != ItemType.Shield)
            return false;

        if (type == ItemType.Shield) { //Shield
            if (m == ModifierType.PassiveCrossbowDamage
                || m == ModifierType.PassiveGreatswordDamage
                || m == ModifierType.PassiveHammerDamage
                || m == ModifierType.PassiveSpearDamage
                || m == ModifierType.PassiveFireStaffDamage
                || m == ModifierType.PassiveDaggerDamage
                || m == ModifierType.PassiveShortSwordDamage
                || m == ModifierType.PassiveShurikenDamage
                || m == ModifierType.PassiveFrostStaffDamage
                || m == ModifierType.PassiveTomeDamage
                )
                return false;
        }

        if (type == ItemType.Tome) { //Tome
            if (  m == ModifierType.PassiveCrossbowDamage
                || m == ModifierType.PassiveDaggerDamage
                || m == ModifierType.PassiveGreatswordDamage
                || m == ModifierType.PassiveHammerDamage
                || m == ModifierType.PassiveHatchetDamage
                || m == ModifierType.PassiveShortSwordDamage
                || m == ModifierType.PassiveShurikenDamage
                || m == ModifierType.PassiveSpearDamage
                || m == ModifierType.PassiveFireStaffDamage
                || m == ModifierType.PassiveFrostStaffDamage
                )
                return false;
        }
        return true;        
    }

    /// <summary>
    /// Only ActiveAttackSpeedIncrease is restricted, and it needs a Legendary item; all other types
    /// pass for any rarity.
    /// </summary>
    public static bool CheckRarity( ModifierType m, Rarity r ) {
        if( m == ModifierType.ActiveAttackSpeedIncrease && r != Rarity.Legendary )
            return false;

        return true;
    }

    /// <summary>
    /// Starts at a random index in activeModifiers and steps forward, wrapping to 0 past the end
    /// and counting steps in counter. The loop keeps going while the entry is in ignoreList, fails
    /// CheckLevel, CheckType or CheckRarity, or counter is still below the list length. Example
    /// with 18 entries and a start of 5: the index reaches 0 after 13 steps and 4 after 17, when
    /// counter hits 18. Entry 4 is returned if it passes the filters; otherwise stepping continues
    /// to 5, 6 and so on.
    /// </summary>
    public static ModifierType GetRandomActiveModifier(List<ModifierType> ignoreList, int level, Item targetItem) {

        var counter = 1;
        int myMax = activeModifiers.Count;
        int myIndex = UnityEngine.Random.Range(0, myMax);

        while (ignoreList.Contains(activeModifiers[myIndex]) || !CheckLevel(activeModifiers[myIndex], level) || !CheckType(activeModifiers[myIndex], targetItem.itemType) || !CheckRarity( activeModifiers[ myIndex ], targetItem.itemRarity ) || counter < myMax ) {
            myIndex++;

            // Wrapping to 0 lets the walk continue through the whole list from any start.
            if (myIndex >= activeModifiers.Count)
                myIndex = 0;

            counter++;
        }

        return activeModifiers[myIndex];
    }

    /// <summary>
    /// Same walk as GetRandomActiveModifier, over passiveModifiers. Once counter reaches the list
    /// length, the first candidate tested is the entry just before the random start, wrapped.
    /// </summary>
    public static ModifierType GetRandomPassiveModifier(List<ModifierType> ignoreList, int level, Item targetItem) {

        var counter = 1;
        int myMax = passiveModifiers.Count;
        int myIndex = UnityEngine.Random.Range(0, myMax);

        while (ignoreList.Contains(passiveModifiers[myIndex]) || !CheckLevel(passiveModifiers[myIndex], level) || !CheckType(passiveModifiers[myIndex], targetItem.itemType) || !CheckRarity( passiveModifiers[ myIndex ], targetItem.itemRarity ) || counter < myMax ) {
            myIndex++;

            if (myIndex >= passiveModifiers.Count)
                myIndex = 0;

            counter++;
        }

        return passiveModifiers[myIndex];
    }

	/// <summary>
	/// Blank modifier: type None and rClass 0, so there is no class restriction.
	/// </summary>
	public ItemModifier () {
		mInt = 0;
		mFlt = 0;
		type = ModifierType.None;
		rClass = 0;
	}

    /// <summary>
    /// rClass is not assigned here and keeps the int default 0, the same unrestricted code as the
    /// parameterless constructor.
    /// </summary>
    public ItemModifier( ModifierType t ) {
        mInt = 0;
        mFlt = 0;
        type = t;
    }

    /// <summary>
    /// Logs an error and calls Debug.Break, which pauses play mode in the editor, then returns an
    /// empty string. Text for display is built by GetDescription.
    /// </summary>
    public override string ToString() {
        Debug.LogError("REPLACE STRING CALL!");
        Debug.Break();
        return string.Empty;
    }

    /// <summary>
    /// Builds the tooltip line for this type. A {0:0} format rounds, so mFlt 2.6 shows as 3, while
    /// an (int) cast truncates, so 2.6 shows as 2. Fraction types are multiplied by 100 first, so
    /// mFlt 0.25 reads 25%. classViewing only affects PassiveManaRestore, where Character supplies
    /// the resource name. Types without a case fall to the default text, which ends with the type
    /// name.
    /// </summary>
    public string GetDescription( Classes classViewing ) {
        switch (type) {
            case ModifierType.ActiveDamage:
                return string.Format("+{0:0} EXTRA DAMAGE", mFlt);
            case ModifierType.ActiveHeal:
                return string.Format("+{0:0.0} STOLEN HP", mFlt);
            case ModifierType.ActiveFire:
                return string.Format("{0:0}% CHANCE TO IGNITE", mFlt * 100);
            case ModifierType.ActiveIce:
                return string.Format("{0:0}% CHANCE TO FREEZE", mFlt * 100);
            case ModifierType.ActiveLightning:
                return string.Format("{0:0}% CHANCE TO SHOCK", mFlt * 100);
            case ModifierType.ActivePoisonOverTime:
                // For the over-time and chance types, mInt is the percent shown as is and mFlt is
                // the damage, truncated: mInt 20 with mFlt 7.9 reads 20% CHANCE TO POISON FOR
                // 7DMG.
                return string.Format("{0}% CHANCE TO POISON FOR {1}DMG", mInt, (int)mFlt);
            case ModifierType.ActiveFireOverTime:
                return string.Format("{0}% CHANCE TO IGNITE FOR {1}DMG", mInt, (int)mFlt);
            case ModifierType.ActiveLightningOverTime:
                return string.Format("{0}% CHANCE TO SHOCK FOR {1}DMG", mInt, (int)mFlt);
            case ModifierType.ActiveStun:
                return string.Format("{0:0}% CHANCE TO STUN", (mFlt * 100));
            case ModifierType.ActiveHeavyAttack:
                return string.Format("+{0:0}DMG ON HEAVY ATTACK", mFlt);
            case ModifierType.ActiveSkeletonDamage:
                return string.Format("+{0:0}DMG TO SKELETONS", mFlt);
            case ModifierType.ActiveOrcDamage:
                return string.Format("+{0:0}DMG TO ORCS", mFlt);
            case ModifierType.ActiveRatDamage:
                return string.Format("+{0:0}DMG TO RATS", mFlt);
            case ModifierType.ActiveSlugDamage:
                return string.Format("+{0:0}DMG TO SLUGS", mFlt);
            case ModifierType.ActiveFireDamage:
                return string.Format("+{0:0}DMG TO FLAMING ENEMIES", mFlt);
            case ModifierType.ActiveIceDamage:
                return string.Format("+{0:0}DMG TO FROZEN ENEMIES", mFlt);
            case ModifierType.ActiveThresholdExtraDamage:
                // Damage comes first from mFlt and the HP threshold second from mInt: mFlt 12 with
                // mInt 30 reads +12DMG WHILE HP < 30%.
                return string.Format("+{0:0}DMG WHILE HP < {1}%", (int)mFlt, mInt);
            case ModifierType.ActiveHealthOnKill:
                return string.Format("{0:0} HP RESTORED PER KILL", (int)mFlt);
            case ModifierType.ActiveStaminaOnKill:
                return string.Format("{0:0} STAMINA RESTORED PER KILL", (int)mFlt);
            case ModifierType.ActiveExplodeOnKill:
                return string.Format("{0}% CHANCE ENEMIES EXPLODE ON DEATH FOR {1}DMG", mInt, (int)mFlt);
            case ModifierType.ActiveCritChance:
                return string.Format("{0:0}% CHANCE TO DO +{1} DMG", mInt, (int)mFlt);
            case ModifierType.PassiveThorns:
                return string.Format("{0:0} DMG TO ATTACKERS", mFlt);
            case ModifierType.PassiveSpeed:
                return string.Format("+{0:0}% MOVE SPEED", (mFlt * 100));
            case ModifierType.PassiveSpeedInMud:
                return string.Format("+{0:0}% MOVE SPEED IN MUD", (mFlt * 100));
            case ModifierType.PassiveHealth:
                return string.Format("+{0:0} MAX HP", mFlt);
            case ModifierType.PassiveXP:
                return string.Format("+{0:0}XP EARNED PER KILL", mFlt);
            case ModifierType.PassiveKnockback:
                return string.Format("-{0:0}% KNOCKBACK", (mFlt * 100));
            case ModifierType.PassiveHeal:
                return string.Format("+{0:0.0}HP REGEN/SEC", mFlt);
            case ModifierType.PassiveDodge:
                // Clamped to 1..100 percent before formatting. mFlt 0.004 gives 0.4, raised to 1;
                // mFlt 1.5 gives 150, lowered to 100. The dodge cost line below behaves the same
                // way.
                return string.Format("+{0:0}% DODGE FORCE", Mathf.Clamp(mFlt * 100, 1, 100));
            case ModifierType.PassiveDodgeCost:
                return string.Format("-{0:0}% DODGE COST", Mathf.Clamp(mFlt * 100, 1, 100));
            case ModifierType.PassiveHealthRestore:
                return string.Format("+{0}HP FROM POTIONS", (int)mFlt);
            case ModifierType.PassiveStamina:
                return string.Format("+{0} STAMINA", (int)mFlt);
            case ModifierType.PassivePoisonResist:
                return string.Format("-{0}DMG FROM POISON", (int)mFlt);
            case ModifierType.PassiveFireResist:
                return string.Format("-{0}DMG FROM FIRE", (int)mFlt);
            case ModifierType.PassiveFireChance:
                return string.Format("{0}% CHANCE TO IGNITE FOR {1}DMG", mInt, (int)mFlt);
            case ModifierType.PassiveElectricChance:
                return string.Format("{0}% CHANCE TO SHOCK ATTACKERS FOR {1}DMG", mInt, (int)mFlt);
            case ModifierType.PassivePoisonChance:
                return string.Format("{0}% CHANCE TO POISON ATTACKERS FOR {1}DMG", mInt, (int)mFlt);
            case ModifierType.PassiveFreezeChance:
                // Here mFlt is a duration shown with one decimal: mInt 10 with mFlt 2.5 reads 10%
                // CHANCE TO FREEZE ATTACKERS FOR 2.5S.
                return string.Format("{0}% CHANCE TO FREEZE ATTACKERS FOR {1:0.0}S", mInt, mFlt);
            case ModifierType.PassiveExtraFireDamage:
                return string.Format("ENEMIES SET ON FIRE TAKE {0} EXTRA DMG", (int)mFlt);
            case ModifierType.PassiveHealthRegenOnShieldBlock:
                return string.Format("{0}HP RESTORED PER SUCCESSFUL BLOCK", (int)mFlt);
            case ModifierType.PassiveSpearDamage:
                return string.Format("+{0}DMG WITH SPEARS", (int)mFlt);
            case ModifierType.PassiveSwordDamage:
                return string.Format("+{0}DMG WITH 1H SWORDS", (int)mFlt);
            case ModifierType.PassiveAxeDamage:
                return string.Format("+{0}DMG WITH AXES", (int)mFlt);
            case ModifierType.PassiveClubDamage:
                return string.Format("+{0}DMG WITH CLUBS", (int)mFlt);
            case ModifierType.PassiveCrossbowDamage:
                return string.Format("+{0}DMG WITH CROSSBOWS", (int)mFlt);
            case ModifierType.PassiveTomeDamage:
                return string.Format("+{0}DMG WITH TOMES", (int)mFlt);
            case ModifierType.PassiveShurikenDamage:
                return string.Format("+{0}DMG WITH SHURIKENS", (int)mFlt);
            case ModifierType.PassiveHatchetDamage:
                return string.Format("+{0}DMG WITH HATCHETS", (int)mFlt);
            case ModifierType.PassiveGreatswordDamage:
                return string.Format("+{0}DMG WITH GREATSWORDS", (int)mFlt);
            case ModifierType.PassiveHammerDamage:
                return string.Format("+{0}DMG WITH HAMMERS", (int)mFlt);
            case ModifierType.PassiveFireStaffDamage:
                return string.Format("+{0}DMG WITH FIRE STAFFS", (int)mFlt);
            case ModifierType.PassiveFrostStaffDamage:
                return string.Format("+{0}DMG WITH ICE STAFFS", (int)mFlt);
            case ModifierType.PassiveCrystalDamage:
                return string.Format("+{0}DMG WITH CRYSTALS", (int)mFlt);
            case ModifierType.PassiveWandsDamage:
                return string.Format("+{0}DMG WITH WANDS", (int)mFlt);
            case ModifierType.PassiveDaggerDamage:
                return string.Format("+{0}DMG WITH DAGGERS", (int)mFlt);
            case ModifierType.PassiveShortSwordDamage:
                return string.Format("+{0}DMG WITH SHORTSWORDS", (int)mFlt);
            case ModifierType.ShieldRegen:
                return string.Format("{0:0.0}/SEC RECHARGE RATE", mFlt);
            case ModifierType.PassiveManaRestore:
                return string.Format("+{0} {1} FROM POTIONS", (int)mFlt, Character.GetSpecialAttackConsumableString(classViewing));
            case ModifierType.ActiveAttackSpeedIncrease:
                // Fraction times 100 with one decimal: mFlt 0.125 reads +12.5% ATTACK SPEED.
                return string.Format("+{0:0.0}% ATTACK SPEED", mFlt * 100);
            default:
                return "NOT YET IMPLEMETED " + type;
        }
    }

    /// <summary>
    /// Price of an item carrying this modifier. It starts from a tenth of
    /// ItemProgressManager.inst.GetItemValue(itemLevel), truncated to int, then adjusts by type.
    /// Flat types add a multiple of the truncated mFlt, fraction types add base times mFlt, and a
    /// few types multiply the base. Types with no case log a message and return the unchanged base.
    /// ItemProgressManager.inst must exist before this is called.
    /// </summary>
    public static int GetModifierValue(ItemModifier modifier, int itemLevel) {

        // Example: an item value of 405 gives 40.5, truncated to a base of 40.
        int myItemBasePrice = (int)(ItemProgressManager.inst.GetItemValue(itemLevel) * .1f);

        switch (modifier.type) {
            // Flat group: a base of 40 with mFlt 3.7 adds 5 * 3 = 15, giving 55. The .7 adds
            // nothing because mFlt is truncated before multiplying.
            case ModifierType.ActiveDamage:
            case ModifierType.ActiveThresholdExtraDamage:
            case ModifierType.ActiveHealthOnKill:
            case ModifierType.ActiveStaminaOnKill:
            case ModifierType.ActiveCritChance:
            case ModifierType.ActiveExplodeOnKill:
            case ModifierType.PassiveSpearDamage:
            case ModifierType.PassiveSwordDamage:
            case ModifierType.PassiveAxeDamage:
            case ModifierType.PassiveClubDamage:
            case ModifierType.PassiveCrossbowDamage:
            case ModifierType.PassiveGreatswordDamage:
            case ModifierType.PassiveHammerDamage:
            case ModifierType.PassiveFireStaffDamage:
            case ModifierType.PassiveFrostStaffDamage:
            case ModifierType.PassiveCrystalDamage:
            case ModifierType.PassiveDaggerDamage:
            case ModifierType.PassiveShortSwordDamage:
            case ModifierType.PassiveHatchetDamage:
            case ModifierType.PassiveShurikenDamage:
            case ModifierType.PassiveTomeDamage:
            case ModifierType.PassiveWandsDamage:
                //Modify this if you want to change this modifier
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            // Weighted 8 per whole point of mFlt, so mFlt 2.5 adds 16.
            case ModifierType.ActiveHeal:
                //Modify this if you want to change this modifier
                myItemBasePrice += 8 * (int)modifier.mFlt;
                break;
            case ModifierType.ActiveFire:
                // The fire and lightning cases multiply the base by the whole part of mFlt.
                myItemBasePrice *= (int)modifier.mFlt;
                break;
            case ModifierType.ActiveIce:
                // Proportional to the base: 40 with mFlt 0.25 adds (int)10 = 10, giving 50. The
                // speed, knockback and dodge cases work the same way.
                myItemBasePrice += (int)(myItemBasePrice * modifier.mFlt);
                break;
            case ModifierType.ActiveLightning:
                myItemBasePrice *= (int)modifier.mFlt;
                break;
            case ModifierType.ActivePoisonOverTime:
                myItemBasePrice *= (int)( 5 * (int)modifier.mFlt * (1f + modifier.mInt / 100) );
                break;
            case ModifierType.ActiveFireOverTime:
                myItemBasePrice *= (int)( 5 * (int)modifier.mFlt * (1f + modifier.mInt / 100) );
                break;
            case ModifierType.ActiveLightningOverTime:
                myItemBasePrice *= (int)( 5 * (int)modifier.mFlt * (1f + modifier.mInt / 100) );
                break;
            case ModifierType.ActiveHeavyAttack:
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            case ModifierType.ActiveSkeletonDamage:
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            case ModifierType.ActiveOrcDamage:
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            case ModifierType.ActiveRatDamage:
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            case ModifierType.ActiveSlugDamage:
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            case ModifierType.ActiveFireDamage:
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            case ModifierType.ActiveIceDamage:
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            case ModifierType.PassiveThorns:
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            case ModifierType.PassiveSpeed:
                myItemBasePrice += (int)(myItemBasePrice * modifier.mFlt);
                break;
            case ModifierType.PassiveSpeedInMud:
                myItemBasePrice += (int)(myItemBasePrice * modifier.mFlt);
                break;
            case ModifierType.PassiveHealth:
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            case ModifierType.PassivePoisonResist:
                // Resistances weigh 2 per whole point of mFlt, while XP below weighs 10 per point.
                myItemBasePrice += 2 * (int)modifier.mFlt;
                break;
            case ModifierType.PassiveFireResist:
                myItemBasePrice += 2 * (int)modifier.mFlt;
                break;
            case ModifierType.PassiveXP:
                myItemBasePrice += 10 * (int)modifier.mFlt;
                break;
            case ModifierType.PassiveKnockback:
                myItemBasePrice += (int)(myItemBasePrice * modifier.mFlt);
                break;
            case ModifierType.PassiveHeal:
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            case ModifierType.PassiveDodge:
                myItemBasePrice += (int)(myItemBasePrice * modifier.mFlt);
                break;
            case ModifierType.PassiveDodgeCost:
                myItemBasePrice += (int)(myItemBasePrice * modifier.mFlt);
                break;
            case ModifierType.PassiveHealthRestore:
            case ModifierType.PassiveHealthRegenOnShieldBlock:
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            case ModifierType.PassiveStamina:
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            case ModifierType.PassiveFireChance:
                myItemBasePrice += (int) (5 * (int)modifier.mFlt  * (1f + modifier.mInt/100));
                break;
            case ModifierType.PassivePoisonChance:
                myItemBasePrice += (int) (5 * (int)modifier.mFlt  * (1f + modifier.mInt/100));
                break;
            case ModifierType.PassiveElectricChance:
                myItemBasePrice += (int) (5 * (int)modifier.mFlt  * (1f + modifier.mInt/100));
                break;
            case ModifierType.PassiveFreezeChance:
                myItemBasePrice += (int)(5 * (int)modifier.mFlt * (1f + modifier.mInt / 100));
                break;
            case ModifierType.PassiveExtraFireDamage:
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            case ModifierType.PassiveManaRestore:
                myItemBasePrice += 5 * (int)modifier.mFlt;
                break;
            case ModifierType.ActiveAttackSpeedIncrease:
                // Scaled by 1000 rather than by whole points, so fractions count: mFlt 0.1 adds
                // 100.
                myItemBasePrice += (int)( 1000 * modifier.mFlt );
                break;
            case ModifierType.ShieldRegen:
                // A flat 25 comes off the level base whatever mFlt is.
                myItemBasePrice -= 25;
                break;
            default:
                // Reached by types such as ActiveStun, which have text but no price rule; the base
                // is returned unchanged after the log.
                Debug.Log("Could not find value for modifier type: " + modifier.type);
                break;
        }

        return myItemBasePrice;
    }

	/// <summary>
	/// Name prefix for a type. Both speed types share SWIFT, and every type without a case gives
	/// string.Empty.
	/// </summary>
	public static string GetModifierPrefix(ModifierType type)
	{
		switch (type)
		{
		    case ModifierType.PassiveSpeed:
		    case ModifierType.PassiveSpeedInMud:
		    	return "SWIFT";
            case ModifierType.ActiveHeavyAttack:
                return "HEAVY";
			case ModifierType.ActiveFire:
				return "SCORCHING";
			case ModifierType.ActiveIce:
				return "FREEZING";
			case ModifierType.ActiveLightning:
				return "SHOCKING";
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Only ActiveFire has a suffix; all other types give string.Empty.
	/// </summary>
	public static string GetModifierSuffix(ModifierType type) {
	
		switch (type)
		{
			case ModifierType.ActiveFire:
				return "BURNS";
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Returns the enum's numeric value. With no parameters this hides object.GetType, so a call
	/// through an ItemModifier-typed reference gets this int. A call through an object reference
	/// still gets the System.Type.
	/// </summary>
	public int GetType () {
		return (int)type;
	}

    /// <summary>
    /// Merges another modifier's amounts into this one only when the types match: mFlt 2 plus 3
    /// gives 5, and mInt adds the same way. A different type leaves this modifier unchanged, and
    /// rClass is never touched.
    /// </summary>
    public void Add(ItemModifier m) {
        if (this.type == m.type) {
            this.mFlt += m.mFlt;
            this.mInt += m.mInt;
        }
    }

    /// <summary>
    /// False for the weapon-specific damage types listed and ShieldRegen, true otherwise.
    /// PassiveSwordDamage, PassiveAxeDamage and PassiveClubDamage are not listed, so they return
    /// true.
    /// </summary>
    public bool CanHaveRequirements() {
        switch (type) {
            case ModifierType.PassiveCrossbowDamage:
            case ModifierType.PassiveFireStaffDamage:
            case ModifierType.PassiveGreatswordDamage:
            case ModifierType.PassiveWandsDamage:
            case ModifierType.PassiveHammerDamage:
            case ModifierType.PassiveSpearDamage:
            case ModifierType.PassiveDaggerDamage:
            case ModifierType.PassiveCrystalDamage:
            case ModifierType.PassiveShortSwordDamage:
            case ModifierType.PassiveHatchetDamage:
            case ModifierType.PassiveShurikenDamage:
            case ModifierType.PassiveFrostStaffDamage:
            case ModifierType.ShieldRegen:
            case ModifierType.PassiveTomeDamage:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// ORs each class's bit from GetClassBit into one code, so Fighter and Rogue give 2 | 16 = 18.
    /// An empty call leaves rClass as it was. Classes that map to 0 add nothing, so a list of only
    /// those sets rClass to 0, which ClassContains reads as unrestricted.
    /// </summary>
    public void SetClassRequirements(params Classes[] requiredClasses) {
        if (requiredClasses.Length > 0) {
            int classBitCode = GetClassBit(requiredClasses[0]);
            for (int i = 1; i < requiredClasses.Length; i++) {
                classBitCode = classBitCode | GetClassBit(requiredClasses[i]);
            }
            rClass = classBitCode;
        }
    }

    /// <summary>
    /// Tests this modifier's own rClass.
    /// </summary>
    public bool ClassContains(Classes c) {
        return ClassContains(rClass, c);
    }

    /// <summary>
    /// A code of 0 means no restriction. Otherwise the int is spread into a 32-entry BitArray where
    /// entry i is bit i, and the result is whether the entry at c's numeric value is set. That
    /// index is the enum value, while GetClassBit uses fixed shifts 1 to 4, so a code from
    /// SetClassRequirements matches a class here only when its enum value equals its shift.
    /// </summary>
    public bool ClassContains(int classcode, Classes c) {
        if (classcode == 0) return true;

        BitArray myClasses = new BitArray(new int[] {classcode});
        bool classAvail = false;
        // Example: classcode 18 sets entries 1 and 4, so a class with numeric value 4 gives true
        // and one with value 3 gives false.
        for (int i = 0; i < myClasses.Length; i++) {
            if (myClasses[i] == true && i == (int)c)
                classAvail = true;
        }
        return classAvail;
    }

    /// <summary>
    /// Bit 0 is never assigned. Classes not listed return 0 and so add no bit when ORed.
    /// </summary>
    public int GetClassBit(Classes c) {
        switch (c) {
            case Classes.Fighter:
                return 1 << 1;
            case Classes.FireLord:
                return 1 << 2;
            case Classes.IceWizard:
                return 1 << 3;
            case Classes.Rogue:
                return 1 << 4;

            default:
                return 0;
        }
    }
}
