// Stand-in for Photon PUN (PhotonMessageInfo): who sent an RPC or instantiation, and through which view.
public class PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer player, PhotonView view)
	{
		sender = player;
		photonView = view;
	}
}
