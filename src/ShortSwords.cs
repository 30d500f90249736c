/// <summary>
/// A ShortSwords weapon (dual-wielded (both hands)).
/// </summary>
public class ShortSwords : Weapon
{
	public ShortSwords()
	{
		itemType = ItemType.ShortSwords;
	}

	public override bool isTwoHanded
	{
		get { return true; }
	}
}
