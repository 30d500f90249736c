using System;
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
		Host.Run("09-play.txt", Play.Data("play-data"));
		Assert.True(LevelManager.inst.completedSuccessfully);
		PlayerStats stats = UserManager.master.s.globalStats;
		Assert.Equal(new[] { 1, 1, 1 }, new[] { stats.adventuresComplete, stats.TotalEnemyKills, stats.playerDeaths });
		Assert.Equal(2, (int)GM.theCharacter.lives);
	}

	// An adventure played to its exit: the game-over panel is up.
	static Adventure Finished()
	{
		Play.Menu();
		AdventureData d = Play.Level(3);
		Play.Put(d, "PlayerExit", PropType.HIDDEN, 2);
		Adventure a = Play.Save(d);
		CharController hero = Play.Start(a);
		Play.Touch(hero, MarkerPlayerExit.currentExit);
		Play.Press(KeyCode.F);
		UIAlertBox.inst.ReturnChoice(true);
		Assert.True(Host.RunUntil(() => UIGameOverPanel.inst.root.activeSelf, 100));
		return a;
	}

	[Fact]
	public void After_an_adventure_the_player_rates_tags_follows_comments_reports_restarts_and_leaves()
	{
		Adventure a = Finished();
		UIGameOverPanel over = UIGameOverPanel.inst;
		over.OnClickRateGood();
		Assert.Equal(1, a.rating.current_like);
		UITagManager.inst.Open();
		UITagManager.inst.AddTag("SPOOKY");
		UITagManager.inst.Close();
		Assert.Contains("SPOOKY", a.rating.tags);
		// Following the creator asks the server, which cannot be reached; the follow is kept.
		over.OnClickFavourite();
		over.OnClickFavouriteAdventure();
		Engine.RunFrames(5);
		Assert.Contains(a.creatorid, UserManager.master.s.favouriteCreators);
		Assert.Contains(a.id, UserManager.master.s.favouriteAdventures);
		// A comment and a report: the word check passes, the send fails without internet, the hero gets control back.
		foreach (MonoBehaviour form in new MonoBehaviour[] { UICommentAdventure.inst, UIReportAdventure.inst })
		{
			UIToggle[] items = (UIToggle[])form.GetType().GetField("reportItems").GetValue(form);
			items[1].value = true;
			((UIInputData)form.GetType().GetField("reportDescField").GetValue(form)).uiInput.value = "the bridge cannot be crossed";
			form.SendMessage(form is UICommentAdventure ? "OnClickedComment" : "OnClickedReport");
			Engine.RunFrames(5);
			Assert.True(GM.theCharacter.controller.isReady);
		}
		Assert.Contains("FAILED TO REPORT", GM.inst.messageLabel.text);

		// Restart: the same adventure loads again.
		over.OnClickedRestart();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Adventure" && GM.inst.state == GameState.Game && GM.inst.waitForInput, 600));
		Assert.Equal(a.id, AdventureManager.inst.currentAdventure.id);

		// Exit to the menu: the ratings are saved to the user's files.
		UIGameOverPanel.inst.OnClickedExitToMenu();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu", 300));
		AdventureManager.inst.ratings.Clear();
		AdventureManager.inst.adventureTools.Load_Ratings();
		Engine.RunFrames(5);
		Assert.Contains(AdventureManager.inst.ratings, r => r.id == a.id && r.current_like == 1 && r.tags.Contains("SPOOKY"));
	}
}
