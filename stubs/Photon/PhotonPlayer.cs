// Stand-in for Photon PUN (PhotonPlayer): the one local player (ID 1) and its custom properties.
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonPlayer
{
	public readonly bool isLocal = true;
	public readonly int ID = 1;
	public string name = "";
	public readonly Hashtable customProperties = new Hashtable();

	internal PhotonPlayer()
	{
	}

	public bool isMasterClient { get { return PhotonNetwork.isMasterClient; } }

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		Hashtable changed = PhotonNetwork.MergeProperties(customProperties, propertiesToSet);
		PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", this, changed);
	}
}
