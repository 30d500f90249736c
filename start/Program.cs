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
		{ "__Boot", new[] { "SteamManager", "UserManager", "GM controllerSwitcher=-:UIControllerSwitch", "GM/UIOnlineServerListV3", "UIOnlineServerListV3/UIOnlineServerButton+UIControllerKeys", "GM/GamepadManager", "GM/UIControllerInfo", "LoadingIcon isMaster=true", "NM+PhotonView", "IC", "PropManager", "EnemyManager", "SoundManager menuSfxClips=7", "MusicManager musicTracks=3",
			"ThemeManager themes=1 themes.meshMaterials=3 themes.meshMaterials.blocks=1", "HintManager", "ItemProgressManager", "AdventureManager+AdventureTools", "CoroutineHandler", "CampaignManager",
			"CustomisationManager", "AnalyticsManager", "MeshBuilder", "FeatherPath" } },
		{ "__Setup03", new string[0] },
		{ "_Menu", new[] { "MenuManager tilePrefab=@Tile playerHut=@/Door,CharacterMenu,BackPack,Loadout", "MapManager", "CameraManager _transform=1 cameraRotate=1 cameraPitch=1 cameraPosition=1 cameraPivot=1 cameraPivotXdelta=1 actualCamera=1 theCameras=1 cameraAA=1 cameraV=1 ao=1 inventoryLight=1 maskCameras=1 rotationDelta=1 positionDelta=1 positionDeltaMenu=1 lastFocusTime=1",
			"DayNightManager", "CharacterClassSelect charButtons=4 classStats=4 keys=4 _container=:UIContainer", "UIControllerDisplay id=0", "UIAdvancedSearch searchOrder=6", "UISettingsDisplay", "UICharacterPanelMenu id=0", "UICharacterPanelMenu id=1" } },
		{ "_Adventure", new[] { "LevelManager marquee=:Renderer indicator=:Rigidbody,Renderer _groundMesh=:MeshFilter,Renderer", "UIManager editorStatusPanel=:UITogglePanel", "LevelTriggerManager", "MarkerManager", "NPCManager", "PoolManager", "FileIOManager",
			"FileIOPublish+UIContainer difficultyColors=5 diffButtons=4 adventureNameField=:UIInputData playerNameField=:UIInputData adventureDescField=:UIInputData",
			"CameraManager _transform=1 targetTransform=1 cameraRotate=2 cameraPitch=2 cameraPosition=2 cameraPivot=2 cameraPivotXdelta=2 actualCamera=2 theCameras=2 theCameras.tag=MainCamera cameraAA=2 cameraV=2 ao=2 inventoryLight=2 maskCameras=2 rotationDelta=2 positionDelta=2 positionDeltaMenu=2 zoomPositionDelta=2 zoomRotationDelta=2 lastFocusTime=2",
			"DayNightManager", "UIEditorStats", "UIControllerDisplay id=0", "UIPanelPlayerStatsDetails magicOverlays=4", "UICharacterPanel", "UIItemDisplay widgetInfo=2", "UIItemPickupPanel", "UIPlayerInfo", "UICharacterDamageBorder", "UISecondaryAttack",
			"UIHintManager", "UIKeyManager _keys=5 keyColorsOff=5", "UIDropInMessage", "UIPlayerArrow id=0", "UIPlayerArrow id=1", "UIAlertBox container=:UIContainer buttonCancel=:UIControllerKeys buttonConfirm=:UIControllerKeys buttonCancelLabel=:UILabel^buttonCancel buttonOKLabel=:UILabel^buttonConfirm", "UIGameOverPanel container=:UIContainer characterStats=4 characterStatsTotal=:UIGameOverCharacterStat ugcInfo=2 table=:UITableCentre closeButtonKey=:UIControllerKeys rateGood=:UIControllerKeys rateBad=:UIControllerKeys rateNeutral=:UIControllerKeys rateReport=:UIControllerKeys rateComment=:UIControllerKeys buttonFavourites=:UIControllerKeys buttonFavouriteAdventure=:UIControllerKeys buttonTags=:UIControllerKeys",
			"UITagManager _containter=:UIContainer tags=3 selectedTags=3", "UICommentAdventure container=:UIContainer reportDescField=:UIInputData reportItems=4 downRouteKeys=2",
			"UIReportAdventure container=:UIContainer reportDescField=:UIInputData reportItems=4 reportDefinitions=4",
			"UICheckpoint root=2 rootT=2 healthBars=2 healthAmount=2 healthRoot=2 healthMessage=2" } },
		{ "_DragonLair", new[] { "DragonController+UnityEngine.Animator roarClips=3", "LevelManager marquee=:Renderer indicator=:Rigidbody,Renderer _groundMesh=:MeshFilter,Renderer", "UIManager editorStatusPanel=:UITogglePanel", "LevelTriggerManager", "MarkerManager", "NPCManager", "PoolManager",
			"CameraManager _transform=1 targetTransform=1 cameraRotate=2 cameraPitch=2 cameraPosition=2 cameraPivot=2 cameraPivotXdelta=2 actualCamera=2 theCameras=2 theCameras.tag=MainCamera cameraAA=2 cameraV=2 ao=2 inventoryLight=2 maskCameras=2 rotationDelta=2 positionDelta=2 positionDeltaMenu=2 zoomPositionDelta=2 zoomRotationDelta=2 lastFocusTime=2",
			"DayNightManager", "UIControllerDisplay id=0", "UIPanelPlayerStatsDetails magicOverlays=4", "UICharacterPanel", "UIItemDisplay widgetInfo=2", "UIItemPickupPanel", "UIPlayerInfo", "UICharacterDamageBorder", "UISecondaryAttack",
			"UIHintManager", "UIKeyManager _keys=5 keyColorsOff=5", "UIDropInMessage", "UIPlayerArrow id=0", "UIAlertBox container=:UIContainer buttonCancel=:UIControllerKeys buttonConfirm=:UIControllerKeys buttonCancelLabel=:UILabel^buttonCancel buttonOKLabel=:UILabel^buttonConfirm",
			"UIDragonDisplay", "UIDragonGameOver", "UIDragonComplete" } },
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
				Type t = typeof(GM).Assembly.GetType(name) ?? typeof(Engine).Assembly.GetType(name);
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
				foreach (Type t in types) Set(g.GetComponent(t), kv[0], kv[1], g);
			}
		}
	}

	// A scene value: "field=value", "field=N" (a list or array of N blank entries), "field=@Script" (a
	// prefab holding that script); "field.sub=value" sets sub on each entry of field.
	static void Set(object o, string path, string value, GameObject g)
	{
		string[] p = path.Split(new[] { '.' }, 2);
		var f = o.GetType().GetField(p[0]);
		var prop = f == null && p.Length == 1 ? o.GetType().GetProperty(p[0]) : null;
		if (prop != null) prop.SetValue(o, Convert.ChangeType(value, prop.PropertyType, CultureInfo.InvariantCulture));
		if (f == null) return;
		if (p.Length > 1)
		{
			object v = f.GetValue(o);
			if (v is System.Collections.IList) foreach (object e in (System.Collections.IList)v) Set(e, p[1], value, g);
			else if (v != null) Set(v, p[1], value, g);
			return;
		}
		// "field=-:Script": a part that starts inactive (a panel the game switches on later).
		if (value.StartsWith("-:")) { object v = Part(f.FieldType, f.Name, value.Substring(2), g, o); f.SetValue(o, v); (v as GameObject ?? ((Component)v).gameObject).SetActive(false); return; }
		bool many = f.FieldType.IsArray || typeof(System.Collections.IList).IsAssignableFrom(f.FieldType);
		f.SetValue(o, value.StartsWith("@") ? Prefab(f.FieldType, f.Name, value.Substring(1)) : value.StartsWith(":") ? Part(f.FieldType, f.Name, value.Substring(1), g, o) : many ? Many(f.FieldType, int.Parse(value), g)
			: Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture));
	}

	// A prefab field given as "@[Script][/Part,Part...]": the asset holding that game script (or none) and the
	// named blank parts the code looks up in it, its fields filled as a scene's are.
	static object Prefab(Type type, string name, string spec)
	{
		string[] w = spec.Split('/');
		Type script = w[0] == "" ? typeof(GameObject) : typeof(GM).Assembly.GetType(w[0]);
		UnityEngine.Object a = Resources.Load(name, script);
		GameObject go = a as GameObject ?? ((Component)a).gameObject;
		if (a is Component) Engine.FillSerializedFields((Component)a);
		if (w.Length > 1) foreach (string part in w[1].Split(',')) ((GameObject)Resources.Load(name + "/" + part, typeof(GameObject))).transform.parent = go.transform;
		return type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : a;
	}

	// A part of the scene object given as ":Script[,Script...][^field]" (engine or game scripts): a child named after the field
	// holding them, under the scene object or under the part another field holds.
	static object Part(Type type, string name, string spec, GameObject g, object o)
	{
		var child = new GameObject(name);
		string[] w = spec.Split('^');
		object under = w.Length > 1 ? o.GetType().GetField(w[1]).GetValue(o) : null;
		child.transform.parent = under is Component ? ((Component)under).transform : under is GameObject ? ((GameObject)under).transform : g.transform;
		foreach (string s in w[0].Split(',')) Engine.FillSerializedFields(child.AddComponent(typeof(GM).Assembly.GetType(s) ?? typeof(Engine).Assembly.GetType("UnityEngine." + s) ?? typeof(Engine).Assembly.GetType(s)));
		return type == typeof(GameObject) ? child : type == typeof(Transform) ? child.transform : (object)child.GetComponent(type);
	}

	// A list or array field given as a count: that many blank entries, objects as children of the scene object, assets (clips) blank.
	static object Many(Type type, int n, GameObject g)
	{
		Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
		var list = type.IsArray ? (System.Collections.IList)Array.CreateInstance(e, n) : (System.Collections.IList)Activator.CreateInstance(type);
		for (int i = 0; i < n; i++)
		{
			object v = e.IsValueType ? Activator.CreateInstance(e) : null;
			if (typeof(Component).IsAssignableFrom(e) || e == typeof(GameObject))
			{
				var child = new GameObject(e.Name + i);
				child.transform.parent = g.transform;
				v = e == typeof(GameObject) ? child : e == typeof(Transform) ? child.transform : (object)child.AddComponent(e);
				if (v is MonoBehaviour) Engine.FillSerializedFields((Component)v);
			}
			else if (!e.IsValueType) v = Activator.CreateInstance(e);
			if (type.IsArray) list[i] = v; else list.Add(v);
		}
		return list;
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
