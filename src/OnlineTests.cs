/*
 * Configures Photon for an online connection and connects using the settings with the version
 * string "happy", then logs the connection mode and the number of known regions once connected.
 * The PINGS coroutine requests the region list, waits, starts a concurrent ping for each region,
 * and polls until the ping manager reports done before logging the best region.
 */
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;

using System.Collections.Generic;


public class OnlineTests : Photon.MonoBehaviour {
    void Start() {
        Application.runInBackground = true;
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.networkingPeer.DisconnectTimeout = 20000;
        PhotonNetwork.networkingPeer.SentCountAllowance = 10;
        PhotonNetwork.sendRateOnSerialize = 10;
        PhotonNetwork.UseNameServer = false;
        PhotonNetwork.InstantiateInRoomOnly = false;

        PhotonNetwork.autoJoinLobby = true;
        PhotonNetwork.autoCleanUpPlayerObjects = false;
        // Clearing both region codes leaves no current or preferred best region set before
        // connecting.
        PhotonHandler.BestRegionCodeCurrently = CloudRegionCode.none;
        PhotonHandler.BestRegionCodeInPreferences = CloudRegionCode.none;

        Debug.LogError("Connecting to Photon ");
        PhotonNetwork.ConnectUsingSettings("happy");
    }



    void OnConnectedToPhoton() {
        if (PhotonNetwork.offlineMode){
            uTools.Log("Connected to Photon - OFFLINE", Color.green);
        }else{
            uTools.Log("Connected to Photon - ONLINE", Color.green);
        }


        uTools.Log(PhotonNetwork.networkingPeer.AvailableRegions.Count.ToString(), Color.green);
    }

    
    public IEnumerator PINGS()
    {
        Debug.LogError("Start");
PhotonNetwork.networkingPeer.GetRegions();
 // The one-second wait gives the region request time to fill AvailableRegions before the loop
 // reads it.
 yield return new WaitForSeconds(1);
Debug.LogError("Start2");
 
PhotonPingManager pingManager = new PhotonPingManager();
foreach (Region region in PhotonNetwork.networkingPeer.AvailableRegions)
{
Debug.LogError("Ping " + region.ToString());

// Each ping runs as its own coroutine, so all regions are pinged at once rather than in turn.
StartCoroutine(pingManager.PingSocket(region));
}
 
// Polls every 0.1 seconds until the manager reports Done.
while (!pingManager.Done)
{
yield return new WaitForSeconds(0.1f);
}
 
Region best = pingManager.BestRegion;
 
Debug.LogError("Found best region: " + best.Code + " ping: " + best.Ping +
". Calling ConnectToRegionMaster() is: ");
        
    }

}
