/*
 * A tile-placed logic switch that, in Game or Test state, compares each input of its LogicGate
 * against an expected on/off pattern and fires one of two event lists. Instances join the static
 * logicSwitches list through AddLogicSwitch and leave it through RemoveLogicSwitch. The static
 * Notify methods move every registered switch between editor visuals and gameplay. While enabled,
 * a switch hooks LevelManager's static events, so initialise, post-initialise, reset, ID-clear and
 * target-lookup passes reach both of its event lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LogicSwitch : MonoBehaviour
{
	public GameObject visualRoot;
	public Transform card;
	public Tile _tile;
	public Transform _transform;
	public LogicGate gate;

	public List<EventReference> onPassedConditions = new List<EventReference> ();
	public List<EventReference> onFailedConditions = new List<EventReference> ();

	public string customName = string.Empty;


	private UIEditorNameDisplay editorNameDisplay;
	private Vector3 temp;

	static public LogicSwitch currentLogicSwitch = null;
	public static List<LogicSwitch> logicSwitches = new List<LogicSwitch>();



	/// <summary>
	/// Every handler added here is removed in OnDisable, so a disabled or destroyed switch no
	/// longer receives LevelManager's passes.
	/// </summary>
	private void OnEnable(){
		LevelManager.onInitialiseEvents += InitialiseEvents;
		LevelManager.onPostInitialiseEvents += PostInitialiseEvents;
		LevelManager.onResetEvents += ResetEvents;
		LevelManager.onCheckEvents += CheckEvents;
		LevelManager.getEventsWithTarget += GetEventsWithTarget;
	}
	private void OnDisable(){
		LevelManager.onInitialiseEvents -= InitialiseEvents;
		LevelManager.onPostInitialiseEvents -= PostInitialiseEvents;
		LevelManager.onResetEvents -= ResetEvents;
		LevelManager.onCheckEvents -= CheckEvents;
		LevelManager.getEventsWithTarget -= GetEventsWithTarget;
	}

	void GetEventsWithTarget(EventReceiver er, ref List<EventReference> result, ref List<GameObject> sources)
	{
		EventReceiver.GetReferencesWithTarget(onPassedConditions, this.gameObject, er, ref result, ref sources);
		EventReceiver.GetReferencesWithTarget(onFailedConditions, this.gameObject, er, ref result, ref sources);
	}
	void InitialiseEvents()
	{
		EventReceiver.InitialiseEvents(onPassedConditions, this.gameObject);
		EventReceiver.InitialiseEvents(onFailedConditions, this.gameObject);
	}
	void PostInitialiseEvents()
	{
		EventReceiver.PostInitialiseEvents(onPassedConditions, this.gameObject);
		EventReceiver.PostInitialiseEvents(onFailedConditions, this.gameObject);
	}
	void ResetEvents()
	{
		EventReceiver.ResetEvents(onPassedConditions);
		EventReceiver.ResetEvents(onFailedConditions);
	}
	void CheckEvents(int id)
	{
		// Both lists go by ref, so ClearEventsWithID can replace the lists as well as change their
		// contents.
		EventReceiver.ClearEventsWithID(ref onPassedConditions, id);
		EventReceiver.ClearEventsWithID(ref onFailedConditions, id);
	}

	static public LogicSwitch AddLogicSwitch(Tile t)
	{
		if (t == null || LevelManager.inst == null) {
			Debug.LogError ("ERROR PLACING LOGIC BLOCK");
			return null;
		}
		// The prefab is placed at the tile's top centre and linked both ways, switch to tile and
		// tile to switch, before it is registered. A missing tile or LevelManager logs an error
		// and returns null.
		LogicSwitch ls = Instantiate (LevelManager.inst._logicSwitch, t._centerTop, Quaternion.identity) as LogicSwitch;
		if (ls != null) {
			ls._tile = t;
			t._logicSwitch = ls;
			logicSwitches.Add (ls);
		}

		return ls;
	}

	static public void RemoveLogicSwitch(LogicSwitch lb)
	{
		if (lb != null) {
			if (lb._tile != null) {
				lb._tile._logicSwitch = null;
			}
			if (logicSwitches.Contains (lb)) {
				logicSwitches.Remove (lb);
			}
			// The gate is told of the removal before the GameObject is destroyed. Unity's Destroy
			// takes effect at the end of the frame, after which OnDestroy removes the name
			// display.
			lb.OnRemoveProp ();
			UnityEngine.Object.Destroy (lb.gameObject);
		}
	}

	static public void NotifySwitchesCraftModeStart()
	{
		for (int i = 0; i < logicSwitches.Count; i++) {
			if (logicSwitches [i] != null) {
				logicSwitches [i].OnEnterCraft ();
			}
		}
		UpdateLogicSwitchConnections();

	}

	static public void NotifySwitchesGameModeStart()
	{
		for (int i = 0; i < logicSwitches.Count; i++) {
			if (logicSwitches [i] != null) {
				logicSwitches [i].OnEnterGameplay ();
			}
		}
		HideAllConnections();

	}

	static public void DestroyAllLogicSwitches()
	{

		for (int i = 0; i < logicSwitches.Count; i++) {
			if (logicSwitches [i] != null) {
				Destroy (logicSwitches [i].gameObject);
			}
		}
		logicSwitches.Clear ();
	}

	static public void UpdateLogicSwitchConnections()
	{
		// Connections are refreshed only when the user's visualConnectionLines setting is on;
		// otherwise every switch hides them.
		if (UserManager.master.s.visualConnectionLines) {
			for (int i = 0; i < logicSwitches.Count; i++) {
				if (logicSwitches [i] != null) {
					logicSwitches [i].UpdateConnections();
				}

			}
		} else {
			HideAllConnections ();

		}
	}

	static public void HideAllConnections()
	{
		
		for (int i = 0; i < logicSwitches.Count; i++) {
			if (logicSwitches [i] != null) {
				logicSwitches[i].HideConnections ();
			}
		}
	}

	void Start () {
		// Pads the expected pattern to at least three entries of 1, so by default every input is
		// expected to be on.
		while (gate.logicCombo.Count < 3) {
			gate.logicCombo.Add (1);
		}
		if (GM.inst.state == GameState.Editor) {
			ShowNameDisplay ();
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

		gate.OnEnterGameplay ();
		HideNameDisplay ();
	}

	void Update()
	{
		if (GM.inst.state != GameState.Editor)
			return;

		if (card != null) {
			card.LookAt (CameraManager.inst.actualCamera [0].position);
			// temp keeps x and z at zero, so after LookAt only the yaw survives: the card turns to
			// face the camera but stays upright.
			temp.y = card.localEulerAngles.y;
			card.localEulerAngles = temp;
		}
	}

	public void OnLogicGateChanged(bool state)
	{

		// The incoming state is ignored and recomputed. It passes only if every input matches its
		// logicCombo entry, 1 for on and 0 for off. Example: logicCombo [1,0,1] with inputs on,
		// off, on passes; turning the second input on makes it fail. Outside Game and Test nothing
		// fires.
		if (GM.inst.state == GameState.Game || GM.inst.state == GameState.Test) {
			state = true;
			for (int i = 0; i < gate.inputs.Count; i++) {
				if (((gate.inputs [i].state) ? 1 : 0) != gate.logicCombo [i]) {
					state = false;
				}
			}
			if (state) {
				EventReceiver.FireEvents (onPassedConditions, this.gameObject, this._tile._ID);
			} else {
				EventReceiver.FireEvents (onFailedConditions, this.gameObject, this._tile._ID);
			}
		}
	}

	public void UpdateConnections()
	{

	}


	public void HideConnections()
	{

	}

	public void OnRemoveProp()
	{
		gate.OnRemoveProp ();
	}

	void ShowNameDisplay()
	{
		// The display is created once and reused. An empty or null name keeps it hidden rather
		// than showing a blank label.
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

	public void SetCustomName(string n)
	{
		customName = n;
		if (editorNameDisplay != null) {
			editorNameDisplay.nameLabel.text = customName;
			editorNameDisplay.Toggle (true);
		}
	}

	void OnDestroy()
	{
		if (editorNameDisplay != null) {
			UnityEngine.Object.Destroy (editorNameDisplay._gameObject);
		}
	}
}
