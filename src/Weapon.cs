using UnityEngine;

/// <summary>
/// An item held in a hand: its damage range (dMin..dMax) and the kills made with it. The hand-held
/// types derive from it, and so do the left-hand Shield and Tome.
/// </summary>
public class Weapon : Item
{
	public int dMin;
	public int dMax;
	public int kills;

	public Weapon()
	{
		itemType = ItemType.Weapon;
	}

	public float knockbackModifier
	{
		get { return 1f; }
	}

	/// <summary>
	/// One hit's damage, rolled between dMin and dMax.
	/// </summary>
	public float GetAttackDamage(CharController owner)
	{
		return Random.Range((float)dMin, (float)dMax);
	}

	public override Vector2 GetDamageRange()
	{
		return new Vector2(dMin, dMax);
	}

	public override float GetAverageDamage()
	{
		return (dMin + dMax) * 0.5f;
	}

	public override void AddKills(int amount)
	{
		kills += amount;
	}

	public override int GetKills()
	{
		return kills;
	}

	/// <summary>
	/// Weapons roll Strength, and Luck too when their type is one of Item.luckTypes.
	/// </summary>
	public override StatType[] GetValidStats()
	{
		return luckTypes.Contains(itemType) ? new StatType[] { StatType.Strength, StatType.Luck } : new StatType[] { StatType.Strength };
	}
}
