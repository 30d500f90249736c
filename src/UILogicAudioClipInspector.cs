/*
 * Editor inspector for the logic audio clip on the selected tile. Toggle marks a UI as open and
 * takes gamepad focus. Show loads the clip from LevelManager.inst.OldTile, maps its volume to a
 * slider step, and calls Refresh to update the labels. The cycle buttons wrap through
 * SoundManager's clip list and the clip's available ranges, and OnSetVolume maps slider steps back
 * to volumes. Preview plays the clip with the button disabled until playback ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UILogicAudioClipInspector : MonoBehaviour {
	public static UILogicAudioClipInspector inst = null;

	public GameObject 	root;
	public GameObject	backBlocker;
	public GameObject	mkbRoot;
	public UIControlPosition positionControl;
	public UIContainer container;


	/// <summary>
	/// Tracks whether root is shown, so Toggle and Show skip redundant changes.
	/// </summary>
	bool visualState = false;

	public LogicAudioClip cachedAudio;

	public UILabel clipName;
	public UILabel currentVolume;
	public UISlider volumeSlider;
	public UILabel rangeLabel;
	public UIControllerKeys previewButton;
	public UILabel previewButtonLabel;

	AudioSource previewSource;

	void Awake()
	{
		UILogicAudioClipInspector.inst = this;

		mkbRoot.SetActive(false);
	}

	public void OnSetContainerFocus()
	{
		mkbRoot.SetActive(GM.theCharacter.inputMode != InputMode.Controller);
		NGUITools.SetActive(backBlocker, false);

		previewButtonLabel.text = "PREVIEW";
	}

	public void OnLostContainerFocus()
	{
		// Losing focus hands control back to the level editor in the audio-clip sub-mode.
		LevelManager.inst.uiOpen = false;
		LevelManager.inst.currentEditSubMode = EditSubModes.LogicAudioClip;

		mkbRoot.SetActive(false);
		NGUITools.SetActive(backBlocker, true);

		LevelManager.inst.OnSelectedNewTile();
		LevelManager.inst.UpdateEditorControllerDisplay(true);
	}

	public void ClosePanelMouse()
	{
		GamepadManager.inst.SetUIContainer(null, false);

		if (LevelTrigger.currentTrigger != null)
		{
			LevelTrigger.currentTrigger.SetMaterial(false);
		}

		Show(false);
		LevelManager.inst.OnSelectedNewTile();
	}

	public void Refresh()
	{
		// Prefers the audio on the current tile and otherwise keeps the one cached earlier.
		if (LevelManager.inst.OldTile != null && LevelManager.inst.OldTile._logicAudioClip != null)
		{
			cachedAudio = LevelManager.inst.OldTile._logicAudioClip;
		}

		if (cachedAudio == null)
		{
			return;
		}

		positionControl.SetTarget(cachedAudio._transform);

		// A volume of 0.6 displays as "60%".
		currentVolume.text = string.Format("{0}%", Mathf.RoundToInt(cachedAudio.volume * 100f));
		clipName.text = cachedAudio.clip.ToString().ToUpper();

		if (cachedAudio != null)
		{
			cachedAudio.UpdateNameDisplay();
		}

		// A range of -1 means the sound has no distance limit and is shown as global.
		if (cachedAudio.currentRange == -1)
		{
			rangeLabel.text = "GLOBAL";
		}
		else
		{
			rangeLabel.text = string.Format("{0} UNITS", cachedAudio.currentRange);
		}
	}

	public void Toggle(bool state)
	{
		LevelManager.inst.uiOpen = state;
		if (state != visualState)
		{
			Show(state);
		}

		if (state)
		{
			IC.inst.ConsumeClick();
			GamepadManager.inst.SetUIContainer(IC.inst.masterID, container, false, false, true);
		}
	}

	public void Show(bool state)
	{
		// Hiding an already hidden panel is a no-op.
		if (!state && !visualState)
		{
			return;
		}

		visualState = state;
		root.SetActive(state);

		if (state)
		{
			// Requires OldTile to carry an audio clip; nothing here checks it for null.
			cachedAudio = LevelManager.inst.OldTile._logicAudioClip;

			// Exact float matches map volumes 0.2 to 0.9 onto slider steps of 0.125, from 0 to
			// 0.875; any other volume sets the slider to 1.
			if (cachedAudio.volume == 0.2f)
			{
				volumeSlider.value = 0;
			}
			else if (cachedAudio.volume == 0.3f)
			{
				volumeSlider.value = 0.125f;
			}
			else if (cachedAudio.volume == 0.4f)
			{
				volumeSlider.value = 0.25f;
			}
			else if (cachedAudio.volume == 0.5f)
			{
				volumeSlider.value = 0.375f;
			}
			else if (cachedAudio.volume == 0.6f)
			{
				volumeSlider.value = 0.5f;
			}
			else if (cachedAudio.volume == 0.7f)
			{
				volumeSlider.value = 0.625f;
			}
			else if (cachedAudio.volume == 0.8f)
			{
				volumeSlider.value = 0.75f;
			}
			else if (cachedAudio.volume == 0.9f)
			{
				volumeSlider.value = 0.875f;
			}
			else
			{
				volumeSlider.value = 1;
			}

			Refresh();
		}

		NGUITools.SetActive(backBlocker, true);
	}

	public void OnCycleClipLeft()
	{
		// Wraps to the last clip below 0. A clip missing from the list gives IndexOf -1, which
		// also lands on the last clip.
		int id = SoundManager.inst.availableLogicClips.IndexOf(cachedAudio.clip);
		id--;
		if (id < 0)
		{
			id = SoundManager.inst.availableLogicClips.Count - 1;
		}

		cachedAudio.clip = SoundManager.inst.availableLogicClips[id];
		Refresh();
	}

	public void OnCycleClipRight()
	{
		// Wraps past the end back to 0. A clip missing from the list gives -1 + 1 = 0, the first
		// clip.
		int id = SoundManager.inst.availableLogicClips.IndexOf(cachedAudio.clip);
		id++;
		if (id >= SoundManager.inst.availableLogicClips.Count)
		{
			id = 0;
		}

		cachedAudio.clip = SoundManager.inst.availableLogicClips[id];
		Refresh();
	}

	public void OnSetVolume(float newValue)
	{
		// The inverse of Show's mapping: step 0.375 gives volume 0.5, and any slider value not in
		// the table gives 1.
		if (newValue == 0)
		{
			cachedAudio.volume = 0.2f;
		}
		else if (newValue == 0.125f)
		{
			cachedAudio.volume = 0.3f;
		}
		else if (newValue == 0.25f)
		{
			cachedAudio.volume = 0.4f;
		}
		else if (newValue == 0.375f)
		{
			cachedAudio.volume = 0.5f;
		}
		else if (newValue == 0.5f)
		{
			cachedAudio.volume = 0.6f;
		}
		else if (newValue == 0.625f)
		{
			cachedAudio.volume = 0.7f;
		}
		else if (newValue == 0.75f)
		{
			cachedAudio.volume = 0.8f;
		}
		else if (newValue == 0.875f)
		{
			cachedAudio.volume = 0.9f;
		}
		else
		{
			cachedAudio.volume = 1;
		}

		Refresh();
	}

	public void OnClickedPreview()
	{
		// A new preview starts only when none is playing.
		if (previewSource == null || (previewSource != null && !previewSource.isPlaying))
		{
			// The clip's volume is scaled by the user's sound-volume setting.
			previewSource = SoundManager.inst.PlayClipSimple(SoundManager.inst.logicClips[(int)cachedAudio.clip], cachedAudio.volume * UserManager.master.s.volumeSound);
			if (previewSource != null)
			{
				StartCoroutine(WaitForPreview());
			}
		}
	}

	IEnumerator WaitForPreview()
	{
		previewButton.SetDisabled(true);
		previewButtonLabel.text = "PLAYING...";

		// Polled once per frame until the source stops.
		while (previewSource.isPlaying)
		{
			yield return null;
		}

		previewButton.SetDisabled(false);
		previewButtonLabel.text = "PREVIEW";

		yield return null;
	}

	public void OnCycleRangeLeft()
	{
		// Uses the same wrap-around rule as the clip cycling, but over this clip's available
		// ranges. RefreshRangeLine runs before Refresh.
		int id = cachedAudio.availableRanges.IndexOf(cachedAudio.currentRange);
		id--;
		if (id < 0)
		{
			id = cachedAudio.availableRanges.Count - 1;
		}

		cachedAudio.currentRange = cachedAudio.availableRanges[id];
		cachedAudio.RefreshRangeLine();

		Refresh();
	}

	public void OnCycleRangeRight()
	{
		int id = cachedAudio.availableRanges.IndexOf(cachedAudio.currentRange);
		id++;
		if (id >= cachedAudio.availableRanges.Count)
		{
			id = 0;
		}

		cachedAudio.currentRange = cachedAudio.availableRanges[id];
		cachedAudio.RefreshRangeLine();

		Refresh();
	}
}
