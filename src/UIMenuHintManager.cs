using UnityEngine;
using System.Collections;

/// <summary>
/// Hint box of the menu world, with an optional "press to continue" prompt beneath the text.
/// </summary>
public class UIMenuHintManager : MonoBehaviour
{
	public static UIMenuHintManager inst;

	public GameObject root;
	public UILabel hintLabel;
	public GameObject inputPrompt;

	void Awake()
	{
		UIMenuHintManager.inst = this;
	}

	/// <summary>
	/// A duration of 0 keeps the hint until CloseHint. The prompt starts hidden.
	/// </summary>
	public void ShowHint(string hint, float duration)
	{
		this.StopAllCoroutines();
		this.hintLabel.text = hint;
		NGUITools.SetActive(this.root, true);
		NGUITools.SetActive(this.inputPrompt, false);
		if (duration > 0f)
		{
			this.StartCoroutine(this.CloseAfter(duration));
		}
	}

	IEnumerator CloseAfter(float duration)
	{
		yield return new WaitForSeconds(duration);
		this.CloseHint();
	}

	public void ShowInputPrompt(bool state)
	{
		NGUITools.SetActive(this.inputPrompt, state);
	}

	public void CloseHint()
	{
		this.StopAllCoroutines();
		NGUITools.SetActive(this.root, false);
	}
}
