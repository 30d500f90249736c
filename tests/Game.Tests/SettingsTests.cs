using System.IO;
using UnityEngine;
using Xunit;

// Job 18: the settings from the start (start/jobs/18-settings.txt), and a second start over the same data folder
// that loads them back (18-settings-again.txt).
public class SettingsTests
{
	[Fact]
	public void Settings_changed_and_closed_load_back_on_the_next_start_and_quit_saves_the_characters()
	{
		string data = null;
		string first = HubObjectsTests.Printed(() => data = Host.Run("18-settings.txt"));
		Assert.Contains("screen message: NO ADVENTURES FOUND ON YOUR WORLD MAP!", first);
		Assert.Contains("Quit Game", first);
		Assert.True(Engine.quitRequested);
		Assert.True(File.Exists(Path.Combine(data, UserManager.master.identifier + "_Characters.bytes")));

		string again = HubObjectsTests.Printed(() => Host.Run("18-settings-again.txt", data));
		Assert.Contains("screen bloodLabel: [999999]BLOOD [ffffff]OFF", again);
		Assert.Contains("screen cameraSnapLabel: [999999]CAMERA SNAPS TO [ffffff]90", again);
		Assert.Contains("screen qualityLabel: HIGH", again);
		Assert.Contains("screen showKBBindingLabel: [999999]KB BINDING ICONS [FFFFFF]HIDE", again);
	}
}
