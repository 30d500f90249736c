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
}
