using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The adventure editor's placing jobs: props, enemies, markers, logic, environment and test play,
// through the handlers the editor's input and panels call.
public class EditorPlacementTests
{
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	// ComponentTests' scene helpers (the editor scene, prefabs, tiles), reused as they are.
	static object CT(string name, params object[] args) { return typeof(ComponentTests).GetMethod(name, Any).Invoke(null, args); }
	// The editor scene with the panels its handlers reach without a null check.
	static LevelManager Editor()
	{
		// A dashboard left by an earlier test's world is not part of this one (a fresh start has none).
		if (!UICreatorDashboard.inst) UICreatorDashboard.inst = null;
		LevelManager lm = (LevelManager)CT("Editor");
		GM.theCharacter.inputMode = InputMode.Mouse;
		// The level manager starts (its own Start) before the editing begins.
		Engine.RunFrames(2);
		foreach (Type ui in new[] { typeof(UIControllerDisplay), typeof(UIEditorErrorPanel), typeof(UIControlPosition), typeof(UIInputData), typeof(UIColorSwatchController), typeof(UIEventActionPicker), typeof(UITriggerInspector),
			typeof(UIEnemySpawnManager), typeof(UIBlockerInspector), typeof(UILogicBlockInspector), typeof(UILogicSwitchInspector) })
			Engine.Place(ui.Name, ui);
		UIEditorNameDisplay names = Prefab("EditorNameDisplay", typeof(UIEditorNameDisplay)).GetComponent<UIEditorNameDisplay>();
		Engine.FillSerializedFields(names);
		UIManager.inst.editorNameDisplayPrefab = names;
		return lm;
	}
	static GameObject Prefab(string name, params Type[] scripts) { return (GameObject)CT("Prefab", name, scripts); }
	static int tiles;
	static Tile NewTile(float x, float z)
	{
		Tile t = (Tile)CT("NewTile", new Vector3(x, 1f, z));
		t._navpoint = new GameObject("NavPoint").transform;
		t._navpoint.parent = t.transform;
		t._navpoint.position = t._centerTop;
		t._ID = ++tiles;
		return t;
	}

	// Calls one of the level manager's own input handlers with the cursor on a tile and the select button just released.
	static void Click(LevelManager lm, string handler, Tile tile)
	{
		typeof(LevelManager).GetField("oldTile", Any).SetValue(lm, tile);
		Input.SetMouseButton(0, true);
		Input.SetMouseButton(0, false);
		typeof(LevelManager).GetMethod(handler, Any).Invoke(lm, null);
	}

	// A prefab's blank parts as the scene loader gives them, but no link to the scene's own scripts
	// (a prefab holds none).
	static void FillPrefab(Component c)
	{
		var empty = new List<FieldInfo>();
		foreach (FieldInfo f in c.GetType().GetFields())
			if (f.GetValue(c) == null && f.FieldType.Assembly == typeof(Prop).Assembly && typeof(Component).IsAssignableFrom(f.FieldType)) empty.Add(f);
		Engine.FillSerializedFields(c);
		foreach (FieldInfo f in empty) f.SetValue(c, null);
	}

	// A prop template filed in the palette under its type.
	static Prop PropPrefab(string name, PropType type, params Type[] scripts)
	{
		var all = new List<Type> { typeof(Prop) };
		all.AddRange(scripts);
		Prop p = Prefab(name, all.ToArray()).GetComponent<Prop>();
		p.type = type;
		p.tileBlockArea = p.gameObject.AddComponent<Renderer>();
		FillPrefab(p);
		p.colorLookup = -1;
		string cat = type.ToString();
		if (!PropManager.inst._allPropObjects.ContainsKey(cat)) PropManager.inst._allPropObjects[cat] = new List<Prop>();
		PropManager.inst._allPropObjects[cat].Add(p);
		return p;
	}

	static Prop TeleporterPrefab(TeleportType kind)
	{
		Prop p = PropPrefab("Teleporter" + kind, PropType.TELEPORTER, typeof(Teleporter), typeof(BoxCollider));
		p.category = PropCategory.Interactive;
		Teleporter t = p.attachedTeleporter = p.GetComponent<Teleporter>();
		t._prop = p;
		t.teleportType = kind;
		t.trigger = p.GetComponent<BoxCollider>();
		t.visualOn = Prefab("On");
		t.visualOff = Prefab("Off");
		t.visualOn.transform.parent = t.visualOff.transform.parent = p.transform;
		FillPrefab(t);
		t.teleportToLocation = null;
		return p;
	}

	// The props palette with a template picked: the editor previews it on the hovered tile and the
	// select button puts it down (Input_Props).
	static Prop PlaceFromPalette(LevelManager lm, Prop template, EditSubModes mode, Tile tile)
	{
		Toolbar<UIToolbarProps>(ToolbarType.Prop).cachedProp = template;
		lm.currentEditMode = EditModes.Props;
		lm.currentEditSubMode = mode;
		lm.uiOpen = false;
		typeof(LevelManager).GetField("oldTile", Any).SetValue(lm, tile);
		PropManager.inst.UpdatePreviewProp();
		Click(lm, "Input_Props", tile);
		return tile.AttachedProp;
	}

	// The editor scene's palette of a kind.
	static UIToolbar Toolbar<T>(ToolbarType type) where T : UIToolbar
	{
		if (!UIToolbar.toolbars.ContainsKey((int)type) || !UIToolbar.toolbars[(int)type])
		{
			GameObject g = new GameObject(typeof(T).Name);
			g.SetActive(false);
			g.AddComponent<T>().type = type;
			Engine.FillSerializedFields(g.GetComponent<T>());
			g.SetActive(true);
		}
		return UIToolbar.toolbars[(int)type];
	}

	static UIPropControlManager PropPanel()
	{
		return Engine.Place<UIPropControlManager>("PropControl");
	}

	// The enemies palette with a rat picked, in the enemy placing mode, and the enemy panel.
	static UIEnemyControlManager EnemyPalette(LevelManager lm)
	{
		UIEnemyControlManager panel = Engine.Place("EnemyControl", typeof(UIEnemyControlManager), typeof(UIContainer)).GetComponent<UIEnemyControlManager>();
		EnemyMarker template = Prefab("Card_Rat", typeof(EnemyMarker)).GetComponent<EnemyMarker>();
		CT("Rig", template);
		EnemyManager.inst._allEnemies["MELEE"] = new List<EnemyMarker> { template };
		UIEnemySample.selectedItemName = "Card_Rat";
		UIEnemySample.selectedItemCategory = "MELEE";
		Toolbar<UIToolbarEnemies>(ToolbarType.Enemy).cachedEnemySample = new GameObject("Sample").AddComponent<UIEnemySample>();
		lm.currentEditMode = EditModes.Enemies;
		lm.currentEditSubMode = EditSubModes.Enemies;
		return panel;
	}

	// The event picker's own parts: the receiver buttons and the action toggles it fills.
	static UIEventActionPicker Picker()
	{
		UIEventActionPicker picker = UIEventActionPicker.inst;
		picker.availableButtonPrefab = Prefab("AvailableButton", typeof(UIEventActionButton)).GetComponent<UIEventActionButton>();
		picker.attachedButtonPrefab = Prefab("AttachedButton", typeof(UIEventActionButton)).GetComponent<UIEventActionButton>();
		Engine.FillSerializedFields(picker.availableButtonPrefab);
		Engine.FillSerializedFields(picker.attachedButtonPrefab);
		for (int i = 0; i < 4; i++)
		{
			UIEventActionToggle toggle = Engine.Place<UIEventActionToggle>("ActionToggle" + i);
			toggle._gameObject = toggle.gameObject;
			picker.actionToggles.Add(toggle);
		}
		return picker;
	}

	// A gate prop: a receiver of OPEN and CLOSE events.
	static Prop GatePrefab()
	{
		Prop p = PropPrefab("Gate01", PropType.GATE, typeof(Gate), typeof(EventReceiver_Gate));
		p.category = PropCategory.Interactive;
		p._gate = p.GetComponent<Gate>();
		p._gate.gate = p.transform;
		EventReceiver_Gate r = p.GetComponent<EventReceiver_Gate>();
		r._prop = p;
		r._gate = p._gate;
		r.receiverType = ReceiverType.Gate;
		return p;
	}

	// Trigger rules: a trigger set to fire once fires its events on the first entry only; one that
	// repeats fires them on every new entry (after leaving), but not twice for a player already inside.
	[Fact]
	public void A_fire_once_trigger_fires_on_the_first_entry_only_and_a_repeating_one_on_each_entry()
	{
		LevelManager lm = Editor();
		LevelTrigger prefab = Prefab("Trigger", typeof(BoxCollider), typeof(LevelTrigger)).GetComponent<LevelTrigger>();
		CT("Rig", prefab);
		LevelTriggerManager.inst.triggerPrefab = prefab;
		Tile gt = NewTile(4f, 0f);
		Gate gate = PlaceFromPalette(lm, GatePrefab(), EditSubModes.PropInteractive, gt)._gate;
		LevelTrigger once = LevelTriggerManager.inst.AddTrigger(NewTile(0f, 0f));
		LevelTrigger again = LevelTriggerManager.inst.AddTrigger(NewTile(0f, 4f));
		once.firesOnce = true;
		foreach (LevelTrigger t in new[] { once, again })
			t.onTriggerEnter.Add(new EventReference { id = gt._ID, tile = gt, action = "OPEN" });
		lm.currentEditMode = EditModes.Test;
		GM.inst.state = GameState.Test;
		LevelTriggerManager.inst.NotifyTriggersGameModeStart();
		CharController player = (CharController)CT("SpawnPlayer", lm);
		player.gameObject.tag = "Player";
		Collider body = player.GetComponent<Collider>();
		Func<LevelTrigger, bool> enter = t => { gate.open = false; t.OnTriggerEnter(body); return gate.open; };

		Assert.True(enter(once));
		once.OnTriggerExit(body);
		Assert.False(enter(once));
		Assert.True(enter(again));
		Assert.False(enter(again));
		again.OnTriggerExit(body);
		Assert.True(enter(again));
	}

	// Random rule: a no-repeat random block fires each of its wired options once before any of
	// them again (five fires open all five gates).
	[Fact]
	public void A_no_repeat_random_block_fires_every_option_once_before_repeating()
	{
		LevelManager lm = Editor();
		LogicRandom prefab = Prefab("LogicRandom", typeof(LogicRandom), typeof(EventReceiver_LogicRandom)).GetComponent<LogicRandom>();
		prefab.receiver = prefab.GetComponent<EventReceiver_LogicRandom>();
		prefab.receiver.random = prefab;
		lm._logicRandom = prefab;
		GameObject ui = new GameObject("LogicRandomInspector");
		ui.SetActive(false);
		UILogicRandomInspector inspector = ui.AddComponent<UILogicRandomInspector>();
		inspector.eventLabels = Array.ConvertAll(new int[5], i => new GameObject("Label").AddComponent<UILabel>());
		inspector.checkBoxes = Array.ConvertAll(new int[5], i => new GameObject("Check").AddComponent<UISprite>());
		Engine.FillSerializedFields(inspector);
		ui.SetActive(true);
		Tile rt = NewTile(0f, 0f);
		lm.currentEditSubMode = EditSubModes.LogicRandomize;
		Click(lm, "Input_LogicRandomPlacement", rt);
		LogicRandom random = rt._logicRandom;
		random.randomType = RandomType.NoRepeats;
		Prop template = GatePrefab();
		var gates = new List<Gate>();
		foreach (List<EventReference> option in new[] { random.onFiredOptionOne, random.onFiredOptionTwo, random.onFiredOptionThree, random.onFiredOptionFour, random.onFiredOptionFive })
		{
			Tile gt = NewTile(2f * (gates.Count + 1), 3f);
			gates.Add(PlaceFromPalette(lm, template, EditSubModes.PropInteractive, gt)._gate);
			option.Add(new EventReference { id = gt._ID, tile = gt, action = "OPEN" });
		}
		GM.inst.state = GameState.Test;
		LogicRandom.NotifyBlocksGameModeStart();

		for (int i = 0; i < 5; i++) random.receiver.FireEvent("FIRE", null, -1);
		Assert.True(gates.TrueForAll(g => g.open));
	}


}
