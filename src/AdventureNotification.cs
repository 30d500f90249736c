/// <summary>
/// A server notice of a new adventure; creatorid tells whether a friend or a followed creator made it.
/// </summary>
public class AdventureNotification
{
	public string creatorid = string.Empty;
}
