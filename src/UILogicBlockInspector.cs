/*
 * Drives the editor panel for a logic block. Toggle opens it and hands gamepad focus to its
 * container, Show switches the root and calls Refresh, and Refresh writes the block's input count,
 * action count, fire delay and rule into labels. Refresh takes the block from
 * LevelManager.inst.OldTile into cachedLb, and every editing handler then changes that block in
 * place before refreshing. Editing the on-fired actions hands off to UIEventActionPicker, which is
 * given FinishedEditing as its return call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILogicBlockInspector : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so other code reaches the panel through this static; the last instance to wake
	/// replaces any earlier one.
	/// </summary>
	public static UILogicBlockInspector inst = null;
	
	public GameObject root;
	public GameObject backBlocker;
	public GameObject mkbRoot;
	public UIControlPosition positionControl;
	public UIContainer container;
	
	public LogicBlock cachedLb;
	/// <summary>
	/// Tracks whether root is shown, so Show can skip hiding an already hidden panel and Toggle
	/// calls Show only on a change.
	/// </summary>
	private bool visualState = false;
	
	public UILabel onFiredLabel = null;
	public UILabel incomingEvents = null;
	public UILabel delayLabel = null;
	
	/// <summary>
	/// Ordered delay steps in seconds for the cycle buttons; fireDelay must equal an entry exactly
	/// for IndexOf to find it.
	/// </summary>
	public List<float> validDelays;
	
	
	[InspectorNote("Rules","")] public bool noteCampaigns;
	public UILabel rulesLabel;
	
	
	
	
	
	// Initialise
	
	void Awake()
	{
		inst = this;
		mkbRoot.SetActive(false);
	}
	
	
	public void OnSetContainerFocus()
	{
		// The mkbRoot controls appear only when the character's input mode is not Controller.
		mkbRoot.SetActive(GM.theCharacter.inputMode != InputMode.Controller);
		NGUITools.SetActive(backBlocker,false);
	}
	
	public void OnLostContainerFocus()
	{
		LevelManager.inst.uiOpen = false;
		LevelManager.inst.currentEditSubMode = EditSubModes.LogicBlockPlacement;
		
		if (LevelTrigger.currentTrigger != null)
			LevelTrigger.currentTrigger.SetMaterial(false);
		
		mkbRoot.SetActive(false);
		NGUITools.SetActive(backBlocker,true);
		
		LevelManager.inst.OnSelectedNewTile();
		LevelManager.inst.UpdateEditorControllerDisplay(true);
	}
	
	public void ClosePanelMouse()
	{
		GamepadManager.inst.SetUIContainer(null,false);
		if (LevelTrigger.currentTrigger != null)
			LevelTrigger.currentTrigger.SetMaterial(false);
		
		Show(false);
		LevelManager.inst.OnSelectedNewTile();
	}
	
	#region Controls
	public void Refresh()
	{
		// A tile without a logic block leaves the previous cachedLb in place, and with no cached
		// block at all nothing is refreshed.
		if (LevelManager.inst.OldTile != null && LevelManager.inst.OldTile._logicBlock != null)
			cachedLb = LevelManager.inst.OldTile._logicBlock;
		
		if (cachedLb == null)
			return;
		
		positionControl.SetTarget(cachedLb._transform);
		incomingEvents.text = string.Format("[996699]CONNECTED INPUTS [ffffff]{0}",cachedLb.currentReferences.Count);
		onFiredLabel.text = string.Format("[996699]ON FIRED [ffffff]{0} [999999]ACTIONS",cachedLb.onFired.Count);
		
		if (cachedLb.fireDelay < 60)
		{
			if (cachedLb.fireDelay == 0)
				delayLabel.text = "NO DELAY";
			else
				delayLabel.text = string.Format("{0:0.0}S",cachedLb.fireDelay);
		}
		else
		{
			// From 60 seconds up only the minutes component is shown: 90 reads 1 MINUTE and 150
			// reads 2 MINUTES.
			TimeSpan t = new TimeSpan(0,0,(int)cachedLb.fireDelay);
			if (t.Minutes == 1)
				delayLabel.text = "1 MINUTE";
			else
				delayLabel.text = string.Format("{0} MINUTES",t.Minutes);
		}
		
		if (cachedLb.logicType == LogicBlockType.AllInput)
			rulesLabel.text = "ALL INPUTS TO FIRE";
		else if (cachedLb.logicType == LogicBlockType.AnyInput)
			rulesLabel.text = "ANY INPUT TO FIRE";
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
		
		NGUITools.SetActive(backBlocker,true);
	}
	#endregion
	
	#region Editing
	public void OnCycledDelayLeft()
	{
		// A delay that is not in validDelays gives -1, which steps to -2 and wraps to the last
		// entry.
		int index = validDelays.IndexOf(cachedLb.fireDelay);
		
		index -= 1;
		if (index < 0)
			index = validDelays.Count - 1;
		
		cachedLb.fireDelay = validDelays[index];
		// A block connected to another logic block may not go below 1 second, so a lower step
		// jumps to the last entry instead.
		if (cachedLb.fireDelay < (cachedLb.IsConnectedToAnotherLogicBlock ? 1 : 0))
			cachedLb.fireDelay = validDelays[validDelays.Count - 1];
		
		Refresh();
	}
	
	public void OnCycledDelayRight()
	{
		int index = validDelays.IndexOf(cachedLb.fireDelay);
		
		index += 1;
		// For a connected block, wrapping restarts at index 2 and skips the first two steps;
		// otherwise it restarts at 0.
		if (index >= validDelays.Count)
			index = cachedLb.IsConnectedToAnotherLogicBlock ? 2 : 0;
		
		cachedLb.fireDelay = validDelays[index];
		Refresh();
	}
	
	public void OnCycledRulesLeft()
	{
		// Rules are handled as the values 0 and 1 and wrap in both directions.
		int next = ((int)cachedLb.logicType);
		next -= 1;
		if (next < 0)
			next = 1;
		
		cachedLb.logicType = (LogicBlockType)next;
		Refresh();
	}
	
	public void OnCycledRulesRight()
	{
		int next = ((int)cachedLb.logicType);
		next += 1;
		if (next > 1)
			next = 0;
		
		cachedLb.logicType = (LogicBlockType)next;
		Refresh();
	}
	
	public void OnClickedEditOnFired()
	{
		UIEventActionPicker.inst.Toggle(true,cachedLb.onFired,FinishedEditing,cachedLb._transform,"ON FIRED",true);
		root.SetActive(false);
		LevelManager.inst.uiOpen = true;
	}
	
	public void FinishedEditing()
	{
		root.SetActive(true);
		GamepadManager.inst.SetUIContainer(GM.theCharacter.controllerID,container,false,false,false);
		if (cachedLb.IsConnectedToAnotherLogicBlock)
		{
			// On return from the action picker, a connected block is held to the same 1-second
			// minimum that the delay buttons keep.
			if (cachedLb.fireDelay < 1)
				cachedLb.fireDelay = 1;
		}
		Refresh();
	}
	#endregion
}
