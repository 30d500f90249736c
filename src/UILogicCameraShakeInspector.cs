/*
 * Drives the editor panel for a camera shake. Toggle opens it and gives its container gamepad
 * focus, Show switches the root and calls Refresh, and Refresh takes the shake from
 * LevelManager.inst.OldTile into cachedShake and writes its radius and magnitude to labels. The
 * four cycle handlers step cachedShake through its own availableMagnitudes and availableRadius
 * lists, wrapping at both ends, and then refresh.
 */
using System;
using UnityEngine;

public class UILogicCameraShakeInspector : MonoBehaviour
{
	public static UILogicCameraShakeInspector inst = null;
	
	public GameObject root;
	public GameObject backBlocker;
	public GameObject mkbRoot;
	public UIControlPosition positionControl;
	public UIContainer container;
	
	private bool visualState = false;
	public LogicCameraShake cachedShake;
	
	public UILabel radiusLabel;
	public UILabel magnitudeLabel;
	
	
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
		// Clears the open-UI flag and returns the editor to the camera shake sub-mode before the
		// tile is reselected.
		LevelManager.inst.uiOpen = false;
		LevelManager.inst.currentEditSubMode = EditSubModes.LogicCamShake;
		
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
		if (LevelManager.inst.OldTile != null && LevelManager.inst.OldTile._logicCameraShake != null)
			cachedShake = LevelManager.inst.OldTile._logicCameraShake;
		
		if (cachedShake == null)
			return;
		
		positionControl.SetTarget(cachedShake._transform);
		// A radius of -1 is shown as GLOBAL rather than as a unit count.
		if (cachedShake.currentRadius == -1)
			radiusLabel.text = "GLOBAL";
		else
			radiusLabel.text = string.Format("{0} UNITS",cachedShake.currentRadius);
		
		magnitudeLabel.text = cachedShake.currentMagnitude.ToString().ToUpper();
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
		
		// The back blocker is switched on whether the panel opens or closes; OnSetContainerFocus
		// turns it off again once the container takes focus.
		NGUITools.SetActive(backBlocker,true);
	}
	#endregion
	
	#region Editing
	public void OnCycleMagnitudeLeft()
	{
		// A magnitude that is not in the list gives -1, which becomes -2 here and wraps to the
		// last entry; the right-hand handler turns -1 into 0.
		int index = cachedShake.availableMagnitudes.IndexOf(cachedShake.currentMagnitude);
		
		index -= 1;
		if (index < 0)
			index = cachedShake.availableMagnitudes.Count - 1;
		
		cachedShake.currentMagnitude = cachedShake.availableMagnitudes[index];
		Refresh();
	}
	
	public void OnCycleMagnitudeRight()
	{
		int index = cachedShake.availableMagnitudes.IndexOf(cachedShake.currentMagnitude);
		
		index += 1;
		if (index >= cachedShake.availableMagnitudes.Count)
			index = 0;
		
		cachedShake.currentMagnitude = cachedShake.availableMagnitudes[index];
		Refresh();
	}
	
	public void OnCycleRadiusLeft()
	{
		int index = cachedShake.availableRadius.IndexOf(cachedShake.currentRadius);
		
		index -= 1;
		if (index < 0)
			index = cachedShake.availableRadius.Count - 1;
		
		cachedShake.currentRadius = cachedShake.availableRadius[index];
		Refresh();
		// Redraws the shake's radius line after the new radius is stored.
		cachedShake.RefreshRadiusLine();
	}
	
	public void OnCycleRadiusRight()
	{
		int index = cachedShake.availableRadius.IndexOf(cachedShake.currentRadius);
		
		index += 1;
		if (index >= cachedShake.availableRadius.Count)
			index = 0;
		
		cachedShake.currentRadius = cachedShake.availableRadius[index];
		Refresh();
		cachedShake.RefreshRadiusLine();
	}
	#endregion
}
