/*
 * Drives the editor panel for a logic VFX node that has an environment effect type and intensity,
 * plus a time-of-day move type and hour. Refresh takes the node from LevelManager.inst.OldTile
 * into cachedVFX, copies its values into the sliders and labels, and puts each slider behind its
 * blocker when the current type leaves that slider unused. The slider and cycle handlers write
 * straight into cachedVFX and then refresh.
 */
using System;
using UnityEngine;

public class UILogicVFXInspector : MonoBehaviour
{
	public static UILogicVFXInspector inst = null;
	
	public GameObject root;
	public GameObject backBlocker;
	public GameObject mkbRoot;
	public UIControlPosition positionControl;
	public UIContainer container;
	
	private bool visualState = false;
	public LogicVFX cachedVFX;
	
	[InspectorNote("Env FX Stuff","")] public bool noteEnvFX;
	public UISlider fxSlider;
	public UILabel effectEnumLabel;
	public GameObject fxBlocker;
	public UIControllerKeys fxSliderKey;
	
	[InspectorNote("TOD Stuff","")] public bool noteTOD;
	public UISlider todSlider;
	public UILabel todSliderLabel;
	public UILabel todEnumLabel;
	public GameObject todBlocker;
	public UIControllerKeys todSliderKey;


	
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
		LevelManager.inst.currentEditSubMode = EditSubModes.LogicVFX;
		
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
		if (LevelManager.inst.OldTile != null && LevelManager.inst.OldTile._logicVFX != null)
			cachedVFX = LevelManager.inst.OldTile._logicVFX;
		
		if (cachedVFX == null)
			return;
		
		fxSlider.value = cachedVFX.effectIntensity;
		// timeOfDay is held in hours while the slider runs from 0 to 1, so 18 hours sets the
		// slider to 0.75; the label shows whole hours, truncated.
		todSlider.value = cachedVFX.timeOfDay / 24;
		todSliderLabel.text = ((int)cachedVFX.timeOfDay).ToString();
		positionControl.SetTarget(cachedVFX._transform);
		
		effectEnumLabel.text = cachedVFX.envEffectType.ToString().ToUpper();
		todEnumLabel.text = cachedVFX.timeOfDayMove.ToString().ToUpper();
		
		// With effect type None, the intensity slider and its key are disabled; with move type
		// Reset, the same holds for the time slider.
		fxSliderKey.SetDisabled(cachedVFX.envEffectType == EnvEffectType.None);
		fxBlocker.SetActive(cachedVFX.envEffectType == EnvEffectType.None);
		
		todSliderKey.SetDisabled(cachedVFX.timeOfDayMove == TimeOfDayMoveType.Reset);
		todBlocker.SetActive(cachedVFX.timeOfDayMove == TimeOfDayMoveType.Reset);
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
		
		// Calls SetActive directly on backBlocker, switching it on for both opening and closing.
		backBlocker.SetActive(true);
	}
	#endregion
	
	#region Editing
	public void OnSetTimeOfDay()
	{
		// Rounds to a whole hour: a slider value of 0.52 gives 12.48, which is stored as 12.
		cachedVFX.timeOfDay = Mathf.Round(todSlider.value * 24);
		Refresh();
	}
	
	public void OnSetEffectAmount()
	{
		cachedVFX.effectIntensity = fxSlider.value;
		Refresh();
	}
	
	public void OnCycledEffectsTypeLeft()
	{
		int current = (int)cachedVFX.envEffectType;
		// At value 0, stepping left goes to DustCloud.
		if (current > 0)
			cachedVFX.envEffectType = (EnvEffectType)(current - 1);
		else
			cachedVFX.envEffectType = EnvEffectType.DustCloud;
		Refresh();
	}
	
	public void OnCycledEffectsTypeRight()
	{
		int current = (int)cachedVFX.envEffectType;
		// Values 0 to 4 step up by one, and from 5 it wraps back to None.
		if (current < 5)
			cachedVFX.envEffectType = (EnvEffectType)(current + 1);
		else
			cachedVFX.envEffectType = EnvEffectType.None;
		Refresh();
	}
	
	public void OnCycledTimeOfDayTypeLeft()
	{
		int current = (int)cachedVFX.timeOfDayMove;
		// At value 0, stepping left goes to Reset.
		if (current > 0)
			cachedVFX.timeOfDayMove = (TimeOfDayMoveType)(current - 1);
		else
			cachedVFX.timeOfDayMove = TimeOfDayMoveType.Reset;
		Refresh();
	}
	
	public void OnCycledTimeOfDayTypeRight()
	{
		int current = (int)cachedVFX.timeOfDayMove;
		// Values 0 and 1 step up by one, and at 2 or above it goes to Forward.
		if (current < 2)
			cachedVFX.timeOfDayMove = (TimeOfDayMoveType)(current + 1);
		else
			cachedVFX.timeOfDayMove = TimeOfDayMoveType.Forward;
		Refresh();
	}
	#endregion
}
