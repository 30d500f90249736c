using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The player's jobs 11-13: inventory, loot and levelling; the special-attack loadout; the loot shrine.
// Each starts as the start does (Play.Menu), spawns the hub's hero or starts an adventure as the game does
// (Play.Start), builds the UI prefabs the scenes hold, and calls the handlers the UI calls.
public class InventoryTests
{
	// A UI prefab as its scene holds it: its own parts made for it (n of each array, a level or two
	// deep; singletons and the game's other scripts are the scene's), the rest what the loader gives.
	static T Ui<T>(int n) where T : Component
	{
		GameObject g = new GameObject(typeof(T).Name);
		g.SetActive(false);
		T c = (T)Parts(g.AddComponent<T>(), n, 0);
		g.SetActive(true);
		return c;
	}

	static Component Parts(Component c, int n, int depth)
	{
		foreach (FieldInfo f in c.GetType().GetFields())
		{
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			bool part = t == typeof(string) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.Assembly != typeof(Item).Assembly || t.Name.StartsWith("UI")) && t.GetField("inst") == null && t.GetField("inst", BindingFlags.Static | BindingFlags.NonPublic) == null;
			if (f.IsStatic || !part || depth > 1) continue;
			if (f.FieldType.IsArray && (f.GetValue(c) == null || ((Array)f.GetValue(c)).Length == 0))
			{
				Array a = Array.CreateInstance(t, n);
				for (int i = 0; i < n; i++) a.SetValue(Part(t, f.Name + i, n, depth + 1), i);
				f.SetValue(c, a);
			}
			else if (!f.FieldType.IsArray && t != typeof(string) && f.GetValue(c) == null)
				f.SetValue(c, Part(t, f.Name, n, depth + 1));
		}
		Engine.FillSerializedFields(c);
		return c;
	}

	static object Part(Type t, string name, int n, int depth)
	{
		if (t == typeof(string)) return "";
		GameObject g = new GameObject(name);
		if (t == typeof(GameObject)) return g;
		if (t == typeof(Transform)) return g.transform;
		g.SetActive(false);
		Component c = Parts(g.AddComponent(t), n, depth);
		g.SetActive(true);
		return c;
	}

	// After Play.Menu: the hub's hero, spawned as the character select spawns it.
	static CharController MenuHero()
	{
		Character c = GM.theCharacter;
		NM.inst.InstantiateCharacter(c.prefabName, Vector3.zero, Quaternion.identity, IC.inst.masterID, c.charID);
		Assert.True(Host.RunUntil(() => c.controller != null, 100));
		return c.controller;
	}

	// The boot scene's inspector data for the shrine: the first tier (bronze) costs 5000 gold and
	// gives three of a stat point, health and dragon tickets.
	static void ShrineData()
	{
		ItemProgressManager.inst.shrineGoldThresholds = new AnimationCurve(new Keyframe(0f, 1000f), new Keyframe(50f, 1000f));
		var stage = new RewardStageDistributionSet { stage = RewardStage.Bronze };
		foreach (GiftType g in new[] { GiftType.StatPoint, GiftType.HealthIncrease, GiftType.ThreeDragonTickets }) { stage.gifts.Add(g); stage.chances.Add(100f); }
		ItemProgressManager.inst.rewardStages = new List<RewardStageDistributionSet> { stage };
	}

	static Item Loot(string name, int value, EquipmentSlot slot = EquipmentSlot.RightHand)
	{
		return new Item { itemName = name, itemValue = value, equipmentSlot = slot, itemRarity = Rarity.Common, minimumLevel = 99 };
	}

	// Job 13: the loot shrine. Gold is donated to the character's bar, one bag item goes to the
	// stash and another is donated; praying pays the bronze tier for three gifts; the stat point is
	// taken and applied; closing saves the characters and the stash.
	[Fact]
	public void Shrine_donates_gold_and_an_item_stashes_one_prays_and_applies_a_stat_point_saved_on_close()
	{
		Play.Menu();
		CharController hero = MenuHero();
		Character c = hero.rpgCharacter;
		ShrineData();
		UILootShrine shrine = Ui<UILootShrine>(5);
		Item keep = Loot("OLD SWORD", 40), give = Loot("BENT SWORD", 80);
		c.backpack.items.AddRange(new[] { keep, give });
		c.gold = 4920;
		Engine.RunFrames(2);

		hero.OpenLootShrine();
		Engine.RunFrames(30);
		shrine.OnClickedDonate();
		Assert.Equal(0u, c.gold);
		shrine.OnPrimaryInput(Array.Find(shrine.inventoryIcons, i => i.cachedItem == keep));
		shrine.OnSecondaryInput(Array.Find(shrine.inventoryIcons, i => i.cachedItem == give));
		Engine.RunFrames(60);
		Assert.Equal(new[] { keep }, UserManager.master.stash.stash.items);
		Assert.Empty(c.backpack.items);
		Assert.Equal(5000u, c.shrine.goldProgress);

		shrine.OnClickedPray();
		Assert.Equal(0u, c.shrine.goldProgress);
		Assert.Equal(1u, c.shrine.rewardStage);
		shrine.OnClickedGift(new Gift(GiftType.StatPoint, ItemType.Item));
		shrine.OnClickedApply1();
		Assert.Equal(1, c.pointsToSpend);

		shrine.Toggle(false, 0);
		Engine.RunFrames(30);
		User saved = new User(UserManager.master.identifier);
		saved.LoadSettings();
		Assert.Equal("OLD SWORD", saved.stash.stash.items[0].itemName);
		Assert.Equal(1, saved.characters[UserManager.master.characters.IndexOf(c)].pointsToSpend);
	}

	// Job 12 from the start (start/jobs/12-loadout.txt over a copy of start/jobs/hero-data): the characters file holds
	// Shield Push in slot 2, and in play only the 2 key fired it (3, a slot above level 5, fired nothing).
	[Fact]
	public void Loadout_puts_an_ability_in_a_slot_saved_and_its_key_fires_it_in_play()
	{
		Host.Run("12-loadout.txt", Play.Data("hero-data"));
		User saved = new User(UserManager.master.identifier);
		saved.LoadSettings();
		Assert.Equal(new[] { AbilityType.None, AbilityType.ShieldPush }, saved.characters[0].currentLoadout.GetRange(0, 2));
		Assert.Equal(1, GM.theCharacter.tempPlayerStats.specialAttacks);
	}

	// Job 11 from the start (start/jobs/11-loot.txt): the characters file holds the level the ogre's kill gave, its
	// point and the chest's sword in the backpack.
	[Fact]
	public void Chest_loot_goes_to_the_backpack_and_a_kill_gives_a_level_and_a_point()
	{
		Host.Run("11-loot.txt", Play.Data("play-data"));
		User saved = new User(UserManager.master.identifier);
		saved.LoadSettings();
		Character c = saved.characters[0];
		Assert.Equal(new[] { 2, 1 }, new[] { c.level, c.pointsToSpend });
		Assert.Contains(c.backpack.items, i => i.itemType == ItemType.Sword);
	}

	// The shrine's limits: a full stash takes nothing from the bag; praying before the first tier
	// pays nothing and gives no gifts; a bag-slot gift stops at 30 slots.
	[Fact]
	public void Shrine_refuses_a_full_stash_a_prayer_below_bronze_and_a_bag_slot_past_30()
	{
		Play.Menu();
		CharController hero = MenuHero();
		Character c = hero.rpgCharacter;
		ShrineData();
		UILootShrine shrine = Ui<UILootShrine>(5);
		Item keep = Loot("OLD SWORD", 40);
		c.backpack.items.Add(keep);
		c.backpack.capacity = 30;
		c.shrine.goldProgress = 4999;
		while (UserManager.master.stash.stash.items.Count < 28) UserManager.master.stash.stash.items.Add(Loot("STASHED", 1));
		Engine.RunFrames(2);
		hero.OpenLootShrine();
		Engine.RunFrames(30);

		shrine.OnPrimaryInput(Array.Find(shrine.inventoryIcons, i => i.cachedItem == keep));
		Engine.RunFrames(60);
		Assert.Contains(keep, c.backpack.items);
		Assert.Equal(28, UserManager.master.stash.stash.items.Count);

		shrine.OnClickedPray();
		Assert.Equal(4999u, c.shrine.goldProgress);
		Assert.Equal(0u, c.shrine.rewardStage);
		Assert.False(shrine.giftRoot.activeSelf);

		shrine.OnClickedGift(new Gift(GiftType.BagSlot, ItemType.Item));
		shrine.OnClickedApply1();
		Assert.Equal(30, c.backpack.capacity);
	}
}
