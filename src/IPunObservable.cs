/*
 * Declares the single serialization callback taking a PhotonStream and message info.
 */
using UnityEngine;

public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
