/*
 * Drives the network panel: opening and closing it, the host and join wizard steps, the online,
 * friends and LAN room lists, party management and the level-range filter. Toggle picks the view:
 * in offline mode it runs the wizard and fills the room and friend lists, otherwise it shows party
 * management to the master client and the client panel to everyone else. Update polls NM for SQL
 * game lists every 10 seconds while isLookingOnlineForGames is set, redraws the lists when NM
 * raises newSQLGames, and once a second refreshes LAN counts and the party. Room and friend rows
 * are pooled: existing buttons are reused, and the first one is cloned when a list grows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIOnlineServerListV3 : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; server rows read the ping colours and the navigation container through it.
	/// </summary>
	public static UIOnlineServerListV3 inst = null;

	public GameObject root;
	public List<UIOnlineServerButton> serverButtons = new List<UIOnlineServerButton>();
	public List<UIOnlineFriend> friendButtons = new List<UIOnlineFriend>();
	public List<RoomInfo> availableLanGames = new List<RoomInfo>();

	public UIContainer container;

	public GameObject[] closeButton;

	public GameObject hostPanel;
	public GameObject clientPanel;
	public GameObject wizardPanel;
	public GameObject onlinePanel;
	public GameObject partyPanel;

	public GameObject friendPanel;
	public GameObject localPanel;
	public GameObject spinningIcon;

	public GameObject step01;
	public UIControllerKeys step01_FirstKey;

	public GameObject step02_Join;
	public UIControllerKeys step02_Join_FirstKey;
	public UIControllerKeys step02_Join_Back;

	public GameObject step02_Share;
	public UIControllerKeys step02_Share_FirstKey;
	public UIControllerKeys step02_Share_Back;

	public GameObject step03_ShareLocal;
	public UIControllerKeys step03_ShareLocal_FirstKey;
	public UIControllerKeys step03_ShareLocal_Back;

	public UIControllerKeys theBack;
	public UIControllerKeys find_Back_Key;

	public GameObject helpRoot;

	public GameObject onlineGamesRoot;
	public GameObject onlineFriendsRoot;
	public GameObject noGames;
	public UILabel noFriends;

	public UILabel pingStatus;
	public UILabel pingResults;

	private CharController cachedController;
	public bool isOpen = false;

	public bool isLookingOnlineForGames = false;

	/// <summary>
	/// Time.time at which Update next asks NM for the SQL game list, so the list is polled at most
	/// every 10 seconds.
	/// </summary>
	private float nextSQLServerUpdate = 0;
	/// <summary>
	/// Time.time gate for the once-per-second refresh of the LAN count and party slots in Update.
	/// </summary>
	private float nextDataUpdate = 0;
	/// <summary>
	/// Seconds left to wait for Photon authentication while switching to a LAN server; it is reset
	/// to 5 before each attempt.
	/// </summary>
	private float connectionTimer = 5.0f;

	public Color pingColourBad;
	public Color pingColourOk;
	public Color pingColourGood;

	/// <summary>
	/// Player count seen at the last Populate_Party; Update repopulates the party when the room's
	/// count differs from it. It starts at -1, which no room count equals.
	/// </summary>
	public int lastPlayerCount = -1;


	public UIControllerKeys hostStartKey;
	public UIControllerKeys nonHostStartKey;
    public UIControllerKeys serversKey;
    public UIControllerKeys roomsKey;
	public UIControllerKeys visibilityKey;

	public GameObject[] listFilter;
	public UIControllerKeys[] listFilterKeys;
	public UIControllerKeys firstRoomKey;
	public UIControllerKeys firstFriendKey;


	[InspectorNote("Local Server Stuff")]
	public bool noteOnlineData;

	public GameObject lanIPpanel;
	public UIWidget lanIPwidget;
	public UIInputData ipAddress;
	public UIOnlineServerButton localRoom;
	public UIControllerKeys localRoomKey;
	public UIControllerKeys localHostButton;
	public UIControllerKeys localConnectButton;
	public GameObject noRoomInfo;

	public UILabel localConnectionStatus;
	public UILabel onlineConnectionsStatus;

	public UIControllerKeys[] buttonsToBlockWhileCOnnectingLocal;


	[InspectorNote("Manage Party")]
	public bool noteManageParty;

	public GameObject managePanel;

	public GameObject partyHeaderOnline;
	public GameObject partyHeaderLocal;

	public UIControllerKeys shareButton;
	public UIOnlinePartyManagement[] party;

	public UIControllerKeys shareButtonClient;
	public GameObject closeButtonClient;
	/// <summary>
	/// When set, the next OnLostContainerFocus only clears it instead of closing the panel.
	/// </summary>
	public bool blockClose = false;

	[InspectorNote("Leve Filter")]
	public bool noteLevelFilter;

	public UILabel filterMin;
	public UILabel filterMax;
	public UILabel filterRange;
	public UILabel level;


	void Awake()
	{
		// Without Steam the component disables itself before registering as inst.
		if (!SteamManager.Initialized)
		{
			this.enabled = false;
			return;
		}
		inst = this;
		// Starts the LAN room row hidden, with no room.
		localRoom.SetDetails(0, null);
	}
	public void Toggle()
	{
		Toggle(true);
	}

	public void Toggle(bool state, bool force = false)
	{
		// The panel only reacts when forced, in the main menu, or while Photon is not in offline
		// mode.
		if (force || GM.inst.state == GameState.Menu || !PhotonNetwork.offlineMode)
		{

			isOpen = state;
			if (GM.theCharacter != null && GM.theCharacter.controller != null)
			{
				GM.theCharacter.controller.inMenu = state;
			}

			// With mouse input, the gamepad back action is blocked for as long as the panel is
			// open.
			if (GM.theCharacter.inputMode == InputMode.Mouse)
			{
				GamepadManager.inst.blockBack = state;
			}

			if (state == true)
			{
				GamepadManager.inst.SetUIContainer(container, false);

				if (PhotonNetwork.offlineMode)
				{
					PopulatePings();
					managePanel.SetActive(false);

					if (GM.inst.state == GameState.Menu && GM.splitScreenChar.Count == 1)
						UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(false);

					// If isMine is false for the character's view, Toggle returns here, before the
					// wizard runs and before root is activated and tweened in.
					if (!GM.theCharacter.controller._pview.isMine)
						return;

					for (int i = 0; i < closeButton.Length; i++)
					{
						closeButton[i].SetActive(GM.theCharacter.inputMode == InputMode.Mouse);
					}


					// Opening offline always restarts at wizard step 1 and fills both lists with
					// forceAll, so online rows are built whatever the last mode was.
					OnWizard_Step01();

					Populate_Online(true);
					Populate_Friends();

				}
				else
				{
					wizardPanel.SetActive(false);

					// lastOnlineMode 0 is online and 1 is LAN, as set by ShowOnline, ShowFriends
					// and ShowLAN; it picks the party header.
					if (UserManager.master.s.lastOnlineMode == 0)
					{
						partyHeaderOnline.SetActive(true);
						partyHeaderLocal.SetActive(false);
					}
					else if (UserManager.master.s.lastOnlineMode == 1)
					{
						partyHeaderOnline.SetActive(false);
						partyHeaderLocal.SetActive(true);
					}

					// Only the master client gets the party manage panel; every other client sees
					// the client panel.
					if (PhotonNetwork.isMasterClient)
					{
						Populate_Party();
						managePanel.SetActive(true);
						clientPanel.SetActive(false);

						container.SetCurrentControl(shareButton);
					}
					else
					{
						clientPanel.SetActive(true);
						managePanel.SetActive(false);

						container.SetCurrentControl(shareButtonClient);
						closeButtonClient.SetActive(GM.theCharacter.inputMode == InputMode.Mouse);
					}
				}


				root.SetActive(state);				
				Go.to(GM.inst.networkUIroot, 0.5f, new GoTweenConfig().localPosition(new Vector3(0,0,0)).setEaseType(GoEaseType.BackOut));

				UIControllerDisplay.displays[0].HideDisplayImmediate();
				UIItemPickupPanel.inst[GM.theCharacter.cameraID].gameObject.SetActive(!state);

				if (GM.inst.state == GameState.Menu && GM.splitScreenChar.Count == 1)
					UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(false);
            }
			else
			{
				UIItemPickupPanel.inst[0].gameObject.SetActive(false);
				UIControllerDisplay.displays[0].HideDisplayImmediate();

				// The controller display is hidden now and once more 0.1 s later through
				// DelayHide.
				StartCoroutine(DelayHide());

				NGUITools.SetActive(helpRoot, false);
				// Slides the network UI off to x = 1200; ClosePanel deactivates root only after
				// the tween finishes.
				Go.to(GM.inst.networkUIroot, 0.5f, new GoTweenConfig().localPosition(new Vector3(1200, 0, 0)).setEaseType(GoEaseType.BackIn).onComplete(ClosePanel));

				if (GM.inst.state == GameState.Menu && GM.splitScreenChar.Count == 1)
					UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(true);

				// Stops the 10-second SQL polling in Update.
				isLookingOnlineForGames = false;
				if (NM.inst.isOnlineGame)
				{
					UIOnlineServices.inst.HidePanel(false);
				}
			}
		}
	}

	IEnumerator DelayHide()
	{
		yield return new WaitForSeconds(0.1f);
		UIControllerDisplay.displays[0].HideDisplayImmediate();
	}

	public void ClosePanel(AbstractGoTween tween)
	{
		root.SetActive(false);

	}

	/// <summary>
	/// Summarises NM's measured region pings. Each region is coloured by band: under 100 ms green,
	/// under 160 amber, under 800 orange, otherwise failed. Regions under 160 count as close, and a
	/// single failed region turns the overall result into a warning. Example: pings of 60 and 150
	/// give numClose 2 and "everything looks fine"; 60 and 300 give numClose 1.
	/// </summary>
	public void PopulatePings()
	{
		// An empty ping table means no region was pinged at all.
		if (NM.inst.cloudPingtimes.Count < 1)
		{
			pingStatus.text = "[FF0000]UNABLE TO PING SERVERS!";
			pingResults.text = "WE ENCOUNTERED PROBLEMS PINGING OUR SERVERS, INTERNET GAMEPLAY IS NOT POSSIBLE!";
			pingResults.color = new Color(1.0f, 0,0, 1.0f);
		}
		else
		{

			string pingRead = string.Empty;
			bool totalPass = true;
			int numClose = 0;

			foreach (KeyValuePair<CloudRegionCode, int> entry in NM.inst.cloudPingtimes)
			{
				if (entry.Value < 100)
				{
					pingRead += string.Format("[999999]{0} [00ff00]{1}ms\n", entry.Key.ToString().ToUpper(), entry.Value);
					numClose++;
				}
				else if (entry.Value < 160)
				{
					pingRead += string.Format("[999999]{0} [ffc000]{1}ms\n", entry.Key.ToString().ToUpper(), entry.Value);
					numClose++;
				}
				else if (entry.Value < 800)
				{
					pingRead += string.Format("[999999]{0} [ff4000]{1}ms\n", entry.Key.ToString().ToUpper(), entry.Value);
				}
				else
				{
					pingRead += string.Format("[999999]{0} [ff0000]FAILED TO PING\n", entry.Key.ToString().ToUpper());
					totalPass = false;
				}
			}
			pingStatus.text = pingRead;
			if (totalPass)
			{
				if (numClose > 1)
				{
					pingResults.text = "EVERYTHING LOOKS FINE!\nMORE THAN ONE CLOSE SERVER AVAILABLE";
					pingResults.color = new Color(0.0f, 1.0f, 0, 1.0f);
				}
				else if (numClose == 1)
				{
					pingResults.text = "WE ONLY FOUND 1 SERVER CLOSE ENOUGH TO PLAY RELIABLY!";
					pingResults.color = new Color(1.0f, 0.7f, 0, 1.0f);
				}
				else
				{
					pingResults.text = "ALL PINGS SUCCESSFUL, BUT NO CLOSE SERVERS FOUND!";
					pingResults.color = new Color(1.0f, 0.2f, 0, 1.0f);
				}
			}
			else
			{
				pingResults.text = "WE ENCOUNTERED PROBLEMS PINGING OUR SERVERS, INTERNET GAMEPLAY MIGHT BE PROBLEMATIC!";
				pingResults.color = new Color(1.0f, 0, 0, 1.0f);
			}
			
					
		}
	}

	/// <summary>
	/// Fills party slots from PhotonNetwork.playerList in order, then clears the remaining slots up
	/// to four; for example, 3 players fill slots 0 to 2 and clear slot 3. It does nothing outside
	/// a room.
	/// </summary>
	void Populate_Party()
	{

		if (PhotonNetwork.room != null)
		{
			int i = 0;
			for (int c = 0; c < PhotonNetwork.playerList.Length; c++)
			{
				party[c].Populate(c, PhotonNetwork.playerList[c]);
				i++;
			}

			if (i < 4)
			{
				for (int c = i; c < 4; c++)
				{
					party[c].Populate(-1, null);
				}
			}

			lastPlayerCount = PhotonNetwork.playerList.Length;
		}
	}




	/// <summary>
	/// Rebuilds the online room rows from NM.availableSQLGames, but only when the last mode was
	/// online or forceAll is set. Existing buttons are reused in order, and each extra game clones
	/// serverButtons[0] under onlineGamesRoot and links its keys to the previous row for up/down
	/// navigation. Leftover buttons are hidden with SetDetails(-1, null). Example: 5 games and 3
	/// buttons produce two clones, at indices 3 and 4.
	/// </summary>
	public void Populate_Online(bool forceAll = false)
	{
		UIControllerKeys lastKey = null;

		if (UserManager.master.s.lastOnlineMode == 0 || forceAll)
		{
			int matches = 0;
			if (NM.inst.availableSQLGames.Count > 0)
			{
				for (int i = 0; i < NM.inst.availableSQLGames.Count; i++)
				{
					if (matches < serverButtons.Count)
					{
						serverButtons[matches].SetDetails(matches, NM.inst.availableSQLGames[i]);
						lastKey = serverButtons[matches].keys;
						matches++;
					}
					else
					{
						// The first row is the template for clones, so serverButtons needs at
						// least one entry.
						GameObject newRoom = NGUITools.AddChild(onlineGamesRoot, serverButtons[0].gameObject);
						if (newRoom != null)
						{
							UIOnlineServerButton serverEntry = newRoom.GetComponent<UIOnlineServerButton>();
							if (serverEntry != null)
							{
								serverEntry.SetDetails(matches, NM.inst.availableSQLGames[i]);
								serverButtons.Add(serverEntry);
								lastKey.selectOnDown = serverEntry.keys;
								serverEntry.keys.selectOnUp = lastKey;
								lastKey = serverEntry.keys;
								matches++;
							}
						}
					}
				}
			}

			// The "no games" notice shows only when no row was filled.
			NGUITools.SetActive(noGames, matches == 0);

			// ADD BLANK ENTRIES TO FILL ROOM
			while (matches < serverButtons.Count)
			{
				if (serverButtons[matches] != null)
				{
					serverButtons[matches].SetDetails(-1, null);
				}
				matches++;
			}
		}
	}

	/// <summary>
	/// Uses the same pooling as Populate_Online, but for NM.availableSQLFriends, cloning
	/// friendButtons[0] under onlineFriendsRoot. It runs whatever lastOnlineMode is, and unused
	/// friend rows get SetDetails with their own index and null.
	/// </summary>
	public void Populate_Friends()
	{
		UIControllerKeys lastKey = null;

		int matches = 0;
		if (NM.inst.availableSQLFriends.Count > 0)
		{
			for (int i = 0; i < NM.inst.availableSQLFriends.Count; i++)
			{
				if (matches < friendButtons.Count)
				{
					friendButtons[matches].SetDetails(matches, NM.inst.availableSQLFriends[i]);
					lastKey = friendButtons[matches].keys;
					matches++;
				}
				else
				{
					GameObject newRoom = NGUITools.AddChild(onlineFriendsRoot, friendButtons[0].gameObject);
					if (newRoom != null)
					{
						UIOnlineFriend entry = newRoom.GetComponent<UIOnlineFriend>();
						if (entry != null)
						{
							entry.SetDetails(matches, NM.inst.availableSQLFriends[i]);
							friendButtons.Add(entry);
							lastKey.selectOnDown = entry.keys;
							entry.keys.selectOnUp = lastKey;
							lastKey = entry.keys;
							matches++;
						}
					}
				}
			}
		}

		if (matches < friendButtons.Count)
		{
			for (int i = matches; i < friendButtons.Count; i++)
			{
				if (friendButtons[i] != null)
				{
					friendButtons[i].SetDetails(i, null);
				}
			}
		}
	}

	void Update()
	{
		// Nothing runs until the user settings have loaded.
		if (UserManager.master == null || !UserManager.master.settingsLoaded)
			return;

		// Polls the SQL game list every 10 s while a list is being browsed; the spinner stays on
		// until NM reports new results.
		if (isLookingOnlineForGames && nextSQLServerUpdate < Time.time)
		{
			spinningIcon.SetActive(true);
			
			nextSQLServerUpdate = Time.time + 10.0f;

			if (NM.inst != null)
				NM.inst.GetSQLServerGames();
		}

		// NM raises newSQLGames when results arrive; clearing it here makes each result set redraw
		// the lists once.
		if (NM.inst.newSQLGames)
		{
			spinningIcon.SetActive(false);
			NM.inst.newSQLGames = false;
			Populate_Online();
			Populate_Friends();

			onlineConnectionsStatus.text = string.Format("[999999]TOTAL NUMBER OF ONLINE GAMES [ffffff]{0}\n[999999]NUMBER OF FRIENDS ONLY GAMES [ffffff]{1}\n[999999]NUMBER OF FULL GAMES [ffffff]{2}\n[999999]NUMBER OF LEVEL BLOCKED GAMES [ffffff]{3}", NM.inst.numOnlineGames, NM.inst.numOnlineGamesFriendsOnly, NM.inst.numOnlineGamesFull, NM.inst.numOnlineLevelBlock);

		}

		// Everything below runs at most once per second.
		if (nextDataUpdate > Time.time)
			return;

		nextDataUpdate = Time.time + 1.0f;

		if (localPanel.activeInHierarchy)
		{
			onlineConnectionsStatus.text = string.Format("[999999]TOTAL NUMBER OF ONLINE GAMES [ffffff]{0}", PhotonNetwork.countOfRooms);
		}

		// Repopulates the party slots only when the open manage panel sees a changed player count.
		if (isOpen && managePanel.activeInHierarchy && PhotonNetwork.room != null && PhotonNetwork.room.playerCount != lastPlayerCount)
		{
			Populate_Party();
		}

	}

	public void OnClickedHelp()
	{
		NGUITools.SetActive(helpRoot, !helpRoot.activeInHierarchy);
	}


	/// <summary>
	/// Closing path shared by Close, LeaveRoom and the hosting and joining calls. An open alert box
	/// keeps the panel open, and blockClose swallows exactly one close request.
	/// </summary>
	public void OnLostContainerFocus()
	{
		if (UIAlertBox.inst.open)
			return;

		if (blockClose)
		{
			blockClose = false;
			return;
		}
		Toggle(false, true);
	}
	public void Close()
	{
		OnLostContainerFocus();
	}
	public void HostGame()
	{
		NM.inst.HostGame();
	}
	public void DisconnectGame()
	{
		NM.inst.DisconnectGame(true);
	}
	public void LeaveRoom()
	{
		NM.inst.QuitRunningGame();
		OnLostContainerFocus();
	}
	/// <summary>
	/// Gamepad B triggers the current step's back button only while blockBack is set; step 1 clears
	/// blockBack and theBack, so B does nothing there.
	/// </summary>
	public void OnB()
	{
		if (GamepadManager.inst.blockBack && theBack != null)
		{
			theBack.OnClick();
		}
	}


	/// <summary>
	/// Resets the wizard to its first page and stops online polling; this page has no back target.
	/// </summary>
	public void OnWizard_Step01()
	{
		wizardPanel.SetActive(true);
		isLookingOnlineForGames = false;

		step01.SetActive(true);
		step02_Join.SetActive(false);
		step02_Share.SetActive(false);
		step03_ShareLocal.SetActive(false);

		lanIPpanel.SetActive(false);
		clientPanel.SetActive(false);
		container.SetCurrentControl(step01_FirstKey);

		GamepadManager.inst.blockBack = false;

		theBack = null;
	}

	public void OnWizard_Step02_Join()
	{
		step01.SetActive(false);
		step02_Join.SetActive(true);
		step02_Share.SetActive(false);
		step03_ShareLocal.SetActive(false);
		container.SetCurrentControl(step02_Join_FirstKey);

		ShowOnline();

		GamepadManager.inst.blockBack = true;
		theBack = step02_Join_Back;
	}
	public void OnWizard_Step02_Share()
	{
		step01.SetActive(false);
		step02_Join.SetActive(false);
		step02_Share.SetActive(true);
		step03_ShareLocal.SetActive(false);
		lanIPpanel.SetActive(false);
		container.SetCurrentControl(step02_Share_FirstKey);

		GamepadManager.inst.blockBack = true;
		theBack = step02_Share_Back;
		UpdateText();
	}

	/// <summary>
	/// Here the LAN panel widget is anchored at -96 top (ShowLAN uses -300), and the connect button
	/// links down to the host button instead of to the room row.
	/// </summary>
	public void OnWizard_Step03_Share_LAN()
	{
		step01.SetActive(false);
		step02_Join.SetActive(false);
		step02_Share.SetActive(false);
		step03_ShareLocal.SetActive(true);

		lanIPwidget.topAnchor.absolute = -96;
		lanIPwidget.bottomAnchor.absolute = -196;
		lanIPpanel.SetActive(true);
		localConnectButton.selectOnDown = localHostButton;
		localConnectButton.selectOnUp = null;

		container.SetCurrentControl(step03_ShareLocal_FirstKey);

		GamepadManager.inst.blockBack = true;
		theBack = step03_ShareLocal_Back;
	}

	/// <summary>
	/// Records mode 0 and enables polling. listFilter index 0 is friends, 1 is online and 2 is LAN,
	/// and find_Back_Key navigates down into the matching filter key.
	/// </summary>
	public void ShowFriends()
	{
		UserManager.master.s.lastOnlineMode = 0;
		isLookingOnlineForGames = true;

		localPanel.SetActive(false);
		friendPanel.SetActive(true);
		onlinePanel.SetActive(false);

		lanIPpanel.SetActive(false);

		listFilter[0].SetActive(true);
		listFilter[1].SetActive(false);
		listFilter[2].SetActive(false);

		find_Back_Key.selectOnDown = listFilterKeys[0];
		Populate_Friends();

	}

	/// <summary>
	/// Like ShowFriends, but it shows the online list and filter index 1.
	/// </summary>
	public void ShowOnline()
	{
		UserManager.master.s.lastOnlineMode = 0;
		isLookingOnlineForGames = true;

		localPanel.SetActive(false);
		friendPanel.SetActive(false);
		onlinePanel.SetActive(true);

		lanIPpanel.SetActive(false);

		listFilter[0].SetActive(false);
		listFilter[1].SetActive(true);
		listFilter[2].SetActive(false);


		find_Back_Key.selectOnDown = listFilterKeys[1];

		Populate_Online();
	}

	/// <summary>
	/// Switches to LAN mode (mode 1), stops SQL polling, shows the LAN IP panel and asks NM to
	/// process the Photon rooms.
	/// </summary>
	public void ShowLAN()
	{
		UserManager.master.s.lastOnlineMode = 1;
		isLookingOnlineForGames = false;

		localPanel.SetActive(true);
		friendPanel.SetActive(false);
		onlinePanel.SetActive(false);

		lanIPwidget.topAnchor.absolute = -300;
		lanIPwidget.bottomAnchor.absolute = -196;
		lanIPpanel.SetActive(true);
		lanIPpanel.SetActive(true);

        listFilter[0].SetActive(false);
		listFilter[1].SetActive(false);
		listFilter[2].SetActive(true);
		localConnectButton.selectOnUp = listFilterKeys[2];
		localConnectButton.selectOnDown = localRoomKey;

		onlineConnectionsStatus.text = string.Format("[999999]TOTAL NUMBER OF ONLINE GAMES [ffffff]{0}", PhotonNetwork.countOfRooms);
		find_Back_Key.selectOnDown = listFilterKeys[2];

		NM.inst.ProcessRooms();
	}

	/// <summary>
	/// visibleToAll set to true lists the hosted game for everyone; the JustFriends variant sets it
	/// to false. Both close the panel afterwards.
	/// </summary>
	public void HostGameOnline()
	{
		NM.inst.visibleToAll = true;
		UserManager.master.s.lastOnlineMode = 0;
		NM.inst.HostGame();
		OnLostContainerFocus();
	}

	public void HostGameOnline_JustFriends()
	{
		NM.inst.visibleToAll = false;
		UserManager.master.s.lastOnlineMode = 0;
		NM.inst.HostGame();
		OnLostContainerFocus();
	}
	public void SwitchServerLocal()
	{
		StartCoroutine(SwitchServerLocalNow());
    }

    /// <summary>
    /// Reconnects Photon to the LAN address. NM callbacks are blocked while the connection is torn
    /// down and rebuilt, the character's position is cached for spawning online, and the coroutine
    /// then waits frame by frame for Disconnected. With a valid IP it saves the address to lastLAN,
    /// connects, and waits up to 5 s for Authenticated. Failure falls back to offline mode; success
    /// marks Photon ready and shows the ping.
    /// </summary>
    IEnumerator SwitchServerLocalNow()
    {
        NM.inst.blockCallbacks = true;

        uTools.Log ("Switching Local", Color.white);
        GM.inst.cachedPlayerSpawnPosOnline = GM.theCharacter.controller.transform.position;
		if (PhotonNetwork.connectionState != ConnectionState.Disconnected || PhotonNetwork.connectionState != ConnectionState.Disconnecting)
        {
            PhotonNetwork.Disconnect();
        }

        while (PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            yield return null;
        }

        // With an invalid IP no connection is attempted, so the check below reports a failure.
        if (ipAddress.isValid)
        {
			// SAVE this out for the UI when it opens later
			UserManager.master.s.lastLAN = ipAddress.uiInput.value;


			NM.inst.ConnectToPhoton();


			connectionTimer = 5.0f;
			while (PhotonNetwork.connectionStateDetailed != PeerState.Authenticated && connectionTimer > 0)
			{
				yield return null;
				connectionTimer -= Time.deltaTime;
			}

        }

        NM.inst.blockCallbacks = false;

        if (PhotonNetwork.connectionStateDetailed != PeerState.Authenticated)
        {
            PhotonNetwork.offlineMode = true;
			
			GM.inst.ShowNetworkMessage("FAILED TO CONNECT!", 3);
			localConnectionStatus.text = string.Format("[999999]FAILED TO CONNECT TO [ffffff]{0}", UserManager.master.s.lastLAN);
        }
        else
        {
            NM.inst.photonReady = true;
            GM.inst.ShowNetworkMessage("CONNECTED!", 1);
			localConnectionStatus.text = string.Format("[999999]CURRENT SERVER [FFFFFF]{0} [999999]PING [FFFFFF]{1}ms", UserManager.master.s.lastLAN, PhotonNetwork.GetPing());
		}
		
	}


	/// <summary>
	/// Shows the level range that the filter offsets imply around the character's level. An offset
	/// of 0 means no limit on that side and keeps the default bound of 1 or 60. Example: level 20
	/// with minLevelOffset 5 and maxLevelOffset 3 shows "15 - 23"; with both offsets at 0 it shows
	/// "1 - 60". Both bounds are clamped to 1..60.
	/// </summary>
	private void UpdateText()
	{
		level.text = GM.theCharacter.level.ToString();

		int maxRange = 1;
		int minRange = 60;
		if (UserManager.master.s.minLevelOffset == 0)
		{
			filterMin.text = "-";
		}
		else
		{
			filterMin.text = UserManager.master.s.minLevelOffset.ToString();
			maxRange = Mathf.Clamp(GM.theCharacter.level - UserManager.master.s.minLevelOffset, 1, 60);
		}


		if (UserManager.master.s.maxLevelOffset == 0)
		{
			filterMax.text = "-";
		}
		else
		{
			filterMax.text = UserManager.master.s.maxLevelOffset.ToString();
			minRange = Mathf.Clamp(GM.theCharacter.level + UserManager.master.s.maxLevelOffset, 1, 60);
		}

		filterRange.text = string.Format("{0} - {1}", maxRange, minRange);
		
	}

	/// <summary>
	/// The four offset buttons cycle their value through 0..10: stepping left from 0 wraps to 10,
	/// and stepping right from 10 wraps to 0.
	/// </summary>
	public void OnMinLeft()
	{
		UserManager.master.s.minLevelOffset -= 1;


		if (UserManager.master.s.minLevelOffset == -1)
		{
			UserManager.master.s.minLevelOffset = 10;
		}
		UpdateText();
	}

	public void OnMinRight()
	{
		UserManager.master.s.minLevelOffset += 1;
		if (UserManager.master.s.minLevelOffset == 11)
		{
			UserManager.master.s.minLevelOffset = 0;
		}
		UpdateText();
	}


	public void OnMaxLeft()
	{
		UserManager.master.s.maxLevelOffset -= 1;
		if (UserManager.master.s.maxLevelOffset == -1)
		{
			UserManager.master.s.maxLevelOffset = 10;
		}
		UpdateText();
	}

	public void OnMaxRight()
	{
		UserManager.master.s.maxLevelOffset += 1;
		if (UserManager.master.s.maxLevelOffset == 11)
		{
			UserManager.master.s.maxLevelOffset = 0;
		}
		UpdateText();
	}
}
