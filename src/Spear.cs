/// <summary>
/// A Spear weapon (two-handed).
/// </summary>
public class Spear : Weapon
{
	public Spear()
	{
		itemType = ItemType.Spear;
	}

	public override bool isTwoHanded
	{
		get { return true; }
	}
}
