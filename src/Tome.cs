/// <summary>
/// A left-hand tome: damage taken charges it (charge 0..1, shown as a percentage in the shield read-out),
/// and when full it detonates around its holder and starts again.
/// </summary>
public class Tome : Weapon
{
	public float charge;

	public Tome()
	{
		itemType = ItemType.Tome;
	}

	public override Tome _Tome
	{
		get { return this; }
	}

	public void AddDamage(float amount, CharController owner)
	{
		charge += amount;
		if (charge >= 1f)
		{
			charge = 0f;
			owner.DetonateFromTome(this);
		}
	}

	public override void ResetTome()
	{
		charge = 0f;
	}

	public override float GetCurrentShieldProtection()
	{
		return charge * 100f;
	}

	public override float GetNormalisedShieldProtection()
	{
		return charge;
	}
}
