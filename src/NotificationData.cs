/// <summary>
/// Save form of a NotificationNode: tile, custom name, message, how long it shows and its colour.
/// </summary>
public class NotificationData
{
	public int tID = -1;
	public string n = string.Empty;
	public string m = string.Empty;
	public float d = 3f;
	public int c;

	public NotificationData()
	{
	}

	public NotificationData(NotificationNode from)
	{
		tID = from._tile._ID;
		n = from.customName;
		m = from.message;
		d = from.messageDuration;
		c = from.colour;
	}
}
