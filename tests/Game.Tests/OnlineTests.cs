using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// The jobs that talk to the game's servers: the gallery (8), online play (20), moderation (34) and the
// catalogue sync at start (35). The servers are not rebuilt: each request ends as on a machine without
// internet, and what is shown is the job's own failure path and its local work (offline room, local lists).
public class OnlineTests : System.IDisposable
{
	readonly string resources = Engine.resourcesFolder;

	public void Dispose()
	{
		Engine.resourcesFolder = resources;
		GM.isCommunity = false;
	}

	static void BootToMenu()
	{
		GM.hasInternet = true;
		GM.isCommunity = false;
		Host.Boot();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu", 600));
	}

	// A player's character in the world, as NM.InstantiateCharacter's prefab holds one.
	static CharController Hero(Character c, Vector3 at)
	{
		var g = new GameObject(c.name);
		g.SetActive(false);
		g.AddComponent<Rigidbody>();
		g.AddComponent<CapsuleCollider>();
		CharController cc = g.AddComponent<CharController>();
		cc._renderer = g.AddComponent<Renderer>();
		cc._pview = g.AddComponent<PhotonView>();
		Engine.FillSerializedFields(cc);
		g.SetActive(true);
		cc.enabled = false;
		cc.rpgCharacter = c;
		c.controller = cc;
		cc.transform.position = at;
		return cc;
	}

	// An adventure the player has: its entry and its compressed level data in the data folder.
	static Adventure Stored(string id, string name)
	{
		var a = new Adventure { id = id, name = name, creator = "ANNA", creatorid = "someone", themeid = 1 };
		string level = ((TextAsset)Resources.Load("AdventureData/DefaultLevelData", typeof(TextAsset))).text;
		AdventureManager.inst.adventureTools.SaveAdventureData_MapBytes(ZipHelper.CompressString(level), id);
		return a;
	}

	static T Panel<T>(System.Action<T> set) where T : Component
	{
		var g = new GameObject(typeof(T).Name);
		g.SetActive(false);
		T c = g.AddComponent<T>();
		set(c);
		Engine.FillSerializedFields(c);
		g.SetActive(true);
		return c;
	}

	// The gallery panel as its prefab holds it: three pooled entries, the two gallery switch marks, the page
	// blockers, a colour per difficulty, the search boxes, and the LOCAL filter key wired to its handler.
	static UIGalleryAdventure Gallery()
	{
		return Panel<UIGalleryAdventure>(p =>
		{
			p.stubs = Enumerable.Range(0, 3).Select(i => Panel<UIGalleryAdventureItem>(s => { s.key = Keys(); s.stats = new[] { new GameObject().AddComponent<UILabel>(), new GameObject().AddComponent<UILabel>(), new GameObject().AddComponent<UILabel>() }; })).ToList();
			p.switchCheckMarks = new[] { new GameObject("adventures"), new GameObject("campaigns") };
			p.paginationButtonBlockers = new[] { new GameObject("prev"), new GameObject("next") };
			p.diffColours = new[] { Color.green, Color.yellow, Color.red, Color.magenta };
			p.container = Panel<UIContainer>(c => { });
			p.searchTerm = Panel<UIInputData>(i => i.uiType = InputValueType.SearchTerm);
			p.searchTermMap = Panel<UIInputData>(i => i.uiType = InputValueType.SearchTerm);
			p.localButton = Keys();
			p.localButton.onClick.Add(new EventDelegate(p.OnClicked_Local));
		});
	}

	static MapMarker Marker() { return Panel<MapMarker>(m => { m.entry = new MapEntry(); m.mapCube = new GameObject("cube", typeof(Renderer)); }); }

	static T Child<T>(Component parent) where T : Component
	{
		var g = new GameObject(typeof(T).Name);
		g.transform.parent = parent.transform;
		return g.AddComponent<T>();
	}

	static UIControllerKeys Keys() { return Panel<UIControllerKeys>(k => { }); }

	// The gallery server's reply: a JSON list of entries is shown (a full page of 36 would allow the next
	// page); a plain "NO RESULTS FOUND" says so.
	[Fact]
	public void Gallery_reply_shows_the_listed_adventures_or_says_none_were_found()
	{
		BootToMenu();
		Hero(GM.theCharacter, Vector3.zero);
		UIGalleryAdventure gallery = Gallery();
		gallery.Toggle(true, Marker());
		gallery.currentSearchType = "POPULAR";

		gallery.GetAdventures_Complete("[{\"id\":\"a1\",\"name\":\"FIRST\",\"creator\":\"ANNA\",\"diff\":2,\"likes\":7},{\"id\":\"a2\",\"name\":\"SECOND\",\"creator\":\"BO\"}]", true);
		Assert.Equal(new[] { "FIRST", "SECOND" }, gallery.stubs.Take(2).Select(i => i.aName.text));
		Assert.Equal("7", gallery.stubs[0].stats[0].text);
		Assert.Equal("HARD", gallery.stubs[0].aDiff.text);
		Assert.False(gallery.stubs[2].gameObject.activeSelf);
		Assert.Equal("[999999]SHOWING RESULTS [ffffff]0 [999999]TO [FFFFFF]2", gallery.currentPageInfo.text);

		gallery.currentSearchType = "EASY";
		gallery.GetAdventures_Complete("NO RESULTS FOUND", true);
		Assert.Equal("NO ADVENTURES FOUND", gallery.searchResultInfo.text);
	}

	// Job 20 in an offline room: chat, teleport to a player, the host's level shared to the room (the
	// room's properties carry it and every member loads it), then the host sends all back to the menu.
	[Fact]
	public void Offline_room_shares_a_level_chats_teleports_and_sends_all_home()
	{
		BootToMenu();
		UIOnlineChatInfo chat = Panel<UIOnlineChatInfo>(c => { });
		// The session is shared on the local network (SwitchServerLocal's mode), which the lobby does not list.
		UserManager.master.s.lastOnlineMode = 1;
		// A room with the properties of HostGameNow's that the sharing reads; HostGameNow itself connects first,
		// which the stand-in refuses (NetworkTests).
		Assert.True(PhotonNetwork.CreateRoom("host_1", true, true, 4, new Hashtable { { "ADVENTURE", "HOME" }, { "CAMP", false }, { "DIF", UserManager.master.s.difficultySettings.SettingsToString() } }, null));

		NM.inst.SendChatMessage("hello there\n");
		Assert.Contains("HELLO THERE", chat.chatLabel.text);

		var friend = new Character { name = "Bo" };
		CharController me = Hero(GM.theCharacter, Vector3.zero), them = Hero(friend, new Vector3(12f, 0f, 3f));
		if (CameraManager.inst.targetTransform.Count == 0) CameraManager.inst.targetTransform.Add(me.transform);
		Panel<UIPauseMenu>(p => { });
		Panel<UITeleportPlayerManager>(m => m.teleportingCharacter = me);
		UITeleportPlayer button = Panel<UITeleportPlayer>(b => { });
		button.SetDetails(friend);
		button.OnClick();
		Assert.Equal(them.transform.position, me.transform.position);

		Adventure a = Stored("shared-1", "SHARED HALL");
		NM.inst.CallLoadAdventureToAllPlayers(a);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Adventure", 200));
		Assert.Equal("SHARED HALL", AdventureManager.inst.network_Adventure.name);
		Assert.NotNull(AdventureManager.inst.network_Adventure.data);

		NM.inst.SendAllToMenu();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu", 400));
		Assert.Equal("HOME", PhotonNetwork.room.customProperties["ADVENTURE"]);
		Assert.Equal(UserManager.master.s.currentHomeLevel, AdventureManager.inst.network_MenuLevel);
		Assert.Null(AdventureManager.inst.network_Adventure);
	}

	// The local-network server the player types in: the boot's ping found no internet, so the connect never
	// authenticates and the wizard reports the failure after its wait, keeping the typed address.
	[Fact]
	public void Connecting_to_a_local_server_reports_the_failure_and_stays_offline()
	{
		BootToMenu();
		Hero(GM.theCharacter, Vector3.zero);
		UIOnlineServerListV3 list = UIOnlineServerListV3.inst;
		list.ipAddress = Panel<UIInputData>(i => i.uiType = InputValueType.IPAddress);
		list.ipAddress.uiInput.value = IPAddress.Loopback.ToString();
		list.ipAddress.OnInputChanged();

		list.SwitchServerLocal();
		Assert.True(Host.RunUntil(() => GM.inst.networkMessageLabel.text == "FAILED TO CONNECT!", 600));
		Assert.Equal("[999999]FAILED TO CONNECT TO [ffffff]" + IPAddress.Loopback, list.localConnectionStatus.text);
		Assert.Equal(IPAddress.Loopback.ToString(), UserManager.master.s.lastLAN);
		Assert.True(PhotonNetwork.offlineMode);
	}

	// Job 34: the begin call fails, so the server never flags the user: the editor's moderator button stays
	// hidden, and the triage lists report that nothing could be retrieved.
	[Fact]
	public void Unflagged_user_gets_no_moderator_tools_and_triage_lists_report_no_connection()
	{
		BootToMenu();
		Engine.RunFrames(30);
		Assert.False(GM.isCommunity);
		Assert.False(EditorLevelManager().ackModeratorButton.activeSelf);

		UIPanelLoadLevelModerator mod = Panel<UIPanelLoadLevelModerator>(p => { });
		mod.Populate_ModVotes_Offensive();
		Engine.RunFrames(5);
		Assert.Equal("ERROR RETRIEVING RESULTS!", GM.inst.messageLabel.text);
		Assert.Equal("[999999]NO RESULTS", mod.resultsLabel.text);
	}

	// The triage server's reply fills a row per adventure (cloned from the first, whose labels are its
	// parts); a row's click fetches its adventure for the editor and, unreachable, says so on the map.
	[Fact]
	public void Triage_reply_fills_the_rows_and_a_row_click_reports_the_failed_grab()
	{
		BootToMenu();
		UIPanelLoadLevelModerator mod = Panel<UIPanelLoadLevelModerator>(p => p.buttonList.Add(Panel<UIButtonLoadLevelModerator>(b =>
		{
			b._transform = b.transform;
			b.adventureName = Child<UILabel>(b);
			b.adventureCreator = Child<UILabel>(b);
			b.reports = Child<UILabel>(b);
			b.votes = Child<UILabel>(b);
		})));

		mod.PopulateList_Complete("[{\"id\":\"x1\",\"name\":\"pit\",\"creator\":\"ANNA\",\"version\":2,\"repO\":4},{\"id\":\"x2\",\"name\":\"spire\",\"creator\":\"BO\",\"version\":3,\"vOK\":1}]", true);
		Assert.Equal(2, mod.buttonList.Count);
		Assert.Equal("SPIRE [999999]v3", mod.buttonList[1].adventureName.text);
		Assert.StartsWith("[999999]REPORTS O[ffffff]4 ", mod.buttonList[0].reports.text);
		Assert.Equal("[999999]RESULTS [ffffff]1 [999999]TO [ffffff]3 ", mod.resultsLabel.text);

		CameraManager.inst.overHeadMode = true;
		mod.buttonList[1].OnClick();
		Engine.RunFrames(3);
		Assert.Equal("FAILED TO GRAB THE ADVENTURE, SORRY!", GM.inst.messageLabel.text);
	}

	// The editor's LevelManager as the _Adventure scene holds it, with the parts its Awake reaches for.
	static LevelManager EditorLevelManager()
	{
		Engine.LoadScene("_Adventure");
		Object.DestroyImmediate(LevelManager.inst.gameObject);
		return Panel<LevelManager>(lm =>
		{
			lm.marquee = new GameObject("marquee", typeof(Renderer)).transform;
			lm.indicator = new GameObject("indicator", typeof(Rigidbody), typeof(Renderer)).transform;
			lm._groundMesh = new GameObject("ground", typeof(Renderer)).AddComponent<MeshFilter>();
			lm.ackModeratorButton = new GameObject("moderator");
		});
	}

	// The begin reply's header: field 1 the country, 6 the community (moderator) flag; section 5 the daily
	// rewards not yet played.
	[Fact]
	public void Begin_reply_sets_country_dailies_and_the_moderator_flag_that_shows_the_tools()
	{
		BootToMenu();
		UserManager.master.s.playedDailies.Add("d1");
		AdventureManager.inst.Begin_Complete("country|NZ|120|8|33|7|1|||NO RESULTS FOUND|||NO RESULTS FOUND|||NO RESULTS FOUND|||0|||d1,d2|||NO RESULTS FOUND", true);

		Assert.Equal("NZ", UserManager.master.s.playerCountryCode);
		Assert.Equal(33, GM.currentWeek);
		Assert.Equal(new[] { "d2" }, AdventureManager.inst.dailyRewardIDs);
		Assert.True(GM.isCommunity);
		Assert.True(EditorLevelManager().ackModeratorButton.activeSelf);
	}

	// Job 35: a second start finds the lists the first one saved, copies the bundled levels into the data
	// folder and adds the new bundled entry to the shipping list; the begin call fails without queuing
	// downloads (a map entry whose data file is missing would be queued by a reply).
	[Fact]
	public void Catalogue_sync_loads_saved_lists_copies_bundled_levels_and_survives_the_failed_begin()
	{
		BootToMenu();
		string data = Engine.dataFolder;
		AdventureManager.inst.adventuresMap = new List<Adventure> { new Adventure { id = "mine-1", name = "MY MAP" } };
		AdventureManager.inst.Save_InternalAdventures(AdventureType.Map);

		string bundle = Path.Combine(data, "bundle");
		foreach (string f in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(bundle, Path.GetRelativePath(resources, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		File.WriteAllText(Path.Combine(bundle, "AdventureData", "DEMO_IA.txt"), "[{\"id\":\"ship-1\",\"name\":\"HARBOUR\",\"creatorid\":\"SOLLERIO\",\"version\":1}]");
		Engine.resourcesFolder = bundle;
		File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "ship-1.bytes"), new byte[] { 1, 2, 3 });
		File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "m_ship-1.png"), new byte[] { 4, 5 });

		Host.NewWorld();
		Program.Boot(data);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu", 600));

		Assert.Equal("MY MAP", Assert.Single(AdventureManager.inst.adventuresMap).name);
		Assert.Equal("HARBOUR", Assert.Single(AdventureManager.inst.adventuresShipping).name);
		Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(GM.dataPath, "ship-1.bytes")));
		Assert.True(File.Exists(Path.Combine(GM.dataPath, "m_ship-1.png")));
		Assert.Empty(AdventureManager.inst.adventureListToGrab);
	}
}
