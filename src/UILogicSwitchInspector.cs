/*
 * Drives the editor panel for a logic switch whose gate collects switch inputs and runs one action
 * list on passed conditions and another on failed. Refresh takes the switch from
 * LevelManager.inst.OldTile into cachedSwitch, fills one switchUI row per gate input, and writes
 * the two action counts and the input count. The delete handlers unlink a switch and a gate in
 * both directions, starting from whichever of the two is Prop.currentProp, then rebuild the gate's
 * connections and refresh. Editing either action list goes through UIEventActionPicker, which
 * returns through FinishedEditing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILogicSwitchInspector : MonoBehaviour
{
	public static UILogicSwitchInspector inst = null;
	
	public GameObject root;
	/// <summary>
	/// Several blockers are kept here, and ToggleBlockers switches them all together.
	/// </summary>
	public GameObject[] backBlockers;
	public GameObject mkbRoot;
	public UIControlPosition positionControl;
	public UIContainer container;
	
	public LogicSwitch cachedSwitch;
	private bool visualState = false;
	
	public UILabel onPassedLabel;
	public UILabel onFailedLabel;
	
	public UILabel inputsLabel;
	public UISwitchConnection[] switchUI;
	
	
	// Initialise
	
	void Awake()
	{
		inst = this;
		mkbRoot.SetActive(false);
	}
	
	
	public void OnSetContainerFocus()
	{
		mkbRoot.SetActive(GM.theCharacter.inputMode != InputMode.Controller);
		ToggleBlockers(false);
	}
	
	public void OnLostContainerFocus()
	{
		LevelManager.inst.uiOpen = false;
		LevelManager.inst.currentEditSubMode = EditSubModes.LogicSwitchPlacement;
		
		if (LevelTrigger.currentTrigger != null)
			LevelTrigger.currentTrigger.SetMaterial(false);
		
		mkbRoot.SetActive(false);
		ToggleBlockers(true);
		
		LevelManager.inst.OnSelectedNewTile();
		LevelManager.inst.UpdateEditorControllerDisplay(true);
	}
	
	public void ClosePanelMouse()
	{
		Show(false);
		GamepadManager.inst.SetUIContainer(null,false);
		if (LevelTrigger.currentTrigger != null)
			LevelTrigger.currentTrigger.SetMaterial(false);
		
		// The tile is reselected only under controller input.
		if (GM.theCharacter.inputMode == InputMode.Controller)
			LevelManager.inst.OnSelectedNewTile();
	}
	
	#region Controls
	public void Refresh()
	{
		if (LevelManager.inst.OldTile != null && LevelManager.inst.OldTile._logicSwitch != null)
			cachedSwitch = LevelManager.inst.OldTile._logicSwitch;
		
		if (cachedSwitch == null)
			return;
		
		positionControl.SetTarget(cachedSwitch.transform);
		
		// Inputs
		for (int i = 0; i < switchUI.Length; i ++)
		{
			// Rows beyond the gate's input count are populated with nulls and false.
			if (cachedSwitch.gate.inputs.Count > i)
				switchUI[i].Populate(cachedSwitch.gate,cachedSwitch.gate.inputs[i],cachedSwitch.gate.GetRequirement(i));
			else
				switchUI[i].Populate(null,null,false);
		}
		
		onPassedLabel.text = string.Format("[996699]ON PASSED CONDITIONS [ffffff]{0} [999999]ACTIONS",cachedSwitch.onPassedConditions.Count);
		onFailedLabel.text = string.Format("[996699]ON FAILED CONDITIONS [ffffff]{0} [999999]ACTIONS",cachedSwitch.onFailedConditions.Count);
		inputsLabel.text = string.Format("[996699]CONNECTED INPUTS [ffffff]{0}",cachedSwitch.gate.inputs.Count);
	}
	
	public void Toggle(bool state)
	{
		LevelManager.inst.uiOpen = state;
		
		if (state != visualState)
			Show(state);
		
		if (state)
		{
			IC.inst.ConsumeClick();
			GamepadManager.inst.SetUIContainer(IC.inst.masterID,container,false,false,true);
		}
		else
		{
		
		}
	}
	
	public void Show(bool state)
	{
		if (!state && !visualState)
			return;
		
		visualState = state;
		root.SetActive(state);
		
		if (state)
			Refresh();
		
		ToggleBlockers(true);
	}
	
	private void ToggleBlockers(bool state)
	{
		for (int i = 0; i < backBlockers.Length; i ++)
			backBlockers[i].SetActive(state);
	}
	#endregion
	
	#region Editing
	public void OnSetLogicConnection1On() { OnSetLogicConnection(1,true); }
	public void OnSetLogicConnection1Off() { OnSetLogicConnection(1,false); }
	public void OnSetLogicConnection2On() { OnSetLogicConnection(2,true); }
	public void OnSetLogicConnection2Off() { OnSetLogicConnection(2,false); }
	public void OnSetLogicConnection3On() { OnSetLogicConnection(3,true); }
	public void OnSetLogicConnection3Off() { OnSetLogicConnection(3,false); }
	
	public void OnDeleteLogicConnection1() { OnDeleteLogicConnection(1); }
	public void OnDeleteLogicConnection2() { OnDeleteLogicConnection(2); }
	public void OnDeleteLogicConnection3() { OnDeleteLogicConnection(3); }
	
	private void OnDeleteLogicConnection(int connection)
	{
		// The delete buttons number connections from 1, while the lists are indexed from 0.
		connection -= 1;
		if (Prop.currentProp.type == PropType.SWITCH)
		{
			// isSender = switch
			Switch sendSwitch = Prop.currentProp.GetComponent<Switch>();
			if (sendSwitch != null)
			{
				// With a switch selected, the index picks one of its targets, and the link is
				// removed only when that target carries a LogicGate.
				LogicGate rec = sendSwitch.targets[connection].GetComponent<LogicGate>();
				
				if (rec != null)
				{
					// Removing the link from both the switch's targets and the gate's inputs keeps
					// the two sides matched before the gate rebuilds.
					sendSwitch.targets.RemoveAt(connection);
					if (rec.inputs.Contains(sendSwitch))
						rec.inputs.Remove(sendSwitch);
					rec.RebuildConnections();
				}
					
			}
		}
		else if (Prop.currentProp.logicGate != null)
		{
			// receivesSwitch = gate
			LogicGate rec = Prop.currentProp.logicGate;
			// With a gate selected, the index picks one of the gate's inputs instead, and that
			// switch then drops the gate from its targets.
			Switch sendSwitch = rec.inputs[connection];
			
			if (sendSwitch.targets.Contains(rec.gameObject))
				sendSwitch.targets.Remove(rec.gameObject);
			
			if (rec.inputs.Contains(sendSwitch))
				rec.inputs.Remove(sendSwitch);
			
			rec.RebuildConnections();
		}
		
		Refresh();
		// Sets the container's current control state to true once the rows are repopulated.
		container.currentControl.SetState(true);
	}
	
	private void OnSetLogicConnection(int connection, bool state)
	{
	}
	
	public void OnClickedEditOnPassed()
	{
		UIEventActionPicker.inst.Toggle(true,cachedSwitch.onPassedConditions,FinishedEditing,cachedSwitch.transform,"ON PASSED",true);
		root.SetActive(false);
		LevelManager.inst.uiOpen = true;
	}
	
	public void OnClickedEditOnFailed()
	{
		UIEventActionPicker.inst.Toggle(true,cachedSwitch.onFailedConditions,FinishedEditing,cachedSwitch.transform,"ON FAILED",true);
		root.SetActive(false);
		LevelManager.inst.uiOpen = true;
	}
	
	public void FinishedEditing()
	{
		root.SetActive(true);
		GamepadManager.inst.SetUIContainer(GM.theCharacter.controllerID,container,false,false,false);
		// visualState is also set to true here, so that a later Show(false) is not skipped.
		visualState = true;
		Refresh();
	}
	#endregion
}
