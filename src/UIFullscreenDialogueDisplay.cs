/*
 * Shows a timed fullscreen message over a tinted back sprite. A coroutine fades the panel in while
 * the timer runs, then fades it out over 0.7 seconds and hides the root. Both phases end early if
 * the game state leaves Game or Test. Awake stores the instance in the static inst.
 */
using UnityEngine;
using System.Collections;

public class UIFullscreenDialogueDisplay : MonoBehaviour {
	public static UIFullscreenDialogueDisplay inst;

	void Awake() {
		inst = this;
	}

	public GameObject root;
	public UILabel message;
	public UISprite back;
	public UIPanel panel;

	public void ShowMessage(string txt, Color backColor, float time = 3f) {
		// Stop all current execution and display the dialogue box
		if(open && txt.Length > 0) {
			StopAllCoroutines();
		}
		timer = time;
		backColor.a = 0.8f;
		back.color = backColor;
		if(txt.Length > 0) {
			StartCoroutine(ShowMessage(txt));
		}
	}

	private bool open = false;
	private float timer = 0;

	IEnumerator ShowMessage(string m) {
		open = true;
		message.text = m;
		root.SetActive(true);
		float t = timer;
		float alpha = panel.alpha;

		while(t > 0 && open && (GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)) {
			t -= RealTime.deltaTime;
			// At five alpha per second, the fade-in reaches full opacity in 0.2 seconds.
			alpha = panel.alpha = Mathf.Clamp(alpha + (RealTime.deltaTime * 5f), 0f, 1f);
			yield return null;
		}
		t = 0.7f;
		alpha = 1f;

		while (t > 0 && open && (GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)) {
			t -= RealTime.deltaTime;
			alpha = panel.alpha = Mathf.Clamp(alpha - (RealTime.deltaTime * 3f), 0f, 1f);
			yield return null;
		}
		open = false;
		root.SetActive(false);
		panel.alpha = 0f;
	}
}
