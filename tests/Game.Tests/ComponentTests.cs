using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The scene components placed on tiles, props and characters (markers, interactive objects,
// spawners), driven through the editor, level and character code that uses them.
public class ComponentTests
{
	// The adventure editor as its scene holds it: the booted game plus a LevelManager.
	static LevelManager Editor()
	{
		Host.Boot();
		Host.RunUntil(() => Application.loadedLevelName == "_Menu", 400);
		Engine.LoadScene("_Adventure");
		UnityEngine.Object.DestroyImmediate(LevelManager.inst.gameObject);
		// A creator dashboard left by an earlier test's world is no part of this scene (with it, the level
		// manager's Start would open a new adventure over the level the test builds).
		if (!UICreatorDashboard.inst) UICreatorDashboard.inst = null;
		GM.inst.state = GameState.Editor;
		GM.theCharacter.charClass = Classes.Fighter;
		GM.theCharacter.currentLoadout = new List<AbilityType>();
		GM.theCharacter.equippedItems.Clear();
		foreach (string visual in new[] { "SwordSteelShort", "ShieldWoodRound" })
			Item.loadedItemVisuals[visual] = Prefab(visual, typeof(ItemVisual)).GetComponent<ItemVisual>();
		IC.inst.masterID = 0;
		GM.theCharacter.controllerID = 0;
		var g = new GameObject("LevelManager");
		g.SetActive(false);
		LevelManager lm = g.AddComponent<LevelManager>();
		lm.marquee = new GameObject("marquee", typeof(Renderer)).transform;
		lm.indicator = new GameObject("indicator", typeof(Rigidbody), typeof(Renderer)).transform;
		lm._groundMesh = new GameObject("ground", typeof(Renderer)).AddComponent<MeshFilter>();
		lm.spawnEffect = Prefab("SpawnEffect").transform;
		lm.menuMain = Engine.Place<UITogglePanel>("EditorMenu");
		Engine.FillSerializedFields(lm);
		g.SetActive(true);
		foreach (FieldInfo f in typeof(ItemProgressManager).GetFields())
			if (f.FieldType == typeof(AnimationCurve) && f.GetValue(ItemProgressManager.inst) == null)
				f.SetValue(ItemProgressManager.inst, new AnimationCurve(new Keyframe(0f, 100f), new Keyframe(100f, 100f)));
		foreach (FieldInfo f in typeof(SoundManager).GetFields())
			if (f.FieldType == typeof(AudioClip[])) f.SetValue(SoundManager.inst, new AudioClip[] { new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip() });
		PoolManager.inst.numberPrefab = Prefab("Number", typeof(Multiplier)).GetComponent<Multiplier>();
		Engine.FillSerializedFields(PoolManager.inst.numberPrefab);
		UIManager.inst.editorStatusPanel = Engine.Place<UITogglePanel>("EditorStatus");
		UIManager.inst.playerDisplayPrefab = Prefab("PlayerDisplay", typeof(UIPlayerDisplay));
		Engine.FillSerializedFields(UIManager.inst.playerDisplayPrefab.GetComponent<UIPlayerDisplay>());
		CameraManager cm = Engine.Place<CameraManager>("CameraManager");
		foreach (FieldInfo f in typeof(CameraManager).GetFields())
		{
			Type e = f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? f.FieldType.GetGenericArguments()[0] : null;
			if (e == null || f.Name == "localCoopTarget") continue;
			var list = (System.Collections.IList)f.GetValue(cm);
			for (int i = f.Name == "targetTransform" || f.Name == "playerTargets" || f.Name == "_transform" ? 1 : 2; i > 0; i--)
			{
				object v = e == typeof(Transform) ? new GameObject(f.Name).transform : typeof(Component).IsAssignableFrom(e) ? new GameObject(f.Name).AddComponent(e) : e.IsValueType ? Activator.CreateInstance(e) : null;
				if (v is Component c && !(v is Transform)) Engine.FillSerializedFields(c);
				list.Add(v);
			}
		}
		GamepadManager.inst.containerStack[IC.inst.masterID] = new Stack<UIContainer>();
		AdventureManager.inst.currentAdventure = new Adventure();
		foreach (Type ui in new[] { typeof(UIPanelPlayerStatsDetails), typeof(UICharacterPanel), typeof(UIItemDisplay), typeof(UIItemPickupPanel), typeof(UIPlayerInfo), typeof(UICharacterDamageBorder), typeof(DayNightManager), typeof(UIHintManager), typeof(UISecondaryAttack) })
			Engine.Place(ui.Name, ui);
		return lm;
	}

	// A prefab: an asset outside the scene that Instantiate copies.
	static GameObject Prefab(string name, params Type[] scripts)
	{
		var g = (GameObject)Resources.Load("prefab/" + Guid.NewGuid().ToString("N") + "/" + name, typeof(GameObject));
		foreach (Type t in scripts) g.AddComponent(t);
		return g;
	}

	// A networked prefab that PhotonNetwork.Instantiate loads from Resources by name, made afresh.
	static T ResourcePrefab<T>(string name) where T : Component
	{
		Resources.UnloadAsset(Resources.Load(name, typeof(GameObject)));
		GameObject g = (GameObject)Resources.Load(name, typeof(GameObject));
		g.AddComponent<Rigidbody>();
		g.AddComponent<CapsuleCollider>();
		PhotonView view = g.AddComponent<PhotonView>();
		T c = g.AddComponent<T>();
		typeof(T).GetField("_pview").SetValue(c, view);
		return c;
	}

	// A prefab's own parts: each unset Transform or GameObject field gets a child of the prefab, the rest
	// what a saved reference would hold.
	static void Rig(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields())
			if ((f.FieldType == typeof(Transform) || f.FieldType == typeof(GameObject)) && f.GetValue(c) == null)
			{
				GameObject part = Prefab(f.Name);
				part.transform.parent = c.transform;
				f.SetValue(c, f.FieldType == typeof(Transform) ? (object)part.transform : part);
			}
		Engine.FillSerializedFields(c);
	}

	static Tile NewTile(Vector3 top)
	{
		Tile prefab = Prefab("Tile", typeof(Tile), typeof(BoxCollider), typeof(Renderer)).GetComponent<Tile>();
		prefab._mask = prefab.GetComponent<Renderer>();
		prefab._collider = prefab.GetComponent<BoxCollider>();
		Tile t = (Tile)UnityEngine.Object.Instantiate(prefab, top - Vector3.up, Quaternion.identity);
		t._Type = TileType.Level;
		t._centerTop = top;
		t._centerBottom = top - Vector3.up;
		return t;
	}

	// Places a HIDDEN marker prop as the editor does: the marker mode's preview is put down on the hovered tile.
	static Prop PlaceMarker(LevelManager lm, EditSubModes mode, Tile tile)
	{
		lm.currentEditSubMode = mode;
		typeof(LevelManager).GetField("oldTile", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(lm, tile);
		PropManager.inst.UpdatePreviewProp();
		return PropManager.inst.DetachPreviewProp(tile);
	}

	static Prop MarkerPrefab(string name, params Type[] scripts)
	{
		var all = new List<Type> { typeof(Prop) };
		all.AddRange(scripts);
		Prop p = Prefab(name, all.ToArray()).GetComponent<Prop>();
		p.type = PropType.HIDDEN;
		p.tileBlockArea = p.gameObject.AddComponent<Renderer>();
		if (!PropManager.inst._allPropObjects.ContainsKey("HIDDEN")) PropManager.inst._allPropObjects["HIDDEN"] = new List<Prop>();
		PropManager.inst._allPropObjects["HIDDEN"].Add(p);
		return p;
	}

	// The level's play start: the master player is spawned at the spawn marker (LevelManager.SpawnPlayer).
	static CharController SpawnPlayer(LevelManager lm)
	{
		CharController c = ResourcePrefab<CharController>(GM.theCharacter.prefabName);
		c._renderer = c.gameObject.AddComponent<Renderer>();
		c.fireSwordActive = false;
		Rig(c);
		lm.StartCoroutine((System.Collections.IEnumerator)typeof(LevelManager).GetMethod("SpawnPlayer", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(lm, new object[] { IC.inst.masterID, false }));
		Engine.RunFrames(2);
		return GM.theCharacter.controller;
	}

	// A test run with the master player spawned (no spawn marker: the level's fallback point).
	static CharController TestRun(out LevelManager lm)
	{
		lm = Editor();
		lm.currentEditMode = EditModes.Test;
		GM.inst.state = GameState.Test;
		return SpawnPlayer(lm);
	}

	static void Interact(CharController player, Component thing)
	{
		thing.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
		Assert.Same(thing.GetComponent<InteractiveObject>(), player.nearestPickup);
		typeof(CharController).GetMethod("ProcessInteractiveObject", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(player, null);
	}

	[Fact]
	public void FlickingASwitchOpensTheGateWiredToIt()
	{
		LevelManager lm;
		CharController player = TestRun(out lm);
		GameObject lever = Prefab("Lever", typeof(Switch), typeof(InteractiveObject));
		lever.GetComponent<Switch>().visual = lever.transform;
		lever.GetComponent<Switch>().activate = Switch.SwitchActivation.Interact;
		lever.GetComponent<InteractiveObject>().objectType = InteractiveObject.InteractiveObjectType.Switch;
		lever.GetComponent<InteractiveObject>().linkedSwitch = lever.GetComponent<Switch>();
		GameObject door = Prefab("Gate01", typeof(Gate), typeof(LogicGate));
		door.GetComponent<Gate>().gate = door.transform;
		Switch s = ((GameObject)UnityEngine.Object.Instantiate(lever)).GetComponent<Switch>();
		LogicGate g = ((GameObject)UnityEngine.Object.Instantiate(door)).GetComponent<LogicGate>();
		g.inputs.Add(s);
		g.OnEnterGameplay();

		Interact(player, s);

		Assert.True(s.state);
		Assert.True(g.GetComponent<Gate>().open);
	}
}
