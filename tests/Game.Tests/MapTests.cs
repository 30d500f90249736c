using System.Collections.Generic;
using System.Linq;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using Xunit;

// Jobs 7, 8 and 16 from the start: their job files run over a copy of the data folder tests/Game.Tests/MapData (three
// adventures on the world map, two of the player's own in her local stock); the log is what the user reads.
public class MapTests
{
	// The map as saved in Progress.bytes.
	static List<MapEntry> Saved()
	{
		List<MapEntry> map = null;
		FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, "Progress.bytes", "px", text => map = new JsonReader(text).Deserialize<List<MapEntry>>());
		return map;
	}

	[Fact]
	public void World_map_refuses_deleting_her_own_then_favours_swaps_deletes_filters_and_starts_a_stocked_adventure()
	{
		string data = null;
		string log = Host.Printed(() => data = Host.Run("07-map.txt", Host.Data("MapData")));
		Assert.Contains("screen message: SORRY, YOU CANNOT DELETE YOUR OWN ADVENTURES!", log);
		Assert.Contains("screen totalLabel: XP MULTIPLIER: 115%", log);
		List<MapEntry> map = Saved();
		Assert.Contains(map, e => e.a == "oldmill" && e.px == -1 && e.py == 0);
		Assert.Contains(map, e => e.a == "firsthall" && e.px == 1 && e.py == 0);
		Assert.DoesNotContain(map, e => e.a == "deepwell");
		Assert.Contains(AdventureManager.inst.adventuresDeleted, a => a.id == "deepwell");
		string started = map.Single(e => e.px == 0 && e.py == -1).a;
		Assert.Contains(started, new[] { "mykeep", "mycave" });
		Assert.Equal(started, GM.inst.adventureToLoad);
		Assert.Equal("_Adventure", Application.loadedLevelName);
		Assert.Equal(new[] { "oldmill" }, UserManager.master.s.favouriteAdventures);
		Assert.Equal(3, UserManager.master.s.advSearchOrder);
		Assert.Equal(1, UserManager.master.s.difficultySettings.diff_startingLives);
		// The map images the tiles ask for cannot be downloaded (no server): the failed reply's body is not saved as an image.
		Assert.Empty(System.IO.Directory.GetFiles(data, "m_*.png"));
	}

	[Fact]
	public void Gallery_lists_her_own_adventures_reports_the_failed_searches_and_puts_the_picked_one_on_the_map()
	{
		string log = Host.Printed(() => Host.Run("08-gallery.txt", Host.Data("MapData")));
		int failed = log.IndexOf("screen searchResultInfo: [ff9999]ERROR [ffffff]FAILED TO DONWLOAD ADVENTURES");
		Assert.True(failed > 0);
		Assert.Contains("screen searchResultInfo: [999999]SHOWING [ffffff]2 ", log.Substring(failed));
		Assert.Contains("screen loadingAdventureName: MY KEEP", log);
		Assert.Contains(Saved(), e => e.a == "mykeep" && e.px == 0 && e.py == -1);
		Assert.DoesNotContain(AdventureManager.inst.adventuresShipping, a => a.id == "mykeep");
	}

	// Job 16: the begin call fails, so no dailies are flagged for today and no new adventures are announced; the flag an
	// earlier day's reply left on DEEP WELL still shows on its tile.
	[Fact]
	public void Without_the_begin_reply_no_dailies_or_new_adventures_are_announced_and_the_rewards_list_fails()
	{
		string log = Host.Printed(() => Host.Run("16-dailies.txt", Host.Data("MapData")));
		Assert.Contains("ISSUE! Cannot resolve destination host", log);
		Assert.DoesNotContain("NEW ADVENTURES", log);
		Assert.DoesNotContain("REWARD ADVENTURES TO PLAY", log);
		Assert.Equal(0, AdventureManager.inst.HasDailyRewards());
		Assert.True(MapManager.inst._map.Single(e => e.a == "deepwell").marker.iconReward.gameObject.activeSelf);
		Assert.Contains("screen searchResultInfo: [ff9999]ERROR [ffffff]FAILED TO DONWLOAD ADVENTURES", log);
		Assert.Contains("screen searchResultInfo: [ff9999]ERROR [ffffff]FAILED TO DONWLOAD CAMPAIGNS", log);
	}
}
