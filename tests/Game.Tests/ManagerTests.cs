using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Damaged user files (FileIO, ZipHelper), and loading a saved adventure.
public class ManagerTests
{
	// The game at its menu, as the start leaves it.
	static void BootToMenu()
	{
		Host.Boot();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu"));
	}

	static string Data(string name) { return Path.Combine(Engine.dataFolder, name); }
	static string Cloud(string name) { return Path.Combine(Engine.dataFolder, "SteamCloud", name); }

	[Fact]
	public void Damaged_user_files_are_refused()
	{
		BootToMenu();
		User u = new User("damaged");
		u.s.playername = "ARIA";
		u.SaveSettings();
		// A damaged cloud copy: the local copy is read instead.
		File.WriteAllText(Cloud("damaged_Settings.bytes"), "junk");
		User back = new User("damaged");
		back.LoadSettings();
		Assert.Equal("ARIA", back.s.playername);
		// Both copies damaged, or valid data without the token: the settings stay new.
		File.WriteAllBytes(Data("damaged_Settings.bytes"), ZipHelper.CompressString("{\"other\":1}"));
		back = new User("damaged");
		back.LoadSettings();
		Assert.NotEqual("ARIA", back.s.playername);
		Assert.True(back.settingsLoaded);
		// A file cut short (a save interrupted) may still hold the token: the settings stay new.
		u.SaveSettings();
		byte[] half = File.ReadAllBytes(Data("damaged_Settings.bytes"));
		half = half.Take(half.Length / 2).ToArray();
		File.WriteAllBytes(Data("damaged_Settings.bytes"), half);
		File.WriteAllBytes(Cloud("damaged_Settings.bytes"), half);
		back = new User("damaged");
		back.LoadSettings();
		Assert.NotEqual("ARIA", back.s.playername);
	}

	// The host's part: a theme asset with three ground materials, put on the theme manager.
	static void GiveTheme()
	{
		Theme th = new GameObject("Theme").AddComponent<Theme>();
		for (int i = 0; i < 3; i++)
			th.meshMaterials.Add(new MeshMaterial { id = i, name = "Ground" + i, blocks = new List<Block> { new Block() } });
		th.defaultDirt = th.meshMaterials[0];
		ThemeManager.inst.themes = new List<Theme> { th };
		ThemeManager.inst.SetCurrentTheme(0);
	}

	// The host's part: a tile prefab (the tile, its collider, its navpoint child).
	static GameObject TilePrefab()
	{
		Tile t = (Tile)Resources.Load("Test/Tile", typeof(Tile));
		if (t._navpoint != null) return t.gameObject;
		t.gameObject.AddComponent<BoxCollider>();
		t.gameObject.tag = "Tile";
		t._mask = t.gameObject.AddComponent<Renderer>();
		t._navpoint = new GameObject("Navpoint").transform;
		t._navpoint.parent = t.transform;
		t._meshMaterial = new MeshMaterial { blocks = new List<Block> { new Block() } };
		return t.gameObject;
	}

	// A ground tile loaded at (x, 0, z), one unit thick, as a level load places it.
	static Tile PlaceTile(float x, float z)
	{
		Tile t = ((GameObject)Object.Instantiate(TilePrefab(), new Vector3(x, 0f, z), Quaternion.identity)).GetComponent<Tile>();
		t._Type = TileType.Level;
		t._ID = Tile._counter++;
		t._centerBottom = new Vector3(x, 0f, z);
		t._centerTop = new Vector3(x, 1f, z);
		t.Load(false);
		return t;
	}

	[Fact]
	public void LoadAdventureNow_loads_a_saved_adventure_into_the_level()
	{
		BootToMenu();
		GiveTheme();
		// The level's managers, and a prop template as the prop catalogue holds it.
		LevelManager lm = Engine.Place<LevelManager>("LevelManager");
		lm.tilePrefab = TilePrefab();
		Engine.Place<MarkerManager>("MarkerManager");
		Engine.Place<NPCManager>("NPCManager");
		Engine.Place<LevelTriggerManager>("LevelTriggerManager");
		Prop barrel = (Prop)Resources.Load("Props/Barrel01", typeof(Prop));
		barrel.type = PropType.BARREL;
		if (barrel.tileBlockArea == null) barrel.tileBlockArea = barrel.gameObject.AddComponent<Renderer>();
		PropManager.inst._allPropObjects["BARREL"] = new List<Prop> { barrel };

		// An adventure made in the editor and saved by the game.
		AdventureManager am = AdventureManager.inst;
		Adventure a = new Adventure { id = "cave01", name = "CAVE", data = new AdventureData() };
		am.currentAdventure = a;
		MeshBuilder.inst.ClearLevelData(true);
		Tile[] tiles = { PlaceTile(0, 0), PlaceTile(1, 0), PlaceTile(2, 0) };
		foreach (Tile t in tiles) t.FindNeighbours(false);
		Assert.NotNull(PropManager.inst.AddProp("Barrel01", "BARREL", tiles[1], false));
		Assert.NotNull(MarkerManager.inst.AddMarker("PlayerSpawn", tiles[2], false));
		am.Save_Adventure();
		Assert.True(File.Exists(Data("cave01.bytes")));

		// Loaded back from its file into the level.
		a.data = null;
		am.LoadAdventure(a);
		Assert.True(Host.RunUntil(() => !am.isLoading, 200));
		Assert.Equal(3, MeshBuilder.inst._tiles.Count);
		Assert.DoesNotContain(tiles[0], MeshBuilder.inst._tiles);
		List<Tile> level = MeshBuilder.inst._tiles;
		Assert.Equal(new Vector3(2f, 1f, 0f), level[2]._centerTop);
		// The row keeps its links: the middle tile lies right of the first and left of the last.
		Assert.Same(level[1], level[0]._neighbours[2]);
		Assert.Same(level[1], level[2]._neighbours[6]);
		Assert.Null(level[0]._neighbours[6]);
		Prop p = PropManager.inst._props.Single(x => x);
		Assert.Equal("Barrel01", p.name);
		Assert.Same(MeshBuilder.inst._tiles[1], p.tile);
		Marker m = MarkerManager.inst._markers.Single(x => x);
		Assert.Equal("PlayerSpawn", m.type);
		Assert.Same(m, MeshBuilder.inst._tiles[2]._marker);
		Assert.Equal(GameState.Editor, GM.inst.state);

		// An adventure whose file is gone: the editor says so and keeps its level.
		am.LoadAdventure(new Adventure { id = "gone01", name = "gone" });
		Assert.True(Host.RunUntil(() => !am.isLoading, 200));
		Assert.Contains("NO ADVENTURE DATA FOUND FOR GONE", GM.inst.messageLabel.text);
		Assert.Equal(3, MeshBuilder.inst._tiles.Count);
	}
}
