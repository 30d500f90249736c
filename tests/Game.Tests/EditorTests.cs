using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The adventure editor's jobs (entering, sculpting, saving, the thumbnail, publishing, campaigns,
// analytics) through the editor's own handlers, in the adventure scene the start loads.
public class EditorTests
{
	// What the user reads while a job's lines run from the start (Host.Run): the start's output.
	internal static string Run(string job, string data = null)
	{
		TextWriter was = System.Console.Out;
		StringWriter seen = new StringWriter();
		System.Console.SetOut(seen);
		try { Host.Run(job, data); }
		finally { System.Console.SetOut(was); }
		return seen.ToString();
	}

	// Job 21: the create sign opens the editor on the dashboard with a new empty adventure; Quit asks,
	// NO stays, YES goes home.
	[Fact]
	public void The_editor_opens_on_the_dashboard_and_quits_to_the_menu()
	{
		string seen = Run("21-editor.txt");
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
		string seen = Run("22-terrain.txt");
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
		string seen = Run("23-props.txt");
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
		string seen = Run("24-enemies.txt");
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
		string seen = Run("25-markers.txt");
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

	// Job 27: the environment controls set the adventure's time of day, day cycle (0 reads as a fixed time),
	// weather and music.
	[Fact]
	public void The_environment_panel_sets_the_adventures_settings()
	{
		string seen = Run("27-environment.txt");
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
		string seen = Run("28-testplay.txt");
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
		string seen = Run("29-save.txt");
		Assert.Contains("NO PLAYER SPAWN MARKER FOUND[ff4444]ERROR [ffffff]NO PLAYER EXIT MARKER FOUND", seen);
		Assert.Contains("screen adventureLabel:  (CLEARED)", seen);
		Assert.Contains("screen adventureLabel: DEEP CAVE (0)", seen);
		Assert.Contains("QUICK-SAVING [FFFFFF]DEEP CAVE", seen);
		string id = seen.Split("SAVED: ")[1].Split(' ')[0];
		Assert.Equal(3, seen.Split("SAVED: " + id + " DEEP CAVE").Length);
		Assert.True(File.Exists(Path.Combine(Engine.dataFolder, id + ".bytes")));
	}
}
