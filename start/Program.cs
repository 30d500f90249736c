// The start: does the host's part of the engine and no more. It sets the data folder, loads scene 0,
// runs frames at the engine's fixed step, places the scripts of each scene the game asks for, and
// passes host events read from standard input, one per line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using XInputDotNetPure;

public static partial class Program
{
	static int Main(string[] args)
	{
		string data = Engine.dataFolder;
		for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--data") data = args[i + 1];
		Boot(data);
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null) Handle(line);
		if (!Engine.quitRequested) Application.Quit();
		return 0;
	}

	// One host event (the tests pass theirs here too).
	public static void Handle(string line)
	{
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		switch (w[0])
		{
			case "frames": Engine.RunFrames(int.Parse(w[1])); break;
			case "key": Input.SetKey(Key(w[1]), true); Engine.RunFrame(); Input.SetKey(Key(w[1]), false); break;
			case "hold": Input.SetKey(Key(w[1]), true); break;
			case "release": Input.SetKey(Key(w[1]), false); break;
			case "mouse": Input.SetMousePosition(new Vector3(Float(w[1]), Float(w[2]), 0f)); break;
			case "point": Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(Float(w[1]), Float(w[2]), Float(w[3])))); break;
			case "pad": Pad(int.Parse(w[1]), w.Length > 2 ? w[2] : "", w.Length > 4 ? new Vector2(Float(w[3]), Float(w[4])) : Vector2.zero); break;
			// As NGUI delivers a mouse click: the touch is the left button's (-1), or the right's (-2) while Mouse1 is held.
			case "send": UICamera.currentTouchID = Input.GetMouseButton(1) ? -2 : -1; Send(w); UICamera.currentTouchID = -100; break;
			case "type": Type(w); break;
			case "slide": Slide(w); break;
			case "screen": Screen(); break;
			case "quit": Application.Quit(); break;
			default: Console.WriteLine("unknown host event: " + line); break;
		}
	}

	// Sets the data folder and loads scene 0 (the tests start the game this way too).
	public static void Boot(string data)
	{
		Engine.dataFolder = Path.GetFullPath(data);
		Directory.CreateDirectory(Engine.dataFolder);
		Engine.sceneNames = new List<string>(scenes.Keys).ToArray();
		Engine.sceneLoader = Place;
		Engine.prefabFiller = FillPrefab;
		foreach (var c in clips) Engine.clipEvents[Animator.StringToHash(c.Key)] = c.Value;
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
		placed.Clear();
		foreach (string entry in entries)
		{
			string[] w = entry.Split(' ');
			// "+Name field=value...": more values for the object placed before under that name, set once the scene's other objects
			// are placed (a part made then is no other script's first match for a link of its type).
			if (w[0].StartsWith("+")) { GameObject o = placed[w[0].Substring(1)]; for (int i = 1; i < w.Length; i++) Set(Holder(o, w[i].Split('.', '=')[0]), w[i].Split('=')[0], w[i].Split('=')[1], o); continue; }
			string[] path = w[0].Split('/');
			List<Type> types = new List<Type>();
			foreach (string name in path[path.Length - 1].Split('+'))
			{
				Type t = Script(name);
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
				Set(g.GetComponent(types[0]), kv[0], kv[1], g);
			}
		}
	}

	// The scene's objects placed so far, by name.
	static readonly Dictionary<string, GameObject> placed = new Dictionary<string, GameObject>();

	// A scene value: "field=value", "field=N" (a list or array of N blank entries), "field=@Script" (a
	// prefab holding that script); "field.sub=value" sets sub on each entry of field.
	static void Set(object o, string path, string value, GameObject g)
	{
		string[] p = path.Split(new[] { '.' }, 2);
		int index;
		// "list.N.sub=value": entry N of a list.
		if (o is System.Collections.IList && int.TryParse(p[0], out index)) { Set(((System.Collections.IList)o)[index], p[1], value, g); return; }
		var f = o.GetType().GetField(p[0]);
		var prop = f == null ? o.GetType().GetProperty(p[0]) : null;
		// "part.transform.localScale=x;y;z", "part.mesh.vertices=...": through a property to its value's own.
		if (prop != null && p.Length > 1) { Set(prop.GetValue(o), p[1], value, g); return; }
		// A field of another script on the same object (a button's own response type beside its keys), or of a part's script
		// ("panel.field=value" on a part "panel=:Script"; the part's own parts go under it).
		GameObject og = o as GameObject ?? (o as Component)?.gameObject;
		if (f == null && prop == null && og != null && Holder(og, p[0]) != null) { Set(Holder(og, p[0]), path, value, o is GameObject ? og : g); return; }
		if (prop != null) prop.SetValue(o, value.StartsWith("@") ? Prefab(prop.PropertyType, p[0], value.Substring(1)) : prop.PropertyType.IsArray ? Values(prop.PropertyType, value) : Value(prop.PropertyType, value));
		if (f == null) return;
		if (p.Length > 1)
		{
			object v = f.GetValue(o);
			if (v is System.Collections.IList && char.IsDigit(p[1][0])) Set(v, p[1], value, g);
			else if (v is System.Collections.IList) foreach (object e in (System.Collections.IList)v) Set(e, p[1], value, g);
			else if (v is Component && ((Component)v).transform.parent == g.transform) Set(v, p[1], value, ((Component)v).gameObject);
			else if (v != null) Set(v, p[1], value, g);
			return;
		}
		// "list=>Script.Method[(field,...)]": an inspector callback (NGUI's onClick...) to Method of that script on the object holding
		// the list or up its parents, else on the scene's object of that name; its arguments are those fields of the object's scripts.
		if (value.StartsWith(">"))
		{
			string[] m = value.Substring(1).TrimEnd(')').Split('.', '(', ',');
			GameObject own = ((Component)o).gameObject;
			Component target = null;
			for (Transform t = own.transform; target == null && t != null; t = t.parent) target = t.GetComponent(Script(m[0]));
			var d = new EventDelegate((MonoBehaviour)(target ?? placed[m[0]].GetComponent(Script(m[0]))), m[1]);
			d.parameters = Array.ConvertAll(m[2..], a => new EventDelegate.Parameter(Holder(own, a), a));
			f.SetValue(o, new List<EventDelegate> { d });
			return;
		}
		// "field=none": left empty in the inspector (a destroyed object, which the game's code reads as null).
		if (value == "none") { var e = new GameObject(f.Name); object v = f.FieldType == typeof(GameObject) ? e : f.FieldType == typeof(Transform) ? e.transform : (object)e.AddComponent(f.FieldType); UnityEngine.Object.DestroyImmediate(e); f.SetValue(o, v); return; }
		// "field=-:Script": a part that starts inactive (a panel the game switches on later).
		if (value.StartsWith("-:")) { object v = Part(f.FieldType, f.Name, value.Substring(2), g, o); f.SetValue(o, v); (v as GameObject ?? ((Component)v).gameObject).SetActive(false); return; }
		bool many = f.FieldType.IsArray || typeof(System.Collections.IList).IsAssignableFrom(f.FieldType);
		int n = 0;
		string[] nu = value.Split('^');
		if (many && !int.TryParse(nu[0], out n)) { f.SetValue(o, Values(f.FieldType, value)); return; }
		f.SetValue(o, value.StartsWith("@") ? Prefab(f.FieldType, f.Name, value.Substring(1)) : value.StartsWith(":") ? Part(f.FieldType, f.Name, value.Substring(1), g, o) : many ? Many(f.FieldType, n, g, nu.Length > 1 ? (System.Collections.IList)o.GetType().GetField(nu[1]).GetValue(o) : null)
			: Value(f.FieldType, value));
	}

	// A list or array given as its entries "a,b,...": plain values or "@Prefab" entries of the prefab table.
	static object Values(Type type, string value)
	{
		string[] w = value.Split(',');
		Type e;
		System.Collections.IList list = NewList(type, w.Length, out e);
		for (int i = 0; i < w.Length; i++) list[i] = w[i].StartsWith("@") ? Prefab(e, w[i].Substring(1), w[i].Substring(1)) : Value(e, w[i]);
		return list;
	}

	// An array, or a list, of n empty entries of the element type e.
	static System.Collections.IList NewList(Type type, int n, out Type e)
	{
		e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
		if (type.IsArray) return Array.CreateInstance(e, n);
		var list = (System.Collections.IList)Activator.CreateInstance(type);
		for (int i = 0; i < n; i++) list.Add(e.IsValueType ? Activator.CreateInstance(e) : null);
		return list;
	}

	// A plain value: a number, text, an enum member, a vector "x;y;z", or a curve "time:value,time:value...".
	static object Value(Type type, string value)
	{
		if (type.IsEnum) return Enum.Parse(type, value);
		if (type == typeof(LayerMask)) return (LayerMask)int.Parse(value);
		if (type == typeof(Vector3)) { string[] v = value.Split(';'); return new Vector3(Float(v[0]), Float(v[1]), Float(v[2])); }
		if (type == typeof(AnimationCurve)) return new AnimationCurve(Array.ConvertAll(value.Split(','), k => new Keyframe(Float(k.Split(':')[0]), Float(k.Split(':')[1]))));
		return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	// A prefab field given as "@[Script][/Part,Part...]": the asset holding that game script (or none) and the
	// named blank parts the code looks up in it ("-Part": one that starts inactive), its fields filled as a scene's are.
	static object Prefab(Type type, string name, string spec)
	{
		// An asset that is no object (a material, a clip): the blank one of that name.
		if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return Resources.Load(spec, type);
		string[] w = spec.Split('/');
		if (prefabs.ContainsKey(w[0])) { name = w[0]; w[0] = ""; }
		Type script = w[0] == "" ? typeof(GameObject) : typeof(GM).Assembly.GetType(w[0]);
		UnityEngine.Object a = Resources.Load(name, script);
		GameObject go = a as GameObject ?? ((Component)a).gameObject;
		if (a is Component) Engine.FillSerializedFields((Component)a);
		if (w.Length > 1) foreach (string part in w[1].Split(','))
		{
			GameObject p = (GameObject)Resources.Load(name + "/" + part.TrimStart('-'), typeof(GameObject));
			p.transform.parent = go.transform;
			if (part.StartsWith("-")) p.SetActive(false);
		}
		return type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : a is Component ? a : go.GetComponent(type);
	}

	// A part of the scene object given as ":Script[,Script...][^field]" (engine or game scripts): a child named after the field
	// holding them, under the scene object, under the part another field holds, or ("^" alone) under the list entry being set.
	static object Part(Type type, string name, string spec, GameObject g, object o)
	{
		string[] w = spec.Split('^');
		object under = w.Length > 1 ? (w[1] == "" ? o : o.GetType().GetField(w[1]).GetValue(o)) : null;
		var child = Engine.NewChild(name, under is Component ? ((Component)under).gameObject : under as GameObject ?? g);
		var added = new List<Component>();
		foreach (string s in w[0].Split(',')) added.Add(child.AddComponent(Script(s)));
		// Filled once all are there, so the part's scripts find each other.
		added.ForEach(Engine.FillSerializedFields);
		return type == typeof(GameObject) ? child : type == typeof(Transform) ? child.transform : (object)child.GetComponent(type);
	}

	// A list or array field given as a count: that many blank entries, objects as children of the scene object (or "N^list": each
	// a child of that list's entry of its index, as a camera rig's parts nest), assets (clips) blank.
	static object Many(Type type, int n, GameObject g, System.Collections.IList under)
	{
		Type e;
		System.Collections.IList list = NewList(type, n, out e);
		for (int i = 0; i < n; i++)
		{
			if (typeof(Component).IsAssignableFrom(e) || e == typeof(GameObject))
			{
				var child = Engine.NewChild(e.Name + i, under == null ? g : ((Component)under[Math.Min(i, under.Count - 1)]).gameObject);
				object v = e == typeof(GameObject) ? child : e == typeof(Transform) ? child.transform : (object)child.AddComponent(e);
				if (v is MonoBehaviour) Engine.FillSerializedFields((Component)v);
				list[i] = v;
			}
			else if (!e.IsValueType) list[i] = Activator.CreateInstance(e);
		}
		return list;
	}

	// A prefab that the game loads by name: the prefab table's entry, its scripts added and its values set as a scene's (tag=T, layer=N on the object).
	static bool FillPrefab(string path, GameObject g)
	{
		string entry;
		if (!prefabs.TryGetValue(path, out entry)) return false;
		string[] w = entry.Split(' ');
		List<Type> types = new List<Type>();
		foreach (string name in w[0].Split('+')) types.Add(Script(name));
		foreach (Type t in types) if (g.GetComponent(t) == null) g.AddComponent(t);
		for (int i = 1; i < w.Length; i++)
		{
			string[] kv = w[i].Split('=');
			if (kv[0] == "tag") g.tag = kv[1];
			else if (kv[0] == "layer") g.layer = int.TryParse(kv[1], out int layer) ? layer : LayerMask.NameToLayer(kv[1]);
			else foreach (Type t in types) Set(g.GetComponent(t), kv[0], kv[1], g);
		}
		foreach (Type t in types) Engine.FillSerializedFields(g.GetComponent(t));
		return true;
	}

	// The script on an object that has this field or property (a game or engine script).
	static Component Holder(GameObject g, string field)
	{
		foreach (var a in new[] { typeof(GM).Assembly, typeof(Engine).Assembly })
			foreach (Type t in a.GetTypes()) if (typeof(Component).IsAssignableFrom(t) && (t.GetField(field) ?? (object)t.GetProperty(field)) != null && g.GetComponent(t) != null) return g.GetComponent(t);
		return null;
	}

	static Type Script(string name)
	{
		return typeof(GM).Assembly.GetType(name) ?? typeof(Engine).Assembly.GetType("UnityEngine." + name) ?? typeof(Engine).Assembly.GetType(name) ?? typeof(PhotonView).Assembly.GetType(name);
	}

	// What the screen shows, as far as a user reads it: each active label's text under its object's name (a text in the level
	// also where it stands), where the players and the things one can walk into (triggers) stand, and the part of the screen a
	// camera shows when split.
	static void Screen()
	{
		foreach (UILabel l in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (l.enabled && l.text != "") Console.WriteLine("screen " + l.name + ": " + l.text.Replace("\n", " | "));
		foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
			if (t.gameObject.activeInHierarchy && t.text != "") Console.WriteLine("screen " + t.name + " at " + t.transform.position + ": " + t.text.Replace("\n", " | "));
		foreach (Collider c in UnityEngine.Object.FindObjectsOfType<Collider>())
			if (c.enabled && (c.isTrigger || c.CompareTag("Player"))) Console.WriteLine("screen " + c.name + " at " + c.bounds.center);
		foreach (Camera c in UnityEngine.Object.FindObjectsOfType<Camera>())
			if (c.enabled && c.rect.width < 1f) Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "screen {0} shows {1:0.##}..{2:0.##} of the width", c.name, c.rect.x, c.rect.x + c.rect.width));
	}

	// A pad plugged in (pad N), its button pressed for one frame (pad N Button: Start, Back, A, B, X, Y, LeftShoulder, RightShoulder),
	// or its left stick held over (pad N Stick X Y, each -1..1) until its next event.
	static void Pad(int pad, string button, Vector2 stick)
	{
		ButtonState r = ButtonState.Released;
		Func<string, ButtonState> b = n => n == button ? ButtonState.Pressed : r;
		GamePad.SetState((PlayerIndex)pad, new GamePadState(true, new GamePadButtons(b("Start"), b("Back"), b("LeftStick"), b("RightStick"), b("LeftShoulder"), b("RightShoulder"), b("A"), b("B"), b("X"), b("Y")),
			new GamePadDPad(b("Up"), b("Down"), b("Left"), b("Right")), new GamePadThumbSticks(new GamePadThumbSticks.StickValue(stick.x, stick.y), new GamePadThumbSticks.StickValue()), new GamePadTriggers()));
		if (button == "" || button == "Stick") return;
		Engine.RunFrame();
		Pad(pad, "", Vector2.zero);
	}

	// Text typed into the input field of an object (the field's own or its input data's), as the keyboard fills it.
	static void Type(string[] w)
	{
		GameObject g = GameObject.Find(w[1]);
		UIInput input = g == null ? null : g.GetComponentInChildren<UIInput>() ?? (g.GetComponent<UIInputData>() != null ? g.GetComponent<UIInputData>().uiInput : null);
		if (input == null) { Console.WriteLine("no input field: " + w[1]); return; }
		input.value = string.Join(" ", w, 2, w.Length - 2);
	}

	// A slider dragged to a value (0 to 1), as the mouse drags it.
	static void Slide(string[] w)
	{
		GameObject g = GameObject.Find(w[1]);
		UIProgressBar bar = g == null ? null : g.GetComponent<UIProgressBar>();
		if (bar == null) { Console.WriteLine("no slider: " + w[1]); return; }
		bar.value = Float(w[2]);
	}

	static void Send(string[] w)
	{
		// The object's name may hold spaces (a list row "file 0"): the words before the method name.
		int i = 2;
		GameObject g = GameObject.Find(w[1]);
		for (; g == null && i + 1 < w.Length; i++) g = GameObject.Find(string.Join(" ", w, 1, i));
		if (g == null) { Console.WriteLine("no such object: " + w[1]); return; }
		if (w.Length == i + 1) { g.SendMessage(w[i]); return; }
		// The argument the click carries, as its handler takes it (text, a number, true or false, an enum member).
		g.SendMessage(w[i], Argument(g, w[i], string.Join(" ", w, i + 1, w.Length - i - 1)));
	}

	// A click's argument is typed where the button's delegate is set up: the text read as the receiving method's parameter.
	static object Argument(GameObject g, string method, string text)
	{
		foreach (MonoBehaviour m in g.GetComponentsInChildren<MonoBehaviour>())
			foreach (System.Reflection.MethodInfo mi in m.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
				if (mi.Name == method && mi.GetParameters().Length == 1) return Value(mi.GetParameters()[0].ParameterType, text);
		return text;
	}

	static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

	static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
