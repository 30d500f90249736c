using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Jobs 14 and 15: the dragon fight from the hub's dragon and a campaign played in order.
public class DragonCampaignDungeonTests
{
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	// The adventure scene after a load: its prefabs placed, continue pressed on the loading screen,
	// frames run until the hero stands in the level.
	static void PlayLoaded()
	{
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Adventure" && LevelManager.inst != null, 300));
		typeof(Play).GetMethod("LevelParts", Any).Invoke(null, null);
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

	// What a user's file holds, read back as the game reads it.
	static T Saved<T>(string key, string token)
	{
		string text = null;
		FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, key, token, t => text = t);
		return new Pathfinding.Serialization.JsonFx.JsonReader(text, UserManager.inst.readerSettings).Deserialize<T>();
	}

	// The hub's dragon used with two tickets in hand (the lair's dragon at the given health), the lair's
	// level loaded and its loading screen continued: the hero stands in the lair, the dragon's trigger
	// entered. The player prefab carries its tag; the pool's blood prefab is the host's.
	static DragonController Lair(uint health)
	{
		Play.Menu();
		UserManager.master.s.dragonTickets = 2;
		UserManager.master.dragon.health = health;
		((GameObject)Resources.Load(GM.theCharacter.prefabName, typeof(GameObject))).tag = "Player";
		CharController inHub = UiTests.Hero(InputMode.Mouse);
		inHub.rpgCharacter = GM.theCharacter;
		inHub.enabled = false;
		HubObjectsTests.Use(inHub, InteractiveObject.InteractiveObjectType.MenuDragon);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_DragonLair" && LevelManager.inst != null, 300));
		typeof(Play).GetMethod("LevelParts", Any).Invoke(null, null);
		DragonController.inst.target = null;
		Blood blood = Play.Prefab("Blood", typeof(Blood)).GetComponent<Blood>();
		Engine.FillSerializedFields(blood);
		PoolManager.inst.bloodTypes = new[] { blood };
		Assert.True(Host.RunUntil(() => GM.inst.state == GameState.Game && GM.inst.waitForInput, 600));
		Assert.Equal(49, MeshBuilder.inst._tiles.Count);
		Input.SetKey(KeyCode.Space, true);
		Engine.RunFrame();
		Input.SetKey(KeyCode.Space, false);
		Assert.True(Host.RunUntil(() => GM.theCharacter.controller != null, 100));
		DragonController.inst.OnTriggerEnter(GM.theCharacter.controller.GetComponent<Collider>());
		return DragonController.inst;
	}

	// Job 14: the hub's dragon with a ticket loads the lair's level; continuing spends the ticket, the
	// hero's hits slay the dragon and the kill is recorded; leaving the lair saves both to the user's files.
	[Fact]
	public void Dragon_fight_spends_a_ticket_and_records_the_kill()
	{
		DragonController dragon = Lair(50u);
		Assert.Equal(1, UserManager.master.s.dragonTickets);
		dragon.DamageUnit(30f, GM.theCharacter.controller);
		Assert.False(dragon.dead);
		dragon.DamageUnit(30f, GM.theCharacter.controller);
		Assert.True(dragon.dead);
		Assert.Equal(1, UserManager.master.dragon.kills);
		Assert.True(UserManager.master.Awarded("DGNSLAYER"));

		UIDragonComplete.inst.OnClickedContinue();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu", 300));
		Assert.Equal(1, Saved<Settings>("Settings.bytes", "playername").dragonTickets);
		Assert.Equal(1, Saved<User.DragonRecord>("Dragon.bytes", "health").kills);
	}

	// The dragon's wounds outlast a fight it survives: the health it is left with is saved for the next.
	[Fact]
	public void Dragon_left_alive_keeps_its_wounds()
	{
		DragonController dragon = Lair(1000u);
		dragon.DamageUnit(300f, GM.theCharacter.controller);
		UIDragonComplete.inst.OnClickedContinue();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu", 300));
		User.DragonRecord saved = Saved<User.DragonRecord>("Dragon.bytes", "health");
		Assert.Equal(700u, saved.health);
		Assert.Equal(0, saved.kills);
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
