using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The editor's sharing jobs (the thumbnail, publishing, campaigns, analytics, the generated dungeon), each run
// from the start by its job file.
public class EditorSharingTests
{
	// Job 30: the editor menu's screenshot mode waits for SPACE (a click takes nothing), which writes the thumbnail.
	[Fact]
	public void The_thumbnail_is_written_as_a_PNG()
	{
		string data = Host.Run("30-thumbnail.txt");
		byte[] png = File.ReadAllBytes(Path.Combine(data, "z_" + AdventureManager.inst.currentAdventure.id + ".bytes"));
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[0..4]);
		Assert.Equal(500, (png[18] << 8) | png[19]);
		Assert.Equal(500, (png[22] << 8) | png[23]);
	}

	// Job 33: the analytics view has nothing to show before a test play; the test play over the checkpoint is saved to the
	// analytics file and the view marks the tile where the hero reached the checkpoint.
	[Fact]
	public void A_playthrough_is_recorded_saved_and_shown_on_the_level()
	{
		string seen = EditorTests.Run("33-analytics.txt");
		Assert.Contains("screen errorLabel: NO PLAYTHROUGH DATA LOADED", seen);
		Assert.Contains("ANALYTICS Saved 1 playthroughs", seen);
		Assert.True(File.Exists(Path.Combine(Engine.dataFolder, UserManager.master.identifier + "_Analytics.bytes")));
		Assert.Contains("screen textMesh at (1.0, 0.5, 1.0): Player0 | Healing", seen);
	}

	// Job 36: the generated dungeon stands in the level, its floor joins the spawn to the exit (walls are the only tiles
	// taller than 2), a one-letter name is refused, the save takes it and the test play puts the hero at its spawn.
	[Fact]
	public void A_generated_dungeon_joins_its_spawn_to_its_exit_and_is_saved_and_test_played()
	{
		string seen = EditorTests.Run("36-dungeon.txt");
		AdventureData d = AdventureManager.inst.currentAdventure.data;
		Assert.Contains("[999999]" + d.tiledata.Count + " TOTAL TILES", seen);
		Assert.Contains("screen message: INVALID ADVENTURE NAME!", seen);
		Assert.True(File.Exists(Path.Combine(Engine.dataFolder, d.id + ".bytes")));
		int spawn = d.propdata.Find(p => p.a == "PlayerSpawn").tID, exit = d.propdata.Find(p => p.a == "PlayerExit").tID;
		HashSet<int> reached = new HashSet<int> { spawn };
		Queue<int> next = new Queue<int>(reached);
		while (next.Count > 0)
			foreach (int n in d.tiledata[next.Dequeue()].nIDs)
				if (n > -1 && d.tiledata[n].h < 2f && reached.Add(n)) next.Enqueue(n);
		Assert.Contains(exit, reached);
		Vector3 hero = GM.theCharacter.controller.transform.position;
		Assert.Equal(new Vector2(d.tiledata[spawn].cT.x, d.tiledata[spawn].cT.z), new Vector2(hero.x, hero.z));
	}

	// Job 32: the campaign offers no publish before it has two adventures; with both caves, a description and EASY it is saved
	// to the local campaign list, and publishing meets the server stand-in's failure.
	[Fact]
	public void A_campaign_is_authored_saved_and_published()
	{
		string seen = EditorTests.Run("32-campaign.txt");
		Assert.True(seen.IndexOf("screen UILabel1: SECOND CAVE") < seen.IndexOf("screen publishButtonLabel: PUBLISH CAMPAIGN"));
		Assert.Contains("screen adventureName: [aaaaaa]2 [ffffff]SECOND CAVE", seen);
		Assert.Contains("screen messageLabel: PUBLISHING TOUR :: FAILED", seen);
		Campaign c = CampaignManager.inst.localCampaigns.Find(x => x.name == "TOUR");
		Assert.Equal((int)AdventureDifficulty.EASY, c.diff);
		Assert.Equal("TWO CAVES ONE AFTER THE OTHER", c.description);
		Assert.Equal(AdventureState.UNPUBLISHED, c.state);
		Assert.True(File.Exists(Path.Combine(Engine.dataFolder, UserManager.master.identifier + "_LC")));
	}

	// Job 31: the publish panel refuses the adventure while it has one enemy type (neither TEST nor PUBLISH offered); with an
	// ogre it offers TEST, the test play's kills and exit earn PUBLISH, and the upload's failure leaves it unpublished.
	[Fact]
	public void Publishing_refuses_an_unready_adventure_and_sends_a_ready_one()
	{
		string seen = EditorTests.Run("31-publish.txt");
		string refused = seen.Split("screen publishTestButton: TEST")[0];
		Assert.Contains("screen exploitMessage: YOU NEED TO HAVE MORE THAN 1 ENEMY TYPE", refused);
		Assert.DoesNotContain("screen publishButton: PUBLISH", refused);
		Assert.Contains("Publish test completed", seen);
		Assert.Contains("screen publishButton: PUBLISH", seen);
		Assert.Contains("screen messageLabel: PUBLISHING DEEP CAVE :: FAILED", seen);
		Assert.Equal(0, AdventureManager.inst.currentAdventure.state);
		Assert.DoesNotContain(AdventureManager.inst.currentAdventure, AdventureManager.inst.adventuresShipping);
	}
}
