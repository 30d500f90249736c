using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The adventure editor's jobs (21-33, 36), each run from the start by its job file (start/jobs) as a creator uses the
// editor: the create sign, the editor's keys and buttons, the mouse over the level; asserted on what the start prints
// and on the data folder.
public class EditorTests
{
	// Job 21: the create sign opens the editor on the dashboard with a new empty adventure; Quit asks,
	// NO stays, YES goes home.
	[Fact]
	public void The_editor_opens_on_the_dashboard_and_quits_to_the_menu()
	{
		string seen = Host.Printed(() => Host.Run("21-editor.txt"));
		Assert.Contains("screen currentRank: [999999]YOU ARE CURRENTLY UN-RANKED", seen);
		Assert.Contains("0 TOTAL TILES", seen);
		Assert.Contains("screen message: ARE YOU SURE YOU WANT TO QUIT THE ACK?", seen);
		Assert.Equal(2, seen.Split("scene _Menu").Length - 1);
		Assert.Equal("_Menu", Application.loadedLevelName);
	}

	// Job 22: ground, water and lava sculpted with the mouse, a drag fill, a raise, paint from the palette and
	// the eyedropper, copy and paste (refused over tiles), and a drag past the paint's 1350 tiles refused.
	[Fact]
	public void Terrain_is_sculpted_painted_copied_and_capped()
	{
		string seen = Host.Printed(() => Host.Run("22-terrain.txt"));
		Assert.Contains("9 TOTAL TILES", seen);
		Assert.Contains("CURRENT PAINT | TILES [aaaaaa]6 [6699FF]OF", seen);
		Assert.Contains("CURRENT PAINT | TILES [aaaaaa]7 [6699FF]OF", seen);
		Assert.Contains("screen errorLabel: CANNOT PASTE TILES - PASTE AREA IS INTERSECTING OTHER TILES", seen);
		Assert.Contains("15 TOTAL TILES", seen);
		Assert.Contains("screen errorLabel: COULD NOT ADD ALL TILES - MAX TILE COUNT FOR THIS PAINT REACHED!", seen);
		List<Tile> tiles = MeshBuilder.inst._tiles;
		Assert.Equal(1f, tiles.Find(t => t._centerBottom == Vector3.zero)._centerTop.y);
		Assert.Equal(TileType.Water, tiles.Find(t => t._centerBottom == new Vector3(2f, 0f, 0f))._Type);
		Assert.Equal(TileType.Lava, tiles.Find(t => t._centerBottom == new Vector3(4f, 0f, 0f))._Type);
	}

	// Job 23: the props of each kind from the palettes; two instant teleporters linked in the prop panel (the slow one
	// refused).
	[Fact]
	public void Props_of_each_kind_are_placed_and_two_teleporters_linked()
	{
		string seen = Host.Printed(() => Host.Run("23-props.txt"));
		Assert.Contains("screen errorLabel: YOUR TELEPORTER CANNOT CONNECT TO THIS TELEPORTER", seen);
		Assert.Contains("screen teleporterConnectionLabel: TELEPORTER", seen);
		Assert.Contains("[ffffff]1 [aaaaaa]ENEMY SPAWNERS | [ffffff]1 [aaaaaa]TRAPS", seen);
		List<string> names = PropManager.inst._props.ConvertAll(p => p.name);
		names.Sort();
		Assert.Equal("BridgeWood ChestGold Crate DoorRed EnemySpawner Fire Runes SpikeTrap StepsStone TeleporterInstant TeleporterInstant TeleporterSlow", string.Join(" ", names));
		Teleporter a = PropManager.inst._props.Find(p => p.name == "TeleporterInstant").attachedTeleporter;
		Assert.Same(a, a.connection.connection);
	}

	// Job 24: an enemy from the palette (refused on water) set up in its panel; the third ogre passes the building points.
	[Fact]
	public void An_enemy_is_placed_and_set_up_and_the_points_limit_refuses_more()
	{
		string seen = Host.Printed(() => Host.Run("24-enemies.txt"));
		Assert.Contains("screen behaviourLabel: PATROL", seen);
		Assert.Contains("screen pathPointsLabel: [999999]PATROL POINTS [FFFFFF]2", seen);
		Assert.Contains("screen diffLevelLabel: HARDER", seen);
		Assert.Contains("screen keyLabel: RED KEY", seen);
		Assert.Contains("screen mutateTypeLabel: PRIORITY", seen);
		Assert.Contains("screen errorLabel: INSUFFICIENT BUILDING POINTS", seen);
		Assert.Equal("Card_Rat@(0.0, 0.5, 0.0) Ogre@(1.0, 0.5, 2.0) Ogre@(2.0, 0.5, 2.0)", string.Join(" ", EnemyManager.inst.enemyMarkers.ConvertAll(m => m.name + "@" + m.transform.position)));
		EnemyBehaviourData rat = EnemyManager.inst.enemyMarkers[0].enemyData;
		Assert.True(rat.mutate);
	}

	// Job 25: the player spawn, the exit, a checkpoint, a sign post with its text (a one-letter text refused) and
	// an NPC placed from the marker modes; the save finds the spawn and the exit.
	[Fact]
	public void Markers_are_placed_and_the_sign_takes_its_text()
	{
		string seen = Host.Printed(() => Host.Run("25-markers.txt"));
		Assert.Contains("screen message: YOU HAVE ENTERED TOO FEW CHARACTERS!", seen);
		Assert.Contains("screen displayText: MIND THE GAP", seen);
		Assert.Contains("[ffffff]1 [aaaaaa]CHECKPOINTS", seen);
		Assert.Contains("screen PlayerExit at (3.0, 0.5, 1.0)", seen);
		Assert.Contains("screen NPC_Male_01 at (3.0, 0.5, 0.0)", seen);
		string save = seen.Substring(seen.IndexOf("SAVING: MARKED CAVE"));
		Assert.Contains("MARKED CAVE", save.Split("SAVED: ")[1]);
		Assert.DoesNotContain("NO PLAYER", save.Split("SAVED: ")[0]);
		Assert.Equal(new Vector3(0f, 0.5f, 0f), MarkerPlayerSpawn.currentMarker.transform.position);
	}

	// Job 26: a trigger wired to a gate's OPEN and to a logic block that fires a notification, a camera shake, an
	// audio clip and the rain (a wire to itself refused), a switch and a named blocker; in test play the hero steps on
	// the trigger: the gate opens and the notification shows.
	[Fact]
	public void Logic_is_wired_in_the_event_picker_and_fires_in_test_play()
	{
		string seen = Host.Printed(() => Host.Run("26-logic.txt"));
		Assert.Contains("screen errorLabel: CANNOT CONNECT TO SELF!", seen);
		foreach (string action in new[] { "FIRE NOTIFIFCATION", "SHAKE CAMERA", "PLAY CLIP", "SET VFX", "OPEN", "TRIGGER" })
			Assert.Contains("event name " + action, seen);
		Assert.Contains("screen startStateLabel: [999999]STARTS [ffffff]OPEN", seen);
		Assert.Contains("screen nameLabel: NORTH GATE", seen);
		Assert.Contains("screen message: THE GATE IS OPEN", seen.Substring(seen.IndexOf("spawning player")));
		Assert.True(PropManager.inst._props.Find(p => p.name == "Gate01")._gate.open);
		Assert.Equal((int)EnvEffectType.Rain, AdventureManager.inst.currentAdventure.cachedEffectType[0]);
		Assert.Single(LogicSwitch.logicSwitches);
	}

	// Job 27: the environment controls set the adventure's time of day, day cycle (0 reads as a fixed time),
	// weather and music.
	[Fact]
	public void The_environment_panel_sets_the_adventures_settings()
	{
		string seen = Host.Printed(() => Host.Run("27-environment.txt"));
		Assert.Contains("screen timeMoveLabel: FIXED TIME", seen);
		Assert.Contains("screen timeOfDayLabel: 18", seen);
		Assert.Contains("screen timeMoveLabel: 1 HR / 60.0sec", seen);
		Assert.Contains("screen musicTheme: THEME 2", seen);
		Adventure a = AdventureManager.inst.currentAdventure;
		Assert.Equal((18f, 0.5f, (int)EnvEffectType.Rain, 0.5f, 1), (a.timeOfDayCached, a.timeCyclesFloatCached, a.envEffect, a.envEffectAmount, a.musicid));
	}

	// Job 28: test play from the editor menu spawns the hero at the spawn (an exit on the spawn's tile refused first);
	// the exit ends the test and the editor comes back, the hero gone.
	[Fact]
	public void Test_play_runs_from_the_spawn_to_the_exit_and_returns_to_editing()
	{
		string seen = Host.Printed(() => Host.Run("28-testplay.txt"));
		Assert.Contains("screen errorLabel: CANNOT PLACE ITEM HERE", seen);
		Assert.Contains("screen Player_1 at (1.0, 1.0, 0.0)", seen);
		string after = seen.Substring(seen.IndexOf("Publish test completed"));
		Assert.Contains("Warning: EDIT", after);
		Assert.DoesNotContain("Player_1", after);
		Assert.Equal(GameState.Editor, GM.inst.state);
	}

	// Job 29: the save flags the missing spawn and exit and writes the adventure; Clear, Load Previous and a
	// quick-save (Ctrl+S) follow.
	[Fact]
	public void An_adventure_is_saved_cleared_loaded_and_quick_saved()
	{
		string seen = Host.Printed(() => Host.Run("29-save.txt"));
		Assert.Contains("NO PLAYER SPAWN MARKER FOUND[ff4444]ERROR [ffffff]NO PLAYER EXIT MARKER FOUND", seen);
		Assert.Contains("screen adventureLabel:  (CLEARED)", seen);
		Assert.Contains("screen adventureLabel: DEEP CAVE (0)", seen);
		Assert.Contains("QUICK-SAVING [FFFFFF]DEEP CAVE", seen);
		string id = seen.Split("SAVED: ")[1].Split(' ')[0];
		Assert.Equal(3, seen.Split("SAVED: " + id + " DEEP CAVE").Length);
		Assert.True(File.Exists(Path.Combine(Engine.dataFolder, id + ".bytes")));
	}

	// Job 30: SPACE in the screenshot mode writes the saved adventure's thumbnail, a 500x500 PNG.
	[Fact]
	public void The_thumbnail_is_written_as_a_PNG()
	{
		string seen = Host.Printed(() => Host.Run("30-thumbnail.txt"));
		string id = seen.Split("SAVED: ")[1].Split(' ')[0];
		byte[] png = File.ReadAllBytes(Path.Combine(Engine.dataFolder, "z_" + id + ".bytes"));
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[0..4]);
		Assert.Equal((500, 500), ((png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19], (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]));
	}

	// Job 31: the publish panel refuses the adventure while it has one enemy type (neither TEST nor PUBLISH offered); with an
	// ogre it offers TEST, the test play's kills and exit earn PUBLISH, and the upload's failure leaves it unpublished.
	[Fact]
	public void Publishing_refuses_an_unready_adventure_and_sends_a_ready_one()
	{
		string seen = Host.Printed(() => Host.Run("31-publish.txt"));
		string refused = seen.Split("screen publishTestButton: TEST")[0];
		Assert.Contains("screen exploitMessage: YOU NEED TO HAVE MORE THAN 1 ENEMY TYPE", refused);
		Assert.DoesNotContain("screen publishButton: PUBLISH", refused);
		Assert.Contains("Publish test completed", seen);
		Assert.Contains("screen messageLabel: PUBLISHING DEEP CAVE :: FAILED", seen);
		Assert.Equal(0, AdventureManager.inst.currentAdventure.state);
	}

	// Job 31 with DEEP CAVE put in a campaign before it is published: the campaign adventure's upload fails, so it stays
	// unpublished.
	[Fact]
	public void A_campaign_adventure_whose_upload_fails_stays_unpublished()
	{
		string seen = Host.Printed(() => Host.Run("31-campaign-publish.txt"));
		Assert.Contains("screen messageLabel: PUBLISHING DEEP CAVE :: FAILED", seen);
		Assert.NotEmpty(AdventureManager.inst.currentAdventure.campaignID);
		Assert.Equal(0, AdventureManager.inst.currentAdventure.state);
	}

	// Job 32: a campaign (a two-letter name refused) takes both saved adventures, a description and EASY, is saved to
	// the local campaigns; publishing meets the WWW stand-in and fails.
	[Fact]
	public void A_campaign_is_authored_saved_and_published()
	{
		string seen = Host.Printed(() => Host.Run("32-campaign.txt"));
		Assert.Contains("PUBLISHING TOUR :: FAILED", seen);
		Campaign c = Assert.Single(CampaignManager.inst.localCampaigns);
		Assert.Equal(("TOUR", 2, (int)AdventureDifficulty.EASY, AdventureState.UNPUBLISHED), (c.name, c.adventures.Count, c.diff, c.state));
		byte[] saved = File.ReadAllBytes(Path.Combine(Engine.dataFolder, UserManager.master.identifier + "_LC"));
		Assert.Contains("TWO CAVES ONE AFTER THE OTHER", ZipHelper.UncompressString(saved));
	}

	// Job 33: a test play records the checkpoint the hero passed, saves it to the analytics file and the playthrough
	// view marks it on the level (before any test play the view has nothing to show).
	[Fact]
	public void A_playthrough_is_recorded_saved_and_shown_on_the_level()
	{
		string seen = Host.Printed(() => Host.Run("33-analytics.txt"));
		Assert.Contains("NO PLAYTHROUGH DATA LOADED", seen);
		Assert.Contains("ANALYTICS Saved 1 playthroughs", seen);
		Assert.True(File.Exists(Path.Combine(Engine.dataFolder, UserManager.master.identifier + "_Analytics.bytes")));
		Assert.True(AnalyticsManager.inst.showingLatestAnalyticsInLevel);
		AnalyticsPopup marker = Assert.Single(Object.FindObjectsOfType<AnalyticsPopup>());
		Assert.Equal((int)RPG.Key.Checkpoint, AnalyticsManager.inst.playthrough.bits[0].k);
		Assert.EndsWith("\nCheckpoint", marker.textMesh.text);
	}

	// Job 33 over a data folder whose analytics file holds two adventures' playthroughs (a list for each, as the game
	// saves them): both load back at the start and stay beside the new test play's on the next save.
	[Fact]
	public void Playthroughs_of_two_adventures_load_back_and_are_kept_on_the_next_save()
	{
		string data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "GameTests", System.Guid.NewGuid().ToString("N"))).FullName;
		File.WriteAllBytes(Path.Combine(data, "76561197960265729_Analytics.bytes"), ZipHelper.CompressString(
			"[[{\"date\":\"12/14/2026 11:32:13\",\"datenum\":1,\"pid\":0,\"aid\":\"first-cave\",\"bits\":[{\"p\":0,\"t\":354,\"k\":9,\"tid\":8}]}]," +
			"[{\"date\":\"12/14/2026 11:40:02\",\"datenum\":2,\"pid\":0,\"aid\":\"second-cave\",\"bits\":[{\"p\":0,\"t\":120,\"k\":9,\"tid\":3}]}]]"));
		string seen = Host.Printed(() => Host.Run("33-analytics.txt", data));
		Assert.Contains("ANALYTICS Loaded 2 Playthroughs", seen);
		string saved = ZipHelper.UncompressString(File.ReadAllBytes(Path.Combine(data, "76561197960265729_Analytics.bytes")));
		Assert.Contains("\"aid\":\"first-cave\"", saved);
		Assert.Contains("\"aid\":\"second-cave\"", saved);
		Assert.Contains("\"aid\":\"" + AdventureManager.inst.currentAdventure.id + "\"", saved);
	}

	// Job 36: a generated dungeon stands in the editor's level; saved (first without a name, refused) and test-played
	// from its spawn.
	[Fact]
	public void A_generated_dungeon_is_saved_and_test_played()
	{
		string seen = Host.Printed(() => Host.Run("36-dungeon.txt"));
		Adventure a = AdventureManager.inst.currentAdventure;
		Assert.True(a.isDungeon);
		Assert.Contains(string.Format("[999999]{0} TOTAL TILES", a.data.tiledata.Count), seen);
		Assert.Contains("screen message: INVALID ADVENTURE NAME!", seen);
		Assert.Contains("SAVED: " + a.id + " DEEP DUNGEON", seen);
		Vector3 spawn = MarkerPlayerSpawn.currentMarker.transform.position;
		string hero = System.Array.FindLast(seen.Split('\n'), l => l.StartsWith("screen Player_1 at "));
		Assert.StartsWith(string.Format("screen Player_1 at ({0:0.0}, ", spawn.x), hero);
		Assert.EndsWith(string.Format(", {0:0.0})", spawn.z), hero);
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
