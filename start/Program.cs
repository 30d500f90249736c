// The start: does the host's part of the engine and no more. It sets the data folder, loads scene 0,
// runs frames at the engine's fixed step, places the scripts of each scene the game asks for, and
// passes host events read from standard input, one per line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
	// A scene is only a table: scene name -> the game's scripts on its root objects.
	static readonly Dictionary<string, string[]> scenes = new Dictionary<string, string[]>
	{
		{ "__Boot", new[] { "SteamManager", "UserManager", "GM", "LoadingIcon", "NM", "IC", "PropManager", "EnemyManager", "SoundManager", "MusicManager",
			"ThemeManager", "HintManager", "ItemProgressManager", "AdventureManager", "CoroutineHandler", "CampaignManager",
			"CustomisationManager", "AnalyticsManager", "MeshBuilder", "FeatherPath" } },
		{ "__Setup03", new string[0] },
		{ "_Menu", new[] { "MenuManager", "MapManager", "CameraManager", "DayNightManager", "CharacterClassSelect" } },
		{ "_Adventure", new[] { "LevelManager", "UIManager", "LevelTriggerManager", "MarkerManager", "NPCManager", "PoolManager", "FileIOManager", "FileIOPublish" } },
		{ "_DragonLair", new[] { "DragonController" } },
		{ "_EndFrame", new string[0] },
	};

	static int Main(string[] args)
	{
		for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--data") Engine.dataFolder = Path.GetFullPath(args[i + 1]);
		Directory.CreateDirectory(Engine.dataFolder);
		Engine.sceneNames = new List<string>(scenes.Keys).ToArray();
		Engine.sceneLoader = Place;
		Engine.LoadScene(Engine.sceneNames[0]);
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			switch (w[0])
			{
				case "frames": Engine.RunFrames(int.Parse(w[1])); break;
				case "key": Input.SetKey(Key(w[1]), true); Engine.RunFrame(); Input.SetKey(Key(w[1]), false); break;
				case "hold": Input.SetKey(Key(w[1]), true); break;
				case "release": Input.SetKey(Key(w[1]), false); break;
				case "mouse": Input.SetMousePosition(new Vector3(Float(w[1]), Float(w[2]), 0f)); break;
				case "send": Send(w); break;
				case "quit": Application.Quit(); break;
				default: Console.WriteLine("unknown host event: " + line); break;
			}
		}
		if (!Engine.quitRequested) Application.Quit();
		return 0;
	}

	static void Place(string scene)
	{
		Console.WriteLine("scene " + scene);
		string[] scripts;
		if (!scenes.TryGetValue(scene, out scripts)) { Console.WriteLine("no such scene: " + scene); return; }
		foreach (string name in scripts)
		{
			Type t = typeof(GM).Assembly.GetType(name);
			if (t == null) Console.WriteLine("no such script: " + name);
			else Engine.Place(name, t);
		}
	}

	static void Send(string[] w)
	{
		GameObject g = GameObject.Find(w[1]);
		if (g == null) { Console.WriteLine("no such object: " + w[1]); return; }
		if (w.Length > 3) g.SendMessage(w[2], string.Join(" ", w, 3, w.Length - 3));
		else g.SendMessage(w[2]);
	}

	static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

	static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
