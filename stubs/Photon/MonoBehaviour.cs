// Stand-in for Photon PUN (Photon.MonoBehaviour): a MonoBehaviour with its PhotonView at hand.
namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}
