/// <summary>
/// A Hammer weapon (two-handed).
/// </summary>
public class Hammer : Weapon
{
	public Hammer()
	{
		itemType = ItemType.Hammer;
	}

	public override bool isTwoHanded
	{
		get { return true; }
	}
}
