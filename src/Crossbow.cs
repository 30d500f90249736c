/// <summary>
/// A Crossbow weapon (two-handed, ranged).
/// </summary>
public class Crossbow : Weapon
{
	public Crossbow()
	{
		itemType = ItemType.Crossbow;
	}

	public override bool isTwoHanded
	{
		get { return true; }
	}

	public override bool isRanged
	{
		get { return true; }
	}
}
