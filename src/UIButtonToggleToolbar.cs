/*
 * Toggles the level editor's palette when this button is clicked, unless enemy pathing or prop
 * connection editing is active or their control panels have focus, and keeps the gamepad container
 * and LevelManager.uiOpen in step with the palette.
 */
using UnityEngine;

public class UIButtonToggleToolbar : UIButtonColor
{
	void OnClick()
	{
		if(LevelManager.inst.currentEditSubMode == EditSubModes.EnemyPathing || UIEnemyControlManager.inst.container.hasFocus)
			return;
		
		if(LevelManager.inst.currentEditSubMode == EditSubModes.PropInteractiveConnection || UIPropControlManager.inst.container.hasFocus)
			return;
		
		UIToolbar.current.TogglePaletteDisplay();
		
		if(UIToolbar.current.paletteOpen)
		{
			GamepadManager.inst.SetUIContainer(UIToolbar.current.container, false);
			LevelManager.inst.uiOpen = true;
		}
		else
		{
			LevelManager.inst.uiOpen = false;
		}
	}
}
