/*
 * Turns a character or enemy level into balance numbers: stats, damage, health, XP, mutator
 * counts, gold multipliers and shrine thresholds. Most of these come from inspector-editable
 * AnimationCurves, often with random spread and clamping. One persistent instance is kept and
 * reached through the static inst. On Awake it fills the per-type level requirements, shuffles
 * them into shuffledTypes, and may rescale saved character XP. Loot code picks rarities and item
 * types by walking arrays from a random start and comparing live drop shares from LevelManager
 * with targets. Reward code draws three gifts per stage from RewardStageDistributionSet; it and
 * LootDistributionSet keep parallel type and chance lists read by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemProgressManager : MonoBehaviour
{
    
    /// <summary>
    /// Factor that multiplies every enemy health and damage tier below. While both default keys
    /// stay at 0, those results are 0 for every level.
    /// </summary>
    public AnimationCurve difficultyCurve = new AnimationCurve()
    {
        keys = new []
        {
            new Keyframe(0f, 0f),
            new Keyframe(50, 0f)
        }
    };

    /// <summary>
    /// Upper clamp for the stat, requirement, protection and damage rolls in this class;
    /// GetAverageDamageValue clamps to 99 instead.
    /// </summary>
    public const float maxStatValue = 999f;
    public const float GLOBAL_LOOT_MODIFIER = 1.5f;
    public const float ATTACKDAMAGE_INTERVALAMOUNT = 0.2f;
    public const float SPECIALATTACKDAMAGE_INTERVALAMOUNT = 0.2f;
    public const float HEALTH_INTERVALAMOUNT = 0.2f;
    public const float STAMINA_INTERVALAMOUNT = 0.2f;

    [InspectorNote("Stats", "")]
    public bool notestats = false;

    public AnimationCurve strengthCurve;
    public AnimationCurve defenseCurve;
    public AnimationCurve luckCurve;
    public AnimationCurve enduranceCurve;
    public AnimationCurve damageCurve;
    public AnimationCurve requirementCurve;

    [InspectorNote("Abilities", "")]
    public bool noteAbilities = false;

    public List<AbilityUnlockSequence> unlockSequences = new List<AbilityUnlockSequence>();

    [InspectorNote("Enemy Progression", "")]
    public bool noteEnemy = false;

    public AnimationCurve enemyHealthCurveLow;
    public AnimationCurve enemyHealthCurveMedium;
    public AnimationCurve enemyHealthCurveHigh;

    public float enemyDamageMultiplier = 1f;

    public AnimationCurve enemyDamageCurveLow;
    public AnimationCurve enemyDamageCurveMedium;
    public AnimationCurve enemyDamageCurveHigh;

    public AnimationCurve enemyMinimumDamageLevel = new AnimationCurve()
    {
        keys = new[]
        {
            new Keyframe(1f, 1f),
            new Keyframe(100, 10f)
        }
    };

    [InspectorNote("Mutators", "")]
    public bool notemutators = false;

    public AnimationCurve mutatorsPerAdventure = new AnimationCurve()
    {
        keys = new[]
        {
            new Keyframe(1f, 0f),
            new Keyframe(100, 40f)
        }
    };

    public AnimationCurve mutatorsPerEnemy = new AnimationCurve()
    {
        keys = new[]
        {
            new Keyframe(1f, 1f),
            new Keyframe(100, 3)
        }
    };


    [InspectorNote("Item Progression", "")]
    public bool noteitems = false;

    public AnimationCurve protectionCurve = new AnimationCurve()
    {
        keys = new[]
        {
            new Keyframe(0f, 1f),
            new Keyframe(50f, 500f)
        }
    };

    public AnimationCurve itemValueCurve = new AnimationCurve()
    {
        keys = new[]
        {
            new Keyframe(0f, 50f),
            new Keyframe(50, 5000f)
        }
    };

    public AnimationCurve healthAmount = new AnimationCurve()
    {
        keys = new[]
        {
            new Keyframe(1, 50f),
            new Keyframe(50, 250f)
        }
    };

    public AnimationCurve attackSpeedIncrease = new AnimationCurve()
    {
        keys = new[]
        {
            new Keyframe(1, 0.01f),
            new Keyframe(100, 0.3f)
        }
    };

    public AnimationCurve goldMultiplier = new AnimationCurve()
    {
        keys = new[]
        {
            new Keyframe(1, 1f),
            new Keyframe(100, 8f)
        }
    };

    [InspectorNote("XP and Levelling", "")]
    public bool noteXP = false;

    public AnimationCurve xpLevelAmount = new AnimationCurve()
    {
        keys = new[]
        {
            new Keyframe(0f, 0f),
            new Keyframe(1, 0.0004f),
            new Keyframe(2, 0.0015f),
            new Keyframe(30, 0.315f),
            new Keyframe(50f, 0.6f)
        }
    };

    public AnimationCurve enemyXpValue = new AnimationCurve()
    {
        keys = new[]
        {
            new Keyframe(1f, 4f),
            new Keyframe(50, 150f)
        }
    };

    public float globalXpMultiplier = 1.1f;

    [InspectorNote("Loot Shrine goals", "")]
    public bool noteShrine = false;

    public AnimationCurve shrineGoldThresholds = new AnimationCurve()
    {
        keys = new[]
        {
            new Keyframe(0, 1000f),
            new Keyframe(50, 5000000f)
        }
    };

    [InspectorNote("Item Drops", "")]
    public bool noteItems = false;

    public AnimationCurve junkFalloff = new AnimationCurve()
    {
        keys = new[]
        {
            new Keyframe(1, 1f),
            new Keyframe(20, 0f),
        }
    };

    public AnimationCurve commonFalloff = new AnimationCurve()
    {
        keys = new[]
        {
            new Keyframe(1, 1f),
            new Keyframe(30, 0f),
        }
    };

    public Dictionary<ItemType, int> requiredLevels = new Dictionary<ItemType, int>();
    /// <summary>
    /// Indexed by the integer value of Rarity, so GetRandomRarity reads entry i as the cost of
    /// rarity i; five slots, one per index it walks.
    /// </summary>
    public float[] rarityCosts = new float[5];
    /// <summary>
    /// Target share of dropped items per rarity index, compared in GetRandomRarity against the live
    /// share from GetDropPercentage.
    /// </summary>
    public float[] rarityPercentageTargets = new float[5];

    public List<ItemVisual> _cachedItems = new List<ItemVisual>();

    [InspectorNote("Item Colors", "")]
    public bool notecolors = false;

    public Color[] itemRarityColors;
    public Color[] itemRarityTextColors;
    public Color[] itemRarityDisabledColors;
    public Color[] itemRarityGlowColors;
    public Color itemTreasureColor;
    public Color networkItemColor;


    public TrailManager defaultMeleeTrail;
    public TrailManager daggerTrail;
    public TrailManager axeTrail;
    public TrailManager clubTrail;
    public TrailManager shortSwordTrail;
    public TrailManager hammerTrail;
    public TrailManager spearTrail;
    public TrailManager greatSwordTrail;
    public TrailManager fireModifierTrail;
    public TrailManager poisonModifierTrail;

    [InspectorNote("Dragon Stuff", "")]
    public bool notedragon = false;

    /// <summary>
    /// Health breakpoints read by GetRewardInterval; their order decides which index is returned.
    /// </summary>
    public int[] rewardIntervals;

    [HideInInspector]
    public ItemType[] shuffledTypes;

    [InspectorNote("Effect Colors", "")]
    public bool noteEffects = false;

    public Color[] effectColorsBack;
    public Color[] effectColorsOutline;

    public GameObject incendiaryCurseExplosionEffect;

    [HideInInspector]
    public List<LootDistributionSet> distributionSets;
    [HideInInspector]
    public List<RewardStageDistributionSet> rewardStages;

    /// <summary>
    /// Set at the end of a successful Awake; any later copy sees it non-null and destroys its own
    /// GameObject.
    /// </summary>
    public static ItemProgressManager inst = null;

    /// <summary>
    /// Shared scratch value overwritten by GetValue and GetRequiredStat on every call; it holds no
    /// state between calls.
    /// </summary>
    private float val;

    public Color fleeSkinColor = Color.blue;

    public List<ItemType> armourTypes = new List<ItemType>();

    /// <summary>
    /// Counts GetRandomValidItemType calls so that every fourth one takes the backup path; reset to
    /// 0 when that happens.
    /// </summary>
    private int validItemIgnoreCount;

    void Awake()
    {
        // Keeps a single manager across scene loads: a second copy removes itself before touching
        // requiredLevels, which would otherwise throw on duplicate keys.
        if (inst != null)
        {
            Destroy(this.gameObject);
            return;
        }


        DontDestroyOnLoad(this.gameObject);
        // Sword's requirement of -1 makes it valid at every non-negative level, which suits it as
        // the fallback type returned by the pickers.
        requiredLevels.Add(ItemType.Sword, -1);
        requiredLevels.Add(ItemType.Axe, 2);
        requiredLevels.Add(ItemType.Club, 3);
        requiredLevels.Add(ItemType.Shield, 2);
        requiredLevels.Add(ItemType.Helmet, 5);
        requiredLevels.Add(ItemType.Chest, 4);
        requiredLevels.Add(ItemType.Shoulders, 5);
        requiredLevels.Add(ItemType.Boots, 6);
        requiredLevels.Add(ItemType.Gloves, 3);
        requiredLevels.Add(ItemType.Hammer, 8);
        requiredLevels.Add(ItemType.Greatsword, 12);
        requiredLevels.Add(ItemType.Spear, 10);
        requiredLevels.Add(ItemType.Crossbow, 6);
        requiredLevels.Add(ItemType.FireStaff, 6);
        requiredLevels.Add(ItemType.Daggers, 6);
        requiredLevels.Add(ItemType.ShortSwords, 4);
        requiredLevels.Add(ItemType.Hatchet, 6);
        requiredLevels.Add(ItemType.FrostStaff, 6);
        requiredLevels.Add(ItemType.Shuriken, 7);
        requiredLevels.Add(ItemType.Tome, 10);
        requiredLevels.Add(ItemType.Wand, 10);
        requiredLevels.Add(ItemType.Crystal, 6);
        // Must run after requiredLevels is filled, since the shuffled array is sized from and
        // filled with its keys.
        ReshuffleTypes();
        inst = this;

        // The version is stamped before the loop, so each save is rebalanced once per
        // GM.xpVersion.
        if (UserManager.master.s.xpRebalanceVersion < GM.xpVersion)
        {
            Debug.Log("Rebalancing player xp amounts!");
            UserManager.master.s.xpRebalanceVersion = GM.xpVersion;
            for (int i = 0; i < UserManager.master.characters.Count; i++)
            {
                // Characters with zero experience are skipped. Others keep their level but have
                // experience set to the threshold for that level, losing progress inside it.
                if (UserManager.master.characters[i].experience != 0)
                {
                    uint xpBefore = UserManager.master.characters[i].experience;
                    int levelBefore = UserManager.master.characters[i].level;
                    UserManager.master.characters[i].experience = (uint)GetRequiredXPAmount(UserManager.master.characters[i].level);
                    Debug.Log(string.Format("{0} had xp rebalanced. xp before: {1} level before: {2} xp after: {3} level after: {4}", UserManager.master.characters[i].name, xpBefore, levelBefore, UserManager.master.characters[i].experience, UserManager.master.characters[i].level));
                }
            }
        }
    }

    private void ReshuffleTypes()
    {
        shuffledTypes = new ItemType[requiredLevels.Count];
        // Each key is dropped into a random slot that still holds ItemType.Item, retrying until
        // one is found, so the result is a random ordering of the keys.
        foreach(KeyValuePair<ItemType, int> pair in requiredLevels)
        {
            bool inserted = false;
            while(inserted == false)
            {
                int random = Random.Range(0, shuffledTypes.Length);
                if(shuffledTypes[random] == ItemType.Item)
                {
                    shuffledTypes[random] = pair.Key;
                    inserted = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns the ability from the first unlock sequence whose targetClass matches, or null when
    /// no sequence is set up for that class.
    /// </summary>
    public CharacterAbility GetAbilityPrefab(Classes c, AbilityType t)
    {
        for (int i = 0; i < unlockSequences.Count; i++)
        {
            if(unlockSequences[i].targetClass == c)
            {
                return unlockSequences[i].GetAbility(t);
            }
        }
        return null;
    }

    /// <summary>
    /// The curve value for the stat gets a uniform spread in [-randomRangeMin, randomRangeMax], is
    /// clamped to [1, maxStatValue] and truncated. For example, curve 40 with a roll of +2.5 gives
    /// 42. Unlisted stats start from 0, so they land on the lower clamp unless the roll lifts them.
    /// </summary>
    public int GetValue(StatType stat, int level, float randomRangeMin, float randomRangeMax)
    {
        val = 0f;
        switch (stat)
        {
            case StatType.Strength:
                val = strengthCurve.Evaluate(level);
                break;
            case StatType.Defense:
                val = defenseCurve.Evaluate(level);
                break;
            case StatType.Luck:
                val = luckCurve.Evaluate(level);
                break;
            case StatType.Endurance:
                val = enduranceCurve.Evaluate(level);
                break;
            default:
                val = 0f;
                break;
        }
        val += Random.Range(-randomRangeMin, randomRangeMax);

        return (int)Mathf.Clamp(val, 1f, maxStatValue);
    }

    /// <summary>
    /// Same spread, clamp and truncation as GetValue, applied to requirementCurve.
    /// </summary>
    public int GetRequiredStat(int level, float randomRangeMin, float randomRangeMax)
    {
        val = 0f;
        val = requirementCurve.Evaluate(level);
        val += Random.Range(-randomRangeMin, randomRangeMax);

        return (int)Mathf.Clamp(val, 1f, maxStatValue);
    }

    
    /// <summary>
    /// Only Junk and Common can fail. They pass with the probability their falloff curve gives at
    /// this level. With the default keys, Junk at level 20 or higher gets chance 0; since dice is
    /// never below 0 it always fails, so low rarities fade out as level rises.
    /// </summary>
    public bool CheckRarityFalloff(Rarity rarity, int level)
    {
        if (rarity == Rarity.Junk || rarity == Rarity.Common)
        {
            float dice = Random.Range(0f, 1f);
            float chance = 0f;
            if (rarity == Rarity.Junk)
            {
                chance = junkFalloff.Evaluate(level);
            }
            else
            {
                chance = commonFalloff.Evaluate(level);
            }
            return dice < chance;
        }

        return true;
    }

    /// <summary>
    /// Walks every rarity index once from a random start; the index is incremented before use, so
    /// the starting index is checked last. For length 5 and start 3, the order is 4, 0, 1, 2, 3.
    /// The first pass also requires the rarity's live drop share to be at or under its target. The
    /// second pass drops that rule. If both fail, Junk is returned with cost -1.
    /// </summary>
    public Rarity GetRandomRarity(float points, int level, Rarity minRarity, out float cost)
    {
        int random = Random.Range(0, rarityCosts.Length);
        for (int i = 0; i < rarityCosts.Length; i++)
        {
            random++;
            if (random >= rarityCosts.Length)
            {
                random = 0;
            }

            // The index doubles as the Rarity value, so rarities below minRarity are skipped.
            if (random >= (int)minRarity)
            {
                if (points >= rarityCosts[random])
                {
                    // GetDropPercentage returns 1 for Rare and above until two loot items have
                    // dropped, so those rarities pass this check early only if their target is at
                    // least 1.
                    if (GetDropPercentage((Rarity)random) <= rarityPercentageTargets[random])
                    {
                        if (CheckRarityFalloff((Rarity)random, level))
                        {
                            cost = rarityCosts[random];
                            return ((Rarity)random);
                        }
                    }
                }
            }
        }

        // Fallback pass: same walk without the drop-share target, so any affordable rarity that
        // survives falloff can be chosen.
        random = Random.Range(0, rarityCosts.Length);
        for (int i = 0; i < rarityCosts.Length; i++)
        {
            random++;
            if (random >= rarityCosts.Length)
            {
                random = 0;
            }

            if (random >= (int)minRarity)
            {
                if (points >= rarityCosts[random])
                {
                    if (CheckRarityFalloff((Rarity)random, level))
                    {
                        cost = rarityCosts[random];
                        return ((Rarity)random);
                    }
                }
            }
        }

        cost = -1f;
        return Rarity.Junk;
    }

    public int GetProtectionValue(int level, float randomRange)
    {
        // The spread is symmetric, and the result is clamped to at least 2 before truncation.
        return (int)Mathf.Clamp(protectionCurve.Evaluate(level) + Random.Range(-randomRange, randomRange), 2f, maxStatValue);
    }

    /// <summary>
    /// Min only rolls downward from the curve value and max only upward, and both are clamped the
    /// same way, so min never exceeds max. Both have a floor of 5.
    /// </summary>
    public void GetDamageValue(int level, float randomRangeMin, float randomRangeMax, out int min, out int max)
    {
        min = (int)Mathf.Clamp(damageCurve.Evaluate(level) + Random.Range(-randomRangeMin, 0f), 5f, maxStatValue);
        max = (int)Mathf.Clamp(damageCurve.Evaluate(level) + Random.Range(0f, randomRangeMax), 5f, maxStatValue);
    }

    /// <summary>
    /// This clamps to 99 rather than maxStatValue, and it returns (min + max) / 2. For example, min
    /// 10 and max 14 give 12.
    /// </summary>
    public float GetAverageDamageValue(int level, float randomRangeMin, float randomRangeMax)
    {
        // The min and max rolls here are fresh, so the result does not match the one a separate
        // GetDamageValue call produced.
        int min = (int)Mathf.Clamp(damageCurve.Evaluate(level) + Random.Range(-randomRangeMin, 0f), 5f, 99f);
        int max = (int)Mathf.Clamp(damageCurve.Evaluate(level) + Random.Range(0f, randomRangeMax), 5f, 99f);
        return (min + max) / 2f;
    }

    /// <summary>
    /// The tier curve is multiplied by difficultyCurve at the same level; a balance level outside
    /// the three tiers leaves the result at 0.
    /// </summary>
    public float GetEnemyHealthValue(int level, EnemyBalanceLevel balanceLevel)
    {
        float value = 0;
        switch (balanceLevel)
        {
            case EnemyBalanceLevel.Low:
                value = (enemyHealthCurveLow.Evaluate(level)) * difficultyCurve.Evaluate(level);
                break;
            case EnemyBalanceLevel.Medium:
                value = (enemyHealthCurveMedium.Evaluate(level)) * difficultyCurve.Evaluate(level);
                break;
            case EnemyBalanceLevel.High:
                value = (enemyHealthCurveHigh.Evaluate(level)) * difficultyCurve.Evaluate(level);
                break;
        }
        return value;
    }

    public float GetMinimumEnemyDamage(int level)
    {
        return enemyMinimumDamageLevel.Evaluate(level);
    }

    /// <summary>
    /// The tier curve is multiplied by enemyDamageMultiplier and difficultyCurve, then truncated.
    /// An unlisted balance level returns a flat 10 instead.
    /// </summary>
    public int GetEnemyDamageAmount(int level, EnemyBalanceLevel balanceLevel)
    {
        float value = 0;
        switch (balanceLevel)
        {
            case EnemyBalanceLevel.Low:
                value = (enemyDamageCurveLow.Evaluate(level)) * enemyDamageMultiplier * difficultyCurve.Evaluate(level);
                break;
            case EnemyBalanceLevel.Medium:
                value = (enemyDamageCurveMedium.Evaluate(level)) * enemyDamageMultiplier * difficultyCurve.Evaluate(level);
                break;
            case EnemyBalanceLevel.High:
                value = (enemyDamageCurveHigh.Evaluate(level)) * enemyDamageMultiplier * difficultyCurve.Evaluate(level);
                break;
            default:
                return 10;
        }
        return (int)(value);
    }

    public int GetItemValue(int level)
    {
        return (int)itemValueCurve.Evaluate(level);
    }

    /// <summary>
    /// The curve is truncated before the class modifier and again after it. With the default keys,
    /// level 1 gives 50; a Rogue (0.8) gets 40 and a Fighter (1.4) gets 70.
    /// </summary>
    public int GetHealthAmount(int level, Classes charClass = Classes.None)
    {
        var v = (int)healthAmount.Evaluate(level);
        v = (int)((float)v * inst.GetHealthClassModifier(charClass));
        return v;
    }

    public float GetMutatorsForLevel(int level)
    {
        return mutatorsPerAdventure.Evaluate(level);
    }

    /// <summary>
    /// Rounded to the nearest whole mutator; the float version below keeps the fraction for callers
    /// that accumulate it.
    /// </summary>
    public int GetMutatorsPerEnemy(int level)
    {
        return Mathf.RoundToInt(mutatorsPerEnemy.Evaluate(level));
    }

    public float GetMutatorsPerEnemyFloat(int level)
    {
        return mutatorsPerEnemy.Evaluate(level);
    }

    /// <summary>
    /// The curve holds XP in units of 100000, so the level 30 key of 0.315 gives about 31500, and
    /// level 0 gives 0.
    /// </summary>
    public int GetRequiredXPAmount(int level)
    {
        return (int)(xpLevelAmount.Evaluate(level) * 100000);
    }

    /// <summary>
    /// The XP is level / 5 + 11, times the caller's multiplier. From level 3 the global multiplier
    /// also applies: level 10 with multiplier 1 gives 13 * 1.1 = 14.3, truncated to 14. Level 2
    /// gives 11.4, truncated to 11.
    /// </summary>
    public int GetEnemyXPAmount(int level, float multiplier)
    {
        if (level < 3)
        {
            return (int)((((float)level / 5f) + 11f) * (multiplier));
        }

        
        return (int)((((float)level / 5f) + 11f) * (multiplier) * globalXpMultiplier);
    }

    public int GetXPLevelDifference(int level)
    {
        // The previous threshold is clamped at 0 so a level 0 or negative lookup cannot raise the
        // difference; level 1 yields the whole level 1 threshold.
        return GetRequiredXPAmount(level) - Mathf.Clamp(GetRequiredXPAmount(level - 1),0,int.MaxValue);
    }

    /// <summary>
    /// Share of dropped loot items that had this rarity, read from LevelManager. It returns 0 when
    /// there is no level manager or no entry for the rarity, which lets the first pass of
    /// GetRandomRarity accept that rarity.
    /// </summary>
    public float GetDropPercentage(Rarity rarity)
    {
        if(LevelManager.inst != null)
        {
            if (LevelManager.inst.dropRates.ContainsKey(rarity))
            {
                if (rarity == Rarity.Legendary || rarity == Rarity.Extraordinary || rarity == Rarity.Rare)
                {
                    if (LevelManager.inst.lootItemsDropped < 2)
                    {
                        return 1f;
                    }
                }
                // With zero items dropped and a zero count, the division is 0 / 0, and the NaN
                // passes through the clamp; the check below turns it into 0. A positive count over
                // zero items clamps to 1.
                float f = Mathf.Clamp(((float)LevelManager.inst.dropRates[rarity] / (float)LevelManager.inst.lootItemsDropped), 0f, 1f);
                if (float.IsNaN(f))
                {
                    f = 0f;
                }
                return  f;
            }
        }
        return 0f;
    }

    public float GetGoldMultiplier(int level)
    {
        return goldMultiplier.Evaluate(level);
    }

    /// <summary>
    /// Indexes the color arrays by the effect's integer value and falls back to gray back and white
    /// outline when an array is too short.
    /// </summary>
    public void GetEffectColor(EffectType et, out Color back, out Color outline)
    {
        back = Color.gray;
        outline = Color.white;
        if (effectColorsBack.Length > (int)et)
        {
            back = effectColorsBack[(int)et];
        }
        if (effectColorsOutline.Length > (int)et)
        {
            outline = effectColorsOutline[(int)et];
        }
    }

    /// <summary>
    /// Every fourth call takes the backup path over shuffledTypes, accepting any type with a
    /// distribution value above 1. Other calls walk the class's own list from a random start and
    /// take the first type whose current loot share, as a percentage, is still under its chance.
    /// Both paths also require the type to be allowed at the character's level. A class with no
    /// distribution set, or no match, gets Sword.
    /// </summary>
    public ItemType GetRandomValidItemType(int level, Character c)
    {
        validItemIgnoreCount++;
        bool ignoreCheck = validItemIgnoreCount >= 4;
        if(ignoreCheck)
        {
            validItemIgnoreCount = 0;
        }
        // Only the first distribution set for the character's class is used.
        LootDistributionSet ds = distributionSets.Find(p => p.playerClass == c.charClass);
        if(ds != null)
        {
            if (ignoreCheck) //Reduce the chance of forcing a certain item. Used as a backup
            {
                int random = Random.Range(0, shuffledTypes.Length);
                for (int i = 0; i < shuffledTypes.Length; i++)
                {
                    random++;
                    if (random >= shuffledTypes.Length)
                    {
                        random = 0;
                    }
                    if(ds.GetValue(shuffledTypes[random]) > 1f)
                    {
                        if(IsValidForLevel(shuffledTypes[random], c.level))
                        {
                            return shuffledTypes[random];
                        }
                    }
                }
            }
            else
            {
                int random = Random.Range(0, ds.itemTypes.Count);
                for (int i = 0; i < ds.itemTypes.Count; i++)
                {
                    random++;
                    if (random >= ds.itemTypes.Count)
                    {
                        random = 0;
                    }
                    // GetLootPercentage appears to be a 0 to 1 fraction scaled to percent here, so
                    // chances are read as percentages.
                    if (c.GetLootPercentage(ds.itemTypes[random]) * 100f < ds.chances[random])
                    {
                        if (IsValidForLevel(ds.itemTypes[random], c.level))
                        {
                            return ds.itemTypes[random];
                        }
                    }
                }
            }
        }
        return ItemType.Sword;
    }

    /// <summary>
    /// Types missing from requiredLevels are never valid.
    /// </summary>
    public bool IsValidForLevel(ItemType type, int level)
    {
        if(requiredLevels.ContainsKey(type) && level >= requiredLevels[type])
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Indexes directly with no bounds check, so i must be within itemRarityColors; the two getters
    /// below have the same precondition.
    /// </summary>
    public Color GetRarityColor(int i)
    {
        return itemRarityColors[i];
    }

    public Color GetRarityTextColor(int i)
    {
        return itemRarityTextColors[i];
    }

    public Color GetDisabledRarityColor(int i)
    {
        return itemRarityDisabledColors[i];
    }

    /// <summary>
    /// All four tiers are fixed multiples of one curve value: at level 0 with the default keys,
    /// 1000 gives 5000, 11000, 26000 and 58000.
    /// </summary>
    public void GetGoldThresholds(int level, out int bronze, out int silver, out int gold, out int platinum)
    {
        bronze = (int)(shrineGoldThresholds.Evaluate(level) * 5);
        silver = (int)(shrineGoldThresholds.Evaluate(level) * 11);
        gold = (int)(shrineGoldThresholds.Evaluate(level) * 26);
        platinum = (int)(shrineGoldThresholds.Evaluate(level) * 58);
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset. It gives the four stat
    /// curves and damageCurve, which have no field initializer, keys at levels 0 and 50.
    /// </summary>
    private void Reset()
    {
        strengthCurve = new AnimationCurve()
        {
            keys = new[]
            {
                new Keyframe(0f, 0f),
                new Keyframe(50, 100f)
            }
        };

        defenseCurve = new AnimationCurve()
        {
            keys = new[]
            {
                new Keyframe(0f, 0f),
                new Keyframe(50, 100f)
            }
        };

        luckCurve = new AnimationCurve()
        {
            keys = new[]
            {
                new Keyframe(0f, 0f),
                new Keyframe(50, 100f)
            }
        };

        enduranceCurve = new AnimationCurve()
        {
            keys = new[]
            {
                new Keyframe(0f, 0f),
                new Keyframe(50, 100f)
            }
        };

        damageCurve = new AnimationCurve()
        {
            keys = new[]
            {
                new Keyframe(0f, 2f),
                new Keyframe(50, 100f)
            }
        };
    }

    /// <summary>
    /// Draws gift types until three are accepted. A non-item gift may appear once. Item gifts share
    /// one limit set by stage: up to 3 at Bronze, 2 at Silver and 1 at Gold or Platinum. Bag
    /// upgrades are offered only when the backpack capacity is under 30. Item gifts then get
    /// distinct item types allowed for the character's class.
    /// </summary>
    public List<Gift> GetGifts(RewardStage stage, Character forCharacter)
    {
        List<GiftType> giftTypes = new List<GiftType>();
        // The first distribution set whose stage matches is used.
        RewardStageDistributionSet ds = rewardStages.Find(p => p.stage == stage);
        while(giftTypes.Count < 3)
        {
            GiftType type = ds.GetRandomGiftType(Random.Range(0f, 100f), forCharacter.backpack.capacity < 30);
            int count = 0;
            for (int i = 0; i < giftTypes.Count; i++)
            {
                // For an item gift, every item gift already chosen counts toward its limit,
                // whatever its rarity.
                if(giftTypes[i] == type || ((IsItemGift(type)) && (IsItemGift(giftTypes[i]))))
                {
                    count++;
                }
            }

            int maximum = 1;
            if(IsItemGift (type))
            {
                switch (stage)
                {
                    case RewardStage.Bronze:
                        maximum = 3;
                        break;
                    case RewardStage.Silver:
                        maximum = 2;
                        break;
                    case RewardStage.Gold:
                        maximum = 1;
                        break;
                    case RewardStage.Platinum:
                        maximum = 1;
                        break;
                }
            }
            
            if(count < maximum)
            {
                Debug.Log("Adding: " + type.ToString());
                giftTypes.Add(type);
            }
        }

        List<Gift> gifts = new List<Gift>();
        List<ItemType> alreadyUsedTypes = new List<ItemType>();
        for (int i = 0; i < giftTypes.Count; i++)
        {
            Gift g = new Gift(giftTypes[i], ItemType.Item);
            // The check here is the same as IsItemGift, so only these three gift types get an
            // item type. Any other gift keeps ItemType.Item.
            if (g.giftType == GiftType.RareItem || g.giftType == GiftType.ExtraordinaryItem || g.giftType == GiftType.LegendaryItem)
            {
                g.itemType = shuffledTypes[Random.Range(0, shuffledTypes.Length)];
                // Rerolls until the type differs from earlier item gifts in this call and passes
                // the class filter.
                while (alreadyUsedTypes.Contains(g.itemType) || !CheckClassForGift(forCharacter.charClass, g.itemType))
                {
                    g.itemType = shuffledTypes[Random.Range(0, shuffledTypes.Length)];
                }
                alreadyUsedTypes.Add(g.itemType);
            }
            gifts.Add(g);
        }

        return gifts;
    }

    private bool IsItemGift(GiftType type)
    {
        return type == GiftType.RareItem || type == GiftType.ExtraordinaryItem || type == GiftType.LegendaryItem;
    }

    /// <summary>
    /// Returns false for item types the class may not receive as a gift; a class not listed here
    /// accepts every type.
    /// </summary>
    private bool CheckClassForGift(Classes c, ItemType i)
    {
        switch (c)
        {
            case Classes.Fighter:
                if(i == ItemType.Crossbow || i == ItemType.Daggers || i == ItemType.Crystal || i == ItemType.FireStaff || i == ItemType.FrostStaff || i == ItemType.ShortSwords || i == ItemType.Shuriken || i == ItemType.Crystal)
                {
                    return false;
                }
                break;
            case Classes.FireLord:
            case Classes.IceWizard:
                if(i == ItemType.Crossbow || i == ItemType.Greatsword || i == ItemType.Hammer || i == ItemType.Hatchet || i == ItemType.ShortSwords || i == ItemType.Shuriken || i == ItemType.Spear || i == ItemType.Daggers)
                {
                    return false;
                }
                break;
            case Classes.Rogue:
                if (i == ItemType.Crystal || i == ItemType.FireStaff || i == ItemType.FrostStaff || i == ItemType.Greatsword || i == ItemType.Hammer || i == ItemType.Hatchet || i == ItemType.Crystal)
                {
                    return false;
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// Returns the last index whose breakpoint is at or above healthAmount, or 0 if none is. With
    /// {100, 50, 25}, a health of 40 matches indices 0 and 1 and gives 1, and 10 gives 2.
    /// </summary>
    public int GetRewardInterval(float healthAmount)
    {
        int i = 0;
        for (int j = 0; j < rewardIntervals.Length; j++)
        {
            if(healthAmount <= rewardIntervals[j])
            {
                i = j;
            }
        }
        return i;
    }

    /// <summary>
    /// Per-class damage factors; classes not listed get 1. The health, special attack and speed
    /// lookups below use the same fallback, while stamina falls back to 100.
    /// </summary>
    public float GetAttackDamageModifier(Classes targetClass)
    {
        switch (targetClass)
        {
            case Classes.Fighter:
                return 1.4f;
            case Classes.FireLord:
                return 1f;
            case Classes.IceWizard:
                return 1f;
            case Classes.Rogue:
                return 1.2f;
        }
        return 1f;
    }

    public float GetSpecialAttackDamageModifier(Classes targetClass)
    {
        switch (targetClass)
        {
            case Classes.Fighter:
                return 0.6f;
            case Classes.FireLord:
                return 1.4f;
            case Classes.IceWizard:
                return 1f;
            case Classes.Rogue:
                return 1f;
        }
        return 1f;
    }

    public float GetHealthClassModifier(Classes targetClass)
    {
        switch (targetClass)
        {
            case Classes.Fighter:
                return 1.4f;
            case Classes.FireLord:
                return 1f;
            case Classes.IceWizard:
                return 1.2f;
            case Classes.Rogue:
                return 0.8f;
        }
        return 1f;
    }

    public float GetStaminaClassModifier(Classes targetClass)
    {
        switch (targetClass)
        {
            case Classes.Fighter:
                return 100f;
            case Classes.FireLord:
                return 100f;
            case Classes.IceWizard:
                return 100f;
            case Classes.Rogue:
                return 120f;
        }
        return 100f;
    }

    public float GetSpeedClassModifier(Classes targetClass)
    {
        switch (targetClass)
        {
            case Classes.Fighter:
                return 0.9f;
            case Classes.FireLord:
                return 1f;
            case Classes.IceWizard:
                return 1f;
            case Classes.Rogue:
                return 1.1f;
        }
        return 1f;
    }

    /// <summary>
    /// A fire or poison modifier trail takes priority over the weapon-type trail, fire first. Each
    /// branch needs its trail assigned. Anything unmatched gets defaultMeleeTrail, which may itself
    /// be unassigned.
    /// </summary>
    public TrailManager GetWeaponTrail(Item it)
    {
        if (it.HasModifierOfType(ModifierType.ActiveFireOverTime) && fireModifierTrail != null)
        {
            return fireModifierTrail;
        }

        if (it.HasModifierOfType(ModifierType.ActivePoisonOverTime) && poisonModifierTrail != null)
        {
            return poisonModifierTrail;
        }

        if (it.itemType == ItemType.Daggers && daggerTrail != null)
        {
            return daggerTrail;
        }
        if (it.itemType == ItemType.Axe && axeTrail != null)
        {
            return axeTrail;
        }
        if (it.itemType == ItemType.Club && clubTrail != null)
        {
            return clubTrail;
        }
        if (it.itemType == ItemType.ShortSwords && shortSwordTrail != null)
        {
            return shortSwordTrail;
        }
        if (it.itemType == ItemType.Hammer && hammerTrail != null)
        {
            return hammerTrail;
        }
        if (it.itemType == ItemType.Spear && spearTrail != null)
        {
            return spearTrail;
        }
        if (it.itemType == ItemType.Greatsword && greatSwordTrail != null)
        {
            return greatSwordTrail;
        }
        return defaultMeleeTrail;
    }

    /// <summary>
    /// Returns the first sequence for the class, or null when none matches.
    /// </summary>
    public AbilityUnlockSequence GetClassUnlockSequence(Classes c)
    {
        for (int i = 0; i < unlockSequences.Count; i++)
        {
            if(unlockSequences[i].targetClass == c)
            {
                return unlockSequences[i];
            }
        }
        return null;
    }
}

/// <summary>
/// A per-class loot table. chances and itemTypes are parallel lists matched by index, so entries
/// must be added in pairs.
/// </summary>
[System.Serializable]
public class LootDistributionSet
{
    public Classes playerClass;
    public List<float> chances = new List<float>();
    public List<ItemType> itemTypes = new List<ItemType>();

    public LootDistributionSet()
    {

    }

    /// <summary>
    /// Walks every entry from a random start without stopping early, so the last qualifying entry
    /// in walk order wins. An entry qualifies when the roll is at most its chance, its type is
    /// allowed at the level, and it is not the type that dropped last. If nothing qualifies, Sword
    /// is returned.
    /// </summary>
    public ItemType GetItemType(float diceRoll, ItemProgressManager progressManager, int level)
    {
        int random = Random.Range(0, chances.Count);
        ItemType type = ItemType.Item;
        for (int i = 0; i < chances.Count; i++)
        {
            random++;
            if(random >= chances.Count)
            {
                random = 0;
            }
            if (diceRoll <= chances[random] && progressManager.IsValidForLevel(itemTypes[random], level) && itemTypes[random] != Item.lastDroppedItem)
            {
                type = itemTypes[random];
            }
        }

        if(type == ItemType.Item)
        {
            type = ItemType.Sword;
        }

        return type;
    }

    /// <summary>
    /// Adds to both lists together so their indexes stay aligned.
    /// </summary>
    public void AddSet(ItemType item, float chance)
    {
        itemTypes.Add(item);
        chances.Add(chance);
    }

    /// <summary>
    /// Chance for the first entry with this type, or 0 when the type is absent.
    /// </summary>
    public float GetValue(ItemType t)
    {
        for (int i = 0; i < itemTypes.Count; i++)
        {
            if(itemTypes[i] == t)
            {
                return chances[i];
            }
        }
        return 0f;
    }
}

/// <summary>
/// Gift chances for one reward stage, kept as parallel chances and gifts lists.
/// </summary>
[System.Serializable]
public class RewardStageDistributionSet
{
    public RewardStage stage = RewardStage.Bronze;
    public List<float> chances = new List<float>();
    public List<GiftType> gifts = new List<GiftType>();

    public RewardStageDistributionSet()
    {

    }

    /// <summary>
    /// Adds a RareItem entry with a 100 chance, which every roll in [0, 100] passes.
    /// </summary>
    public void AddSet()
    {
        chances.Add(100f);
        gifts.Add(GiftType.RareItem);
    }

    /// <summary>
    /// Starts from gifts[0], so the set needs at least one entry. It walks from a random start and
    /// returns the first gift whose chance is at least the roll. BagSlot entries are skipped when
    /// bag upgrades are not allowed.
    /// </summary>
    public GiftType GetRandomGiftType(float diceRoll, bool allowBagUpgrades)
    {
        int random = Random.Range(0, chances.Count);
        GiftType type = gifts[0];
        for (int i = 0; i < chances.Count; i++)
        {
            random++;
            if (random >= chances.Count)
            {
                random = 0;
            }
            if(diceRoll <= chances[random])
            {
                if (gifts[random] == GiftType.BagSlot && allowBagUpgrades == false)
                {

                }
                else
                {
                    type = gifts[random];
                    break;
                }
            }
        }
        return type;
    }
}
