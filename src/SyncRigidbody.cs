using UnityEngine;

/// <summary>
/// Sends its owner's rigidbody position and velocity to the other players updatesPerSecond times a
/// second; copies on the other clients take them over.
/// </summary>
public class SyncRigidbody : Photon.MonoBehaviour
{
	public int updatesPerSecond = 2;
	private Rigidbody _rigidbody;
	private float nextUpdate;

	void Awake()
	{
		_rigidbody = GetComponent<Rigidbody>();
	}

	void Update()
	{
		if (_rigidbody == null || photonView == null || !photonView.isMine || !PhotonNetwork.inRoom || PhotonNetwork.offlineMode || updatesPerSecond <= 0 || Time.time < nextUpdate)
			return;
		nextUpdate = Time.time + 1f / updatesPerSecond;
		photonView.RPC("SyncRigidbodyState", PhotonTargets.Others, transform.position, _rigidbody.velocity);
	}

	[RPC]
	void SyncRigidbodyState(Vector3 position, Vector3 velocity)
	{
		transform.position = position;
		_rigidbody.velocity = velocity;
	}
}
