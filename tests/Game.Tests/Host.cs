using System;
using System.IO;
using UnityEngine;

// The host's part for the tests: a fresh engine world with its own data folder, started as the
// start starts the game (Program.Boot), and frames run until a condition holds.
public static class Host
{
	public static string NewWorld()
	{
		Engine.Reset();
		// The game's statics outlive the engine's reset: put back what a new process starts with.
		PhotonNetwork.offlineMode = false;
		PhotonNetwork.networkingPeer.State = PeerState.PeerCreated;
		UserManager.users.Clear();
		UserManager.master = UserManager.slave = null;
		GM.theCharacters.Clear();
		GM.splitScreenChar.Clear();
		GM.isQuitting = false;
		AnalyticsManager.analytics = null;
		Item.itemsLoaded = false;
		for (int i = 0; i < 4; i++) XInputDotNetPure.GamePad.SetState((XInputDotNetPure.PlayerIndex)i, new XInputDotNetPure.GamePadState());
		string data = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Engine.dataFolder = data;
		return data;
	}

	public static void Boot()
	{
		Program.Boot(NewWorld());
	}

	// A job's host-event file under start/jobs, run from the start as the README runs it (one event a line, to its
	// quit or its end), over a new data folder or the one an earlier job left; after each line, the check given sees it;
	// gives the data folder.
	public static string Run(string job, string data = null, Action<string> after = null)
	{
		if (data == null) Boot(); else { NewWorld(); Program.Boot(data); }
		foreach (string line in File.ReadAllLines(Find(job)))
		{
			if (Engine.quitRequested) break;
			Program.Handle(line);
			after?.Invoke(line);
		}
		return Engine.dataFolder;
	}

	// What the start prints while run runs (the screen lines and log lines a user reads).
	public static string Printed(Action run)
	{
		TextWriter was = Console.Out;
		StringWriter seen = new StringWriter();
		Console.SetOut(seen);
		try { run(); } finally { Console.SetOut(was); }
		return seen.ToString();
	}

	// The master user as the data folder holds him (his settings, characters, stash and records read back).
	public static User Saved()
	{
		User u = new User(UserManager.master.identifier);
		u.LoadSettings();
		return u;
	}

	// A copy of a folder under start/jobs or tests/Game.Tests (a data folder a user could have, copied as the README
	// copies it) into a new folder or the one given; gives the copy.
	public static string Data(string folder, string into = null)
	{
		into = Directory.CreateDirectory(into ?? Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"))).FullName;
		foreach (string f in Directory.GetFiles(Find(folder))) File.Copy(f, Path.Combine(into, Path.GetFileName(f)));
		return into;
	}

	// A file or folder of start/jobs, else of tests/Game.Tests.
	static string Find(string name)
	{
		for (string dir = AppContext.BaseDirectory; ; dir = Path.GetDirectoryName(dir))
			foreach (string under in new[] { Path.Combine(dir, "start", "jobs", name), Path.Combine(dir, "tests", "Game.Tests", name) })
				if (File.Exists(under) || Directory.Exists(under)) return under;
	}

	public static bool RunUntil(Func<bool> done, int maxFrames = 2000)
	{
		for (int i = 0; i < maxFrames && !done(); i++) Engine.RunFrame();
		return done();
	}
}
