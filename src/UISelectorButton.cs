/*
 * Steps its selector by -1 if the object's name contains "Left", else +1, when enabled.
 */
using UnityEngine;

public class UISelectorButton : UIButton {

	public UISelector _selector;
	int selectDirection;

	void Awake()
	{
		selectDirection = (name.Contains("Left") ? - 1 : 1);
	}

	void OnClick()
	{
        if (isEnabled)
        {
            _selector.ChangeSelection(selectDirection);
        }
	}
}
