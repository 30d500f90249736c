using UnityEngine;
using XInputDotNetPure;
using Xunit;

// The user's files through UserManager's JsonFx settings (the game's converters registered), and
// Steam's start letting IC load its controller profiles and key defaults.
public class JsonAndSteamTests
{
	[Fact]
	public void Characters_saved_by_the_user_load_back_with_obscured_values_loot_and_typed_items()
	{
		Host.Boot();
		User u = UserManager.master;
		Character c = u.characters[0];
		c.name = "ROUNDTRIP";
		c.charClass = Classes.Rogue;
		c.level = 7;
		c.gold = 1234u;
		c.lives = 2;
		c.lootDrops[42] = 3;
		c.backpack.items.Add(new Weapon { dMin = 3, dMax = 9 });
		u.Save_Characters();

		User again = new User(u.identifier);
		again.LoadSettings();

		Character back = again.characters[0];
		Assert.Equal("ROUNDTRIP", back.name);
		Assert.Equal(Classes.Rogue, back.charClass);
		Assert.Equal(7, back.level);
		Assert.Equal(1234u, back.gold);
		Assert.Equal(2, (int)back.lives);
		Assert.Equal(3, back.lootDrops[42]);
		Weapon w = Assert.IsType<Weapon>(back.backpack.items[0]);
		Assert.Equal(9, w.dMax);
		Assert.Same(again, back._user);
	}

	[Fact]
	public void With_Steam_started_IC_loads_key_defaults_and_gives_the_first_pad_pressing_A_the_360_profile()
	{
		Host.Boot();
		Assert.True(SteamManager.Initialized);
		Assert.True(IC.inst != null && IC.inst.enabled && IC.inst.loaded);
		Assert.Equal((int)KeyCode.F, IC.inst.KB_Input[KBAction.Interact]);
		Assert.Equal("INTERACT", IC.inst.KB_InputDescriptions[KBAction.Interact]);

		GamePad.SetState(PlayerIndex.Two, Pad(ButtonState.Pressed));
		try
		{
			Engine.RunFrame();
			IC.inst.GetMasterControllerNumber();
		}
		finally { GamePad.SetState(PlayerIndex.Two, default(GamePadState)); }

		Assert.Equal(2, IC.inst.masterID);
		Assert.False(IC.inst.availableIDs[2]);
		Assert.Equal(1, IC.inst.GetControllerBrand(2));
	}

	static GamePadState Pad(ButtonState a)
	{
		ButtonState r = ButtonState.Released;
		return new GamePadState(true, new GamePadButtons(r, r, r, r, r, r, a, r, r, r),
			new GamePadDPad(r, r, r, r), new GamePadThumbSticks(), new GamePadTriggers());
	}
}
