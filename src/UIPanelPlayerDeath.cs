/*
 * Shows a death message for player slot 0 or 1: Toggle shows or hides that slot's root, fills its
 * label from the DragonController's death count, and when the level has more than one character
 * moves the root a quarter screen to the left or right. Awake hides both slots.
 */
using UnityEngine;

public class UIPanelPlayerDeath : MonoBehaviour
{
	public static UIPanelPlayerDeath inst = null;

	public UILabel[] infoLabel;
	public Transform[] moveRoots;
	
	private void Awake()
	{
		inst = this;

		Toggle(false, 0);
		Toggle(false, 1);
	}

	public void SetText(string text, int id)
	{
		infoLabel[id].text = text;
	}

	public void Toggle(bool state, int id)
	{
		if(state)
        {
            moveRoots[id].gameObject.SetActive(true);

            // With no DragonController the label keeps whatever SetText last wrote.
            if (DragonController.inst != null)
            {
                // Lives left is 3 minus deaths: 1 death shows "2 LIVES LEFT", 2 deaths uses the
                // singular wording, and 3 or more deaths shows the summary with the time truncated
                // to whole seconds.
                if (DragonController.inst.deaths < 3)
                {
                    if(3 - DragonController.inst.deaths != 1)
                        infoLabel[id].text = "YOU DIED! " + (3 - DragonController.inst.deaths).ToString() + " LIVES LEFT!\nPRESS X TO TRY AGAIN!";
                    else
                        infoLabel[id].text = "YOU DIED! 1 LIFE LEFT!\nPRESS X TO TRY AGAIN!";
                }
                else
                {
                    infoLabel[id].text = "GAME OVER!" +
                    "\nTIME SURVIVED: " + (int)DragonController.inst.timeSurvived + "s" +
                    "\nDAMAGE DEALT: " + DragonController.inst.damageDealt +
                    "\nBETTER LUCK NEXT TIME!";
                }
            }
        }
	    else
        {
            moveRoots[id].gameObject.SetActive(false);
        }

		if (LevelManager.inst != null && LevelManager.inst._characters.Count > 1)
		{
			// Slot 1 moves right and any other slot moves left; at a width of 1920 that is +480 or
			// -480. This also runs when the slot is being hidden.
			moveRoots[id].localPosition = new Vector3 ((id == 1 ? Screen.width/4 : -Screen.width/4), 0, 0);
		}
	}
}
