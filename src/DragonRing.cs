/// <summary>
/// A ring forged by the dragon: one RingPerk, with a good and a bad side, for a limited time.
/// </summary>
public class DragonRing : TimedItem
{
	public static RingPerk[] availableRingsPerks = new RingPerk[] { RingPerk.Fencer, RingPerk.OnTheEdge, RingPerk.Vampiric, RingPerk.Skill, RingPerk.Alchemy, RingPerk.Duplication, RingPerk.Fireproof, RingPerk.Bloodlust, RingPerk.Immunity };

	public RingPerk perk;

	public DragonRing()
	{
		itemType = ItemType.DragonRing;
	}

	/// <summary>
	/// Starts the ring with duration seconds and a value that falls from value as the time runs out.
	/// </summary>
	public void Setup(float duration, int value)
	{
		time = totalDuration = duration;
		itemValue = totalValue = value;
	}

	public string GetItemName()
	{
		return string.Format("{0} DRAGON RING", perk.ToString().ToUpper());
	}

	/// <summary>
	/// The name of a loaded ring visual for this rarity, or empty when none is loaded.
	/// </summary>
	public string GetItemVisual()
	{
		string visual;
		FindItemVisual(itemType, itemRarity, out visual);
		return visual;
	}

	// The good and bad sides as CharController applies them.
	public override string GetPositiveModifier(Classes c)
	{
		switch (perk)
		{
			case RingPerk.Fencer: return "DOUBLE DAMAGE WITH SWORDS";
			case RingPerk.OnTheEdge: return "DOUBLE DAMAGE AT HALF HEALTH OR LESS";
			case RingPerk.Vampiric: return "HEAL 4% HEALTH PER HIT";
			case RingPerk.Skill: return "TRIPLE MAGIC CHARGE PER HIT";
			case RingPerk.Alchemy: return "HEALTH POTIONS RESTORE DOUBLE";
			case RingPerk.Duplication: return "TWO EXTRA PROJECTILES PER SHOT";
			case RingPerk.Fireproof: return "HALF FIRE DAMAGE";
			case RingPerk.Bloodlust: return "HEAL ON EVERY KILL";
			case RingPerk.Immunity: return "HALF POISON DAMAGE";
		}
		return string.Empty;
	}

	public override string GetNegativeModifier(Classes c)
	{
		switch (perk)
		{
			case RingPerk.Fencer: return "HALF DAMAGE WITH OTHER WEAPONS";
			case RingPerk.OnTheEdge: return "HALF DAMAGE ABOVE HALF HEALTH";
			case RingPerk.Vampiric: return "LOSE 1% HEALTH EVERY SECOND";
			case RingPerk.Skill: return "MAGIC DRAINS WHEN NOT HIT BY MAGIC";
			case RingPerk.Alchemy: return "MANA POTIONS RESTORE HALF";
			case RingPerk.Duplication: return "HITS BUILD NO MAGIC CHARGE";
			case RingPerk.Fireproof: return "EXTRA POISON DAMAGE";
			case RingPerk.Bloodlust: return "TAKE 10% MORE DAMAGE";
			case RingPerk.Immunity: return "SLOWER IN MUD";
		}
		return string.Empty;
	}
}
