/*
 * A tile-placed marker that holds an environment effect and a time-of-day setting, tracked in the
 * static logicVFXs list by AddLogicVFX and RemoveVFX. In the editor it shows its visual root, a
 * camera-facing card and a name label; on entering gameplay the visuals and label are hidden.
 * SetVFX applies the stored settings to the current adventure and the camera.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System;

public class LogicVFX : MonoBehaviour
{
	public Tile _tile;
	public Transform _transform;
	public GameObject visualRoot;
	public EventReceiver_LogicVFX receiver;
	public Transform card;

	float nextUpdate = 0;
	public string customName = string.Empty;


	private UIEditorNameDisplay editorNameDisplay;

	static public LogicVFX currentLogicVFX = null;
	public static List<LogicVFX> logicVFXs = new List<LogicVFX>();



	public EnvEffectType envEffectType = 0;
	public float effectIntensity = 0.5f;

	public float timeOfDay = 0f;
	public TimeOfDayMoveType timeOfDayMove = 0;



	public static LogicVFX currentVFX = null;
	Vector3 temp = Vector3.zero;

	/// <summary>
	/// Places the prefab at the tile's top centre, links tile and marker both ways and registers
	/// the marker. It logs an error and returns null when the tile or LevelManager is missing.
	/// </summary>
	public static LogicVFX AddLogicVFX(Tile t)
	{
		if (t == null || LevelManager.inst == null) {
			Debug.LogError ("ERROR PLACING LOGIC VFX");
			return null;
		}
		LogicVFX ls = Instantiate (LevelManager.inst._logicVFX, t._centerTop, Quaternion.identity) as LogicVFX;
		if (ls != null) {
			ls._tile = t;
			t._logicVFX = ls;
			logicVFXs.Add (ls);
		}

		return ls;
	}

	public static void RemoveVFX(LogicVFX cs)
	{
		if (cs != null) {
			if (cs._tile != null) {
				cs._tile._logicVFX = null;
			}
			if (logicVFXs.Contains (cs)) {
				logicVFXs.Remove (cs);
			}
			Destroy (cs.gameObject);
		}
	}

	public static void NotifyBlocksCraftModeStart()
	{
		for (int i = 0; i < logicVFXs.Count; i++) {
			if (logicVFXs [i] != null) {
				logicVFXs [i].OnEnterCraft ();
			}
		}

	}

	public static void NotifyBlocksGameModeStart()
	{
		for (int i = 0; i < logicVFXs.Count; i++) {
			if (logicVFXs [i] != null) {
				logicVFXs [i].OnEnterGameplay ();
			}
		}

	}

	public static void DestroyAllLogicVFX()
	{

		for (int i = 0; i < logicVFXs.Count; i++) {
			if (logicVFXs [i] != null) {
				Destroy (logicVFXs [i].gameObject);
			}
		}
		logicVFXs.Clear ();
	}

	void Start ()
	{
		if (GM.inst.state == GameState.Editor) {
			ShowNameDisplay ();
		}
	}

	void Update()
	{
		if (GM.inst.state != GameState.Editor)
			return;

		if (card != null) {
			card.LookAt (CameraManager.inst.actualCamera [0].position);
			// Only the yaw is copied into temp, whose x and z stay zero, so the card faces the
			// camera while staying upright.
			temp.y = card.localEulerAngles.y;
			card.localEulerAngles = temp;
		}
	}

	public void OnEnterCraft()
	{
		if (visualRoot != null) {
			visualRoot.SetActive (true);
		}
		ShowNameDisplay ();
	}

	public void OnEnterGameplay()
	{
		if (visualRoot != null) {
			visualRoot.SetActive (false);
		}
		HideNameDisplay ();
	}

	void ShowNameDisplay()
	{
		if (editorNameDisplay == null) {
			editorNameDisplay = UIManager.inst.DeployEditorNameDisplay (_transform);
			editorNameDisplay.nameLabel.text = customName;
		}
		if (editorNameDisplay != null) {
			if (string.IsNullOrEmpty (customName)) {
				editorNameDisplay.Toggle (false);
			} else {
				editorNameDisplay.Toggle (true);
			}
		}

	}

	void HideNameDisplay()
	{
		if (editorNameDisplay != null) {
			editorNameDisplay.Toggle (false);
		}
	}

	public void SetSelected(bool state)
	{
	}

	public void SetCustomName(string n)
	{
		customName = n;
		if (editorNameDisplay != null) {
			editorNameDisplay.nameLabel.text = customName;
			editorNameDisplay.Toggle (true);
		} else {
			ShowNameDisplay ();
		}
	}

	void OnDestroy()
	{
		if (editorNameDisplay != null) {
			UnityEngine.Object.Destroy (editorNameDisplay._gameObject);
		}
	}

	public void SetVFX()
	{
		// Every slot of the adventure's cached effect arrays is overwritten with this marker's
		// type and intensity, then applied through SetEvnEffects. cachedEffectIntensity must be at
		// least as long as cachedEffectType. Example: with two slots, both get this type and
		// intensity 0.5, and SetEvnEffects runs for indices 0 and 1.
		for(int i = 0; i < AdventureManager.inst.currentAdventure.cachedEffectType.Length;i++){
			AdventureManager.inst.currentAdventure.cachedEffectType [i] = (int)envEffectType;
			AdventureManager.inst.currentAdventure.cachedEffectIntensity [i] = effectIntensity;
			CameraManager.inst.SetEvnEffects (true,i);
		}
		// Forward and Backwards move toward timeOfDay in that direction; any other mode restores
		// the adventure's cached time of day.
		if (timeOfDayMove == TimeOfDayMoveType.Forward) {
			DayNightManager.inst.Change (timeOfDay, false, true, false);
		} else if (timeOfDayMove == TimeOfDayMoveType.Backwards) {
			DayNightManager.inst.Change (timeOfDay, false, false, false);
		} else {
			DayNightManager.inst.Change (AdventureManager.inst.currentAdventure.timeOfDayCached,true,true,true);
		}
	}
}
