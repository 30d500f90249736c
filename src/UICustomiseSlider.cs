/*
 * Handles the B (back) press on a customisation slider, only while it is active and the character
 * uses a controller: Palette moves focus left of the current mod key, Root closes the
 * customisation screen.
 */
using UnityEngine;

public class UICustomiseSlider : MonoBehaviour
{
    public enum BackType { Palette, Root }

    public BackType backType;

    public void OnB()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (GM.theCharacter.inputMode == InputMode.Controller)
        {
            if (backType == BackType.Palette)
            {
                // Without a current mod panel, focus stays where it is and an error is logged.
                if (UICharacterMod.current != null)
                {
                    UICharacterMod.current.key.parentContainer.SetCurrentControl(UICharacterMod.current.key.selectOnLeft);
                }
                else
                {
                    Debug.LogError("No current!");
                }
            }
            else if (backType == BackType.Root)
            {
                UICustomiseCharacter.inst.ToggleOff();
            }
        }
    }
}
