/// <summary>
/// Save form of a Marker: t is the marker type name ("PlayerSpawn", "PlayerExit"...), tID its tile, -1
/// when it has none.
/// </summary>
public class MarkerData
{
	public string t = string.Empty;
	public int tID = -1;

	public MarkerData()
	{
	}

	public MarkerData(Marker from)
	{
		t = from.type;
		tID = from.tile != null ? from.tile._ID : -1;
	}
}
