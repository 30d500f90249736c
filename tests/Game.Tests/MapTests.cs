using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using Xunit;

// Job 7: the world map. Tiles are picked and managed through MenuManager's handlers as the map's
// input and context menu call them; the map lives in the user's "Progress.bytes".
public class MapTests
{
	// The home world with its map open, and an adventure the player has in stock (downloaded before).
	static CharController Map(out Adventure stocked, params Adventure[] onMap)
	{
		CharController cc = HubObjectsTests.Hub();
		// Adventures already on the map (played before), on the first adventure tiles.
		List<MapEntry> tiles = MapManager.inst._map.FindAll(e => e.t == 1);
		for (int i = 0; i < onMap.Length; i++)
		{
			tiles[i].a = onMap[i].id;
			AdventureManager.inst.adventuresMap.Add(onMap[i]);
		}
		MapManager.inst.Save();
		foreach (Type t in new[] { typeof(UIAlertBox), typeof(UIGalleryAdventure), typeof(UICampaignLoader), typeof(UIAdvancedSearch), typeof(UIDifficultySettings) })
			HubObjectsTests.Part(t);
		MapManager map = MapManager.inst;
		HubObjectsTests.Fill(map);
		map.prefabLand = Tile("Land");
		map.prefabWater = Tile("Water");
		map.prefabEmpty = Tile("Empty");
		map.gameObject.SetActive(true);
		map.Load();
		Assert.True(Host.RunUntil(() => !map.gameObject.activeSelf, 100));
		UserManager.master.s.playedTutorials = 2;
		stocked = Stock("b2c4e6a8b2c4e6a8-1357913579135791", "THE CAVE");
		AdventureManager.inst.adventuresShipping.Add(stocked);
		return cc;
	}

	// A map tile prefab: a marker with its collider and parts (its map cube drawn by a renderer).
	static Transform Tile(string name)
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		g.AddComponent<BoxCollider>();
		MapMarker m = g.AddComponent<MapMarker>();
		HubObjectsTests.Fill(m);
		m.mapCube.AddComponent<Renderer>();
		return g.transform;
	}

	// An adventure with its level file written as the game writes a downloaded one.
	static Adventure Stock(string id, string name)
	{
		AdventureData data = new AdventureData { id = id };
		data.markerData.Add(new MarkerData { t = "PlayerExit" });
		StringBuilder sb = new StringBuilder();
		new JsonWriter(sb).Write(data);
		FileIO.SaveAdventureDataDualLoaction_User(UserManager.master, id + ".bytes", ZipHelper.CompressString(sb.ToString()));
		return new Adventure { id = id, name = name, creatorid = "someone", reported = -1 };
	}

	static MapMarker Find(Func<MapMarker, bool> which)
	{
		return MapManager.inst._map.Select(e => e.marker).First(m => m != null && which(m));
	}

	// The map as saved: the entries read back from Progress.bytes.
	static List<MapEntry> Saved()
	{
		List<MapEntry> map = null;
		FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, "Progress.bytes", "px", text => map = new JsonReader(text).Deserialize<List<MapEntry>>());
		return map;
	}

	[Fact]
	public void An_empty_tile_takes_a_stocked_adventure_and_starts_it()
	{
		Adventure stocked;
		Map(out stocked);
		MapMarker tile = Find(m => m.entry.t == 1 && m.entry.a.Length == 0);
		MenuManager.inst.OnSelectedMapTile(tile);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Adventure", 300));
		Assert.Equal(stocked.id, GM.inst.adventureToLoad);
		Assert.Contains(stocked, AdventureManager.inst.adventuresMap);
		Assert.DoesNotContain(stocked, AdventureManager.inst.adventuresShipping);
		Assert.Contains(Saved(), e => e.a == stocked.id && e.px == tile.entry.px && e.py == tile.entry.py);
	}

	[Fact]
	public void Tiles_are_favoured_swapped_and_deleted()
	{
		Adventure stocked, a = Stock("a1a1a1a1a1a1a1a1-a1a1a1a1a1a1a1a1", "A"), b = Stock("b1b1b1b1b1b1b1b1-b1b1b1b1b1b1b1b1", "B");
		Map(out stocked, a, b);
		MapMarker ta = Find(m => m.entry.a == a.id), tb = Find(m => m.entry.a == b.id);
		int bx = tb.entry.px, by = tb.entry.py;

		MenuManager.inst.OnShowContextMenu(ta);
		MenuManager.inst.SetAsFavourite();
		Assert.Contains(a.id, UserManager.master.s.favouriteAdventures);
		MenuManager.inst.SetAsFavourite();
		Assert.DoesNotContain(a.id, UserManager.master.s.favouriteAdventures);

		MenuManager.inst.MoveAdventure();
		MenuManager.inst.OnSelectedMapTile(tb);
		UIAlertBox.inst.ReturnChoice(true);
		Assert.Contains(Saved(), e => e.a == a.id && e.px == bx && e.py == by);

		MenuManager.inst.OnDeleteTile(tb);
		UIAlertBox.inst.ReturnChoice(true);
		Assert.DoesNotContain(Saved(), e => e.a == b.id);
		Assert.Contains(b, AdventureManager.inst.adventuresDeleted);
		Assert.DoesNotContain(b, AdventureManager.inst.adventuresMap);
	}

	[Fact]
	public void The_players_own_and_the_stock_adventures_cannot_be_deleted()
	{
		Adventure stocked, own = Stock("c1c1c1c1c1c1c1c1-c1c1c1c1c1c1c1c1", "MINE"), house = Stock("d1d1d1d1d1d1d1d1-d1d1d1d1d1d1d1d1", "HOUSE");
		own.creatorid = UserManager.master != null ? UserManager.master.identifier : null;
		house.creatorid = "SOLLERIO";
		Map(out stocked, own, house);
		own.creatorid = UserManager.master.identifier;
		foreach (Adventure adv in new[] { own, house })
		{
			MenuManager.inst.OnDeleteTile(Find(m => m.entry.a == adv.id));
			Assert.Contains("CANNOT DELETE", UIAlertBox.inst.message.text);
			UIAlertBox.inst.ReturnChoice(true);
			Assert.Contains(Saved(), e => e.a == adv.id);
			Assert.Contains(adv, AdventureManager.inst.adventuresMap);
		}
	}

	[Fact]
	public void The_search_order_filter_picks_the_easiest_stocked_adventure()
	{
		Adventure stocked;
		Map(out stocked);
		stocked.actualDiff = 3;
		Adventure easy = Stock("e1e1e1e1e1e1e1e1-e1e1e1e1e1e1e1e1", "EASY");
		easy.actualDiff = 1;
		AdventureManager.inst.adventuresShipping.Add(easy);
		// A player past the first online grab, which turns order 0 into 5 once (AdventureTools.RetrieveOnlineAdventures).
		UserManager.master.s.firstSearchChange = false;
		// The panel's order toggles are one radio group: picking one switches the last choice off, which must not overwrite it.
		UIAdvancedSearch search = UIAdvancedSearch.inst;
		foreach (UIToggle t in search.searchOrder) { t.group = 1; t.onChange.Add(new EventDelegate(search.OnToggle_Setorder)); }
		search.Toggle(true);
		search.searchOrder[2].value = true;
		Assert.Equal(2, UserManager.master.s.advSearchOrder);
		search.searchOrder[0].value = true;
		Assert.Equal(0, UserManager.master.s.advSearchOrder);

		MenuManager.inst.OnSelectedMapTile(Find(m => m.entry.t == 1 && m.entry.a.Length == 0));
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Adventure", 300));
		Assert.Equal(easy.id, GM.inst.adventureToLoad);
	}

	// Job 16: the server's begin reply (its format; the server is not rebuilt) flags today's unplayed
	// dailies on the map and counts new adventures, which the home announces when the hero comes out.
	[Fact]
	public void Dailies_are_flagged_and_new_adventures_announced()
	{
		Adventure stocked, a = Stock("a3a3a3a3a3a3a3a3-a3a3a3a3a3a3a3a3", "A"), b = Stock("b3b3b3b3b3b3b3b3-b3b3b3b3b3b3b3b3", "B");
		Map(out stocked, a, b);
		UserManager.master.s.playedDailies.Add(b.id);
		GM.inst.platformFriends.Add("friend");
		UserManager.master.s.favouriteCreators.Add("followed");
		string reply = string.Join("|||", "country|GB|10|2|7|3|0", "NO RESULTS FOUND", "NO RESULTS FOUND", "NO RESULTS FOUND", "0",
			a.id + "," + b.id, "[{\"creatorid\":\"friend\"},{\"creatorid\":\"followed\"},{\"creatorid\":\"other\"}]");
		AdventureManager.inst.Begin_Complete(reply, true);
		Assert.True(a.rewards);
		Assert.False(b.rewards);
		Assert.Equal(1, AdventureManager.inst.HasDailyRewards());

		MenuManager.inst.ShowPosts();
		Engine.RunFrames(10);
		Assert.True(MenuManager.inst.notificationPanel.gameObject.activeSelf);
		Assert.Contains("1 [999999]NEW ADVENTURES FROM YOUR FRIENDS", MenuManager.inst.notificationFriends.text);
		Assert.Contains("1 [999999]NEW ADVENTURES FROM YOUR CREATORS", MenuManager.inst.notificationFollowers.text);
		Assert.Contains("3 [999999]NEW ADVENTURES", MenuManager.inst.notificationMain.text);
		Assert.Equal(0, AdventureManager.inst.newAdventuresAll);
	}
}
