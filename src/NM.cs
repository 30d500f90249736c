/*
 * Runs the game's Photon networking: connecting and disconnecting, hosting and joining rooms,
 * moving adventures between players, and bringing late joiners up to date. The first connect
 * happens while isSetup is Pinging; it records the ping to each region, picks the closest server
 * and disconnects. OnDisconnectedFromPhoton then moves isSetup to Setup and drops back to offline
 * mode. HostGameNow and JoinRoomNow disconnect, reconnect, and wait up to five seconds for
 * OnConnectedToPhoton to set photonReady; after that they publish player properties and create or
 * join a room. The host sends adventures as room custom properties, and every client rebuilds them
 * in OnPhotonCustomRoomPropertiesChanged. The blockCallbacks and processing flags decide which
 * connection callbacks actually act.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using System.Net;

using Pathfinding.Serialization;
using Pathfinding.Serialization.JsonFx;

using Hashtable = ExitGames.Client.Photon.Hashtable;

public class NM : MonoBehaviour
{
	/// <summary>
	/// Singleton handle, assigned in Awake only when Steam is initialised; otherwise the component
	/// disables itself and this stays unset.
	/// </summary>
	public static NM inst;

	/// <summary>
	/// Set by the SetTransition RPC together with inTransitionOnline; while both are true, Update
	/// counts transitionTimer down and disconnects when it reaches zero.
	/// </summary>
	public bool inTransition;
	public bool inTransitionOnline;
	public bool startOnline;
	bool connecting;
	/// <summary>
	/// Becomes true only in OnConnectedToPhoton, after authentication and a further half-second
	/// wait; HostGameNow and JoinRoomNow poll it with a five-second budget.
	/// </summary>
	public bool photonReady;

	public PhotonView _pview;

	/// <summary>
	/// Last ADVENTURE room property seen; "HOME" means the party is in the menu level, and
	/// RespawnPlayer uses it to decide between reloading the menu and spawning.
	/// </summary>
	public string where = "HOME";

	int nextUniqeGameID = 0;

	bool hosting = false;
	bool joining = false;
	/// <summary>
	/// True while a host or join flow owns the connection, which stops OnConnectedToPhoton from
	/// respawning the avatar by itself; OnConnectedToPhoton and OnConnectionFail clear it.
	/// </summary>
	bool processing;

	/// <summary>
	/// While true, OnConnectedToPhoton stops after its Pinging branch, RespawnPlayer exits at once,
	/// and OnDisconnectedFromPhoton skips its offline fallback. It is raised around deliberate
	/// disconnects so the disconnect callback that follows does nothing.
	/// </summary>
	public bool blockCallbacks;

	/// <summary>
	/// Raised when a tracked player leaves the room.
	/// </summary>
	public bool onlineStatusChanged;

	[InspectorNoteAttribute("Online Data","")]
	public bool noteOnlineData;

	/// <summary>
	/// RespawnPlayer compares this with the user's current home level; when they differ in the HOME
	/// state, it reloads the menu instead of spawning.
	/// </summary>
	public int networkMenuID = -1;

	public int friendsOnline;
	public int friendsInRooms;
	/// <summary>
	/// Own round-trip time in milliseconds, taken from PhotonNetwork.GetPing after authentication
	/// and published as the "P" player property.
	/// </summary>
	public int ping;
	/// <summary>
	/// The host's ping, read from room property P0 when a non-master client joins.
	/// </summary>
	public int hostPing;

	/// <summary>
	/// Counters filled by GetSQLServerGames_Complete_New; see that method for how each listed room
	/// is classified.
	/// </summary>
	public int numOnlineGames;
	public int numOnlineGamesFull;
	public int numOnlineLevelBlock;
	public int numOnlineGamesFriendsOnly;

	/// <summary>
	/// Compressed adventure sent as META; its length is published as LEN so receivers can check it.
	/// </summary>
	byte[] b;
	/// <summary>
	/// Raw adventure data bytes, split into DATA1 and DATA2 before they are sent.
	/// </summary>
	byte[] ad;

	public float nextTimestamp;
	float nextTime;
	bool justJoined;
	float transitionTimer;

	string mMessage = "Offline";

	/// <summary>
	/// True only on a real server connection; offline mode counts as not online even though Photon
	/// then reports Connected.
	/// </summary>
	public bool isOnline
	{
		get{ return PhotonNetwork.connectionState == ConnectionState.Connected && !PhotonNetwork.offlineMode; }
	}

	/// <summary>
	/// Adds the requirement of being in a room with at least one player.
	/// </summary>
	public bool isOnlineGame
	{
		get{ return PhotonNetwork.connectionState == ConnectionState.Connected && !PhotonNetwork.offlineMode && PhotonNetwork.room != null && PhotonNetwork.room.playerCount > 0; }
	}

	/// <summary>
	/// Published as the VIS room property and applied to room.visible in OnCreatedRoom; hidden
	/// rooms are listed only to friends.
	/// </summary>
	public bool visibleToAll = true;

	public int currentRegion = -1;
	/// <summary>
	/// Sent as the "ping" field of the server listing.
	/// </summary>
	public int currentRegionPing = -1;
	/// <summary>
	/// Set to the best region found during the Pinging connect. HostGameNow always hosts on it,
	/// while currentServer is the address ConnectToMaster uses in cloud mode.
	/// </summary>
	public Region closestServer;
	public Region currentServer;

	public List<SQLServerRoom> availableSQLGames = new List<SQLServerRoom>();
	public List<FriendStatus> availableSQLFriends = new List<FriendStatus>();
	public bool newSQLGames = true;

	/// <summary>
	/// Ping in milliseconds for each cloud region, filled during the Pinging connect; listings from
	/// a region missing here are ranked at 1000.
	/// </summary>
	public Dictionary<CloudRegionCode, int> cloudPingtimes = new Dictionary<CloudRegionCode, int>();

	/// <summary>
	/// OnlineStateLocations value, stored as an int, for each player in the room. Joiners start as
	/// Ready, leavers are removed, and the map is cleared on OnJoinedRoom. OnlineStateCheck reads
	/// it.
	/// </summary>
	public Dictionary<PhotonPlayer,int> characterStateLocations = new Dictionary<PhotonPlayer, int>();

	/// <summary>
	/// Starts as Pinging and becomes Setup after the first disconnect. ProcessRooms,
	/// UpdateSQLServer and GetSQLServerGames do nothing before that.
	/// </summary>
	public OnlineSetup isSetup = OnlineSetup.Pinging;

	/// <summary>
	/// Cleared by the first connection failure; OnFailedToConnectToPhoton uses it to choose between
	/// the "lost connection" and the "unreachable" message.
	/// </summary>
	public bool waitingForPing = true;

	void Awake()
	{
		// Without Steam the manager turns itself off, so NM.inst is never assigned and none of the
		// callbacks run.
		if(!SteamManager.Initialized)
		{
			enabled = false;
			return;
		}

		inst = this;

		// Keeps the object across scene loads; running in the background lets networking continue
		// while the window is unfocused.
		DontDestroyOnLoad(this);
		Application.runInBackground = true;

        PhotonNetwork.offlineMode = false;

		PhotonNetwork.networkingPeer.DisconnectTimeout = 20000; // increase timeout to 20 seconds!
		PhotonNetwork.networkingPeer.SentCountAllowance = 10;
		
		PhotonNetwork.sendRateOnSerialize = 10;

		PhotonNetwork.UseNameServer = false;
		PhotonNetwork.InstantiateInRoomOnly = false;

		PhotonNetwork.autoJoinLobby = true;

		isSetup = OnlineSetup.Pinging;

		// Objects are kept when their owner leaves until OnConnectedToPhoton turns cleanup on for
		// an online session; OnDisconnectedFromPhoton turns it off again.
		PhotonNetwork.autoCleanUpPlayerObjects = false;

        // Starts true; the Pinging branch of OnDisconnectedFromPhoton clears it once setup
        // finishes.
        blockCallbacks = true;

        waitingForPing = true;
	}

	/// <summary>
	/// Averages the own and host pings and converts milliseconds to seconds, e.g. ping 80 and
	/// hostPing 120 give (200 * 0.5) / 1000 = 0.1 s.
	/// </summary>
	public float GetCombinedPingsInSeconds()
	{
		return ((ping + hostPing) * 0.5f) / 1000f;
	}

	/// <summary>
	/// Accepts only literal IPv4 or IPv6 addresses; a hostname fails, and ConnectToPhotonNow then
	/// reports InvalidRegion.
	/// </summary>
	bool ValidateIP(string ip)
	{
		IPAddress address;
		return IPAddress.TryParse(ip, out address);
	}

	/// <summary>
	/// Needs a master user with settings and a current character, otherwise it logs and returns.
	/// Without internet or a currentServer it returns without any message, so callers polling
	/// photonReady simply time out.
	/// </summary>
	public void ConnectToPhoton()
	{
		if(UserManager.master == null || UserManager.master.s == null || GM.theCharacter == null)
		{
			Debug.LogError(" *** No Master User - Cannot connect to photon!");
			return;
		}

		PhotonNetwork.playerName = UserManager.master.s.playername;

		if(GM.hasInternet && currentServer != null)
		{
			if(!PhotonNetwork.connected || PhotonNetwork.offlineMode)
            {
                StartCoroutine(ConnectToPhotonNow());
            }
            else
            {
                Debug.Log("Network Already Connected! - " + PhotonNetwork.connectionStateDetailed);
            }
        }
	}

    /// <summary>
    /// lastOnlineMode 0 connects to the cloud region in currentServer, and 1 connects straight to
    /// the address in lastLAN on port 5055. Any other value shows the message but never connects.
    /// </summary>
    IEnumerator ConnectToPhotonNow()
	{
		if(UserManager.master.s.lastOnlineMode == 0)
		{
            GM.inst.ShowNetworkMessage(string.Format("CONNECTING TO {0} SERVER", currentServer.Code.ToString().ToUpper()), 0f);
			uTools.Log("Connecting to Servers " + currentServer.Code.ToString().ToUpper(), Color.green);
		}
		else
		{
			//show the IP
			GM.inst.ShowNetworkMessage(string.Format("CONNECTING TO {0}", UserManager.master.s.lastLAN), 0f);
			uTools.Log("Connecting to Servers " + UserManager.master.s.lastLAN, Color.green);
		}

		
		PhotonNetwork.offlineMode = false;


        PhotonNetwork.autoJoinLobby = true;

        if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
        {
            // Forces the peer's detailed state to agree with a connection state that already reads
            // Disconnected before a new connect is attempted.
            PhotonNetwork.networkingPeer.State = PeerState.Disconnected;
        }

        photonReady = false;

        // Short pause so the offline-mode switch and the state reset take effect before the
        // connect call.
        yield return new WaitForSeconds(0.25f);


		if(UserManager.master.s.lastOnlineMode == 1)
		{
			if(ValidateIP(UserManager.master.s.lastLAN))
			{
                PhotonNetwork.autoCleanUpPlayerObjects = false;
				PhotonNetwork.ConnectToMaster(UserManager.master.s.lastLAN, 5055, "YOUR_PHOTON_APP_ID", GM.networkVersion);
                // Only the address path clears blockCallbacks and sets processing here; the cloud
                // path keeps whatever the caller set.
                blockCallbacks = false;
                processing = true;
            }
			else
			{
                OnFailedToConnectToPhoton(DisconnectCause.InvalidRegion);
			}
		}
		else if(UserManager.master.s.lastOnlineMode == 0)
		{			
            PhotonNetwork.ConnectToMaster(currentServer.HostAndPort, 0, "YOUR_PHOTON_APP_ID", GM.networkVersion);
        }
    }

    /// <summary>
    /// Callbacks are blocked first so the disconnect during shutdown doesn't start the offline
    /// fallback in OnDisconnectedFromPhoton.
    /// </summary>
    void OnApplicationQuit()
	{
        blockCallbacks = true;
        DisconnectGame();
	}

	/// <summary>
	/// Sends the player back to the MENU
	/// </summary>
	public void QuitRunningGame()
	{
		if(GM.inst.state == GameState.Game)
		{
			GM.inst.FadeToBlack(true);
		}

		GM.inst.ShowNetworkMessage("DISCONNECTING...", 3f);

        // The character is restored from its backup before the network copies are destroyed, which
        // also publishes its old equipment while still connected.
        RestoreCharacter();

        // Inside a level, every local character is destroyed; in the menu, only the single avatar
        // is destroyed, with the spawn effect and sound.
        if (LevelManager.inst != null)
        {
            for (int i = 0; i < LevelManager.inst._characters.Count; i++)
            {
                if (LevelManager.inst._characters[i] != null && LevelManager.inst._characters[i].rpgCharacter.isLocal)
                {
                    uTools.Log("Destroy Network Character in LM", Color.green);
                    PhotonNetwork.Destroy(LevelManager.inst._characters[i].gameObject);
                }
            }
        }
        else if (GM.theCharacter.controller != null)
        {
            Instantiate(MenuManager.inst.reSpawnEffect, GM.theCharacter.controller._transform.position, Quaternion.identity);
            SoundManager.inst.Play_Spawn(GM.theCharacter.controller._transform.position);

            uTools.Log("Destroy Network Character in MENU", Color.green);
            PhotonNetwork.Destroy(GM.theCharacter.controller.gameObject);
            GM.theCharacter.controller = null;
        }

        GM.theCharacters.Clear();

        PhotonNetwork.Disconnect();

		// The menu is reloaded only from a running game; from the menu, only the disconnect
		// happens.
		if(GM.inst.state == GameState.Game)
		{
			GM.inst.LoadLevel("_Menu", 1f);
		}
	}

	public void InstantiateCharacter(string nm, Vector3 pos, Quaternion rot, int controllerID, string charID)
	{
		// The spawned object receives, in this order, the controller id, the user identifier and
		// the character id; changing the order changes what the spawned object reads from its
		// instantiation data.
		object[] spawnData = new object[3]{controllerID, UserManager.master.identifier, charID};
		PhotonNetwork.Instantiate(nm, pos, rot, 0, spawnData);
	}

	/// <summary>
	/// Publishes the location as an int under player property "S"; does nothing in offline mode.
	/// </summary>
	public void SetOnlineState(OnlineStateLocations state)
	{
		if(PhotonNetwork.offlineMode)
		{
			return;
		}

		Hashtable customPlayerProperties = new Hashtable();
		customPlayerProperties.Add("S", (int)state);
        PhotonNetwork.player.SetCustomProperties(customPlayerProperties);
		uTools.Log(string.Format("{0} is {1}", PhotonNetwork.player.name, state), Color.white);
    }

	/// <summary>
	/// Decides whether this player may enter a location given where the others are. Offline, and
	/// for locations not listed here, it always allows. Inventory, Lootshrine and Loadout are
	/// refused while anyone is in Adventure; Worldmap is refused while anyone is in Inventory,
	/// Loadout, Worldmap or Lootshrine. For example, one player on the Worldmap lets another open
	/// Inventory but not the Worldmap. An empty map allows everything.
	/// </summary>
	public bool OnlineStateCheck(OnlineStateLocations state)
	{
		if(PhotonNetwork.offlineMode)
		{
			return true;
		}

		if(state == OnlineStateLocations.Inventory || state == OnlineStateLocations.Lootshrine || state == OnlineStateLocations.Loadout)
		{
			foreach(int id in characterStateLocations.Values)
			{
				if(id == (int)OnlineStateLocations.Adventure)
				{
					return false;
				}
			}
			return true;
		}
		else if(state == OnlineStateLocations.Worldmap)
		{
			foreach(int id in characterStateLocations.Values)
			{
				if(id == (int)OnlineStateLocations.Inventory || id == (int)OnlineStateLocations.Loadout || id == (int)OnlineStateLocations.Worldmap || id == (int)OnlineStateLocations.Lootshrine)
				{
					return false;
				}
			}
			return true;
		}
		return true;
	}

	/// <summary>
	/// Callers that already showed their own error pass quiet = true, so the "disconnecting" banner
	/// doesn't replace it.
	/// </summary>
	public void DisconnectGame(bool quiet = false)
	{
		if(!quiet)
		{
			GM.inst.ShowNetworkMessage("DISCONNECTING...", 3f);
		}
		hosting = false;
		joining = false;

		PhotonNetwork.Disconnect();
	}

	/// <summary>
	/// Run as an RPC, and also called locally by OnPhotonPlayerDisconnected when the host leaves.
	/// The network menu level and adventure are cleared first so the menu loads without any party
	/// data.
	/// </summary>
	[RPC]
	public void ShutdownRoom()
	{
		uTools.Log("Got Shutdown", Color.yellow);
		PhotonNetwork.LeaveRoom();
		AdventureManager.inst.network_MenuLevel = -1;
		AdventureManager.inst.network_Adventure = null;
		PhotonNetwork.Disconnect();
		GM.inst.CloseLoadingAdventure(true);
		GM.inst.LoadLevel("_Menu");
	}

	/// <summary>
	/// Only marks the join and connects; JoinRoom does the actual room join.
	/// </summary>
	public void JoinGame()
	{
		joining = true;
		ConnectToPhoton();
	}

	public void JoinRoom(string roomname)
	{
		StartCoroutine(JoinRoomNow(roomname));
	}

	/// <summary>
	/// Runs in two phases. First it disconnects with callbacks blocked, so the resulting disconnect
	/// doesn't fall back to offline, and waits up to 5 s. Then it clears the block, reconnects, and
	/// polls photonReady for another 5 s. If the client is still not ready, the coroutine ends
	/// without joining and without showing a message.
	/// </summary>
	IEnumerator JoinRoomNow(string roomname)
	{
		float timer = 5;
		processing = true;

		if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
		{
			blockCallbacks = true;
			PhotonNetwork.Disconnect();
			while ((PhotonNetwork.connectionState != ConnectionState.Disconnected) && timer > 0)
			{
                timer -= Time.deltaTime;
                yield return null;
			}
		}

		if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
		{
            inst.photonReady = false;
            timer = 5;
            blockCallbacks = false;

            ConnectToPhoton();
            
			while ((!NM.inst.photonReady) && timer > 0)
			{
				timer -= Time.deltaTime;
				yield return null;
			}
		}


		if (NM.inst.photonReady)
		{
			// The cached server list is cleared and the UI repopulated so the list no longer shows
			// rooms from before the reconnect.
			availableSQLGames.Clear();
			UIOnlineServerListV3.inst.Populate_Online(false);

			GM.inst.ShowNetworkMessage("CONNECTING...", 0f);

			if (GM.theCharacter.controller != null)
			{
				Instantiate(MenuManager.inst.reSpawnEffect, GM.theCharacter.controller._transform.position, Quaternion.identity);
				SoundManager.inst.Play_Spawn(GM.theCharacter.controller._transform.position);

				uTools.Log("Destroy Network Character", Color.green);
				PhotonNetwork.Destroy(GM.theCharacter.controller.gameObject);
				GM.theCharacter.controller = null;
				GM.theCharacters.Remove(GM.theCharacter);
			}


			Hashtable playerProperties3 = new Hashtable();
			playerProperties3.Add("N", GM.theCharacter.name.ToUpper());
			playerProperties3.Add("L", GM.theCharacter.level);
			playerProperties3.Add("C", GM.theCharacter.charClass.ToString().ToUpper());
			playerProperties3.Add("I", UserManager.master.identifier);
			playerProperties3.Add("P", ping);
			playerProperties3.Add("S", (int)OnlineStateLocations.Ready);
			playerProperties3.Add("H", false);
			playerProperties3.Add("LOOT", string.Empty);

			PhotonNetwork.player.SetCustomProperties(playerProperties3);
			// Photon's player name falls back to "ANON" when no name is set, and is upper-cased
			// otherwise.
			PhotonNetwork.player.name = string.IsNullOrEmpty(UserManager.master.s.playername) ? "ANON" : UserManager.master.s.playername.ToUpper();

			PhotonNetwork.JoinRoom(roomname);
		}		
	}

	/// 
	/// Connection
	/// 
	public void HostGame()
	{
		StartCoroutine(HostGameNow());
	}

	/// <summary>
	/// Uses the same disconnect/reconnect phases as JoinRoomNow, but it always points currentServer
	/// at closestServer before connecting. Unlike joining, a timeout here is reported through
	/// OnFailedToConnectToPhoton as TimeoutDisconnect.
	/// </summary>
	IEnumerator HostGameNow()
	{
		float timer = 5;
		processing = true;


		if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
		{
			blockCallbacks = true;
			PhotonNetwork.Disconnect();
			while ((PhotonNetwork.connectionState != ConnectionState.Disconnected) && timer > 0)
			{
				timer -= Time.deltaTime;
				yield return null;
				uTools.Log(string.Format("Waiting for disconnect {0:0.0}s  {1}",timer, PhotonNetwork.connectionState.ToString()),Color.green);
			}
		}

		if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
		{
			photonReady = false;
			hosting = true;

			timer = 5;

			blockCallbacks = false;
			currentServer = closestServer;
			ConnectToPhoton();
		
			while ((!inst.photonReady) && timer > 0)
			{
				timer -= Time.deltaTime;
				yield return null;
			}
		}

		if (photonReady)
		{
			availableSQLGames.Clear();
			UIOnlineServerListV3.inst.Populate_Online(false);

			// The message names the cloud region in mode 0 and the direct address otherwise.
			if(UserManager.master.s.lastOnlineMode == 0)
			{
				GM.inst.ShowNetworkMessage(string.Format("SHARING YOUR SESSION ON {0} SERVER",  currentServer.Code.ToString().ToUpper()), 0f);
			}
			else
			{
				GM.inst.ShowNetworkMessage(string.Format("SHARING YOUR SESSION ON {0}",  UserManager.master.s.lastLAN), 0f);
			}

			if (GM.theCharacter.controller != null)
			{
				Instantiate(MenuManager.inst.reSpawnEffect, GM.theCharacter.controller._transform.position, Quaternion.identity);
				SoundManager.inst.Play_Spawn(GM.theCharacter.controller._transform.position);

				uTools.Log("Destroy Network Character", Color.green);
				PhotonNetwork.Destroy(GM.theCharacter.controller.gameObject);
				GM.theCharacter.controller = null;
				GM.theCharacters.Remove(GM.theCharacter);
			}

			hosting = true;

			Hashtable playerProperties3 = new Hashtable();
			playerProperties3.Add("N", GM.theCharacter.name);
			playerProperties3.Add("L", GM.theCharacter.level);
			playerProperties3.Add("C", GM.theCharacter.charClass.ToString().ToUpper());
			playerProperties3.Add("I", UserManager.master.identifier);
			playerProperties3.Add("S", (int)OnlineStateLocations.Ready);
			// H true marks this player as host; when it leaves, every client's
			// OnPhotonPlayerDisconnected shuts the room down.
			playerProperties3.Add("H",  true);

			PhotonNetwork.player.SetCustomProperties(playerProperties3);

           

			// Initial room state: the HOME adventure with empty byte payloads. LEN carries the
			// home level id, which SendLevelBytes reads as a menu id while ADVENTURE is HOME.
			Hashtable levelDataTags = new Hashtable();
			levelDataTags.Add("ADVENTURE", "HOME");
			levelDataTags.Add("CREATOR", string.Empty);
			levelDataTags.Add("MAP", new byte[0]);
			levelDataTags.Add("META", new byte[0]);
			levelDataTags.Add("DATA1", new byte[0]);
			levelDataTags.Add("DATA2", new byte[0]);
			levelDataTags.Add("LEN", UserManager.master.s.currentHomeLevel);

			levelDataTags.Add("TOD", DayNightManager.inst.currentHour);
			levelDataTags.Add("CAMP", GM.inst.adventureIsCampaign);
			levelDataTags.Add("PLAT",UserManager.master.s.platformID);
			levelDataTags.Add("HOST",UserManager.master.s.playername);
			levelDataTags.Add("PASS",string.Empty);

			// Slot 0 is always the host. Slots 1–3 start empty and are filled by
			// OnPhotonPlayerConnected and repacked by OnPhotonPlayerDisconnected.
			levelDataTags.Add("N0", GM.theCharacter.name);
			levelDataTags.Add("L0", GM.theCharacter.level);
			levelDataTags.Add("C0", GM.theCharacter.charClass.ToString());
			levelDataTags.Add("P0", ping);
			levelDataTags.Add("I0", UserManager.master.identifier);

			levelDataTags.Add("N1", string.Empty);
			levelDataTags.Add("L1", 0);
			levelDataTags.Add("C1", string.Empty);
			levelDataTags.Add("P1", 0);
			levelDataTags.Add("I1", string.Empty);
			
			levelDataTags.Add("N2", string.Empty);
			levelDataTags.Add("L2", 0);
			levelDataTags.Add("C2", string.Empty);
			levelDataTags.Add("P2", 0);
			levelDataTags.Add("I2", string.Empty);
			
			levelDataTags.Add("N3", string.Empty);
			levelDataTags.Add("L3", 0);
			levelDataTags.Add("C3", string.Empty);
			levelDataTags.Add("P3", 0);
			levelDataTags.Add("I3", string.Empty);
			// These five counters start at 0; AddDoorKey increments a counter named after the
			// collected key.
			levelDataTags.Add("RED", 0);
			levelDataTags.Add("BLUE", 0);
			levelDataTags.Add("GREEN", 0);
			levelDataTags.Add("SILVER", 0);
			levelDataTags.Add("GOLD", 0);

			levelDataTags.Add("VIS", visibleToAll ? 1 : 0);
			levelDataTags.Add("DIF",UserManager.master.s.difficultySettings.SettingsToString());

			// The host's own difficulty is copied locally; joiners get the same settings from the
			// DIF string.
			AdventureManager.inst.networkDifficultySettings.CopyFrom(UserManager.master.s.difficultySettings);

			// These 27 property names are also exposed in the lobby room list that ProcessRooms
			// reads, so keep the array size and the entries in step.
			string[] levelData = new string[27]
			{"ADVENTURE","CREATOR", 
				"HOST","PLAT","PASS", 
				"N0","L0","C0","P0", 
				"N1","L1","C1","P1", 
				"N2","L2","C2","P2", 
				"N3","L3","C3","P3", 
				"MAP", 
				"I0", "I1","I2","I3", "VIS"};



			// The room name is the user identifier plus the current frame number, e.g. identifier
			// "u1" at frame 3021 gives "u1_3021", so repeated hosting by the same user gets a new
			// name.
			string roomName = string.Format("{0}_{1}", UserManager.master.identifier, Time.frameCount);

			// Creates a room that is visible and open, with at most 4 players, this set of
			// properties, and the lobby-listed keys.
			PhotonNetwork.CreateRoom(roomName, true, true, 4, levelDataTags, levelData);
        }
		else
		{
            OnFailedToConnectToPhoton(DisconnectCause.TimeoutDisconnect);
        }
	}
	
	/// <summary>
	/// Network state for Game completed or gameover
	/// </summary>
	/// <param name="completeState">If set to <c>true</c> - Game Complete.</param>
	[RPC]
	public void Network_GameOver(bool completeState)
	{
		// The level handles the end state; on completion the local controller then shares its
		// stats with the others.
		if(LevelManager.inst != null)
		{
			LevelManager.inst.GameOverViaNetwork(completeState);
		}
		
		if(completeState && GM.theCharacter.controller != null)
		{
			GM.theCharacter.controller.SendStatsToOthers();
		}
	}

	/// <summary>
	/// Sends all event references (from master client) to clients in a JSon string - and they will fire them at the same times.
	/// </summary>
	/// <param name="events">Events.</param>
	/// Note!!! - The events list must be strictly ascending by tileID
	[RPC]
	public IEnumerator Network_SyncEvents(string events, int tile)
	{
		// Called for late joiners; it waits until the local controller exists so the events have
		// something to act on.
		while(GM.theCharacter.controller == null)
        {
            yield return null;
        }

		JsonReader jr = new JsonReader(events);
		IList<EventReference> temp = (IList<EventReference>)jr.Deserialize(typeof(IList<EventReference>));
		
		List<EventReference> er = new List<EventReference>(temp);
		List<EventReference> workingList = new List<EventReference>();

		// Groups consecutive events that share a tileId and fires each group with that tile; -100
		// is a start value that differs from any real tile. For example, tiles [3,3,5] fire
		// [e0,e1] on tile 3 and then [e2] on tile 5. Unsorted input splits one tile into several
		// groups.
		int t = -100;
		for(int i = 0; i < er.Count; i++)
		{
			if(t != er[i].tileId)
			{
				if(workingList.Count > 0)
				{
					// This call may remove entries from workingList; it is cleared only
					// afterwards, once the batch has fired.
					Network_FireEvents_NoSerialization(workingList,t);
				}
				t = er[i].tileId;
				workingList.Clear();
			}
			workingList.Add(er[i]);
		}

		if(workingList.Count > 0)
		{
		  Network_FireEvents_NoSerialization(workingList,t);
		}
	}

	/// <summary>
	/// Events marked fireOnce fire only the first time a given (tile, action, id) is seen; later
	/// copies are dropped. For example, a fireOnce "open" on tile 7, id 2 fires once, and a resend
	/// is filtered out. Events not marked fireOnce always fire.
	/// </summary>
	void Network_FireEvents_NoSerialization(List<EventReference> er, int tile)
	{
		List<EventReference> toRemove = new List<EventReference>();
		for(int i = 0; i < er.Count; i++)
		{
			if(er[i].fireOnce)
			{
				if(IsEventOnIgnoreList(tile,er[i].action,er[i].id))
				{
					toRemove.Add(er[i]);
				}
				else
				{
					RegisterEventToIgnoreList(tile, er[i].action,er[i].id);
				}
			}
		}
		
		// Removal happens in a second pass so the index loop above never skips an element while
		// the list shrinks.
		for(int i = 0; i < toRemove.Count; i++)
		{
			if(er.Contains(toRemove[i]))
			{
				er.Remove(toRemove[i]);
			}
		}

		EventReceiver.FireEvents(er, null, tile, true);
	}

	/// <summary>
	/// Syncs the events from master client
	/// </summary>
	/// <param name="events">Events.</param>
	[RPC]
	public void Network_FireEvents(string events, int tile)
	{
		// Deserialises the JSON event list sent by the master and applies the same fire-once
		// filter for the given tile.
		JsonReader jr = new JsonReader(events);
		
		IList<EventReference> temp = (IList<EventReference>)jr.Deserialize(typeof(IList<EventReference>));

		List<EventReference> er = new List<EventReference>(temp);
		Network_FireEvents_NoSerialization(er, tile);
	}

	//						FIRE ONCE events list
	//Ignore List needs to be set false once we restart a level - so we can send the FireOnce events once per new load of a level
	List<int> ignoreEventIds = new List<int>();
	/// <summary>
	/// Three parallel lists; index i across all three forms one entry, so they are always added to
	/// and cleared together.
	/// </summary>
	List<string> ignoreEventStrings = new List<string>();
	List<int> ignoreEventTargets = new List<int>();

	/// <summary>
	/// Appends without checking for duplicates; Network_FireEvents_NoSerialization calls
	/// IsEventOnIgnoreList first.
	/// </summary>
	public void RegisterEventToIgnoreList(int id, string action, int target)
	{
		ignoreEventIds.Add(id);
		ignoreEventStrings.Add(action);
		ignoreEventTargets.Add(target);
	}

	/// <summary>
	/// Linear scan that needs all three fields to match at the same index.
	/// </summary>
	public bool IsEventOnIgnoreList(int id, string action, int target)
	{
		for(int i = 0; i < ignoreEventIds.Count; i++)
		{
			if(ignoreEventIds[i] == id &&
			   ignoreEventStrings[i] == action &&
			   ignoreEventTargets[i] == target)
			{
				return true;
			}
		}
		return false;
	}

	public void ResetEventIgnoreList()
	{
		ignoreEventIds.Clear();
		ignoreEventStrings.Clear();
		ignoreEventTargets.Clear();
		// Also empties the event backlog that OnPhotonPlayerConnected replays to late joiners.
		EventReceiver.networkBackupList.Clear();
	}

	void OnDestroy()
	{
		uTools.Log("Cleaning Up Photon", Color.green);
	}

	/// <summary>
	/// Calls in this class that pass a prefab, a position and a rotation resolve to Unity's
	/// Object.Instantiate, not to this four-argument network overload.
	/// </summary>
	public void Instantiate(string name, Vector3 pos, Quaternion rot, object[] data)
	{
		PhotonNetwork.Instantiate(name, pos, rot, 0, data);
	}
	
	[RPC]
	IEnumerator AwardLife(Vector3 pos)
	{
		// Waits a second before granting the life; if there is no local controller by then, the
		// award is skipped.
		yield return new WaitForSeconds(1);

		if(GM.theCharacter.controller != null)
		{
			GM.theCharacter.controller.Network_AwardLife(pos);
		}
	}

	/// <summary>
	/// Runs on every client when someone joins. The joiner is tracked as Ready and then written
	/// into room slot playerCount - 1; for example, a host plus one joiner gives playerCount 2, so
	/// slot 1. The N/L/C/P/I casts expect the joiner's properties to be present already.
	/// </summary>
	void OnPhotonPlayerConnected(PhotonPlayer p)
	{
		uTools.Log (string.Format ("{0}({1}) Joined your room", p.name, p.ID), Color.green);
	
		
        if (!characterStateLocations.ContainsKey(p))
        {
            characterStateLocations.Add(p, (int)OnlineStateLocations.Ready);
        }

        
        Hashtable data = new Hashtable();
		int pp = PhotonNetwork.room.playerCount-1;
		data.Add(string.Format("N{0}", pp), ((string)p.customProperties["N"]));
		data.Add(string.Format("L{0}", pp), (int)p.customProperties["L"]);
		data.Add(string.Format("C{0}", pp), ((string)p.customProperties["C"]));
		data.Add(string.Format("P{0}", pp), (int)p.customProperties["P"]);
		data.Add(string.Format("I{0}", pp), ((string)p.customProperties["I"]));
		
		PhotonNetwork.room.SetCustomProperties(data);

		
		// Only the master, inside a running level, brings the new player up to date. Each kind of
		// object is sent in its own try block, so a failure in one doesn't stop the rest.
		if(GM.inst.state == GameState.Game && LevelManager.inst != null && PhotonNetwork.isMasterClient)
		{
			try
			{
				// Keys are copied into a list before sending. For held objects, "held" is the
				// holder's index in LevelManager._characters (-1 when nobody holds it); the
				// receiver indexes its own list with it, so both lists must share the same order.
				List<int> cKeys = new List<int>(CarryObject.staticList.Keys);
				for(int i = 0; i < cKeys.Count; i++)
				{
					int held = -1;
					if(CarryObject.staticList[cKeys[i]].held != null)
					{
						held = LevelManager.inst._characters.IndexOf(CarryObject.staticList[cKeys[i]].held); // which PLAYER holds it
					}							
					_pview.RPC("Network_UpdateCarryObject", p, cKeys[i], CarryObject.staticList[cKeys[i]].currentTile._ID, held);
				}		
			}
			catch
			{
				Debug.LogError("NM: Failed to send new player CarryObject sync data");
			}
			
			try
			{
				List<int> sKeys = new List<int>(Switch.staticList.Keys);
				for(int i = 0; i < sKeys.Count; i++)
				{			
					_pview.RPC("Network_UpdateSwitch", p, sKeys[i], Switch.staticList[sKeys[i]].state);
				}		
			}
			catch
			{
				Debug.LogError("NM: Failed to send new player Switch sync data");
			}
			
			try
			{
				// Only chests already opened are sent; the receiver marks them open.
				List<int> sKeys = new List<int>(Chest.staticList.Keys);
				for(int i = 0; i < sKeys.Count; i++)
				{	
					if(Chest.staticList[sKeys[i]].opened)
					{
						uTools.Log("sending network update Chest id " + sKeys[i],Color.white);
						_pview.RPC("Network_UpdateChest", p, sKeys[i]);
					}
				}		
			}
			catch
			{
				Debug.LogError("NM: Failed to send new player Chest sync data");
			}
			
			try
			{
				List<int> sKeys = new List<int>(HealingPortal.staticList.Keys);
				for(int i = 0; i < sKeys.Count; i++)
				{
					// Sends each portal's remaining HP and whether its first arrow object is
					// active.
					_pview.RPC("Network_UpdateHealingPortal", p, sKeys[i], HealingPortal.staticList[sKeys[i]].availableHP, HealingPortal.staticList[sKeys[i]].arrows[0].activeSelf);
				}		
			}
			catch
			{
				Debug.LogError("NM: Failed to send new player HealingPortals sync data");
			}
			
			try
			{
				List<int> dKeys = new List<int>(DestructibleTrigger.staticList.Keys);
				for(int i = 0; i < dKeys.Count; i++)
				{
					if(DestructibleTrigger.staticList[dKeys[i]].destroyed)
					{
						_pview.RPC("Network_DestructibleTriggerDestroy", p, dKeys[i], true);
					}
				}		
			}
			catch
			{
				Debug.LogError("NM: Failed to send new player Dest Walls sync data");
			}
			
			
			
			try
			{
				// Every breakable that can no longer break goes into one array RPC, and no RPC is
				// sent when there are none. This local list b hides the byte-array field b.
				List<int> b = new List<int>();
				List<int> dKeys = new List<int>(Breakable.staticList.Keys);
				for(int i = 0; i < dKeys.Count; i++)
				{
					if(!Breakable.staticList[dKeys[i]].canBreak)
					{
						b.Add(dKeys[i]);
					}
				}		
				
				if(b.Count > 0)
				{
					_pview.RPC("Network_UpdateBreakable", p, b.ToArray());
				}
			}
			catch
			{
				Debug.LogError("NM: Failed to send new player Breakables sync data");
			}
			
			try
			{
				// The event backlog goes out as a single JSON list; Network_SyncEvents then
				// regroups it by tileId.
				if(EventReceiver.networkBackupList.Count > 0)
				{
					List<EventReference> eventReferencesToSend = new List<EventReference>();
					foreach(KeyValuePair<int,EventReference> eps in EventReceiver.networkBackupList)
					{
						eventReferencesToSend.Add(eps.Value);
					}
					
					string eventsToSerialize = JsonWriter.Serialize(eventReferencesToSend);
					_pview.RPC("Network_SyncEvents", p, eventsToSerialize, -1);
				}
			}
			catch
			{
				Debug.LogError("NM: Failed to send new player Triggers sync data");
			}
			
		
			try
			{
				List<int> c = new List<int>(NPCMarker.staticList.Keys);
				for(int i = 0; i < c.Count; i++)
				{		
					// Only markers with a visible icon are sent; the receiver disables their
					// highlight.
					if(NPCMarker.staticList[c[i]].showIcon && NPCMarker.staticList[c[i]].iconObject != null)
					{
						_pview.RPC("Network_UpdateNPC", p, c[i]);
					}
				}
			}
			catch
			{
				Debug.LogError("NM: Failed to send NPC highlight states");
			}
			
			_pview.RPC("Network_UpdateTimeOfDay", p, DayNightManager.inst.currentHour);
		}
		
		// UpdateSQLServer only posts when this client is the room's host (I0 matches) or offline.
		UpdateSQLServer();
	}
	
	[RPC]
	void Network_UpdateTimeOfDay(float hour)
	{
		// Jumps the day cycle straight to the host's hour.
		DayNightManager.inst.ChangeInstant(hour);
	}
	
	/// <summary>
	/// Waits for the local controller. heldBy -1 drops the object on the given tile through the
	/// local controller; any other value makes that character index pick it up.
	/// </summary>
	[RPC]
	IEnumerator Network_UpdateCarryObject(int id, int tileid, int heldBy)
	{
		while(GM.theCharacter.controller == null)
        {
            yield return null;
        }
        
		if(CarryObject.staticList[id] != null)
		{
			if(heldBy == -1)
			{
				GM.theCharacter.controller.SpecialDropObject(MeshBuilder.inst._tiles[tileid], id);
			}
			else
			{				
				LevelManager.inst._characters[heldBy].PickupObject(CarryObject.staticList[id]);
			}		
		}
	}
	
	[RPC]
	IEnumerator Network_DestructibleTriggerDestroy(int id, bool instant)
	{
		while(GM.theCharacter.controller == null)
        {
            yield return null;
        }
        
		if(DestructibleTrigger.staticList[id] != null)
		{
			// The instant flag is passed straight through; the join sync always sends true.
			DestructibleTrigger.staticList[id].DestroyWallImmediate(instant);
		}
	}
	
	[RPC]
	IEnumerator Network_UpdateSwitch(int id, bool state)
	{
		while(GM.theCharacter.controller == null)
        {
            yield return null;
        }
        
        
		
		// The switch may register after the controller spawns, so this waits up to 5 s for its id;
		// if the id never appears, the update is dropped.
		float timer = 5;
		while((!Switch.staticList.ContainsKey(id)) && timer > 0)
		{
			yield return null;
			timer -= Time.deltaTime;
		}

		if(Switch.staticList.ContainsKey(id) && Switch.staticList[id] != null)
		{
			Switch.staticList[id].SetState(state);
		}
	}
	
	[RPC]
	IEnumerator Network_UpdateChest(int id)
	{
		while(GM.theCharacter.controller == null)
        {
            yield return null;
        }
        
		
		// Same 5-second wait for the chest id before marking it as already opened.
		float timer = 5;
		while((!Chest.staticList.ContainsKey(id)) && timer > 0)
		{
			yield return null;
			timer -= Time.deltaTime;
		}

		if(Chest.staticList.ContainsKey(id) && Chest.staticList[id] != null)
		{
			Chest.staticList[id].AlreadyOpen();
		}
	}

	[RPC]
	IEnumerator Network_UpdateNPC(int id)
	{
		while(GM.theCharacter.controller == null)
        {
            yield return null;
        }
        
		if(!NPCMarker.staticList.ContainsKey(id))
		{
			yield return null;
		}
		
		if(NPCMarker.staticList[id] != null)
		{
			NPCMarker.staticList[id].DisableHighlight();
		}
	}
	
	[RPC]
	IEnumerator Network_UpdateHealingPortal(int id, float amount, bool isSpawn)
	{
		// Unlike the other sync handlers, this one also waits for GM.theCharacter itself to exist,
		// then waits up to 5 s for the portal to register.
		while(GM.theCharacter == null || GM.theCharacter.controller == null)
		{
			yield return null;
		}

		float timer = 5;
		while((!HealingPortal.staticList.ContainsKey(id)) && timer > 0)
		{
			yield return null;
			timer -= Time.deltaTime;
		}
		
		if(HealingPortal.staticList.ContainsKey(id) && HealingPortal.staticList[id] != null)
		{
			HealingPortal.staticList[id].availableHP = amount;
			HealingPortal.staticList[id].arrows[0].SetActive(isSpawn);
		}
	}
	
	[RPC]
	IEnumerator Network_UpdateBreakable(int[] ids)
	{
		while(GM.theCharacter.controller == null)
        {
            yield return null;
        }
        
		// Ids that are not registered are skipped without waiting.
		for(int i = 0; i < ids.Length; i++)
		{
			if(Breakable.staticList.ContainsKey(ids[i]) && Breakable.staticList[ids[i]] != null)
			{
				Breakable.staticList[ids[i]].Break();
			}
		}
	}

	
	public void CallLoadAdventureToAllPlayers(Adventure aa)
	{
		if(aa == null)
		{
			uTools.LogError("Adventure IS NULL ",Color.red);
			return;
		}

        // Loads the map bytes asynchronously; the room update continues in
        // CallLoadAdventureToAllPlayers_Complete.
        FileIO.LoadBytesFromCloudIntoAdventure_User(UserManager.master, aa, CallLoadAdventureToAllPlayers_Complete);
    }

    public void CallLoadAdventureToAllPlayers_Complete(Adventure aa, byte[] data)
    {
        if (data == null)
        {
            Debug.LogError("Failed to load adventure data for " + aa.name + " for network game!");
            GM.inst.ShowMessage("FAILED TO FIND ADVENTURE DATA TO SEND TO OTHER PLAYERS!", 0, 3f);
            return;
        }
		
		// Only the master publishes. It first puts every client, itself included, into transition,
		// which also starts the 12-second watchdog in Update.
		if(PhotonNetwork.isMasterClient)
		{
			
			
			_pview.RPC("SetTransition", PhotonTargets.All, true);
			
			uTools.Log("Creating level to send to player...", Color.green);
			b = AdventureManager.inst.CompressAdventure(aa);
			uTools.Log("Adventure Size COMPRESSED " + b.Length, Color.green);
			

			ad = AdventureManager.inst.LoadAdventureDataBytesOnly(aa.id);

			// Splits the raw data in two. For example, 1001 bytes give chunkLen = RoundToInt(1001
			// / 2) = RoundToInt(500) = 500, because the division is integer, and chunk2Len = 501.
			// SendLevelBytes joins them back in the same order.
			int bigLen = ad.Length;
			int chunkLen = Mathf.RoundToInt(bigLen/2);
			int chunk2Len = bigLen - chunkLen;

			byte[] tData1 = new byte[chunkLen];
			byte[] tData2 = new byte[chunk2Len];
			
			for(int i = 0; i < chunkLen; i++)
			{
				tData1[i] = ad[i];
			}
			
			for(int i = 0; i < chunk2Len; i++)
			{
				tData2[i] = ad[i+chunkLen];
			}
			
			
			// Including ADVENTURE in this batch is what makes OnPhotonCustomRoomPropertiesChanged
			// rebuild the level on each client. LEN is the compressed META length that receivers
			// check, and the key counters are reset to 0 for the new adventure.
			Hashtable levelDataTags = new Hashtable();
			levelDataTags.Add("ADVENTURE", aa.name);
			levelDataTags.Add("CREATOR", aa.creator);
			levelDataTags.Add("MAP", data);
			levelDataTags.Add("META", b);
			levelDataTags.Add("DATA1", tData1);
			levelDataTags.Add("DATA2", tData2);
			levelDataTags.Add("LEN", b.Length);

			
			levelDataTags.Add("RED", 0);
			levelDataTags.Add("BLUE", 0);
			levelDataTags.Add("GREEN", 0);
			levelDataTags.Add("SILVER", 0);
			levelDataTags.Add("GOLD", 0);
			
			levelDataTags.Add("DIF",UserManager.master.s.difficultySettings.SettingsToString());

			PhotonNetwork.room.SetCustomProperties(levelDataTags);
			UpdateSQLServer();

		}
		else
		{
			uTools.Log("I am not MC", Color.red);
		}
	}

	/// <summary>
	/// Used when the room returns to HOME: restores the character, destroys this client's network
	/// characters in the level, and empties the character list.
	/// </summary>
	void CleanupStuff()
	{
        //Restore Character and make local version and teardown network version
        RestoreCharacter();
		
		if(LevelManager.inst != null)
		{
			for(int i = 0; i < LevelManager.inst._characters.Count; i++)
			{
				if(LevelManager.inst._characters[i] != null && LevelManager.inst._characters[i].rpgCharacter.isLocal)
				{
					uTools.Log("Destroy Network Character", Color.green);
					PhotonNetwork.Destroy(LevelManager.inst._characters[i].gameObject);
				}
			}
		}
		
		uTools.Log("** GOT SENDING ALL TO MENU", Color.green);
		GM.theCharacters.Clear();
	}

	void RestoreCharacter()
	{
		// Does nothing unless a serialized backup exists. The current character's list index,
		// stats and controller id are captured before the list entry is replaced by the
		// deserialised backup.
		if(GM.theCharacter != null && !string.IsNullOrEmpty(GM.theCharacter.backupCharacter))
		{
			int id = GM.theCharacter.controllerID;
			int cID = GM.theCharacter.cameraID;
			int cid = UserManager.master.characters.IndexOf(GM.theCharacter);
			PlayerStats ps = GM.theCharacter.playerStats;

			//restore!
			uTools.Log("** RESTORE!!!!!!", Color.green);
			
			UserManager.master.characters[cid] = Character.Deserialize(GM.theCharacter.backupCharacter);
			// The backup is cleared on the old object so a second call doesn't restore again.
			GM.theCharacter.backupCharacter = string.Empty;
			UserManager.master.characters[cid].playerStats = ps;
			UserManager.master.characters[cid].controllerID = id;
			UserManager.master.s.defaultCharacterID = cid;
			UserManager.master.characters[cid]._user = UserManager.master;

			// When online, the old equipment is published as LOOT, the itemVisual strings joined
			// by "|"; for example, ["a","b"] gives "a|b", and no items give an empty string.
			if(isOnline)
			{
				//send old equipment to others
				string[] equippedItems = new string[GM.theCharacter.equippedItems.Count];
				for(int i = 0; i < equippedItems.Length; i++)
				{
					equippedItems[i] = GM.theCharacter.equippedItems[i].itemVisual;
				}
				
				string equippedJson = string.Join("|",equippedItems);
				
				
				Hashtable playerProperties = new Hashtable();
				playerProperties.Add("LOOT", equippedJson);
				PhotonNetwork.player.SetCustomProperties(playerProperties);
			}
		}
	}

	void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
		// DIF is reapplied on every property change, whatever the change was.
		AdventureManager.inst.networkDifficultySettings.StringToSettings((string)PhotonNetwork.room.customProperties["DIF"]);

		// A change that includes ADVENTURE means a new destination. HOME tears down local
		// characters, while an adventure applies the collected keys after 5 s. Either way, the
		// payload is then handed straight to SendLevelBytes, which is called locally here rather
		// than as an RPC.
		if(propertiesThatChanged.ContainsKey("ADVENTURE"))
		{
			byte[] levelBytes1 = (byte[]) PhotonNetwork.room.customProperties["META"];
			byte[] levelBytes2 = (byte[]) PhotonNetwork.room.customProperties["DATA1"];
			byte[] levelBytes3 = (byte[]) PhotonNetwork.room.customProperties["DATA2"];
			int length = (int)PhotonNetwork.room.customProperties["LEN"];
			
			GM.inst.adventureIsCampaign = (bool)PhotonNetwork.room.customProperties["CAMP"];
			
			where = (string)propertiesThatChanged["ADVENTURE"];

			uTools.Log("---> ROOM CHANGE TO " + where, Color.red);

			if(where == "HOME")
			{
				CleanupStuff();
			}
			else
			{
				StartCoroutine(SetKeys(propertiesThatChanged, 5f));
			}
			SendLevelBytes(levelBytes1, length, levelBytes2, levelBytes3);
			
		}
		else if((string)PhotonNetwork.room.customProperties["ADVENTURE"] != "HOME")
		{
			StartCoroutine(SetKeys(propertiesThatChanged, 1f));
		}
	}
	
	IEnumerator SetKeys(Hashtable propertiesThatChanged, float wait)
	{
		// After the initial delay, it waits up to 5 s of real time for LevelManager, so the level
		// can finish loading.
		yield return new WaitForSeconds(wait);
		
		float timer = 5f;
		while(LevelManager.inst == null && timer > 0)
		{
			timer -= RealTime.deltaTime;
			yield return null;
		}			
		
		string key = string.Empty;
		if(LevelManager.inst != null)
		{
			// Checks LockKeys values 1 to 5 by name; any count above zero collects the key once,
			// however high the count is.
			for(int i = 1; i < 6; i++)
			{
				key = ((LockKeys)i).ToString();
				if(propertiesThatChanged.ContainsKey(key))
				{
					if((int)propertiesThatChanged[key] > 0)
					{
						LevelManager.inst.Key_Collect((LockKeys)i);
					}
					
				}
			}
		}
	}
	
	[RPC]
	public void Network_SetKey(int keyid)
	{
		// The immediate path used by AddDoorKey for clients already in the level.
		if(LevelManager.inst != null)
		{
			LevelManager.inst.Key_Collect((LockKeys)keyid);
		}
	}
	
	
	// level should be a complete Adventure in a byte array
	[RPC]
	public void SendLevelBytes(byte[] level, int length, byte[] leveldata1, byte[] leveldata2)
	{	
		try
		{
			uTools.Log("GOT NETWORK LEVEL BYTES",Color.green);
			string levelName = ((string)PhotonNetwork.room.customProperties["ADVENTURE"]).ToUpper();
			uTools.Log("ROOM ADVENTURE ? " + levelName,Color.green);

			if(GM.theCharacter.controller != null)
			{
				Instantiate(MenuManager.inst.reSpawnEffect, GM.theCharacter.controller._transform.position, Quaternion.identity);
				SoundManager.inst.Play_Spawn(GM.theCharacter.controller._transform.position);

				uTools.Log("Destroy Network Character", Color.green);
				PhotonNetwork.Destroy(GM.theCharacter.controller.gameObject);
				GM.theCharacter.controller = null;
				GM.theCharacters.Remove(GM.theCharacter);
			}

			// The room name comparison is upper-cased, so "home" also takes the menu branch.
			if(levelName == "HOME")
			{
				PhotonNetwork.isMessageQueueRunning = false;
				uTools.Log("Received menu id from host - id: " + length,Color.green);

				AdventureManager.inst.network_MenuLevel = length;
				AdventureManager.inst.network_Adventure = null;
				GM.inst.LoadLevel("_Menu");
			}
			else
			{
				PhotonNetwork.isMessageQueueRunning = false;
                uTools.Log("Received level byte data from host - Data Length: " + level.Length + " Req Length: " + length, Color.green);

                // A META length that differs from LEN is only logged; no load happens.
                if (length == level.Length)
				{
					string levelJson = ZipHelper.UncompressString(level);

					// The "themeid" text check is a quick sign that decompression produced
					// adventure JSON before the full deserialise is attempted.
					if(levelJson.Contains("themeid"))
					{
						JsonReaderSettings jrs = new JsonReaderSettings();
						jrs.AddTypeConverter(new IntKeyDictionaryConverter());
						jrs.AddTypeConverter(new VectorConverter());
						
						
						JsonReader jsonReader = new JsonReader(levelJson, jrs);
						
						Adventure adv = (Adventure)jsonReader.Deserialize(typeof(Adventure));
						
						// DATA1 and DATA2 are joined back in that order, mirroring the split in
						// CallLoadAdventureToAllPlayers_Complete.
						byte[] combinedData = new byte[leveldata1.Length+leveldata2.Length];
						uTools.Log(string.Format("len1 {0}  len2 {1}   len+ {2}   len data {3}", leveldata1.Length, leveldata2.Length, leveldata1.Length + leveldata2.Length, combinedData.Length),Color.red);
						
						for(int i = 0; i < leveldata1.Length; i++)
						{
							combinedData[i] = leveldata1[i];
						}
						
						for(int i = 0; i < leveldata2.Length; i++)
						{
							combinedData[i+leveldata1.Length] = leveldata2[i];
						}
						
						levelJson = ZipHelper.UncompressString(combinedData);
						// The data JSON must contain "tiledata"; otherwise the client leaves
						// quietly with a message and logs the broken payload.
						if(levelJson.Contains("tiledata"))
						{
							adv.data = (AdventureData)new JsonReader(levelJson, jrs).Deserialize(typeof(AdventureData));
							
							uTools.Log("Received Adventure: " + adv.name, Color.green);
							uTools.Log("Adventure has data? " + (!(adv.data == null)), Color.green);
							
							AdventureManager.inst.network_Adventure = adv;
							
							// The loading screen is set only on clients; the master then loads the
							// level along with everyone else.
							if(!PhotonNetwork.isMasterClient)
							{
								GM.inst.SetLoadingAdventure(adv);
							}
							GM.inst.waitForInput = true;
							GM.inst.CloseNetworkMessage();
							GM.inst.LoadLevel("_Adventure");
						}
						else
						{
							GM.inst.ShowMessage("ADVENTURE DATA SEEMS BROKEN, DISCONNECTING, SORRY!!!", 0, 3f);
							GM.inst.CloseNetworkMessage();
							DisconnectGame(true);
							Debug.LogError(string.Format("Got a bad adventure data!! {0} {1} ", adv.name, adv.id));
							Debug.LogError(string.Format("Data: {0}",levelJson));
						}
					}
					else
					{
						Debug.LogError("Got a bad level");
					}
					
				}
				else
				{
					Debug.LogError("Got a bad level length!!!!");
				}
			}
		}
		catch
		{
			Debug.LogError("Error deserialising network level bytes!");
			
			GM.inst.ShowMessage("THERE WAS AN ERROR WITH THE NETWORK DATA, DISCONNECTING, SORRY!!!", 0, 3f);
			GM.inst.CloseNetworkMessage();
			DisconnectGame(true);
		}
	}
	
	[RPC]
	IEnumerator GetNetworkMessage(string message)
	{
		// The message stays for two seconds and is then closed.
		GM.inst.ShowNetworkMessage(message, 0f);
		yield return new WaitForSeconds(2);
		GM.inst.CloseMessage();
	}
	
	/// <summary>
	/// Transition watchdog: while both transition flags are set, it counts transitionTimer (12 s
	/// from SetTransition) down each frame. When time runs out, it clears the flags and disconnects
	/// quietly. It does nothing in offline mode.
	/// </summary>
	void Update()
	{
		if(PhotonNetwork.offlineMode)
		{
			return;
		}

		if(inTransitionOnline)
		{
			if(inTransition)
			{
				if(transitionTimer > 0)
				{
					transitionTimer -= Time.deltaTime;
				}
				else
				{
					inTransition = false;
					inTransitionOnline = false;
					Debug.LogError("Error Setting Network Transition State!");
					GM.inst.ShowMessage("UNABLE TO GET NETWORK DATA FROM HOST, DISCONNECTING, SORRY!!!", 0, 3f);
					GM.inst.CloseNetworkMessage();
					DisconnectGame(true);
				}
			}
		}
	}
	
	public void TellClientsPrepareForTransition()
	{
		uTools.Log("->>>>SENDING LOAD MESSAGE",Color.red);
		// Sent to others only, so the host isn't put into transition by this call.
		_pview.RPC("SetTransition", PhotonTargets.Others, true);
	}

	[RPC]
	void SetTransition(bool state)
	{
		try
		{
			// Both flags follow the given state, and the watchdog timer is reset to 12 s on every
			// call.
			inTransition = state;
			inTransitionOnline = state;
			transitionTimer = 12f;

			if(UIGameOverPanel.inst != null)
			{
				UIGameOverPanel.inst.Toggle(false);
			}

			uTools.Log("->>>>GETTING LOAD MESSAGE",Color.red);
			// The master only closes the game-over panel. Clients show the wait message, fade out,
			// stop their rigidbody and close chat.
			if(!PhotonNetwork.isMasterClient)
			{
				GM.inst.ShowNetworkMessage("YOUR HOST IS MIXING A TELEPORTATION SPELL\nPLEASE WAIT...", 0f);
				
				GM.inst.FadeToBlack(true);
				if(GM.theCharacter.controller != null)
				{
					GM.theCharacter.controller._rigidbody.velocity = Vector3.zero;
				}

				UIOnlineServices.inst.CloseChatPanel();
				
				// Inside an adventure, the loading root is hidden. In the menu, a true state
				// destroys the avatar before moving into the adventure.
				if(Application.loadedLevelName == "_Adventure")
				{
					//LEAVING the Adventure... delete all and idle
					GM.inst.loadingAdventureRoot.SetActive(false);
					GM.inst.CloseMessage();
				}
				else if(state == true)
				{
					if(Application.loadedLevelName == "_Menu" && GM.theCharacter.controller != null)
					{
						Instantiate(MenuManager.inst.reSpawnEffect, GM.theCharacter.controller._transform.position, Quaternion.identity);
						SoundManager.inst.Play_Spawn(GM.theCharacter.controller._transform.position);

						uTools.Log("*** Destroy Network Character while in menu when moving to adventure",Color.green);
						PhotonNetwork.Destroy(GM.theCharacter.controller.gameObject);
						GM.theCharacter.controller = null;
						GM.theCharacters.Remove(GM.theCharacter);
					}
				}
			}
		}
		catch
		{
			// On any exception, only inTransition is cleared before the quiet disconnect.
			inTransition = false;
			Debug.LogError("Error Setting Network Transition State!");
			GM.inst.ShowMessage("THERE WAS AN ERROR SETTING YOUR NETWORK STATE, DISCONNECTING, SORRY!!!", 0, 3f);
			GM.inst.CloseNetworkMessage();
			DisconnectGame(true);
		}
	}

	public void SendChatMessage(string message)
	{
		// Trailing newlines are removed, and a message that ends up empty is not sent. The local
		// and remote copies differ only in their leading markup; both are upper-cased.
		message = message.TrimEnd('\n');
		if(message.Length > 0)
		{
			string playername = string.IsNullOrEmpty(UserManager.master.s.playername) ? "ANON" : UserManager.master.s.playername.ToUpper();
			string completeMessage = string.Format("[2a7aff]{0} [aaaaaa]{1}", playername,message.ToUpper());
			UIOnlineChatInfo.inst.AddInfoNew(completeMessage);
			
			string completeMessageOthers = string.Format("[2aff7a]{0} [aaaaaa]{1}",playername, message.ToUpper());
			_pview.RPC("GetChat", PhotonTargets.Others, completeMessageOthers);
		}
	}

	[RPC]
	public void GetChat(string message)
	{
		message = message.TrimEnd('\n');
		if(message.Length > 0)
		{
			UIOnlineChatInfo.inst.AddInfoNew(message);
		}
	}
	
	void OnCreatedRoom()
	{
		uTools.Log("ROOM CREATED", Color.green);
		// Applies visibleToAll once the room exists, then posts the new room to the listing
		// service.
		PhotonNetwork.room.visible = visibleToAll;
		UpdateSQLServer();
	}

	/// <summary>
	/// Increments a room counter named after the key, e.g. absent → 1 and 1 → 2. Clients already in
	/// the level are told at once by Network_SetKey, and the room property keeps the count for
	/// everyone else.
	/// </summary>
	public void AddDoorKey(LockKeys key)
	{
		if(PhotonNetwork.room != null)
		{
			int count = 1;
			if(PhotonNetwork.room.customProperties.ContainsKey(key.ToString()))
			{
				count = (int)PhotonNetwork.room.customProperties[key.ToString()] + 1;
			}
			
			Hashtable levelDataTags = new Hashtable();
			levelDataTags.Add(key.ToString(), count);
			
			PhotonNetwork.room.SetCustomProperties(levelDataTags);
			
			_pview.RPC("Network_SetKey", PhotonTargets.Others, (int)key);
		}
	}
	
	public void SendAllToMenu()
	{
		StartCoroutine(SendAllToMenuNow());
	}
	
	/// <summary>
	/// Clients enter transition and enemies are removed first. After 0.1 s the room is switched
	/// back to HOME with LEN set to the home level; each client's property handler then loads the
	/// menu with that id through SendLevelBytes.
	/// </summary>
	IEnumerator SendAllToMenuNow()
	{
		GM.inst.ShowNetworkMessage("TELEPORTING PARTY BACK HOME....", 0f);
		_pview.RPC("SetTransition", PhotonTargets.Others, true);
		if(EnemyManager.inst != null)
		{
			uTools.Log("Removing Enemy Objects between loads", Color.white);
			EnemyManager.inst.KillAllEnemiesNOW();
		}
		yield return new WaitForSeconds(0.1f);
		
		if(PhotonNetwork.room != null)
		{
			AdventureManager.inst.SetHomeState();
		
			Hashtable levelDataTags = new Hashtable();
			levelDataTags.Add("ADVENTURE", "HOME");
			levelDataTags.Add("CREATOR", string.Empty);
			levelDataTags.Add("MAP", new byte[0]);
			levelDataTags.Add("META", new byte[0]);
			levelDataTags.Add("DATA1", new byte[0]);
			levelDataTags.Add("DATA2", new byte[0]);
			levelDataTags.Add("LEN", UserManager.master.s.currentHomeLevel);
			PhotonNetwork.room.SetCustomProperties(levelDataTags);
			UpdateSQLServer();
		}

		uTools.Log("SENDING ALL TO MENU",Color.green);
		
	}
	
	public IEnumerator RespawnPlayer()
	{
        // Blocked callbacks or a missing user or character stop the respawn before anything is
        // destroyed.
        if (blockCallbacks)
        {
            uTools.Log("Blocked By Back", Color.green);
            yield break;
        }

        if(UserManager.master == null || UserManager.master.s == null || GM.theCharacter == null)
		{
			Debug.LogError(" *** No Master User - Cannot Respawn Player!");
			yield break;
		}
		
		if(GM.theCharacter.controller != null)
		{
			Instantiate(MenuManager.inst.reSpawnEffect, GM.theCharacter.controller._transform.position, Quaternion.identity);
			SoundManager.inst.Play_Spawn(GM.theCharacter.controller._transform.position);
			uTools.Log("Destroy Network Character", Color.green);
			PhotonNetwork.Destroy(GM.theCharacter.controller.gameObject);
			GM.theCharacter.controller = null;
			GM.theCharacters.Remove(GM.theCharacter);
		}
		
		// If the HOME menu shown here differs from the user's home level, the menu is reloaded
		// instead of respawning.
		if(where == "HOME" && networkMenuID != UserManager.master.s.currentHomeLevel)
		{
			uTools.Log(string.Format("{0} <-> {1}", inst.networkMenuID, UserManager.master.s.currentHomeLevel),Color.white);
			GM.inst.LoadLevel("_Menu");
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
			
			// In the menu, the avatar spawns at the online position while the server list is open
			// and at the normal position otherwise; in a level, it uses the level's spawn point.
			if(GM.inst.state == GameState.Menu)
			{
				if(UIOnlineServerListV3.inst.isOpen)
				{
					InstantiateCharacter(GM.theCharacter.prefabName, GM.inst.cachedPlayerSpawnPosOnline, Quaternion.identity, IC.inst.masterID, GM.theCharacter.charID);
				}
				else
				{
					InstantiateCharacter(GM.theCharacter.prefabName, GM.inst.cachedPlayerSpawnPos, Quaternion.identity, IC.inst.masterID, GM.theCharacter.charID);
				}
			}
			else
			{
				InstantiateCharacter(GM.theCharacter.prefabName, LevelManager.inst.GetLevelSpawnPos(), Quaternion.identity, IC.inst.masterID, GM.theCharacter.charID);
			}
		}
	}

    /// <summary>
    /// A connection lost inside an adventure returns to the menu; elsewhere, the avatar is
    /// destroyed. The client then switches to offline mode with both flags cleared, so play
    /// continues on its own.
    /// </summary>
    public void OnConnectionFail(DisconnectCause cause)
    {
        Debug.LogError("*** ON CONNECTION FAILED " + cause.ToString() + " " + GM.inst.state.ToString());
        GM.inst.ShowNetworkMessage("SERVER CONNECTION ISSUE - DISCONNECTED, SORRY!", 3f);
		if(Application.loadedLevelName == "_Adventure")
		{
			GM.inst.LoadLevel("_Menu");
		}
		else if(GM.theCharacter != null && GM.theCharacter.controller != null && GM.theCharacter.controller.gameObject != null)
		{
			Instantiate(MenuManager.inst.reSpawnEffect, GM.theCharacter.controller._transform.position, Quaternion.identity);
			SoundManager.inst.Play_Spawn(GM.theCharacter.controller._transform.position);

			uTools.Log("Destroy Network Character",Color.green);
			PhotonNetwork.Destroy(GM.theCharacter.controller.gameObject);
			GM.theCharacter.controller = null;
			GM.theCharacters.Remove(GM.theCharacter);
		}
		processing = false;

        blockCallbacks = false;
        PhotonNetwork.offlineMode = true;
	}

    //Called when photon fails to join a room
    public void OnPhotonJoinRoomFailed()
    {
        Debug.LogError("FAILED TO join room ");
        GM.inst.ShowNetworkMessage("YOU FAILED TO JOIN THE PARTY, DISCONNECTING, SORRY!", 3f);
        // The pending adventure is cleared so no load starts after the quiet disconnect.
        GM.inst.adventureToLoad = string.Empty;
        if (AdventureManager.inst != null)
        {
            AdventureManager.inst.network_Adventure = null;
        }

        DisconnectGame(true);
    }

	/// <summary>
	/// Time budget for reaching Authenticated in OnConnectedToPhoton. OnConnectedToPhoton sets it
	/// to 5 when it starts waiting; an authentication failure during that wait cuts what remains to
	/// 1 s.
	/// </summary>
	float connectTimer = 10f;
	
	void OnCustomAuthenticationFailed(string message) 
	{ 
		Debug.LogError("AUTH: " + message);
		connectTimer = 1;
		PhotonNetwork.Disconnect();
	}

    //Called when photon fails to connect - by connectToPhoton
    public void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.LogError("FAILED TO CONNECT TO PHOTON " + cause.ToString());
        // Every failure counts against the internet failure counter.
        GM.internetFailCount++;
        // After setup and the ping phase, a failure means a live connection was lost, so the
        // client goes back to the menu. Otherwise the servers were never reached. waitingForPing
        // ends false in both cases.
        if(isSetup == OnlineSetup.Setup && !waitingForPing)
        {
            GM.inst.ShowNetworkMessage("WE LOST CONNECTION TO THE SERVER, SORRY!", 4f);
			GM.inst.LoadLevel("_Menu");
            waitingForPing = false;
        }
        else
        {
            GM.inst.ShowNetworkMessage("UNABLE TO REACH ONLINE SERVERS - CHECK FIREWALLS & INTERNET CONNECTION!\nONLINE MULTIPLAYER DISABLED, SORRY!", 4f);
            waitingForPing = false;
        }
        GM.inst.adventureToLoad = string.Empty;
        if (AdventureManager.inst != null)
        {
            AdventureManager.inst.network_Adventure = null;
        }

        // ExceptionOnConnect marks the internet as unavailable, and ConnectToPhoton won't try
        // again while it stays that way.
        if (cause == DisconnectCause.ExceptionOnConnect)
        {
            GM.hasInternet = false;
        }

        Debug.LogError("STATE " + PhotonNetwork.connectionState.ToString());
        Debug.LogError("DETAILED STATE " + PhotonNetwork.connectionStateDetailed.ToString());

        // A client that is still connected is disconnected, so OnDisconnectedFromPhoton takes
        // over; otherwise offline mode is set here directly.
        if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            PhotonNetwork.Disconnect();
        }
        else
        {
            PhotonNetwork.offlineMode = true;
        }
    }

    IEnumerator OnConnectedToPhoton()
    {
        // Pinging connect: records each region's ping (a repeated code overwrites the earlier
        // value), picks the best region as both closest and current server, and disconnects. The
        // disconnect that follows completes setup. If there are no regions, both servers stay
        // unset.
        if (isSetup == OnlineSetup.Pinging)
        {
            uTools.Log("Connected to Photon - SETUP " + PhotonNetwork.networkingPeer.AvailableRegions.Count, Color.green);
            if (PhotonNetwork.networkingPeer.AvailableRegions.Count > 0)
            {
                cloudPingtimes.Clear();
                foreach (Region cloudRegion in PhotonNetwork.networkingPeer.AvailableRegions)
                {
                    if (!cloudPingtimes.ContainsKey(cloudRegion.Code))
                    {
                        cloudPingtimes.Add(cloudRegion.Code, cloudRegion.Ping);
                    }
                    else
                    {
                        cloudPingtimes[cloudRegion.Code] = cloudRegion.Ping;
                    }
                }


                closestServer = PhotonNetwork.networkingPeer.AvailableRegions.Find(p => p.Code == PhotonHandler.BestRegionCodeCurrently);
                currentServer = closestServer;


                uTools.Log(string.Format("Photon: Found {0}", cloudPingtimes.Count),Color.green);
                uTools.Log(string.Format("Photon: Closest Server {0}", currentServer.Code.ToString().ToUpper()),Color.green);
            }

            PhotonNetwork.Disconnect();

            yield break;
        }


        if (blockCallbacks)
        {
            yield break;
        }


        if (PhotonNetwork.offlineMode)
        {
            uTools.Log("Connected to Photon - OFFLINE", Color.green);
        }
        else
        {
            uTools.Log("Connected to Photon - ONLINE", Color.green);

            // Waits up to connectTimer seconds for the Authenticated state. Failure disconnects
            // and drops to offline mode; success records the ping and waits half a second before
            // setting photonReady.
            connectTimer = 5f;
            PhotonNetwork.autoCleanUpPlayerObjects = true;

            while (connectTimer > 0 && PhotonNetwork.connectionStateDetailed != PeerState.Authenticated)
            {
                connectTimer -= Time.deltaTime;
                yield return null;
            }

            if (PhotonNetwork.autoJoinLobby)
            {
                if (PhotonNetwork.connectionStateDetailed != PeerState.Authenticated)
                {
                    uTools.LogError("NOT AUTHENTICATED - DISCONNECTED", Color.red);
                    GM.inst.ShowNetworkMessage("FAILED TO AUTHENTICATE YOU ON THE SERVER, SORRY!", 3f);

                    PhotonNetwork.Disconnect();
                    
                    photonReady = false;
                    PhotonNetwork.offlineMode = true;
                }
                else
                {
                    uTools.Log(string.Format("CONNECTED STATE {0}", PhotonNetwork.connectionStateDetailed), Color.green);

                    ping = PhotonNetwork.GetPing();

                    yield return new WaitForSeconds(0.5f);

                    photonReady = true;
                }
            }
            else
            {
                photonReady = true;
            }

            PhotonNetwork.player.name = string.IsNullOrEmpty(UserManager.master.s.playername) ? "ANON" : UserManager.master.s.playername.ToUpper();
        }

        // The avatar is respawned only outside a host or join flow, after setup, and in the menu
        // when no avatar exists. In offline mode an existing avatar gets a fresh view id.
        if (!processing && isSetup == OnlineSetup.Setup && GM.theCharacter != null)
        {
            if (Application.loadedLevelName == "_Menu" && GM.theCharacter != null && GM.theCharacter.controller == null)
            {
                uTools.Log("Respawning Character",Color.green);
                yield return StartCoroutine(RespawnPlayer());
            }

            if (GM.theCharacter != null && GM.theCharacter.controller != null && PhotonNetwork.offlineMode)
            {
                GM.theCharacter.controller._pview.viewID = PhotonNetwork.AllocateViewID();
            }
        }

        processing = false;
        // The Pinging case has already returned above, so this only changes states other than
        // Setup.
        if (isSetup != OnlineSetup.Setup)
        {
            isSetup = OnlineSetup.Ready;
        }

        if (photonReady && UIOnlineChatInfo.inst != null)
        {
            UIOnlineChatInfo.inst.Clear();
        }
    }
	
	public void OnPhotonCreateRoomFailed()
	{
		Debug.LogError("Failed to create room!");
        GM.inst.ShowNetworkMessage("FAILED TO SHARE YOUR SESSION ON THE SERVER, DISCONNECTING, SORRY!", 3f);
        DisconnectGame(true);
	}

    //Called when you cant connect to a room - CCU overload
    public void OnPhotonMaxCccuReached()
    {
        Debug.LogError("MAX CCU!");
        GM.inst.ShowNetworkMessage("THE SERVER IS CURRENTLY FULL, SORRY!", 3f);
    }

	public void OnJoinedRoom()
	{
		GM.inst.CloseNetworkMessage();
		uTools.Log("You Joined Room!",Color.green);

		characterStateLocations.Clear();

		SetOnlineState(OnlineStateLocations.Ready);
		
		string playername = string.IsNullOrEmpty(UserManager.master.s.playername) ? "ANON" : UserManager.master.s.playername.ToUpper();
		
		if(!PhotonNetwork.isMasterClient)
		{
			hostPing = (int)PhotonNetwork.room.customProperties["P0"];
			AdventureManager.inst.networkDifficultySettings.StringToSettings((string)PhotonNetwork.room.customProperties["DIF"]);
		}
	}

	void OnDisconnectedFromPhoton()
	{		
		// Asks the listing service to remove this session; UpdateSQLServer applies its own checks
		// first.
		UpdateSQLServer(true);

        if (UIOnlineChatInfo.inst != null)
        {
            UIOnlineChatInfo.inst.Clear();
        }

		hosting = false;
		joining = false;

		// The disconnect that ends the Pinging phase finishes setup: callbacks are unblocked, the
		// client goes offline, and the LAN room list is refreshed.
		if(isSetup == OnlineSetup.Pinging)
		{
			isSetup = OnlineSetup.Setup;
			GM.inst.CloseNetworkMessage();

            blockCallbacks = false;

			PhotonNetwork.offlineMode = true;
			ProcessRooms();
		}
		else if(!blockCallbacks)
		{
            PhotonNetwork.autoCleanUpPlayerObjects = false;

            if (GM.hasInternet)
            {
                uTools.Log("Disconnected From Photon Server", Color.green);
                uTools.Log("Photon Server State : " + PhotonNetwork.connectionState.ToString(), Color.green);
            }
            PhotonNetwork.offlineMode = true;			
		}
	}

    //Called when a remote player left a room. This PhotonPlayer is already removed from the playerlist at this time.
    [RPC]
	void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		uTools.Log("*** Player Diconnected", Color.green);

		string playername = string.IsNullOrEmpty(player.name) ? "ANON" : player.name.ToUpper();

		if(characterStateLocations.ContainsKey(player))
		{
			characterStateLocations.Remove(player);
			onlineStatusChanged = true;
		}
		

		bool isHost = false;
		if(player.customProperties.ContainsKey("H"))
		{
			isHost = (bool)player.customProperties["H"];
		}
		
		if(isHost)
		{
			ShutdownRoom();
            GM.inst.ShowNetworkMessage("HOST DISBANDED THE PARTY!", 3f);
		}
		
		if(PhotonNetwork.isMasterClient && !isHost)
		{
			PhotonNetwork.DestroyPlayerObjects(player);

			if(PhotonNetwork.room != null)
			{
				Hashtable data = new Hashtable();
				
				// Non-master players are renumbered from slot 1 and the remaining slots up to 3
				// are blanked. For example, with host, A and B in the room, A leaving moves B into
				// slot 1 and empties slots 2 and 3.
				int count = 1;
				foreach(PhotonPlayer pp in PhotonNetwork.playerList)
				{
					if(!pp.isMasterClient)
					{
						data.Add(string.Format("N{0}", count), ((string)pp.customProperties["N"]));
						data.Add(string.Format("L{0}", count), (int)pp.customProperties["L"]);
						data.Add(string.Format("C{0}", count), ((string)pp.customProperties["C"]));
						data.Add(string.Format("P{0}", count), (int)pp.customProperties["P"]);
						data.Add(string.Format("I{0}", count), ((string)pp.customProperties["I"]));
						
						count++;
					}
				}
				
				if(count < 4)
				{
					for(; count < 4; count++)
					{
						data.Add(string.Format("N{0}", count), string.Empty);
						data.Add(string.Format("L{0}", count), 0);
						data.Add(string.Format("C{0}", count), string.Empty);
						data.Add(string.Format("P{0}", count), 0);
						data.Add(string.Format("I{0}", count), string.Empty);
					}
				}
				
				PhotonNetwork.room.SetCustomProperties(data);
			}
			
			
		}
		if(UITeleportPlayerManager.inst != null)
		{
			UITeleportPlayerManager.inst.OnPlayerDisconnected();
		}
		GM.inst.CloseNetworkMessage();
		// When the host left, the listing is cleared instead of updated.
		UpdateSQLServer(isHost);
	}
	
	void OnLeftRoom()
	{
		UIOnlineChatInfo.inst.Clear();
	}
	
	void OnConnectedToMaster()
	{		
		uTools.Log("Connected to master... isSetup? " + isSetup.ToString() + " processing " + processing, Color.green);

        // Before setup completes, reaching the master switches the client to offline mode;
        // OnConnectedToPhoton then runs the Pinging logic.
        if (isSetup != OnlineSetup.Setup)
        {
            PhotonNetwork.offlineMode = true;
        }

		StartCoroutine(OnConnectedToPhoton());
	}
	
    void OnJoinedLobby()
    {
        
	}

    void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
   
	}
	
	public void WarnPlayer(PhotonPlayer p)
	{
		// Sent to the one player only.
		_pview.RPC("Network_WarnPlayer", p);
	}
	
	[RPC]
	public void Network_WarnPlayer()
	{
		GM.inst.ShowNetworkMessage("THE HOST HAS SENT YOU A WARNING!", 3f);
	}
	
	public void KickPlayer(PhotonPlayer p)
	{
		_pview.RPC("Network_KickPlayer", p);
	}
	
	[RPC]
	public void Network_KickPlayer()
	{
		GM.inst.ShowNetworkMessage("THE HOST HAS KICKED YOU FROM THE PARTY!", 3f);
        // The kicked player closes the server list and leaves the party through QuitRunningGame.
        if (UIOnlineServerListV3.inst.isOpen)
        {
            UIOnlineServerListV3.inst.Toggle(false, false);
        }
		QuitRunningGame();
	}
	
	public void OnReceivedRoomList()
	{
		ProcessRooms();
	}
	
	public void OnReceivedRoomListUpdate()
	{
		ProcessRooms();
	}
	
	/// <summary>
	/// Does nothing before setup or without a user. Only in direct-address mode (lastOnlineMode 1)
	/// while online are rooms with free places collected. The first of them is shown in the
	/// local-room entry with id -2; with none, the "no room" indicator is shown instead.
	/// </summary>
	public void ProcessRooms()
	{
		if(isSetup != OnlineSetup.Setup || UserManager.master == null || UserManager.master.s == null)
		{
			return;
		}
		
		
		UIOnlineServerListV3.inst.availableLanGames.Clear();
		
		if(UserManager.master.s.lastOnlineMode == 1 && isOnline && PhotonNetwork.GetRoomList().Length > 0)
		{
			foreach(RoomInfo ri in PhotonNetwork.GetRoomList())
			{
				if(ri.playerCount < ri.maxPlayers)
				{
					UIOnlineServerListV3.inst.availableLanGames.Add(ri);
				}
			}
		}
		
		if(UIOnlineServerListV3.inst.availableLanGames.Count > 0)
		{
			SQLServerRoom tser = new SQLServerRoom();
			tser.CreateFromRoomInfo(UIOnlineServerListV3.inst.availableLanGames[0]);
			UIOnlineServerListV3.inst.localRoom.SetDetails(-2,tser);
			UIOnlineServerListV3.inst.noRoomInfo.SetActive(false);
		}
		else
		{
			UIOnlineServerListV3.inst.noRoomInfo.SetActive(true);
			UIOnlineServerListV3.inst.localRoom.SetDetails(-2,null);
		}		
	}
	
	public void UpdateSQLServer(bool justClear = false)
	{
		// Listing updates need setup, a user and a character, and are skipped completely in
		// direct-address mode.
		if(isSetup != OnlineSetup.Setup || UserManager.master == null || UserManager.master.s == null || GM.theCharacter == null)
		{
			return;
		}

		if(UserManager.master.s.lastOnlineMode == 1)
		{
			return;
		}
		
		// Goes ahead when offline or when this user is slot 0 (I0), the host. justClear skips that
		// check and always posts CLEAR.
		bool proceed = false;
		
		if(PhotonNetwork.offlineMode)
		{
			proceed = true;
		}
		else if(PhotonNetwork.room != null)
		{
			if(PhotonNetwork.room.customProperties != null)
			{
				if(PhotonNetwork.room.customProperties.ContainsKey("I0"))
				{
					if((string)PhotonNetwork.room.customProperties["I0"] == UserManager.master.identifier)
					{
						proceed = true;
					}
				}
			}
		}
		
		if(!justClear && !proceed)
		{
			return;
		}
		
		WWWForm form = new WWWForm();
		form.AddField("action", justClear? "CLEAR" : "ADD");		
		form.AddField("hostid", UserManager.master.identifier);
		form.AddField("networkversion", GM.networkVersion);
		
		if(!justClear && PhotonNetwork.room != null)
		{
			form.AddField("room", PhotonNetwork.room.name);
			form.AddField("playercount", PhotonNetwork.room.playerCount);
			
			form.AddField("ping", currentRegionPing);
			form.AddField("region", currentServer.HostAndPort);
			form.AddField("regionid", (int)closestServer.Code);
			
			form.AddField("platformid", UserManager.master.s.platformID);
			
			form.AddField("diff", AdventureManager.inst.currentAdventure.actualDiff);
			form.AddField("adventure", (string)PhotonNetwork.room.customProperties["ADVENTURE"]);
			form.AddField("creator", (string)PhotonNetwork.room.customProperties["CREATOR"]);
			form.AddField("hostname", ((string)PhotonNetwork.room.customProperties["HOST"]).ToUpper());
			form.AddField("visible", (int)PhotonNetwork.room.customProperties["VIS"]);
			
			// Each filled slot is posted as a formatted line plus the player's identifier; empty
			// slots are sent as "-".
			form.AddField("player1",string.Format("[ffffff]{0} [999999]LVL [ffffff]{1} {2} [999999]PING [ffffff]{3}[999999]ms", ((string)PhotonNetwork.room.customProperties["N0"]).ToUpper(),
				PhotonNetwork.room.customProperties["L0"],
				((string)PhotonNetwork.room.customProperties["C0"]).ToUpper(),PhotonNetwork.room.customProperties["P0"]));
			
			if(!string.IsNullOrEmpty((string)PhotonNetwork.room.customProperties["N1"]))
			{
				form.AddField("player2",string.Format("[ffffff]{0} [999999]LVL [ffffff]{1} {2} [999999]PING [ffffff]{3}[999999]ms", ((string)PhotonNetwork.room.customProperties["N1"]).ToUpper(),
				PhotonNetwork.room.customProperties["L1"],
				((string)PhotonNetwork.room.customProperties["C1"]).ToUpper(),PhotonNetwork.room.customProperties["P1"]));
				form.AddField("player2_id", (string)PhotonNetwork.room.customProperties["I1"]);
			}
			else
			{
				form.AddField("player2","-");
				form.AddField("player2_id", "-" );
			}
			
			if(!string.IsNullOrEmpty((string)PhotonNetwork.room.customProperties["N2"]))
			{
				form.AddField("player3",string.Format("[ffffff]{0} [999999]LVL [ffffff]{1} {2} [999999]PING [ffffff]{3}[999999]ms", ((string)PhotonNetwork.room.customProperties["N2"]).ToUpper(),
				PhotonNetwork.room.customProperties["L2"],
				((string)PhotonNetwork.room.customProperties["C2"]).ToUpper(),PhotonNetwork.room.customProperties["P2"]));
				form.AddField("player3_id",(string)PhotonNetwork.room.customProperties["I2"]);
			}
			else
			{
				form.AddField("player3","-");
				form.AddField("player3_id", "-");
			}
			
			if(!string.IsNullOrEmpty((string)PhotonNetwork.room.customProperties["N3"]))
			{
				form.AddField("player4",string.Format("[ffffff]{0} [999999]LVL [ffffff]{1} {2} [999999]PING [ffffff]{3}[999999]ms", ((string)PhotonNetwork.room.customProperties["N3"]).ToUpper(),
				PhotonNetwork.room.customProperties["L3"],
				((string)PhotonNetwork.room.customProperties["C3"]).ToUpper(),PhotonNetwork.room.customProperties["P3"]));
				form.AddField("player4_id", (string)PhotonNetwork.room.customProperties["I3"]);	
			}
			else
			{
				form.AddField("player4","-");
				form.AddField("player4_id", "-");
			}
		
			// Level range defaults to 1–60. A positive offset narrows it around the character's
			// level, clamped to 1–60; for example, level 20 with a min offset of 5 and a max
			// offset of 10 gives 15–30.
			int levelMinAdd = 1;
			int levelMaxAdd = 60;
			if(UserManager.master.s.minLevelOffset > 0)
			{
				levelMinAdd = Mathf.Clamp(GM.theCharacter.level - UserManager.master.s.minLevelOffset, 1, 60);
			}
			if(UserManager.master.s.maxLevelOffset > 0)
			{
				levelMaxAdd = Mathf.Clamp(GM.theCharacter.level + UserManager.master.s.maxLevelOffset, 1, 60);
			}
			
			form.AddField("levelMin", levelMinAdd);
			form.AddField("levelMax", levelMaxAdd);
		}
		
		CoroutineHandler.DataConnection(form, "http://game-servers.example/online_servers_update2.php",UpdateSQLServer_Complete);
	}
	
	/// <summary>
	/// The service's reply is ignored.
	/// </summary>
	public void UpdateSQLServer_Complete(string message, bool success)
	{

	}
	
	public void GetSQLServerGames()
	{
		

		// Needs setup, a known closest region, a user and a character; the closest region code is
		// sent with the request.
		if(isSetup != OnlineSetup.Setup || closestServer == null || UserManager.master == null || GM.theCharacter == null)
		{
			return;
		}
		
		WWWForm form = new WWWForm();
		form.AddField("hostid", UserManager.master.identifier);
		form.AddField("networkversion", GM.networkVersion);
		form.AddField("closestregion", (int)closestServer.Code);
		CoroutineHandler.DataConnection(form, "http://game-servers.example/online_servers_list2.php",GetSQLServerGames_Complete_New);
		
	}


	public void GetSQLServerGames_Complete_New (string message, bool success)
	{
		// Both lists are cleared first, so a failed request leaves them empty.
		availableSQLFriends.Clear();
		availableSQLGames.Clear();

		if(success)
		{
			IList<SQLServerRoom> allGames = (IList<SQLServerRoom>) new JsonReader(message).Deserialize(typeof(IList<SQLServerRoom>));

			// The counters are updated only when at least one room comes back; an empty reply
			// leaves the old counts in place.
			if(allGames != null && allGames.Count > 0)
			{
				numOnlineGames = allGames.Count;
				numOnlineGamesFriendsOnly = 0;
				numOnlineGamesFull = 0;
				numOnlineLevelBlock = 0;
				for(int i = 0; i < allGames.Count; i++)
				{
					// A room's region ping comes from cloudPingtimes, or 1000 when that region was
					// never pinged, so such rooms sort last.
					CloudRegionCode cc = (CloudRegionCode)allGames[i].regionid;
					if(cloudPingtimes.ContainsKey(cc))
					{
						allGames[i].intPing = cloudPingtimes[cc];
					}
					else
					{
						allGames[i].intPing = 1000;
					}

					// Friends are recorded before any filter, so a full or level-blocked room
					// still appears in the friends list.
					bool isfriendgame = AddToFriendsList(allGames[i]);
					// Checks run in order: a full room (4 players) counts as full, a character
					// level outside the room's range counts as blocked, and visible or friend
					// rooms are listed. For example, level 25 against a 10–20 room counts as
					// blocked. Listed rooms and hidden non-friend rooms both add to
					// numOnlineGamesFriendsOnly.
					if(allGames[i].playercount == 4)
					{
						numOnlineGamesFull++;
					}
					else if(GM.theCharacter.level < allGames[i].levelMin || GM.theCharacter.level > allGames[i].levelMax)
					{
						numOnlineLevelBlock++;
					}
					else if(allGames[i].visible == 1 || isfriendgame)
					{
						availableSQLGames.Add(allGames[i]);							
						numOnlineGamesFriendsOnly++;
					}
					else if(allGames[i].visible == 0 && !isfriendgame)
					{
						numOnlineGamesFriendsOnly++;
					}
				}

				// Listed rooms are sorted by ascending ping.
				if(availableSQLGames.Count > 1)
				{
					availableSQLGames.Sort(SortByClosestRegion);
				}

			}
			
			newSQLGames = true;
		}
		else
		{
			Debug.LogError("NM: SQL Games Error " + message);
		}		
	}

	/// <summary>
	/// Orders rooms by ascending ping.
	/// </summary>
	int SortByClosestRegion(SQLServerRoom x, SQLServerRoom y)
	{
		return x.intPing.CompareTo(y.intPing);
	}

	/// <summary>
	/// The host and player slots 2–4 are each checked against the platform friends list, and every
	/// match adds its own entry; a room with two friends gives two entries. Returns whether any
	/// match was found.
	/// </summary>
	bool AddToFriendsList(SQLServerRoom room)
	{
		FriendStatus fs = null;

		bool friendfound = false;

		if(GM.inst.platformFriends.Contains(room.hostid))
		{
			fs = new FriendStatus();
			fs.ping = room.intPing;
			fs.room = room.room;
			fs.adventure = room.adventure;
			fs.partyCount = room.playercount;

			fs.name = room.hostname;
			fs.character = room.player1;
			fs.host = true;
			fs.region = room.regionid;

			fs.levelMin = room.levelMin;
			fs.levelMax = room.levelMax;

			availableSQLFriends.Add(fs);
			friendfound = true;
		}

		if(GM.inst.platformFriends.Contains(room.player2_id))
		{
			fs = new FriendStatus();
			fs.ping = room.intPing;
			fs.room = room.room;
			fs.adventure = room.adventure;
			fs.partyCount = room.playercount;

			fs.name = room.player2_name;
			fs.character = room.player2;
			fs.host = false;
			fs.region = room.regionid;
			
			fs.levelMin = room.levelMin;
			fs.levelMax = room.levelMax;

			availableSQLFriends.Add(fs);
			friendfound = true;
		}

		if(GM.inst.platformFriends.Contains(room.player3_id))
		{
			fs = new FriendStatus();
			fs.ping = room.intPing;
			fs.room = room.room;
			fs.adventure = room.adventure;
			fs.partyCount = room.playercount;

			fs.name = room.player3_name;
			fs.character = room.player3;
			fs.host = false;
			fs.region = room.regionid;
			
			fs.levelMin = room.levelMin;
			fs.levelMax = room.levelMax;

			availableSQLFriends.Add(fs);
			friendfound = true;
		}

		if(GM.inst.platformFriends.Contains(room.player4_id))
		{
			fs = new FriendStatus();
			fs.ping = room.intPing;
			fs.room = room.room;
			fs.adventure = room.adventure;
			fs.partyCount = room.playercount;

			fs.name = room.player4_name;
			fs.character = room.player4;
			fs.host = false;
			fs.region = room.regionid;
			
			fs.levelMin = room.levelMin;
			fs.levelMax = room.levelMax;

			availableSQLFriends.Add(fs);
			friendfound = true;
		}

		return friendfound;
	}
}
