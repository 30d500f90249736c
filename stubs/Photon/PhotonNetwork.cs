// Stand-in for Photon PUN (PhotonNetwork): no server; connecting fails as with no network, offline mode works.
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
	public static readonly PhotonPlayer player = new PhotonPlayer();
	public static bool autoCleanUpPlayerObjects = true;
	public static bool autoJoinLobby = true;
	public static bool InstantiateInRoomOnly = true;
	public static bool UseNameServer = true;
	public static bool isMessageQueueRunning = true;
	public static int sendRateOnSerialize = 10;
	static bool offline;
	static Room offlineRoom;
	static int lastViewID;

	static PhotonNetwork()
	{
		PhotonHandler.Ensure();
	}

	public static string playerName { get { return player.name; } set { player.name = value; } }
	/// <summary>
	/// Only the local player here; in PUN the list also holds every other player in the room.
	/// </summary>
	public static PhotonPlayer[] playerList { get { return new PhotonPlayer[] { player }; } }
	public static Room room { get { return offline ? offlineRoom : null; } }
	public static bool inRoom { get { return room != null; } }
	/// <summary>
	/// Here this is always false, and the room count and room list are always 0 and empty; PUN
	/// reports the lobby the client is in and the rooms listed there.
	/// </summary>
	public static bool insideLobby { get { return false; } }
	public static bool isMasterClient { get { return offline; } }
	public static bool connected { get { return connectionState == ConnectionState.Connected; } }
	public static int countOfRooms { get { return 0; } }
	public static RoomInfo[] GetRoomList() { return new RoomInfo[0]; }
	/// <summary>
	/// Always 0 here, where PUN returns the measured round-trip time to the server.
	/// </summary>
	public static int GetPing() { return 0; }

	public static PeerState connectionStateDetailed
	{
		get { return offline ? (offlineRoom != null ? PeerState.Joined : PeerState.ConnectedToMaster) : networkingPeer.State; }
	}

	public static ConnectionState connectionState
	{
		get
		{
			if (offline) return ConnectionState.Connected;
			switch (networkingPeer.State)
			{
				case PeerState.PeerCreated: case PeerState.Disconnected: return ConnectionState.Disconnected;
				case PeerState.ConnectingToMasterserver: return ConnectionState.Connecting;
				case PeerState.Disconnecting: return ConnectionState.Disconnecting;
				default: return ConnectionState.Connected;
			}
		}
	}

	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			if (value == offline) return;
			if (networkingPeer.State == PeerState.ConnectingToMasterserver) networkingPeer.State = PeerState.Disconnecting;
			offline = value;
			offlineRoom = null;
			if (value) SendMonoMessage("OnConnectedToMaster");
		}
	}

	public static bool ConnectUsingSettings(string gameVersion) { return Connect(); }
	public static bool ConnectToBestCloudServer(string gameVersion) { return Connect(); }
	public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion) { return Connect(); }

	// The connection is tried and, as on a machine without network, fails on the next frame.
	static bool Connect()
	{
		if (networkingPeer.State != PeerState.PeerCreated && networkingPeer.State != PeerState.Disconnected)
		{
			Debug.LogWarning("Connect() was called while not disconnected. State: " + networkingPeer.State);
			return false;
		}
		if (offline)
		{
			offlineMode = false;
			Debug.LogWarning("ConnectToMaster() disabled the offline mode. No longer offline.");
		}
		networkingPeer.State = PeerState.ConnectingToMasterserver;
		PhotonHandler.Later(ConnectFailed);
		return true;
	}

	static void ConnectFailed()
	{
		if (networkingPeer.State == PeerState.ConnectingToMasterserver) SendMonoMessage("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
		if (networkingPeer.State == PeerState.PeerCreated || networkingPeer.State == PeerState.Disconnected) return;
		networkingPeer.State = PeerState.Disconnected;
		SendMonoMessage("OnDisconnectedFromPhoton");
	}

	public static void Disconnect()
	{
		if (offline)
		{
			offline = false;
			offlineRoom = null;
			networkingPeer.State = PeerState.Disconnected;
			SendMonoMessage("OnDisconnectedFromPhoton");
		}
		else if (networkingPeer.State == PeerState.ConnectingToMasterserver) networkingPeer.State = PeerState.Disconnecting;
	}

	public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		if (!CanEnterRoom("CreateRoom")) return false;
		offlineRoom = new Room(roomName, isVisible, maxPlayers, customRoomProperties);
		SendMonoMessage("OnCreatedRoom");
		SendMonoMessage("OnJoinedRoom");
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!CanEnterRoom("JoinRoom")) return false;
		offlineRoom = new Room(roomName, true, 0, null);
		SendMonoMessage("OnJoinedRoom");
		return true;
	}

	static bool CanEnterRoom(string op)
	{
		if (!offline) Debug.LogError(op + " failed. Client is not on Master Server or not yet ready to call operations. State: " + connectionStateDetailed);
		else if (offlineRoom != null) Debug.LogError(op + " failed. In offline mode you still have to leave a room to enter another.");
		else return true;
		return false;
	}

	public static bool LeaveRoom()
	{
		if (!offline)
		{
			Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + connectionStateDetailed);
			return false;
		}
		offlineRoom = null;
		SendMonoMessage("OnLeftRoom");
		return true;
	}

	public static int AllocateViewID()
	{
		// Here the ID just counts up with no check for free IDs, where PUN hands out unused ones
		// and throws once a player's range is used up.
		return player.ID * 1000 + ++lastViewID;
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		return Instantiate(prefabName, position, rotation, group, null);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		if (!connected || (InstantiateInRoomOnly && !inRoom))
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
			return null;
		}
		GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		GameObject go = (GameObject)Object.Instantiate(prefab, position, rotation);
		PhotonView[] views = go.GetComponentsInChildren<PhotonView>();
		// Where PUN logs an error and returns null for a prefab without a PhotonView, this stub
		// adds one.
		if (views.Length == 0) views = new PhotonView[] { go.AddComponent<PhotonView>() };
		foreach (PhotonView v in views)
		{
			v.viewID = AllocateViewID();
			v.instantiationId = views[0].viewID;
			v.instantiationData = data;
		}
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(player, null), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	public static void Destroy(PhotonView targetView)
	{
		if (targetView == null) Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null.");
		else Destroy(targetView.gameObject);
	}

	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null) Debug.LogError("Failed to 'network-remove' GameObject because it's null.");
		else if (targetGo.GetComponentsInChildren<PhotonView>().Length == 0) Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo);
		else Object.Destroy(targetGo);
	}

	public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
	{
		foreach (PhotonView v in Object.FindObjectsOfType<PhotonView>())
			if (v.instantiationId > 0 && v.ownerId == targetPlayer.ID) Object.Destroy(v.gameObject);
	}

	// No RPC is buffered on a server, so there is nothing to remove.
	public static void RemoveRPCs(PhotonView targetPhotonView)
	{
	}

	// As PUN's handler does: the message goes to every GameObject that has an active MonoBehaviour.
	internal static void SendMonoMessage(string methodName, params object[] parameters)
	{
		HashSet<GameObject> targets = new HashSet<GameObject>();
		foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>()) targets.Add(mb.gameObject);
		foreach (GameObject go in targets)
		{
			if (go == null) continue;
			if (parameters.Length == 0) go.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
			else go.SendMessage(methodName, parameters.Length == 1 ? parameters[0] : parameters, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Merges the string keys of props into target (a null value removes the key); returns what was set.
	internal static Hashtable MergeProperties(Hashtable target, Hashtable props)
	{
		Hashtable set = new Hashtable();
		if (props == null) return set;
		foreach (KeyValuePair<object, object> kv in props)
		{
			if (!(kv.Key is string)) continue;
			set[kv.Key] = kv.Value;
			if (kv.Value == null) target.Remove(kv.Key);
			else target[kv.Key] = kv.Value;
		}
		return set;
	}
}
