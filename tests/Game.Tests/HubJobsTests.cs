using System;
using UnityEngine;
using Xunit;
using XInputDotNetPure;

// The player's hub jobs 2-5, each run from the start with its host-event file (start/jobs).
public class HubJobsTests : IDisposable
{
	public void Dispose()
	{
		for (int i = 0; i < 4; i++) GamePad.SetState((PlayerIndex)i, new GamePadState());
	}

	// The master user's characters as the game loads them from the data folder.
	static User Saved() { User u = new User(UserManager.master.identifier); u.LoadSettings(); return u; }

	[Fact]
	public void Space_claims_mouse_then_the_settings_switch_gives_the_master_to_the_pad_pressing_start()
	{
		Host.Run("02-master-input.txt");
		Assert.Equal(1, IC.inst.masterID);
		Assert.Equal(InputMode.Controller, GM.theCharacter.inputMode);
		Assert.True(UISettingsDisplay.inst.open);
		Assert.Equal("Controller", UISettingsDisplay.inst.controllerLabel.text);
	}

	[Fact]
	public void Characters_are_made_switched_and_deleted_at_the_hut()
	{
		Host.Run("03-characters.txt");
		Character saved = Assert.Single(Saved().characters);
		Assert.Equal("BRAVE BO", saved.name);
		Assert.Equal(Classes.Fighter, saved.charClass);
		Assert.Equal(Gender.FEMALE, saved.charGender);
		Assert.Equal("BRAVE BO", GM.theCharacter.name);
	}

	[Fact]
	public void A_name_with_a_banned_word_is_refused_and_nothing_is_saved()
	{
		Host.Boot();
		foreach (string line in new[] { "frames 600", "key Space", "frames 120", "send CharacterClassSelect Select_Fighter", "type nameInput bitchface", "send CharacterClassSelect Begin" })
			Program.Handle(line);
		Assert.Contains("BANNED", UIInputErrorMessage.inst.message.text);
		Assert.Equal(Classes.None, GM.theCharacter.charClass);
		Assert.Empty(Saved().characters);
	}

	[Fact]
	public void Dressing_a_character_at_the_wardrobe_saves_her_looks_and_name_on_close()
	{
		Host.Run("04-customise.txt", Host.Run("03-characters.txt"));
		Character saved = Assert.Single(Saved().characters);
		Assert.Equal("LADY BO", saved.name);
		Assert.Equal("fighter-female-head-2", saved._headid);
		Assert.Equal("fighter-female-hair-2", saved._hairid);
		Assert.Equal(0.8f, saved.skinToneR, 3);
		Assert.True(UICustomiseCharacter.inst.showArmour);
	}
}
