using System;
using UnityEngine;
using Xunit;

// Jobs 9 and 10: an adventure played from the map to its end, and what the player does after it.
public class PlayTests
{
	[Fact]
	public void An_adventure_is_played_from_the_map_spawn_to_the_exit_through_a_fight_and_a_locked_door()
	{
		Play.Menu();
		AdventureData d = Play.Level(10);
		Play.Put(d, "DoorRed", PropType.DOOR, 6);
		Play.Put(d, "PlayerExit", PropType.HIDDEN, 9);
		Play.EnemyTemplate("Ogre", EnemyType.MINIBOSS);
		d.enemyMarkerData.Add(new EnemyMarkerData { n = "Ogre", t = (int)EnemyType.MINIBOSS, tID = 3, p = d.tiledata[3].cT, data = new EnemyBehaviourData { dropsKey = 1 } });
		CharController hero = Play.Start(Play.Save(d));
		Assert.Equal(new Vector2(0f, 0f), new Vector2(hero.transform.position.x, hero.transform.position.z));

		// Move: D held walks the hero off the spawn.
		Vector3 start = hero.transform.position;
		Input.SetKey(KeyCode.D, true);
		Engine.RunFrames(100);
		Input.SetKey(KeyCode.D, false);
		Assert.True(Vector3.Distance(start, hero.transform.position) > 0.3f);

		// Fight: each click swings the sword; the engine tells the ogre its blade met him, until he dies.
		EnemyController ogre = UnityEngine.Object.FindObjectOfType<EnemyController>();
		Collider sword = Array.Find(hero.GetComponentsInChildren<Collider>(), c => c.CompareTag("PlayerWeapon"));
		for (int swing = 0; swing < 40 && ogre && ogre.Health > 0f; swing++)
		{
			Input.SetMouseButton(0, true);
			Engine.RunFrame();
			Input.SetMouseButton(0, false);
			ogre.SendMessage("OnTriggerEnter", sword);
			Engine.RunFrames(25);
		}
		Assert.False(ogre);

		// Loot and key: the ogre dropped the red key; the hero picks it up and the locked door lets him through.
		InteractiveObject key = Array.Find(UnityEngine.Object.FindObjectsOfType<InteractiveObject>(), o => o.objectType == InteractiveObject.InteractiveObjectType.Key_Red);
		Play.Touch(hero, key);
		Play.Press(KeyCode.F);
		Assert.True(LevelManager.inst.Key_Use(LockKeys.RED, false));
		Door door = UnityEngine.Object.FindObjectOfType<Door>();
		Play.Touch(hero, door);
		Assert.True(door.open);
		// The exit: the hero walks into it, uses it and confirms; the adventure is complete.
		hero.transform.position = MarkerPlayerExit.currentExit.transform.position;
		Play.Touch(hero, MarkerPlayerExit.currentExit);
		Play.Press(KeyCode.F);
		UIAlertBox.inst.ReturnChoice(true);
		Assert.True(Host.RunUntil(() => LevelManager.inst.gameOver, 100));
		Assert.True(LevelManager.inst.completedSuccessfully);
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
