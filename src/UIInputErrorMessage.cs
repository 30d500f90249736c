/*
 * Shows a timed error banner for a BadWordResult and blocks IC input while the banner is up.
 * ShowError maps the code to text and starts ShowMessage, which fades in over 0.2 s, holds for
 * timer seconds, fades out over 0.6 s and waits 0.7 s. After that it hides the banner and unblocks
 * input. With the default 3 s, input stays blocked for about 3.7 s.
 */
using UnityEngine;
using System.Collections;

public class UIInputErrorMessage : MonoBehaviour {

    public static UIInputErrorMessage inst;

    public GameObject root;
    public UILabel message;
    public UIPanel panel;
    bool open = false;
    float timer = 0f;

    UITweener tween;

    void Awake() {
        inst = this;
    }

    public void ShowError(BadWordResult errorCode, float time = 3f) {
        // A new error while one is open stops the running coroutine by its string name and
        // disables the current tween, so the new message starts from the beginning.
        if(open) {
            StopCoroutine("ShowMessage");

            if(tween != null)
                tween.enabled = false;
        }

        timer = time;

        string textError = string.Empty;

        switch(errorCode){
            case BadWordResult.EMPTY:
            textError = "YOU NEED TO ENTER SOME TEXT!";
            break;
            case BadWordResult.NONASCII:
            textError = "YOU HAVE ENTERED SOME NON-ASCII CHARACTERS, PLEASE FIX!";
            break;
            case BadWordResult.PUNCTUATION:
            textError = "YOU HAVE ENTERED SOME RESTRICTED PUNCTUATION\nWE DON'T ALLOW THE USE OF \" \\ ' % * /";
            break;
            case BadWordResult.RESERVED:
            textError = "YOU HAVE ENTERED A RESERVED WORD LIKE 'TEST' OR 'USER'!";
            break;
            case BadWordResult.SHORT:
            textError = "YOU HAVE ENTERED TOO FEW CHARACTERS!";
            break;
            case BadWordResult.BAD:
            textError = "YOU HAVE ENTERED A WORD OR PART WORD THAT IS BANNED, PLEASE FIX!";
            break;
        }

        // A code with no text closes any open banner instead of showing a blank one.
        if(textError.Length > 0)
            StartCoroutine("ShowMessage", textError);
        else if(open) {
            open = false;
            root.SetActive(false);
            IC.inst.BlockInput = false;
        }
    }

    IEnumerator ShowMessage(string m) {

        open = true;
        IC.inst.BlockInput = true;

		message.text = m;

        panel.alpha = 0f;
        root.SetActive(true);
		tween = TweenAlpha.Begin(panel.cachedGameObject, 0.2f, 1f);
        float t = timer;
		// Counts down with NGUI's RealTime, so the hold does not depend on Time.timeScale.
		while ( t > 0f ){
			t -= RealTime.deltaTime;
			yield return null;
		}

		tween = TweenAlpha.Begin(panel.cachedGameObject, 0.6f, 0f);
		// The 0.7 s wait is longer than the 0.6 s fade, so the fade-out finishes before root is
		// hidden.
		t = .7f;
		while (t > 0f) {
			t -= RealTime.deltaTime;
			yield return null;
		}

		open = false;
        root.SetActive(false);

        IC.inst.BlockInput = false;
    }
}
