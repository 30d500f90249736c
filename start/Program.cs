// The start: does the host's part of the engine and no more. It sets the data folder, loads scene 0,
// runs frames at the engine's fixed step, places the scripts of each scene the game asks for, and
// passes host events read from standard input, one per line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	// A scene is only a table: scene name -> the game's scripts on its root objects.
	public static readonly Dictionary<string, string[]> scenes = new Dictionary<string, string[]>
	{
		{ "__Boot", new[] { "SteamManager", "UserManager", "GM", "GM/UIOnlineServerListV3", "LoadingIcon isMaster=true", "NM", "IC", "PropManager", "EnemyManager", "SoundManager", "MusicManager",
			"ThemeManager", "HintManager", "ItemProgressManager", "AdventureManager+AdventureTools", "CoroutineHandler", "CampaignManager",
			"CustomisationManager", "AnalyticsManager", "MeshBuilder", "FeatherPath" } },
		{ "__Setup03", new string[0] },
		{ "_Menu", new[] { "MenuManager", "MapManager", "CameraManager", "DayNightManager", "CharacterClassSelect" } },
		{ "_Adventure", new[] { "LevelManager", "UIManager", "LevelTriggerManager", "MarkerManager", "NPCManager", "PoolManager", "FileIOManager", "FileIOPublish" } },
		{ "_DragonLair", new[] { "DragonController" } },
		{ "_EndFrame", new string[0] },
	};

	static int Main(string[] args)
	{
		string data = Engine.dataFolder;
		for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--data") data = args[i + 1];
		Boot(data);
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

	// Sets the data folder and loads scene 0 (the tests start the game this way too).
	public static void Boot(string data)
	{
		Engine.dataFolder = Path.GetFullPath(data);
		Directory.CreateDirectory(Engine.dataFolder);
		Engine.sceneNames = new List<string>(scenes.Keys).ToArray();
		Engine.sceneLoader = Place;
		Engine.LoadScene(Engine.sceneNames[0]);
	}

	// An entry is "[Parent/]Script[+Script...] [field=value ...]": a root object (or a child of an
	// object placed before it) named after its first script, holding those scripts, with the values
	// the scene sets on them.
	public static void Place(string scene)
	{
		Console.WriteLine("scene " + scene);
		string[] entries;
		if (!scenes.TryGetValue(scene, out entries)) { Console.WriteLine("no such scene: " + scene); return; }
		var placed = new Dictionary<string, GameObject>();
		foreach (string entry in entries)
		{
			string[] w = entry.Split(' ');
			string[] path = w[0].Split('/');
			List<Type> types = new List<Type>();
			foreach (string name in path[path.Length - 1].Split('+'))
			{
				Type t = typeof(GM).Assembly.GetType(name);
				if (t == null) Console.WriteLine("no such script: " + name);
				else types.Add(t);
			}
			if (types.Count == 0) continue;
			GameObject g = Engine.Place(types[0].Name, types.ToArray());
			placed[g.name] = g;
			if (path.Length > 1) g.transform.parent = placed[path[0]].transform;
			for (int i = 1; i < w.Length; i++)
			{
				string[] kv = w[i].Split('=');
				foreach (Type t in types)
				{
					var f = t.GetField(kv[0]);
					if (f != null) f.SetValue(g.GetComponent(t), Convert.ChangeType(kv[1], f.FieldType, CultureInfo.InvariantCulture));
				}
			}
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
