using UnityEngine;
using Xunit;

// The saved data: a damaged level file through AdventureManager's loader, and the home and lair
// levels the game ships in Resources.
public class DataTests
{
	[Fact]
	public void DamagedLevelFileLeavesNoData()
	{
		Host.Boot();
		AdventureManager am = AdventureManager.inst;
		byte[] good = ZipHelper.CompressString(am.SerializeAdventureData(new Adventure { data = new AdventureData() }));
		byte[] cut = new byte[good.Length / 2];
		System.Array.Copy(good, cut, cut.Length);
		foreach (byte[] raw in new[] { null, new byte[] { 1, 2, 3 }, cut, ZipHelper.CompressString("{\"id\":\"x\"}") })
		{
			Adventure a = new Adventure();
			am.LoadAdventureData_Complete(a, raw);
			Assert.Null(a.data);
		}
	}

	[Fact]
	public void HomeWorldLoadsTheLevelTheTutorialsReached()
	{
		Host.Boot();
		AdventureManager am = AdventureManager.inst;
		for (int played = 0; played < 3; played++)
		{
			UserManager.master.s.playedTutorials = played;
			am.home = null;
			am.Load_HomeAdventure();
			Assert.Equal(played, UserManager.master.s.currentHomeLevel);
			Assert.Contains(am.home.data.tiledata, t => t.mp != (int)TileMenuProp.None);
			Assert.Contains(am.home.data.propdata, p => p.a == "PlayerSpawn");
		}
	}

	[Fact]
	public void LairLoadsItsCompressedArenaWithAPlayerSpawn()
	{
		Host.Boot();
		AdventureManager am = AdventureManager.inst;
		am.lair = null;
		am.Load_LairAdventure(0);
		Assert.NotNull(am.lair);
		Assert.NotEmpty(am.lair.data.tiledata);
		MarkerData spawn = Assert.Single(am.lair.data.markerData, m => m.t == "PlayerSpawn");
		Assert.InRange(spawn.tID, 0, am.lair.data.tiledata.Count - 1);
		// Levels past the last lair layout fall back to the last one there is; asked for directly, a
		// layout that is missing drops the lair.
		Assert.Equal(0, new User.DragonRecord { kills = 5 }.GetDragonArenaLevel());
		am.Load_LairAdventure(5);
		Assert.Null(am.lair);
	}
}
