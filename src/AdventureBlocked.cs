/// <summary>
/// The server's reason for blocking an adventure, and when.
/// </summary>
public class AdventureBlocked
{
	public string reason = string.Empty;
	public string date = string.Empty;
}
