// Stand-in for Photon PUN (PhotonPingManager): without network no ping gets a reply.
using System.Collections;

public class PhotonPingManager
{
	public bool Done { get { return true; } }

	public Region BestRegion
	{
		get
		{
			Region best = null;
			foreach (Region r in PhotonNetwork.networkingPeer.AvailableRegions)
				if (best == null || r.Ping < best.Ping) best = r;
			return best;
		}
	}

	public IEnumerator PingSocket(Region region)
	{
		yield break;
	}
}
