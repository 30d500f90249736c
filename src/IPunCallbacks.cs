/*
 * Declares one callback per Photon networking event, covering connection, lobby, room, player,
 * custom property, friend-list, authentication, web RPC and ownership notifications. A class
 * implementing it must supply all twenty-five methods, even those it has no use for.
 */
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;

public interface IPunCallbacks
{
	void OnConnectedToPhoton();

	void OnLeftRoom();

	void OnMasterClientSwitched(PhotonPlayer newMasterClient);

	void OnPhotonCreateRoomFailed(object[] codeAndMsg);

	void OnPhotonJoinRoomFailed(object[] codeAndMsg);

	void OnCreatedRoom();

	void OnJoinedLobby();

	void OnLeftLobby();

	void OnFailedToConnectToPhoton(DisconnectCause cause);

	void OnConnectionFail(DisconnectCause cause);

	void OnDisconnectedFromPhoton();

	void OnPhotonInstantiate(PhotonMessageInfo info);

	void OnReceivedRoomListUpdate();

	void OnJoinedRoom();

	void OnPhotonPlayerConnected(PhotonPlayer newPlayer);

	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer);

	void OnPhotonRandomJoinFailed(object[] codeAndMsg);

	void OnConnectedToMaster();

	void OnPhotonMaxCccuReached();

	/// <summary>
	/// The full name is needed because both System.Collections and ExitGames.Client.Photon are
	/// imported and both define Hashtable, which would make the short name ambiguous.
	/// </summary>
	void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged);

	void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps);

	void OnUpdatedFriendList();

	void OnCustomAuthenticationFailed(string debugMessage);

	void OnWebRpcResponse(OperationResponse response);

	void OnOwnershipRequest(object[] viewAndPlayer);
}
