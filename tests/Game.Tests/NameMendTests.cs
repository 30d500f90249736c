using System.Reflection;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

// Rules that rest on names the code used two ways (InputMode.Gamepad/Xbox for Controller,
// TileType.EMPTY/Normal for Level).
public class NameMendTests
{
	static GamePadState Pad(bool start)
	{
		ButtonState s = start ? ButtonState.Pressed : ButtonState.Released, r = ButtonState.Released;
		return new GamePadState(true, new GamePadButtons(s, r, r, r, r, r, r, r, r, r),
			new GamePadDPad(r, r, r, r), new GamePadThumbSticks(), new GamePadTriggers());
	}

	// A hero played on a pad pauses on the pad's START, not on the keyboard's pause key.
	[Fact]
	public void Controller_hero_pauses_on_START_and_ignores_the_pause_key()
	{
		UiTests.BootToMenu();
		UiTests.Level();
		Engine.Place<UIPauseMenu>("PauseMenu");
		// The pad claims player one as on the title screen.
		GamePad.SetState(PlayerIndex.One, Pad(true));
		Engine.RunFrame();
		IC.inst.GetMasterControllerNumber();
		GamePad.SetState(PlayerIndex.One, Pad(false));
		Engine.RunFrames(2);
		CharController hero = UiTests.Hero(InputMode.Controller);
		hero.rpgCharacter.controllerID = IC.inst.masterID;
		GM.inst.state = GameState.Game;
		Engine.RunFrames(60);

		Input.SetKey(KeyCode.Escape, true); Engine.RunFrame();
		Input.SetKey(KeyCode.Escape, false); Engine.RunFrames(2);
		Assert.False(hero.isPaused);

		GamePad.SetState(PlayerIndex.One, Pad(true)); Engine.RunFrame();
		GamePad.SetState(PlayerIndex.One, Pad(false)); Engine.RunFrames(2);
		GamePad.SetState(PlayerIndex.One, new GamePadState());
		Assert.True(hero.isPaused);
	}

	// Painting colours ground tiles only: a click on water leaves it as it was.
	[Fact]
	public void Paint_click_paints_a_ground_tile_and_not_water()
	{
		UiTests.BootToMenu();
		if (GM.theCharacter == null) UserManager.master.characters.Add(new Character());
		GM.theCharacter.inputMode = InputMode.Mouse;
		Engine.Place<UIEditorStats>("EditorStats");
		// The adventure's theme: two ground paints of one block each.
		Theme theme = Engine.Place<Theme>("Theme");
		for (int i = 0; i < 2; i++)
			theme.meshMaterials.Add(new MeshMaterial { id = i, blocks = { new Block() } });
		ThemeManager.inst.themes.Add(theme);
		ThemeManager.inst.SetCurrentTheme(ThemeManager.inst.themes.Count - 1);
		LevelManager lm = UiTests.Level();
		lm.currentEditSubMode = EditSubModes.Paint;
		lm.currentMeshID = 1;
		Tile ground = Engine.Place<Tile>("Ground"), water = Engine.Place<Tile>("Water");
		ground._Type = TileType.Level;
		water._Type = TileType.Water;
		ground._meshID = water._meshID = 0;

		foreach (Tile t in new[] { ground, water })
		{
			// The tile under the cursor, then a click released over it.
			typeof(LevelManager).GetField("oldTile", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lm, t);
			Input.SetMouseButton(0, true); Engine.RunFrame();
			Input.SetMouseButton(0, false);
			typeof(LevelManager).GetMethod("Input_Paint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lm, null);
			Engine.RunFrame();
		}
		Assert.Equal(1, ground._meshID);
		Assert.Equal(0, water._meshID);
	}
}
