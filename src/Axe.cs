/// <summary>
/// A Axe weapon (one-handed melee).
/// </summary>
public class Axe : Weapon
{
	public Axe()
	{
		itemType = ItemType.Axe;
	}
}
