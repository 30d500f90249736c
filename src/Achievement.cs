/// <summary>
/// One achievement of a user: its id (also the icon name), title, description and whether it is won.
/// </summary>
public class Achievement
{
	public string id = string.Empty;
	public string name = string.Empty;
	public string description = string.Empty;
	public bool complete;
}
