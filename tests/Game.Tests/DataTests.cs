using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The saved data: levels through AdventureManager's writer and loaders, characters through the
// user's files with UserManager's converters, and the data files the game ships in Resources.
public class DataTests
{
	// A level as the editor holds it: tiles in MeshBuilder, props in PropManager (the spawn and exit
	// markers are hidden props), the _Adventure scene's managers placed.
	static Tile PlaceTile(int id, int x, int z, float top)
	{
		TileData d = new TileData { id = id, cB = new Vector3(x, 0f, z), cT = new Vector3(x, top, z), h = top };
		for (int i = 0; i < 8; i++) d.nIDs[i] = -1;
		Tile t = Engine.Place<Tile>("Tile");
		d.GetTileFromData(ref t);
		MeshBuilder.inst._tiles.Add(t);
		return t;
	}

	static void PlaceProp(string name, PropType type, Tile on)
	{
		Prop p = new GameObject(name).AddComponent<Prop>();
		p.type = type;
		p.transform.position = on._centerTop;
		p.AssignTile(on);
		PropManager.inst._props.Add(p);
	}

	[Fact]
	public void LevelSavedByTheEditorReadsBackEqual()
	{
		Host.Boot();
		Engine.Place("Managers", typeof(MarkerManager), typeof(NPCManager), typeof(LevelTriggerManager));
		AdventureManager am = AdventureManager.inst;
		List<Tile> tiles = new List<Tile>();
		for (int i = 0; i < 4; i++) tiles.Add(PlaceTile(i, i % 2, i / 2, i == 3 ? 2f : 1f));
		PlaceProp("Barrel01", PropType.BARREL, tiles[0]);
		PlaceProp("PlayerSpawn", PropType.HIDDEN, tiles[1]);
		PlaceProp("PlayerExit", PropType.HIDDEN, tiles[3]);
		am.currentAdventure = new Adventure { id = "roundtrip", name = "ROUND TRIP", data = new AdventureData() };
		am.Save_Adventure(false, AdventureType.Local, true);

		Adventure back = new Adventure { id = "roundtrip" };
		am.LoadAdventureData_Complete(back, File.ReadAllBytes(Path.Combine(Engine.dataFolder, "roundtrip.bytes")));
		Assert.NotNull(back.data);
		Assert.Equal(am.SerializeAdventureData(am.currentAdventure), am.SerializeAdventureData(back));
		Assert.Equal(new[] { 1f, 1f, 1f, 2f }, back.data.tiledata.ConvertAll(t => t.cT.y));
		Assert.Equal(new[] { "Barrel01:0", "PlayerSpawn:1", "PlayerExit:3" }, back.data.propdata.ConvertAll(p => p.a + ":" + p.tID));
		Assert.Equal(new Vector3(1f, 2f, 1f), back.data.propdata[2].p);
		Assert.Contains(am.adventuresLocal, x => x.id == "roundtrip" && x.internalVersion == 1);
	}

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
	public void CharacterWithEquippedItemsRoundTripsThroughTheUserFiles()
	{
		Host.Boot();
		User u = new User("data-test");
		Character c = u.CreateCharacter();
		c.SetClass(Classes.Rogue, false);
		// The Obscured fields are saved through their plain properties.
		c.gold = 1234u;
		c.level = 7;
		c.experience = 4000u;
		Sword sword = new Sword { itemName = "BLADE", dMin = 3, dMax = 9, kills = 4, equipmentSlot = EquipmentSlot.RightHand };
		Helmet helmet = new Helmet { itemName = "CAP", itemProtection = 5, equipmentSlot = EquipmentSlot.Helmet };
		c.equippedItems.Add(sword);
		// Equipped from the backpack into an empty slot, which leaves an empty place in the backpack.
		c.AddItemToBackpack(helmet);
		c.EquipInventoryItem(helmet);
		u.Save_Characters();

		User back = new User("data-test");
		back.LoadSettings();
		Character r = Assert.Single(back.characters);
		Assert.Equal(Classes.Rogue, r.charClass);
		Assert.Equal((1234u, 7, 4000u), (r.gold, r.level, r.experience));
		Assert.Equal(2, r.equippedItems.Count);
		Sword s = Assert.IsType<Sword>(r.GetEquippedItem(EquipmentSlot.RightHand));
		Assert.Equal(new[] { 3, 9, 4 }, new[] { s.dMin, s.dMax, s.kills });
		Helmet h = Assert.IsType<Helmet>(r.GetEquippedItem(EquipmentSlot.Helmet));
		Assert.Equal(("CAP", 5), (h.itemName, h.itemProtection));
		Assert.Null(Assert.Single(r.backpack.items));
		Assert.Same(back, r._user);
	}

	[Fact]
	public void EmptyLevelLoadsFromResources()
	{
		Host.Boot();
		AdventureManager am = AdventureManager.inst;
		am.empty = null;
		am.Load_EmptyAdventure();
		Assert.Equal("default", am.empty.id);
		Assert.NotNull(am.empty.data);
		Assert.Empty(am.empty.data.tiledata);
		Assert.NotNull(am.empty.data.audioClips);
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
