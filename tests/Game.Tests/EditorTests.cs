using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The adventure editor's jobs (entering, sculpting, saving, the thumbnail, publishing, campaigns,
// analytics) through the editor's own handlers, in the adventure scene the start loads.
public class EditorTests
{
	static FileIOPublish publish;
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	// From the menu into the adventure scene the start places, with the parts the scene holds beyond
	// the start's table (the level manager's renderers, the camera rig, the dashboard and editor UI).
	internal static LevelManager EnterEditor()
	{
		UiTests.BootToMenu();
		IC.inst.masterID = 0;
		GM.theCharacter.inputMode = InputMode.Mouse;
		GM.inst.LoadLevel("_Adventure", 0);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Adventure", 300));
		// Placed, not yet started.
		Object.DestroyImmediate(Object.FindObjectOfType<LevelManager>().gameObject);
		publish = Object.FindObjectOfType<FileIOPublish>();
		publish.gameObject.SetActive(false);
		GameObject cam = new GameObject("CameraManager");
		cam.SetActive(false);
		CameraManager cm = cam.AddComponent<CameraManager>();
		HubObjectsTests.Fill(cm);
		// The per-camera values (the menu scene's table gives them as "field=1").
		foreach (FieldInfo f in typeof(CameraManager).GetFields())
		{
			System.Type e = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : null;
			if (e == null || !e.IsValueType || !(f.GetValue(cm) is System.Collections.IList l) || l.Count > 0) continue;
			if (f.FieldType.IsArray) f.SetValue(cm, System.Array.CreateInstance(e, 2));
			else { l.Add(System.Activator.CreateInstance(e)); l.Add(System.Activator.CreateInstance(e)); }
		}
		cam.SetActive(true);
		foreach (System.Type t in new[] { typeof(UIEditorStats), typeof(UIAlertBox), typeof(UIEditorErrorPanel), typeof(UIACKError), typeof(GamepadManager), typeof(UICreatorDashboard) })
			HubObjectsTests.Part(t);
		for (int id = 0; id < 2; id++) HubObjectsTests.Part(typeof(UIControllerDisplay), id);
		UIAlertBox.inst.buttonCancelLabel.transform.parent = UIAlertBox.inst.buttonCancel.transform;
		UIAlertBox.inst.buttonOKLabel.transform.parent = UIAlertBox.inst.buttonConfirm.transform;
		UIDashboardCampaign row = UICreatorDashboard.inst._campaigns[0];
		for (int i = 0; i < row.adventures.Length; i++) row.adventures[i] = (UIDashboardCampaignAdventure)HubObjectsTests.Part(typeof(UIDashboardCampaignAdventure));
		// The adventure's theme: two ground paints.
		Theme theme = Engine.Place<Theme>("Theme");
		for (int i = 0; i < 2; i++) theme.meshMaterials.Add(new MeshMaterial { id = i, blocks = { new Block() } });
		theme.defaultDirt = theme.meshMaterials[0];
		ThemeManager.inst.themes.Add(theme);
		ThemeManager.inst.SetCurrentTheme(ThemeManager.inst.themes.Count - 1);
		LevelManager lm = UiTests.Level();
		lm.menuMain = (UITogglePanel)HubObjectsTests.Part(typeof(UITogglePanel));
		UIManager.inst.editorStatusPanel = (UITogglePanel)HubObjectsTests.Part(typeof(UITogglePanel));
		lm.tilePrefab = TilePrefab("Tile", TileType.Level);
		lm.tileWaterPrefab = TilePrefab("TileWater", TileType.Water);
		lm.tileLavaPrefab = TilePrefab("TileLava", TileType.Lava);
		Engine.RunFrames(5);
		return lm;
	}

	// The host's part: a tile prefab of a kind (the tile, its collider, its navpoint child).
	static GameObject TilePrefab(string name, TileType type)
	{
		Tile t = (Tile)Resources.Load("Editor/" + name, typeof(Tile));
		GameObject g = t.gameObject;
		if (t._navpoint != null) return g;
		g.AddComponent<BoxCollider>();
		g.tag = "Tile";
		t._Type = type;
		t._mask = g.AddComponent<Renderer>();
		t._meshMaterial = new MeshMaterial { blocks = { new Block() } };
		t._block = t._meshMaterial.blocks[0];
		t._navpoint = new GameObject("Navpoint").transform;
		t._navpoint.parent = g.transform;
		return g;
	}

	// A click of the select button released over this collider at this point, handed to an input handler.
	static void Click(LevelManager lm, string handler, Collider over, Vector3 at)
	{
		Input.SetMouseButton(0, true); Engine.RunFrame();
		Input.SetMouseButton(0, false);
		lm.rayHitCollider = over;
		lm.indicator.position = at;
		MethodInfo m = typeof(LevelManager).GetMethod(handler, Any);
		m.Invoke(lm, m.GetParameters().Length == 0 ? null : new object[] { at });
		Engine.RunFrame();
	}

	static Collider Ground()
	{
		GameObject g = new GameObject("Ground", typeof(BoxCollider));
		g.tag = "Ground";
		return g.GetComponent<Collider>();
	}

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

	// A marker prop (spawn or exit) from the catalogue, placed on a tile as the marker tools place it.
	static void PlaceMarker<T>(string name, Tile on) where T : Marker
	{
		Prop p = (Prop)Resources.Load("Props/" + name, typeof(Prop));
		if (p.GetComponent<T>() == null) { p.gameObject.AddComponent<T>(); p.tileBlockArea = p.gameObject.AddComponent<Renderer>(); }
		p.type = PropType.HIDDEN;
		PropManager.inst._allPropObjects["HIDDEN"] = new List<Prop> { p };
		Assert.NotNull(PropManager.inst.AddProp(name, "HIDDEN", on, false));
	}

	// The creator saves, opens the publish panel, types the names and picks a standalone adventure.
	static void OpenPublish()
	{
		AdventureManager.inst.Save_Adventure();
		publish.gameObject.SetActive(false);
		publish.gameObject.SetActive(true);
		Engine.RunFrames(3);
		Type(publish.adventureNameField, InputValueType.AdventureName, "DEEP CAVE");
		Type(publish.playerNameField, InputValueType.AdventureAuthor, "ARIA");
		Type(publish.adventureDescField, InputValueType.AdventureDescription, "A DARK CAVE WITH A WAY OUT");
		publish.OnSetAdventureAsStandalone();
	}

	// A text box of the panel's own (the scene loader hands every such field the one box it finds).
	static UIInputData Box(string name)
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		UIInputData box = g.AddComponent<UIInputData>();
		Engine.FillSerializedFields(box);
		g.SetActive(true);
		return box;
	}

	static void Type(UIInputData field, InputValueType type, string text)
	{
		field.uiType = type;
		field.uiInput.value = text;
		field.OnInputChanged();
	}

	// Job 31: the publish panel refuses an adventure without spawn and exit; once it has them, is
	// saved, typed, tagged and test-played, it offers Publish, and the upload reaches the server
	// stand-in, which answers as with no internet.
	[Fact]
	public void Publishing_refuses_an_unready_adventure_and_uploads_a_ready_one()
	{
		LevelManager lm = EnterEditor();
		Collider ground = Ground();
		for (int i = 0; i < 3; i++) Click(lm, "Input_Sculpt", ground, new Vector3(i, 0f, 0f));
		publish.publishButton = new GameObject("PublishButton").AddComponent<UIControllerKeys>();
		publish.publishTestButton = new GameObject("PublishTestButton").AddComponent<UIControllerKeys>();
		publish.adventureNameField = Box("AdventureName");
		publish.playerNameField = Box("PlayerName");
		publish.adventureDescField = Box("AdventureDescription");
		HubObjectsTests.Fill(publish);
		publish.difficultyColors = new Color[5];
		Adventure a = AdventureManager.inst.currentAdventure;
		a.rating = new AdventureRatings { id = a.id, tags = new List<string> { "DUNGEON", "PUZZLE", "SHORT" } };
		OpenPublish();
		Assert.False(publish.publishButton.gameObject.activeSelf || publish.publishTestButton.gameObject.activeSelf);
		Assert.Equal("icon_Cross", publish.stateSpawnMarker.spriteName);
		Assert.Equal("icon_Cross", publish.stateCompletionMarker.spriteName);

		PlaceMarker<MarkerPlayerSpawn>("PlayerSpawn", MeshBuilder.inst._tiles[0]);
		PlaceMarker<MarkerPlayerExit>("PlayerExit", MeshBuilder.inst._tiles[2]);
		OpenPublish();
		Assert.True(publish.publishTestButton.gameObject.activeSelf);
		Assert.False(publish.publishButton.gameObject.activeSelf);

		lm.canFinishAdventure = lm.minEnemyKills = true;
		publish.ValidateSettingsNow();
		Assert.True(publish.publishButton.gameObject.activeSelf);
		Object.FindObjectOfType<FileIOManager>().PublishLevel();
		Assert.True(Host.RunUntil(() => GM.inst.messageLabel.text.Contains("::"), 100));
		Assert.Contains("FAILED", GM.inst.messageLabel.text);
		Assert.DoesNotContain(a, AdventureManager.inst.adventuresShipping);
	}
}
