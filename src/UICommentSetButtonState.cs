/*
 * Refreshes the comment dialog's send-button state and navigation each frame by calling its
 * doUpdate from Update.
 */
using UnityEngine;

public class UICommentSetButtonState : MonoBehaviour 
{
	public UICommentAdventure ui;
	
	void Update()
	{
		ui.doUpdate();
	}
}
