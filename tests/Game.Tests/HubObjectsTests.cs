using UnityEngine;
using Xunit;

// Job 6: the hub's objects, used from the start (start/jobs/06-hub-objects.txt); further on (start/jobs/hub-data, home
// level 2, a level-5 hero), its gates and the notice board (job 17).
public class HubObjectsTests
{
	// The hero walks to each object the hub places and uses it (F): each opens its panel or scene.
	[Fact]
	public void The_hero_uses_each_hub_object_it_walks_to()
	{
		string screen = Host.Printed(() => Host.Run("06-hub-objects.txt"));
		Assert.Contains("screen mapAdventuresCount: ADVENTURES", screen);
		Assert.Contains("screen completeLabel: UNLOCKED 0/56", screen);
		Assert.Contains("screen charName: BRAVE BO", screen);
		Assert.Contains("screen pingStatus: [FF0000]UNABLE TO PING SERVERS!", screen);
		Assert.Contains("screen headerLabel: WELCOME BACK ADVENTURER!", screen);
		Assert.Contains("screen message: YOU NEED TO ENTER SOME TEXT!", screen);
		Assert.Equal("_Adventure", Application.loadedLevelName);
	}

	// Further on, the dragon teleporter refuses a player with no ticket and the loadout book a hero below level 5.
	[Fact]
	public void The_dragon_needs_a_ticket_and_the_loadout_book_level_5()
	{
		string screen = Host.Printed(() => Host.Run("06-hub-gates.txt", Host.Data("hub-data")));
		Assert.Contains("screen errorLabel: NEED A DRAGON TICKET!", screen);
		Assert.Contains("YOU NEED TO BE LEVEL 5 OR HIGHER TO OPEN THE LOADOUT SYSTEM", screen);
		Assert.Contains("screen currentTierLabel: [999999]CURRENT TIER [ffffff]NONE", screen);
	}

	// Job 17: the notice board awards what the stats have reached (50 adventures finished) and the achievements file holds it.
	[Fact]
	public void The_notice_board_awards_what_the_stats_reached_and_saves_it()
	{
		string screen = Host.Printed(() => Host.Run("17-notice-board.txt", Host.Data("hub-data")));
		Assert.Contains("screen completeLabel: UNLOCKED 1/56", screen);
		User again = Host.Saved();
		Assert.True(again.Awarded("TRAVELLED"));
		Assert.False(again.Awarded("MTRTRAVELLER"));
	}
}
