/*
 * Drives the editor panel for a random logic node that holds five option action lists. Show first
 * asks LevelManager for the references targeting LogicRandom.currentRandom.receiver and then calls
 * Refresh. Refresh takes the node from LevelManager.inst.OldTile into cachedLr and writes the
 * input count, each option's action count and tick or cross, the random type and the fire delay.
 * Each option button hands its list to UIEventActionPicker with FinishedEditing as the return
 * call, and the delay and type handlers change cachedLr in place and refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILogicRandomInspector : MonoBehaviour
{
	public static UILogicRandomInspector inst = null;
	
	public GameObject root;
	public GameObject backBlocker;
	public GameObject mkbRoot;
	public UIControlPosition positionControl;
	public UIContainer container;
	
	private bool visualState = false;
	public LogicRandom cachedLr;
	
	public UILabel[] eventLabels;
	public UISprite[] checkBoxes;
	public UILabel connectedInputs;
	
	public UILabel randomTypeLabel;
	public UILabel delayLabel;
	
	public List<float> validDelays;
	
	/// <summary>
	/// Filled by Show through GetReferencesWithTarget; only its count is displayed.
	/// </summary>
	private List<EventReference> currentReferences = new List<EventReference>();
	private List<GameObject> currentReferenceObjects = new List<GameObject>();
	
	
	// Initialise
	
	void Awake()
	{
		inst = this;
		mkbRoot.SetActive(false);
	}
	
	
	public void OnSetContainerFocus()
	{
		mkbRoot.SetActive(GM.theCharacter.inputMode != InputMode.Controller);
		NGUITools.SetActive(backBlocker,false);
	}
	
	public void OnLostContainerFocus()
	{
		LevelManager.inst.uiOpen = false;
		LevelManager.inst.currentEditSubMode = EditSubModes.LogicRandomize;
		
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
		if (LevelManager.inst.OldTile != null && LevelManager.inst.OldTile._logicRandom != null)
			cachedLr = LevelManager.inst.OldTile._logicRandom;
		
		if (cachedLr == null)
			return;
		
		positionControl.SetTarget(cachedLr._transform);
		// The input count comes from currentReferences, so it is only as current as the last Show.
		connectedInputs.text = string.Format("[996699]CONNECTED INPUTS [ffffff]{0}",currentReferences.Count);
		
		// eventLabels and checkBoxes must each hold at least five entries, one per option in
		// order.
		eventLabels[0].text = string.Format("[996699]ON FIRED [ffffff]{0} [999999]ACTIONS",cachedLr.onFiredOptionOne.Count);
		eventLabels[1].text = string.Format("[996699]ON FIRED [ffffff]{0} [999999]ACTIONS",cachedLr.onFiredOptionTwo.Count);
		eventLabels[2].text = string.Format("[996699]ON FIRED [ffffff]{0} [999999]ACTIONS",cachedLr.onFiredOptionThree.Count);
		eventLabels[3].text = string.Format("[996699]ON FIRED [ffffff]{0} [999999]ACTIONS",cachedLr.onFiredOptionFour.Count);
		eventLabels[4].text = string.Format("[996699]ON FIRED [ffffff]{0} [999999]ACTIONS",cachedLr.onFiredOptionFive.Count);
		
		// An option shows a tick once it has at least one action and a cross while it is empty.
		checkBoxes[0].spriteName = cachedLr.onFiredOptionOne.Count > 0 ? "icon_Tick" : "icon_Cross";
		checkBoxes[1].spriteName = cachedLr.onFiredOptionTwo.Count > 0 ? "icon_Tick" : "icon_Cross";
		checkBoxes[2].spriteName = cachedLr.onFiredOptionThree.Count > 0 ? "icon_Tick" : "icon_Cross";
		checkBoxes[3].spriteName = cachedLr.onFiredOptionFour.Count > 0 ? "icon_Tick" : "icon_Cross";
		checkBoxes[4].spriteName = cachedLr.onFiredOptionFive.Count > 0 ? "icon_Tick" : "icon_Cross";
		
		if (cachedLr.randomType == RandomType.Random)
			randomTypeLabel.text = "RANDOM";
		else if (cachedLr.randomType == RandomType.NoRepeats)
			randomTypeLabel.text = "NO REPEATS";
		else
			Debug.LogError("Random inspector needs a type label!");
		
		if (cachedLr.fireDelay < 60)
		{
			if (cachedLr.fireDelay == 0)
				delayLabel.text = "NO DELAY";
			else
				delayLabel.text = string.Format("{0:0.0}S",cachedLr.fireDelay);
		}
		else
		{
			// From 60 seconds up only the minutes component is shown, so 90 reads 1 MINUTE.
			TimeSpan t = new TimeSpan(0,0,(int)cachedLr.fireDelay);
			if (t.Minutes == 1)
				delayLabel.text = "1 MINUTE";
			else
				delayLabel.text = string.Format("{0} MINUTES",t.Minutes);
		}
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
		{
			// References are gathered before Refresh so that the connected-inputs label counts
			// them.
			LevelManager.inst.GetReferencesWithTarget(LogicRandom.currentRandom.receiver,out currentReferences,out currentReferenceObjects);
			Refresh();
		}
		
		NGUITools.SetActive(backBlocker,true);
	}
	#endregion
	
	#region Editing
	public void OnClickedOptionOne()
	{
		UIEventActionPicker.inst.Toggle(true,cachedLr.onFiredOptionOne,FinishedEditing,cachedLr._transform,"ON FIRED OPTION ONE",true);
		root.SetActive(false);
		// Besides hiding the panel, the picker's lines and every receiver connection are switched
		// off while an option is edited.
		UIEventActionPicker.inst.DisableLines();
		EventReceiver.DisableAllConnections();
		LevelManager.inst.uiOpen = true;
	}
	
	public void OnClickedOptionTwo()
	{
		UIEventActionPicker.inst.Toggle(true,cachedLr.onFiredOptionTwo,FinishedEditing,cachedLr._transform,"ON FIRED OPTION TWO",true);
		root.SetActive(false);
		UIEventActionPicker.inst.DisableLines();
		EventReceiver.DisableAllConnections();
		LevelManager.inst.uiOpen = true;
	}
	
	public void OnClickedOptionThree()
	{
		UIEventActionPicker.inst.Toggle(true,cachedLr.onFiredOptionThree,FinishedEditing,cachedLr._transform,"ON FIRED OPTION THREE",true);
		root.SetActive(false);
		UIEventActionPicker.inst.DisableLines();
		EventReceiver.DisableAllConnections();
		LevelManager.inst.uiOpen = true;
	}
	
	public void OnClickedOptionFour()
	{
		UIEventActionPicker.inst.Toggle(true,cachedLr.onFiredOptionFour,FinishedEditing,cachedLr._transform,"ON FIRED OPTION FOUR",true);
		root.SetActive(false);
		UIEventActionPicker.inst.DisableLines();
		EventReceiver.DisableAllConnections();
		LevelManager.inst.uiOpen = true;
	}
	
	public void OnClickedOptionFive()
	{
		UIEventActionPicker.inst.Toggle(true,cachedLr.onFiredOptionFive,FinishedEditing,cachedLr._transform,"ON FIRED OPTION FIVE",true);
		root.SetActive(false);
		UIEventActionPicker.inst.DisableLines();
		EventReceiver.DisableAllConnections();
		LevelManager.inst.uiOpen = true;
	}
	
	public void FinishedEditing()
	{
		root.SetActive(true);
		GamepadManager.inst.SetUIContainer(GM.theCharacter.controllerID,container,false,false,false);
		if (cachedLr.IsConnectedToAnotherLogicBlock)
		{
			// On return from the picker, a delay under 1 second is raised to 1 when this node is
			// connected to another logic block.
			if (cachedLr.fireDelay < 1)
				cachedLr.fireDelay = 1;
		}
		Refresh();
	}
	
	public void OnCycledRandomTypeLeft()
	{
		// Only two types exist here, so both directions just swap between them.
		if (cachedLr.randomType == RandomType.Random)
			cachedLr.randomType = RandomType.NoRepeats;
		else
			cachedLr.randomType = RandomType.Random;
		Refresh();
	}
	
	public void OnCycledRandomTypeRight()
	{
		if (cachedLr.randomType == RandomType.Random)
			cachedLr.randomType = RandomType.NoRepeats;
		else
			cachedLr.randomType = RandomType.Random;
		Refresh();
	}
	
	public void OnCycledDelayLeft()
	{
		// A delay that is not in the list gives -1, which steps to -2 and wraps to the last entry.
		int index = validDelays.IndexOf(cachedLr.fireDelay);
		
		index -= 1;
		if (index < 0)
			index = validDelays.Count - 1;
		
		cachedLr.fireDelay = validDelays[index];
		// A connected node may not drop below 1 second, so stepping below that jumps to the last
		// entry.
		if (cachedLr.fireDelay < (cachedLr.IsConnectedToAnotherLogicBlock ? 1 : 0))
			cachedLr.fireDelay = validDelays[validDelays.Count - 1];
		
		Refresh();
	}
	
	public void OnCycledDelayRight()
	{
		int index = validDelays.IndexOf(cachedLr.fireDelay);
		
		index += 1;
		// For a connected node, wrapping resumes at index 2, otherwise at index 0; an unlisted
		// delay gives -1 and so lands on 0.
		if (index >= validDelays.Count)
			index = cachedLr.IsConnectedToAnotherLogicBlock ? 2 : 0;
		
		cachedLr.fireDelay = validDelays[index];
		Refresh();
	}
	#endregion
}
