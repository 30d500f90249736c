using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Jobs 14, 15 and 36's dungeon: the dragon fight from the hub's dragon teleporter, a campaign played in order from its map tile,
// and a procedural dungeon generated into the editor.
public class DragonCampaignDungeonTests
{
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	// Job 36 (GenerateDungeon): the developer's call builds a new dungeon adventure and loads it
	// into the editor: every generated tile stands in the level, in the editor's state.
	[Fact]
	public void Generated_dungeon_loads_into_the_editor()
	{
		LevelManager lm = (LevelManager)typeof(ComponentTests).GetMethod("Editor", Any).Invoke(null, null);
		lm.tilePrefab = (GameObject)Resources.Load("Tile", typeof(GameObject));
		AdventureManager am = AdventureManager.inst;
		am.GenerateDungeon();
		Assert.True(Host.RunUntil(() => am.currentAdventure.isDungeon && !am.isLoading, 200));
		Adventure a = am.currentAdventure;
		Assert.True(a.data.tiledata.Count > 0);
		Assert.Equal(a.data.tiledata.Count, MeshBuilder.inst._tiles.Count);
		Assert.Equal(a.data.tiledata.ConvertAll(t => t.cT), MeshBuilder.inst._tiles.ConvertAll(t => t._centerTop));
		Assert.Equal(GameState.Editor, GM.inst.state);
	}

	// Job 15 from the start (start/jobs/15-campaign.txt over a copy of start/jobs/campaign-data): NEXT after the first
	// adventure plays the second; the next start (15-campaign-again.txt) resumes there and completes the campaign.
	[Fact]
	public void Campaign_plays_its_adventures_in_order_and_the_next_start_resumes_where_it_was_left()
	{
		const string second = "e1b2c3d4e5f6a7b8-e1b2c3d4e5f6a7b8";
		string data = Host.Run("15-campaign.txt", Play.Data("campaign-data"));
		Assert.Equal(second, AdventureManager.inst.currentAdventure.id);
		Host.Run("15-campaign-again.txt", data);
		Assert.Equal(second, AdventureManager.inst.currentAdventure.id);
		Assert.True(CampaignManager.inst.currentCampaign.progress.complete);
	}

	// Job 14 from the start (start/jobs/14-dragon.txt): refused without a ticket, THE HUT earns one, the lair spends
	// it; back home the settings hold no ticket and the dragon file the dragon's wounds.
	[Fact]
	public void Dragon_fight_spends_a_ticket_and_records_the_wounds()
	{
		Host.Run("14-dragon.txt", Play.Data("play-data"));
		Assert.Equal("_Menu", Application.loadedLevelName);
		User saved = new User(UserManager.master.identifier);
		saved.LoadSettings();
		Assert.Equal(0, saved.s.dragonTickets);
		Assert.InRange(saved.dragon.health, 1u, User.DragonRecord.MAX_HEALTH - 1);
		Assert.Equal(0, saved.dragon.kills);
	}

	// The generated dungeon is one piece: from the player spawn every floor tile, the exit among them, is
	// reached through neighbours the hero can step to (walls are the only tiles taller than the floor).
	[Fact]
	public void Generated_dungeon_joins_its_spawn_to_its_exit()
	{
		Host.Boot();
		for (int seed = 1; seed <= 20; seed++)
		{
			UnityEngine.Random.InitState(seed);
			AdventureData d = new DungeonGenerator().GenerateDungeon().data;
			int spawn = d.propdata.Find(p => p.a == "PlayerSpawn").tID, exit = d.propdata.Find(p => p.a == "PlayerExit").tID;
			HashSet<int> reached = new HashSet<int> { spawn };
			Queue<int> next = new Queue<int>(reached);
			while (next.Count > 0)
				foreach (int n in d.tiledata[next.Dequeue()].nIDs)
					if (n > -1 && d.tiledata[n].h < 2f && reached.Add(n)) next.Enqueue(n);
			Assert.Contains(exit, reached);
			Assert.Equal(d.tiledata.FindAll(t => t.h < 2f).Count, reached.Count);
		}
	}
}
