using System;
using System.IO;
using System.Reflection;
using System.Text;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using Xunit;

// The jobs' data folders, copied as the README copies them; and, until their jobs run from the start, the campaign
// tests' level and hero (Level, Save, Menu) and the split-screen test's prefabs (Prefab, ResourcePrefab, Parts, Touch).
public static class Play
{
	// A data folder a user could have, copied from start/jobs/NAME as the README copies it; gives the copy.
	public static string Data(string name)
	{
		string dir = AppContext.BaseDirectory, data = Host.NewWorld();
		while (!Directory.Exists(Path.Combine(dir, "start", "jobs"))) dir = Path.GetDirectoryName(dir);
		foreach (string f in Directory.GetFiles(Path.Combine(dir, "start", "jobs", name))) File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
		return data;
	}

	// A level: a row of ground tiles along x (one unit apart, tops at y = 1), the player spawn on the first.
	public static AdventureData Level(int length)
	{
		AdventureData d = new AdventureData();
		for (int i = 0; i < length; i++)
		{
			TileData t = new TileData { id = i, cB = new Vector3(i, 0f, 0f), cT = new Vector3(i, 1f, 0f) };
			for (int n = 0; n < 8; n++) t.nIDs[n] = -1;
			if (i > 0) t.nIDs[6] = i - 1;
			if (i < length - 1) t.nIDs[2] = i + 1;
			d.tiledata.Add(t);
		}
		d.markerData.Add(new MarkerData { t = "PlayerSpawn", tID = 0 });
		return d;
	}

	// The engine's part of a contact: both sides hear that the hero's collider met the thing's trigger.
	public static void Touch(CharController hero, Component thing)
	{
		Collider mine = hero.GetComponent<Collider>(), its = thing.GetComponent<Collider>();
		thing.SendMessage("OnTriggerEnter", mine, SendMessageOptions.DontRequireReceiver);
		if (its != null) hero.SendMessage("OnTriggerEnter", its, SendMessageOptions.DontRequireReceiver);
	}

	// A key pressed for one frame, then released.
	public static void Press(KeyCode k)
	{
		Input.SetKey(k, true);
		Engine.RunFrame();
		Input.SetKey(k, false);
		Engine.RunFrames(2);
	}

	// The game at its menu, its hero a fighter on the mouse and keyboard as SPACE at the prompt leaves it.
	public static void Menu()
	{
		Host.Boot();
		Assert.True(Host.RunUntil(() => MenuManager.inst != null && MenuManager.inst.menuLoaded));
		Character hero = GM.theCharacter;
		hero.SetClass(Classes.Fighter);
		hero.name = "HERO";
		hero.inputMode = InputMode.Mouse;
		hero.controllerID = 0;
		IC.inst.masterID = 0;
	}

	// Saves the level as a downloaded adventure is saved and puts it on the map list.
	public static Adventure Save(AdventureData data, string id = "a1b2c3d4e5f6a7b8-a1b2c3d4e5f6a7b8", string name = "THE CAVE")
	{
		data.id = id;
		StringBuilder sb = new StringBuilder();
		new JsonWriter(sb).Write(data);
		FileIO.SaveAdventureDataDualLoaction_User(UserManager.master, id + ".bytes", ZipHelper.CompressString(sb.ToString()));
		Adventure a = new Adventure { id = id, name = name, creatorid = "someone", reported = -1, musicid = -1 };
		AdventureManager.inst.adventuresMap.Add(a);
		// The download left the server's ratings entry, which the map links to the adventure.
		a.rating = new AdventureRatings { id = id };
		AdventureManager.inst.ratings.Add(a.rating);
		return a;
	}

	// A prefab: an asset outside the scene that Instantiate copies.
	public static GameObject Prefab(string name, params Type[] scripts)
	{
		var g = (GameObject)Resources.Load("prefab/" + Guid.NewGuid().ToString("N") + "/" + name, typeof(GameObject));
		foreach (Type t in scripts) g.AddComponent(t);
		return g;
	}

	// A networked prefab that PhotonNetwork.Instantiate loads from Resources by name, made afresh: the body and
	// its script's own parts (each unset Transform or GameObject field a child).
	public static T ResourcePrefab<T>(string name) where T : Component
	{
		Resources.UnloadAsset(Resources.Load(name, typeof(GameObject)));
		GameObject g = (GameObject)Resources.Load(name, typeof(GameObject));
		g.AddComponent<Rigidbody>();
		g.AddComponent<CapsuleCollider>();
		PhotonView view = g.AddComponent<PhotonView>();
		T c = g.AddComponent<T>();
		FieldInfo pv = typeof(T).GetField("_pview");
		if (pv != null) pv.SetValue(c, view);
		Parts(c);
		return c;
	}

	// A prefab's own parts: each unset Transform or GameObject field a child, each of the given game scripts a child holding it.
	public static void Parts(Component c, params Type[] scripts)
	{
		foreach (FieldInfo f in c.GetType().GetFields())
			if (f.GetValue(c) == null && (f.FieldType == typeof(Transform) || f.FieldType == typeof(GameObject) || Array.IndexOf(scripts, f.FieldType) >= 0))
			{
				GameObject part = Prefab(f.Name);
				part.transform.parent = c.transform;
				Component s = f.FieldType == typeof(Transform) || f.FieldType == typeof(GameObject) ? null : part.AddComponent(f.FieldType);
				if (s != null) Engine.FillSerializedFields(s);
				f.SetValue(c, s ?? (f.FieldType == typeof(Transform) ? (object)part.transform : part));
			}
		Engine.FillSerializedFields(c);
	}
}
