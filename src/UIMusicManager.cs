/*
 * Shows and cycles the current adventure's music theme. A musicid of -1 means random; values 0 to
 * Count-1 are displayed one-based and previewed at once. Disabling returns to menu music.
 */
using UnityEngine;

public class UIMusicManager : MonoBehaviour {
	public UILabel musicTheme;












	void OnEnable() {
		RefreshDisplay();
	}


	void OnDisable() {
		if(MusicManager.inst != null) MusicManager.inst.SwitchThemeMenu(true);
	}


	public void RefreshDisplay() {
		if(AdventureManager.inst.currentAdventure.musicid < 0) musicTheme.text = "RANDOM THEME";
		else musicTheme.text = string.Format("THEME {0}", AdventureManager.inst.currentAdventure.musicid + 1);

		// The random setting starts no preview, so the current track keeps playing.
		if(AdventureManager.inst.currentAdventure.musicid > -1) MusicManager.inst.SwitchThemeQuick(AdventureManager.inst.currentAdventure.musicid);
	}





	public void OnCycleDiffLeft() {
		AdventureManager.inst.currentAdventure.musicid --;
		// Wraps below random: with 3 themes, 0 → -1 → 2.
		if(AdventureManager.inst.currentAdventure.musicid < -1) AdventureManager.inst.currentAdventure.musicid = MusicManager.inst.musicThemes.Count - 1;

		SoundManager.inst.PlayMenuSFX(MenuSFX.Click);
		RefreshDisplay();
	}



	public void OnCycleDiffRight() {
		AdventureManager.inst.currentAdventure.musicid ++;
		// Wraps past the last theme to random: with 3 themes, 2 → -1.
		if(AdventureManager.inst.currentAdventure.musicid == MusicManager.inst.musicThemes.Count) AdventureManager.inst.currentAdventure.musicid = -1;

		SoundManager.inst.PlayMenuSFX(MenuSFX.Click);
		RefreshDisplay();
	}
}
