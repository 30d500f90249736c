using UnityEngine;
using Xunit;

// Jobs 14 and 15: the dragon fight from the hub's dragon teleporter and a campaign played in order from its map tile.
public class DragonCampaignDungeonTests
{
	// Job 15 from the start (start/jobs/15-campaign.txt over a copy of start/jobs/campaign-data): NEXT after the first
	// adventure plays the second; the next start (15-campaign-again.txt) resumes there and completes the campaign.
	[Fact]
	public void Campaign_plays_its_adventures_in_order_and_the_next_start_resumes_where_it_was_left()
	{
		const string second = "e1b2c3d4e5f6a7b8-e1b2c3d4e5f6a7b8";
		string data = Host.Run("15-campaign.txt", Host.Data("campaign-data"));
		Assert.Equal(second, AdventureManager.inst.currentAdventure.id);
		Host.Run("15-campaign-again.txt", data);
		Assert.Equal(second, AdventureManager.inst.currentAdventure.id);
		Assert.True(CampaignManager.inst.currentCampaign.progress.complete);
	}

	// Job 14 from the start (start/jobs/14-dragon.txt): refused without a ticket, THE HUT earns one, the lair spends
	// it; back home the settings hold no ticket and the dragon file the dragon's wounds.
	[Fact]
	public void Dragon_fight_spends_a_ticket_and_records_the_wounds()
	{
		Host.Run("14-dragon.txt", Host.Data("play-data"));
		Assert.Equal("_Menu", Application.loadedLevelName);
		User saved = Host.Saved();
		Assert.Equal(0, saved.s.dragonTickets);
		Assert.InRange(saved.dragon.health, 1u, User.DragonRecord.MAX_HEALTH - 1);
		Assert.Equal(0, saved.dragon.kills);
	}
}
