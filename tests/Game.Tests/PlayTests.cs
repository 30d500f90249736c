using UnityEngine;
using Xunit;

// Jobs 9 and 10: an adventure played from the map to its end, and what the player does after it.
public class PlayTests
{
	// Job 9 from the start (start/jobs/09-play.txt over a copy of start/jobs/play-data): the hero's stats hold the
	// adventure, the ogre and the death in the lava; the checkpoint's life was spent on it.
	[Fact]
	public void An_adventure_is_played_from_the_map_spawn_to_the_exit_through_a_fight_and_a_locked_door()
	{
		Host.Run("09-play.txt", Host.Data("play-data"));
		Assert.True(LevelManager.inst.completedSuccessfully);
		PlayerStats stats = UserManager.master.s.globalStats;
		Assert.Equal(new[] { 1, 1, 1 }, new[] { stats.adventuresComplete, stats.TotalEnemyKills, stats.playerDeaths });
		Assert.Equal(2, (int)GM.theCharacter.lives);
	}

	// Job 9's hero stops on the checkpoint at full health: its panel, shown for 2 s, is hidden again while he stands there.
	[Fact]
	public void The_checkpoint_panel_hides_after_its_time_while_the_hero_stands_on_it()
	{
		Host.Run("09-checkpoint.txt", Host.Data("play-data"));
		Assert.True(Vector3.Distance(GM.theCharacter.controller.transform.position, Object.FindObjectOfType<HealingPortal>().transform.position) < 1.5f);
		Assert.False(UICheckpoint.inst.root[0].activeSelf);
	}

	// Job 10 from the start (start/jobs/10-after.txt): back home, the ratings file holds THE HUT's rating and tag,
	// the settings file keeps the followed creator and the favourite though the server could not be told.
	[Fact]
	public void After_an_adventure_the_player_rates_tags_follows_comments_reports_restarts_and_leaves()
	{
		Host.Run("10-after.txt", Host.Data("play-data"));
		Assert.Equal("_Menu", Application.loadedLevelName);
		AdventureManager.inst.ratings.Clear();
		AdventureManager.inst.adventureTools.Load_Ratings();
		AdventureRatings r = AdventureManager.inst.ratings.Find(p => p.id == Hut);
		Assert.Equal(1, r.current_like);
		Assert.Equal(new[] { "CASTLE" }, r.tags);
		User saved = Host.Saved();
		Assert.Contains("fern", saved.s.favouriteCreators);
		Assert.Contains(Hut, saved.s.favouriteAdventures);
	}

	const string Hut = "b1b2c3d4e5f6a7b8-b1b2c3d4e5f6a7b8";
}
