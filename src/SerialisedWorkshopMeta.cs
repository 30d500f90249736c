/// <summary>
/// The list entry of one of the user's workshop items: name, id, version, game version and state
/// (an AdventureState).
/// </summary>
public class SerialisedWorkshopMeta
{
	public string id = string.Empty;
	public string itemName = string.Empty;
	public int v;
	public float gv;
	public int s;
}
