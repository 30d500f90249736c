/*
 * Fills a three-row summary of the adventure's difficulty: starting lives, lives per checkpoint
 * and checkpoint healing. Each row gets a description and a plus or minus icon; the icon is hidden
 * at the middle choice. Each row also adds to or subtracts from an XP factor neg that starts at 1.
 * Fewer lives or less healing raise it, more lower it, and the heading shows the total as a
 * percentage.
 */
using UnityEngine;

public class UIDifficultyDisplay : MonoBehaviour {

	public UISprite[] icons;
	public UILabel[] descriptions;
	public UILabel heading;
	
	public void Populate() {
		// Example: no starting lives (+0.3), no checkpoint lives (+0.1) and Low healing (+0.1)
		// give about 1.5, shown as 150%.
		var neg = 1f;
		switch(AdventureManager.inst.difficultySettings.diff_startingLives) {
			case 0:
				icons[0].spriteName = "icon_Plus";
				icons[0].enabled = true;
				// [999999] and [ffffff] are NGUI colour tags: grey text with the value in white.
				descriptions[0].text = "[999999]CHARACTERS START WITH [ffffff]NO [999999]EXTRA LIVES";
				neg += .3f;
				break;
			case 1:
				icons[0].spriteName = "icon_Plus";
				icons[0].enabled = true;
				descriptions[0].text = "[999999]CHARACTERS START WITH [ffffff]1 [999999]EXTRA LIFE";
				neg += .15f;
				break;
			case 2:
				icons[0].spriteName = "icon_Plus";
				// At the default of 2 lives, the icon is hidden and neg is unchanged. A value with
				// no case leaves the row as it was.
				icons[0].enabled = false;
				descriptions[0].text = "[999999]CHARACTERS START WITH [ffffff]2 [999999]EXTRA LIVES";
				break;
			case 3:
				icons[0].spriteName = "icon_Minus";
				icons[0].enabled = true;
				descriptions[0].text = "[999999]CHARACTERS START WITH [ffffff]3 [999999]EXTRA LIVES";
				neg -= .15f;
				break;
			case 4:
				icons[0].spriteName = "icon_Minus";
				icons[0].enabled = true;
				descriptions[0].text = "[999999]CHARACTERS START WITH [ffffff]4 [999999]EXTRA LIVES";
				neg -= .3f;
				break;
		}
		switch(AdventureManager.inst.difficultySettings.diff_checkPointsLives) {
			case 0:
				icons[1].spriteName = "icon_Plus";
				icons[1].enabled = true;
				descriptions[1].text = "[999999]CHECKPOINTS AWARD [ffffff]NO [999999]EXTRA LIVES";
				neg += .1f;
				break;
			case 1:
				icons[1].spriteName = "icon_Plus";
				icons[1].enabled = false;
				descriptions[1].text = "[999999]CHECKPOINTS AWARD [ffffff]1 [999999]EXTRA LIFE";
				// One life per checkpoint is the neutral setting: no icon and no change to neg.
				break;
			case 2:
				icons[1].spriteName = "icon_Minus";
				icons[1].enabled = true;
				descriptions[1].text = "[999999]CHECKPOINTS AWARD [ffffff]2 [999999]EXTRA LIVES";
				neg -= .1f;
				break;
		}
		switch(AdventureManager.inst.difficultySettings.diff_checkPointHealAmount) {
			case DifficultyLevel.Low:
				icons[2].spriteName = "icon_Plus";
				icons[2].enabled = true;
				descriptions[2].text = "[999999]CHECKPOINTS HAVE [ffffff]0 HP";
				neg += .1f;
				break;
			case DifficultyLevel.Medium:
				icons[2].spriteName = "icon_Plus";
				icons[2].enabled = false;
				descriptions[2].text = "[999999]CHECKPOINTS HEAL UP TO [ffffff]150 HP";
				// Medium healing is neutral.
				break;
			case DifficultyLevel.High:
				icons[2].spriteName = "icon_Minus";
				icons[2].enabled = true;
				descriptions[2].text = "[999999]CHECKPOINTS HEAL UP TO [ffffff]300 HP";
				neg -= .1f;
				break;
		}
		// The product is printed as is, without rounding.
		heading.text = string.Format("[999999]XP ADJUSTMENT BASED ON DIFFICULTY [ffffff]{0}%", neg*100f);
	}
	
}
