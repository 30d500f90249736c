// Stand-in for Photon PUN (PeerState): the client's detailed connection state.
public enum PeerState
{
	PeerCreated,
	ConnectingToMasterserver,
	Authenticated,
	ConnectedToMaster,
	Joined,
	Disconnecting,
	Disconnected
}
