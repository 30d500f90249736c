/// <summary>
/// A Club weapon (one-handed melee).
/// </summary>
public class Club : Weapon
{
	public Club()
	{
		itemType = ItemType.Club;
	}
}
