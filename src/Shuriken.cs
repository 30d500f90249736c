/// <summary>
/// A Shuriken weapon (dual-wielded (both hands), ranged).
/// </summary>
public class Shuriken : Weapon
{
	public Shuriken()
	{
		itemType = ItemType.Shuriken;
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
