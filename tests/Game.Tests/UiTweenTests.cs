using UnityEngine;
using Xunit;

// Game UI driving NGUI through the stand-in loop: the input error's panel blocks input while shown.
public class UiTweenTests
{
	static void BootToMenu()
	{
		Host.Boot();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu" && MenuManager.inst != null));
	}

	[Fact]
	public void Input_error_fades_in_blocks_input_then_fades_out_and_hides()
	{
		BootToMenu();
		UIInputErrorMessage err = Engine.Place<UIInputErrorMessage>("UIInputErrorMessage");

		err.ShowError(BadWordResult.SHORT, 1f);
		Engine.RunFrames(30);

		Assert.Equal("YOU HAVE ENTERED TOO FEW CHARACTERS!", err.message.text);
		Assert.True(err.root.activeSelf);
		Assert.True(IC.inst.BlockInput);

		Assert.True(Host.RunUntil(() => !err.root.activeSelf, 200));
		Assert.False(IC.inst.BlockInput);
	}
}
