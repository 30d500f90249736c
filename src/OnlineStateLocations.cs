/// <summary>
/// Names eight locations, Ready through Adventure, numbered implicitly 0 to 7.
/// </summary>
public enum OnlineStateLocations
{
	Ready,
	Inventory,
	Lootshrine,
	Worldmap,
	Customise,
	Graveyard,
	Loadout,
	Adventure
}
