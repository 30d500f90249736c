// Stand-in for Photon PUN (RoomInfo): a room as listed in the lobby (the lobby list is always empty here).
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class RoomInfo
{
	public string name { get; protected set; }
	public int playerCount { get; protected set; }
	public int maxPlayers { get; protected set; }
	public Hashtable customProperties { get; protected set; }
}
