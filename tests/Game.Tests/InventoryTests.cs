using Xunit;

// The player's jobs 11-13 from the start: loot and a level in an adventure, the special-attack loadout, the loot shrine.
public class InventoryTests
{
	// Job 13 from the start (start/jobs/13-shrine.txt over a copy of start/jobs/hero-data): the characters file holds
	// the paid bronze tier, no gold and the helmet left in the bag; the stash file the sword.
	[Fact]
	public void Shrine_takes_gold_and_an_item_stashes_one_prays_and_applies_a_gift_saved_on_close()
	{
		Host.Run("13-shrine.txt", Host.Data("hero-data"));
		User saved = Host.Saved();
		Character c = saved.characters[0];
		Assert.Equal(new[] { 0u, 1u }, new[] { c.gold, c.shrine.rewardStage });
		Assert.Equal(new[] { ItemType.Helmet }, c.backpack.items.ConvertAll(i => i.itemType));
		Assert.Equal(new[] { ItemType.Sword }, saved.stash.stash.items.ConvertAll(i => i.itemType));
	}

	// Job 12 from the start (start/jobs/12-loadout.txt over a copy of start/jobs/hero-data): the characters file holds
	// Shield Push in slot 2 (its icon shown once put there), and in play only the 2 key fired it (3, a slot above level 5, fired nothing).
	[Fact]
	public void Loadout_puts_an_ability_in_a_slot_saved_and_its_key_fires_it_in_play()
	{
		bool iconShown = false;
		Host.Run("12-loadout.txt", Host.Data("hero-data"), line => { if (line == "send UILoadout_Attacks0 OnClick") iconShown = UILoadout.inst._slots[1]._icon.cachedGameObject.activeSelf; });
		Assert.True(iconShown);
		User saved = Host.Saved();
		Assert.Equal(new[] { AbilityType.None, AbilityType.ShieldPush }, saved.characters[0].currentLoadout.GetRange(0, 2));
		Assert.Equal(1, GM.theCharacter.tempPlayerStats.specialAttacks);
	}

	// Job 11 from the start (start/jobs/11-loot.txt): the characters file holds the level the ogre's kill gave, its
	// point and the chest's sword in the backpack.
	[Fact]
	public void Chest_loot_goes_to_the_backpack_and_a_kill_gives_a_level_and_a_point()
	{
		Host.Run("11-loot.txt", Host.Data("play-data"));
		User saved = Host.Saved();
		Character c = saved.characters[0];
		Assert.Equal(new[] { 2, 1 }, new[] { c.level, c.pointsToSpend });
		Assert.Contains(c.backpack.items, i => i.itemType == ItemType.Sword);
	}
}
