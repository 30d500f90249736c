/// <summary>
/// A left-hand shield. Its protection is a pool: sp is the full amount (set when the item is made),
/// and the current amount runs down as hits are blocked and is refilled from sp when play starts.
/// </summary>
public class Shield : Weapon
{
	public float sp;
	[Pathfinding.Serialization.JsonFx.JsonIgnore]
	public float current;

	public Shield()
	{
		itemType = ItemType.Shield;
	}

	public override void SetShieldActiveProtection(float amount)
	{
		sp = amount;
	}

	public override float GetShieldActiveProtection()
	{
		return sp;
	}

	public override float GetCurrentShieldProtection()
	{
		return current;
	}

	public override void SetCurrentShieldProtection(float amount)
	{
		current = UnityEngine.Mathf.Clamp(amount, 0f, sp);
	}

	public override float GetNormalisedShieldProtection()
	{
		return sp > 0f ? current / sp : 0f;
	}

	public override Shield GetShield()
	{
		return this;
	}

	public override StatType[] GetValidStats()
	{
		return new StatType[] { StatType.Defense, StatType.Endurance, StatType.Luck };
	}
}
