/*
 * Plays a per-player level-up banner, registered by id in a two-entry list. ShowLevelUp places the
 * root off-screen, sets the message, fades the panel in, grows the text from half to full scale
 * with an elastic ease, and slides the root up. Countdown waits 2.5 seconds, then fades the banner
 * out and slides it back down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UILevelupInfo : MonoBehaviour {
	public int					id;
	public static UILevelupInfo[] list = new UILevelupInfo[2];
	public static UILevelupInfo inst(int id){return list[id];}

	public Transform			root;
	public GameObject			rootGO;
	public Transform			levelUpText;

	public UIPanel				panel;
	public UILabel 				message;

	Vector3 closePos;
	Vector3 openPos;

	void Awake()
	{
		UILevelupInfo.list[id] = this;
	}

	public void ShowLevelUp(int newLevel)
	{
		SetPositions();

		message.text = string.Format("CONGRATULATIONS, YOU ARE NOW LEVEL [ffc900]{0}", newLevel);
		levelUpText.localScale = new Vector3(0.5f, 0.5f, 0.5f);

		TweenAlpha.Begin(panel.gameObject, 0.5f, 1);
		Go.to(levelUpText, 1.5f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.ElasticOut).setDelay(0.25f));
		Go.to(root, 0.5f, new GoTweenConfig().localPosition(openPos).setEaseType(GoEaseType.CubicOut));

		// Each call starts its own countdown; earlier countdowns are not stopped.
		StartCoroutine(Countdown());
	}

	IEnumerator Countdown()
	{
		yield return new WaitForSeconds(2.5f);

		TweenAlpha.Begin(panel.gameObject, 1, 0);
		Go.to(root, 1, new GoTweenConfig().localPosition(closePos).setEaseType(GoEaseType.CubicIn));

		yield return new WaitForSeconds(1.5f);
	}

	void SetPositions()
	{
		if (id == 0)
		{
			// Player 0 is centred on a single screen and sits a quarter of the width to the left
			// in split screen; player 1 always sits a quarter to the right. With a width of 1920
			// that is x = -480 or 480. Both start at y -1000 and open at y -300.
			closePos = new Vector3((CameraManager.inst.isSplitscreen ? -UIRootBetter.adjustedScreenDimensions.x * 0.25f : 0), -1000, 0);
		}
		else
		{
			closePos = new Vector3((UIRootBetter.adjustedScreenDimensions.x * 0.25f), -1000, 0);
		}

		openPos = closePos;
		openPos.y = -300;

		root.localPosition = closePos;
	}
}
