/// <summary>
/// A Daggers weapon (dual-wielded (both hands)).
/// </summary>
public class Daggers : Weapon
{
	public Daggers()
	{
		itemType = ItemType.Daggers;
	}

	public override bool isTwoHanded
	{
		get { return true; }
	}
}
