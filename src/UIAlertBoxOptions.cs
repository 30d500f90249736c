/*
 * A button handler that answers the shared alert box with true for OK and false for CANCEL.
 */
using UnityEngine;

public class UIAlertBoxOptions : MonoBehaviour
{
	public enum AlertResponse
	{
		CANCEL,
		OK
	}

	public UIAlertBoxOptions.AlertResponse alertResponseType;

	public void OnClick()
	{
		UIAlertBox.inst.ReturnChoice(this.alertResponseType == UIAlertBoxOptions.AlertResponse.OK);
	}
}
