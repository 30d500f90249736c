using UnityEngine;
using Xunit;

// The game's UI panels through the calls the game makes on them.
public class UiTests
{
	// The real start, up to the world-map menu (game statics from an earlier test don't count).
	internal static void BootToMenu()
	{
		Host.Boot();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu"));
		Engine.RunFrames(2);
	}

	// The adventure scene's level manager, with the renderers its editor visuals hold.
	internal static LevelManager Level()
	{
		GameObject g = new GameObject("LevelManager");
		g.SetActive(false);
		LevelManager lm = g.AddComponent<LevelManager>();
		Engine.FillSerializedFields(lm);
		foreach (Component c in new Component[] { lm.indicator, lm._groundMesh, lm.marquee })
			c.gameObject.AddComponent<SkinnedMeshRenderer>();
		g.SetActive(true);
		return lm;
	}

	// The player prefab: body, collider and controller, for a local hero in the given input mode.
	internal static CharController Hero(InputMode mode)
	{
		GameObject g = new GameObject("Player");
		g.SetActive(false);
		g.AddComponent<Rigidbody>();
		g.AddComponent<CapsuleCollider>();
		CharController c = g.AddComponent<CharController>();
		// The markers the prefab holds as objects of their own (the hero hides them).
		c.pickupPlaceTransform = new GameObject("PickupPlace").transform;
		c.rangedTargetTransform = new GameObject("RangedTarget").transform;
		Engine.FillSerializedFields(c);
		c._renderer = g.AddComponent<SkinnedMeshRenderer>();
		c.rpgCharacter = new Character { inputMode = mode, controllerID = 0, controller = c };
		g.SetActive(true);
		c.isReady = true;
		return c;
	}

	// Job: pause and resume play. Escape pauses through the hero's own input (time stops, the
	// menu opens); Resume on the menu closes it and time runs again.
	[Fact]
	public void Pause_menu_opens_from_the_hero_and_resume_closes_it()
	{
		BootToMenu();
		Level();
		UIPauseMenu menu = Engine.Place<UIPauseMenu>("PauseMenu");
		CharController hero = Hero(InputMode.Mouse);
		GM.inst.state = GameState.Game;
		Engine.RunFrames(2);

		Input.SetKey(KeyCode.Escape, true); Engine.RunFrame();
		Input.SetKey(KeyCode.Escape, false); Engine.RunFrames(5);
		Assert.True(hero.isPaused && menu.root.activeSelf);
		Assert.Equal(0f, Time.timeScale);

		menu.OnClickedResume();
		Engine.RunFrames(5);
		Assert.False(hero.isPaused || menu.root.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}
}
