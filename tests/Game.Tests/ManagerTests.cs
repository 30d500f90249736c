using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Damaged user files (FileIO, ZipHelper).
public class ManagerTests
{
	static string Data(string name) { return Path.Combine(Engine.dataFolder, name); }
	static string Cloud(string name) { return Path.Combine(Engine.dataFolder, "SteamCloud", name); }

	[Fact]
	public void Damaged_user_files_are_refused()
	{
		Host.Boot();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu"));
		User u = new User("damaged");
		u.s.playername = "ARIA";
		u.SaveSettings();
		// A damaged cloud copy: the local copy is read instead.
		File.WriteAllText(Cloud("damaged_Settings.bytes"), "junk");
		User back = new User("damaged");
		back.LoadSettings();
		Assert.Equal("ARIA", back.s.playername);
		// Both copies damaged, or valid data without the token: the settings stay new.
		File.WriteAllBytes(Data("damaged_Settings.bytes"), ZipHelper.CompressString("{\"other\":1}"));
		back = new User("damaged");
		back.LoadSettings();
		Assert.NotEqual("ARIA", back.s.playername);
		Assert.True(back.settingsLoaded);
		// A file cut short (a save interrupted) may still hold the token: the settings stay new.
		u.SaveSettings();
		byte[] half = File.ReadAllBytes(Data("damaged_Settings.bytes"));
		half = half.Take(half.Length / 2).ToArray();
		File.WriteAllBytes(Data("damaged_Settings.bytes"), half);
		File.WriteAllBytes(Cloud("damaged_Settings.bytes"), half);
		back = new User("damaged");
		back.LoadSettings();
		Assert.NotEqual("ARIA", back.s.playername);
	}
}
