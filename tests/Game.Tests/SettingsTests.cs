using System.IO;
using UnityEngine;
using Xunit;

// Job 18: the settings panel (desktop), key bindings, difficulty, reset data and quit, through the
// handlers its buttons, sliders and dialogs call.
public class SettingsTests
{
	static UISettingsDisplay_Desktop Settings()
	{
		HubObjectsTests.Hub();
		HubObjectsTests.Part(typeof(UIKeybindingManager));
		UISettingsDisplay_Desktop s = (UISettingsDisplay_Desktop)HubObjectsTests.Part(typeof(UISettingsDisplay_Desktop));
		MenuManager.inst.ToggleOptions();
		Assert.True(s.open);
		return s;
	}

	static string UserFile(string key)
	{
		return Path.Combine(Engine.dataFolder, UserManager.master.identifier + "_" + key);
	}

	[Fact]
	public void Changed_settings_are_saved_on_close_and_load_back()
	{
		UISettingsDisplay_Desktop s = Settings();
		File.Delete(UserFile("Settings.bytes"));
		s.Button_GameSettings();
		s.OnToggleBlood();
		s.Button_AudioSettings();
		s.musicVolume.value = 0.25f;
		s.OnChangedMusicVolume();
		Assert.Equal("25%", s.musicLabel.text);
		s.sfxVolume.value = 0f;
		s.OnChangedSFXVolume();
		Assert.Equal("OFF", s.sfxLabel.text);
		s.Button_CameraSettings();
		s.zoomSensitivity.value = 0.5f;
		s.OnChangedZoomSlider();
		s.Toggle(false);

		User again = new User(UserManager.master.identifier);
		again.LoadSettings();
		Assert.False(again.s.showblood);
		Assert.Equal(0.25f, again.s.volumeMusic);
		Assert.Equal(0f, again.s.volumeSound);
		Assert.Equal(2f, again.s.cameraZoomSpeed[0]);
	}

	[Fact]
	public void Key_bindings_open_over_the_settings_with_the_default_keys()
	{
		UISettingsDisplay_Desktop s = Settings();
		s.OnToggleQWERTY();
		Assert.True(UIKeybindingManager.inst.root.activeSelf);
		Assert.False(s.gameObject.activeSelf);
		Assert.Equal(102, IC.inst.KB_Input[KBAction.Interact]);
		UIKeybindingManager.inst.Close();
		Assert.False(UIKeybindingManager.inst.root.activeSelf);
	}

	[Fact]
	public void Difficulty_rows_change_the_settings_within_their_limits()
	{
		Settings();
		UIDifficultySettings d = (UIDifficultySettings)HubObjectsTests.Part(typeof(UIDifficultySettings));
		UIDifficultyOption lives = d.options[0];
		lives.difficultyType = DifficultyType.LivesOnStart;
		d.Toggle(true);
		for (int i = 0; i < 6; i++) lives.OnCycleRight();
		Assert.Equal(UIDifficultyOption.MAX_START_LIVES, UserManager.master.s.difficultySettings.diff_startingLives);
		Assert.StartsWith("XP MULTIPLIER", d.totalLabel.text);
		d.OnClickedAccept();
		Assert.False(d._root.activeSelf);
		d.OnClickedReset();
		Assert.Equal(new DifficultySettings().diff_startingLives, UserManager.master.s.difficultySettings.diff_startingLives);
	}

	[Fact]
	public void Reset_data_repairs_the_map_offline_and_keeps_it_when_the_server_is_unreachable()
	{
		Settings();
		UIResetData reset = (UIResetData)HubObjectsTests.Part(typeof(UIResetData));
		MapEntry lost = MapManager.inst._map.Find(e => e.t == 1);
		lost.a = "f0f0f0f0f0f0f0f0-f0f0f0f0f0f0f0f0";
		reset.OnClickedDataIntegrityCheck();
		Assert.True(Host.RunUntil(() => !reset.gameObject.activeSelf, 200));
		Assert.Equal("", lost.a);
		Assert.DoesNotContain("f0f0f0f0f0f0f0f0", ZipHelper.UncompressString(File.ReadAllBytes(UserFile("Progress.bytes"))));

		AdventureManager.inst.adventuresMap.Add(new Adventure { id = "a2a2a2a2a2a2a2a2-a2a2a2a2a2a2a2a2" });
		reset.gameObject.SetActive(true);
		reset.OnClearMyWorldMap();
		UIAlertBox.inst.ReturnChoice(true);
		Assert.True(Host.RunUntil(() => UIAlertBox.inst.heading.text == "ERROR", 300));
		Assert.True(File.Exists(UserFile("Progress.bytes")));
		Assert.Single(AdventureManager.inst.adventuresMap);
		Assert.False(Engine.quitRequested);
	}

	[Fact]
	public void Quit_saves_the_characters_and_leaves_cancel_reopens_the_settings()
	{
		UISettingsDisplay_Desktop s = Settings();
		s.Button_QuitGame();
		UIAlertBox.inst.ReturnChoice(false);
		Assert.True(s.open);
		Assert.False(Engine.quitRequested);
		s.Button_QuitGame();
		UIAlertBox.inst.ReturnChoice(true);
		Assert.True(Engine.quitRequested);
		Assert.True(File.Exists(UserFile("Characters.bytes")));
	}
}
