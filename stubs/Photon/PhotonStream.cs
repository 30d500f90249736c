// Stand-in for Photon PUN (PhotonStream): an ordered queue of values written or read by OnPhotonSerializeView.
using System.Collections.Generic;
using UnityEngine;

public class PhotonStream
{
	readonly bool write;
	readonly List<object> data;
	int next;

	public PhotonStream(bool write, object[] incomingData)
	{
		this.write = write;
		data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get { return write; } }

	public void SendNext(object obj) { data.Add(obj); }

	public object ReceiveNext() { return data[next++]; }

	public void Serialize(ref Vector3 obj)
	{
		if (write) data.Add(obj);
		else obj = (Vector3)data[next++];
	}

	public void Serialize(ref Quaternion obj)
	{
		if (write) data.Add(obj);
		else obj = (Quaternion)data[next++];
	}
}
