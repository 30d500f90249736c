// Stand-in for Photon PUN (NetworkingPeer): the client's state; it never reaches a server.
using System.Collections.Generic;

public class NetworkingPeer
{
	public PeerState State = PeerState.PeerCreated;
	public List<Region> AvailableRegions = new List<Region>();
	public int DisconnectTimeout = 10000;
	public int SentCountAllowance = 5;

	// The region list comes from the name server, which is never reached.
	public bool GetRegions()
	{
		return false;
	}
}
