using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Jobs 14, 15 and 36's dungeon: the dragon fight from the hub's dragon teleporter, a campaign played in order,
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

	// The adventure scene after a load: continue pressed on the loading screen, frames run until the hero stands in the level.
	static void PlayLoaded()
	{
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Adventure" && LevelManager.inst != null, 300));
		Assert.True(Host.RunUntil(() => GM.inst.state == GameState.Game && GM.inst.waitForInput, 600));
		Input.SetKey(KeyCode.Space, true);
		Engine.RunFrame();
		Input.SetKey(KeyCode.Space, false);
		Assert.True(Host.RunUntil(() => GM.theCharacter.controller != null, 100));
	}

	// Job 15: a campaign from the map plays its first adventure; Next on the game-over panel moves
	// the saved progress on and plays the second.
	[Fact]
	public void Campaign_plays_its_adventures_in_order_and_saves_progress()
	{
		Play.Menu();
		Adventure first = Play.Save(Play.Level(3), "c1c1c1c1c1c1c1c1-c1c1c1c1c1c1c1c1", "FIRST HALL");
		Adventure second = Play.Save(Play.Level(4), "c2c2c2c2c2c2c2c2-c2c2c2c2c2c2c2c2", "SECOND HALL");
		AdventureManager.inst.adventuresCampaign.AddRange(new[] { first, second });
		Campaign c = new Campaign { id = "camp1", name = "TWO HALLS", creator = "someone", adventures = new List<string> { first.id, second.id } };
		CampaignManager.inst.onlineCampaigns.Add(c);
		UICampaignLoader loader = Engine.Place<UICampaignLoader>("CampaignLoader");
		loader.transform.parent = GM.inst.transform;

		loader.PopulateAndPlay(c);
		PlayLoaded();
		Assert.Equal(first.id, AdventureManager.inst.currentAdventure.id);

		LevelManager.inst.GameOver(true);
		Assert.True(Host.RunUntil(() => UIGameOverPanel.inst.isReady, 600));
		Engine.RunFrames(5);
		LevelManager played = LevelManager.inst;
		UIGameOverPanel.inst.OnClickedNextAdventure();
		Assert.True(Host.RunUntil(() => LevelManager.inst != played, 300));
		PlayLoaded();
		Assert.Equal(second.id, AdventureManager.inst.currentAdventure.id);
		string saved = null;
		FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, "PC", "adventureIndex", t => saved = t);
		CampaignProgress p = new Pathfinding.Serialization.JsonFx.JsonReader(saved).Deserialize<List<CampaignProgress>>().Find(x => x.id == c.id);
		Assert.Equal(1, p.adventureIndex);
		Assert.Equal(1, p.adventureBest);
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

	// A campaign's saved progress comes back on the next start: the loader opens the adventures up to the
	// best one reached, locks those past it, and Play resumes at the saved one.
	[Fact]
	public void Campaign_progress_comes_back_on_the_next_start_and_locks_what_lies_ahead()
	{
		UiTests.BootToMenu();
		string data = Engine.dataFolder;
		List<string> ids = new List<string> { "k1", "k2", "k3" };
		CampaignManager.inst.onlineCampaigns.Add(new Campaign { id = "camp2", name = "THREE HALLS", creator = "someone", adventures = ids });
		CampaignManager.inst.progress.Add(new CampaignProgress { id = "camp2", adventureIndex = 1, adventureBest = 1 });
		CampaignManager.inst.SaveCampaigns_Online();
		CampaignManager.inst.SaveCampaigns_Progress();

		Host.NewWorld();
		Program.Boot(data);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu" && CampaignManager.ready, 600));
		Campaign c = Assert.Single(CampaignManager.inst.onlineCampaigns);
		foreach (string id in ids) AdventureManager.inst.adventuresCampaign.Add(new Adventure { id = id, name = id });
		UICampaignLoader loader = Engine.Place<UICampaignLoader>("CampaignLoader");
		loader.adventureRows = new GameObject[3];
		loader.adventureNames = new UILabel[3];
		loader.adventureKeys = new UIControllerKeys[3];
		for (int i = 0; i < 3; i++)
		{
			loader.adventureRows[i] = new GameObject("Row" + i);
			loader.adventureNames[i] = loader.adventureRows[i].AddComponent<UILabel>();
			loader.adventureKeys[i] = loader.adventureRows[i].AddComponent<UIControllerKeys>();
		}
		loader.Populate(c, false);
		Assert.Equal(new[] { false, false, true }, Array.ConvertAll(loader.adventureKeys, k => k.disabled));
		loader.OnClickedPlay();
		Assert.Equal("k2", GM.inst.adventureToLoad);
		Assert.True(GM.inst.adventureIsCampaign);
	}
}
