/// <summary>
/// One line of an adventure's feedback history from the server: id is the reason code, version the
/// adventure version it was given on.
/// </summary>
public class AdventureInfoLine
{
	public int id;
	public int version;
	public string date = string.Empty;
	public string user = string.Empty;
	public string info = string.Empty;
}
