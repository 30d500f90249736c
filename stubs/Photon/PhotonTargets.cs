// Stand-in for Photon PUN (PhotonTargets): who an RPC goes to.
public enum PhotonTargets
{
	All = 0,
	Others = 1,
	OthersBuffered = 4
}
