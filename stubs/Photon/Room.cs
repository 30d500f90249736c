// Stand-in for Photon PUN (Room): the local offline-mode room with its custom properties.
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Room : RoomInfo
{
	public bool visible;

	internal Room(string roomName, bool isVisible, int maxPlayers, Hashtable properties)
	{
		name = roomName;
		visible = isVisible;
		this.maxPlayers = maxPlayers;
		// Fixed at 1 here; PUN counts the players actually in the room.
		playerCount = 1;
		customProperties = new Hashtable();
		PhotonNetwork.MergeProperties(customProperties, properties);
	}

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		Hashtable changed = PhotonNetwork.MergeProperties(customProperties, propertiesToSet);
		PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", changed);
	}
}
