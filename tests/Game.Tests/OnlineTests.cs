using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs that talk to the game's servers: the gallery (8), online play (20), moderation (34) and the
// catalogue sync at start (35). The servers are not rebuilt: each request ends as on a machine without
// internet, and what is shown is the job's own failure path and its local work (local lists, files).
public class OnlineTests
{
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

	static UIControllerKeys Keys() { return Panel<UIControllerKeys>(k => { }); }

	// Job 8: the gallery opens on the local adventures, an entry shows its name and creator, and picking it
	// puts it on the world map marker and in the player's saved map list.
	[Fact]
	public void Gallery_lists_local_adventures_and_a_picked_one_lands_on_the_world_map()
	{
		BootToMenu();
		Hero(GM.theCharacter, Vector3.zero);
		AdventureManager.inst.adventuresShipping = new List<Adventure> { Stored("lost-keep", "LOST KEEP") };
		MapMarker marker = Marker();
		UIGalleryAdventure gallery = Gallery();

		gallery.Toggle(true, marker);
		UIGalleryAdventureItem item = gallery.stubs[0];
		Assert.Equal("LOST KEEP", item.aName.text);
		Assert.Contains("ANNA", item.aCreator.text);
		Assert.Contains("SHOWING [ffffff]1 ", gallery.searchResultInfo.text);

		item.OnClick();
		Engine.RunFrames(60);
		Assert.Equal("lost-keep", marker.entry.a);
		Assert.Empty(AdventureManager.inst.adventuresShipping);
		AdventureManager.inst.adventuresMap.Clear();
		AdventureManager.inst.Load_MapAdventures();
		Assert.Equal("LOST KEEP", Assert.Single(AdventureManager.inst.adventuresMap).name);
	}

	// Searching and downloading online meet the unreachable server: each reports it and frees the panel.
	[Fact]
	public void Gallery_search_and_download_report_the_unreachable_server_and_free_the_panel()
	{
		BootToMenu();
		Hero(GM.theCharacter, Vector3.zero);
		UIGalleryAdventure gallery = Gallery();
		gallery.Toggle(true, Marker());

		gallery.searchTerm.uiInput.value = "DRAGON";
		gallery.searchTerm.OnInputChanged();
		gallery.OnClicked_SearchGo();
		Engine.RunFrames(5);
		Assert.Equal("[ff9999]ERROR [ffffff]FAILED TO DONWLOAD ADVENTURES", gallery.searchResultInfo.text);

		gallery.OnClicked_New();
		Engine.RunFrames(5);
		Assert.Equal("NEW", gallery.currentSearchType);
		gallery.GrabOnlineAdventure("far-away");
		Engine.RunFrames(5);
		Assert.Equal("FAILED TO DOWNLOAD ADVENTURE, SORRY!", gallery.mainResultInfo.text);
		Assert.DoesNotContain(AdventureManager.inst.adventuresMap, a => a.id == "far-away");
	}

	// Job 20: the online sign's server list; sharing on the local network: a three-part address is refused, 127.0.0.1
	// is saved but not tried (the boot's ping met the Photon stand-in's refusal), hosting times out; all stays offline.
	[Fact]
	public void Online_sign_shares_on_a_typed_local_server_and_stays_offline()
	{
		Host.Run("20-online.txt");
		Assert.Equal("127.0.0.1", UserManager.master.s.lastLAN);
		Assert.Equal("[999999]FAILED TO CONNECT TO [ffffff]127.0.0.1", UIOnlineServerListV3.inst.localConnectionStatus.text);
		Assert.True(PhotonNetwork.offlineMode);
		Assert.Null(PhotonNetwork.room);
		Assert.Equal(OnlineSetup.Setup, NM.inst.isSetup);
	}

	// Job 34: the failed begin call never flags the user, so the editor keeps its moderator button hidden.
	[Fact]
	public void Unflagged_user_finds_no_moderator_tools_in_the_editor()
	{
		Host.Run("34-moderation.txt");
		Assert.Equal("_Adventure", Application.loadedLevelName);
		Assert.False(GM.isCommunity);
		Assert.False(LevelManager.inst.ackModeratorButton.activeSelf);
	}

	// Job 35: a second start over job 3's data folder with the bundled level in StreamingAssets: the saved shipping list
	// and hero load, the level and its icon are copied (not the stray .meta), and the failed begin queues nothing.
	[Fact]
	public void Second_start_loads_the_saved_lists_and_copies_the_bundled_level()
	{
		string data = Host.Run("03-characters.txt"), dir = System.AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "start", "jobs"))) dir = Path.GetDirectoryName(dir);
		foreach (string f in Directory.GetFiles(Path.Combine(dir, "start", "jobs", "35-StreamingAssets")))
			File.Copy(f, Path.Combine(Application.streamingAssetsPath, Path.GetFileName(f)));

		Host.Run("35-catalogue.txt", data);
		Assert.True(AdventureManager.inst.foundShippingAdventures);
		Assert.Equal("HARBOUR", Assert.Single(AdventureManager.inst.adventuresShipping).name);
		Assert.Equal("BRAVE BO", Assert.Single(UserManager.master.characters).name);
		Assert.True(File.Exists(Path.Combine(data, "harbour.bytes")) && File.Exists(Path.Combine(data, "m_harbour.png")));
		Assert.False(File.Exists(Path.Combine(data, "harbour.bytes.meta")));
		Assert.Empty(AdventureManager.inst.adventureListToGrab);
	}
}
