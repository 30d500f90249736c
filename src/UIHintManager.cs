using UnityEngine;
using System.Collections;

/// <summary>
/// Tutorial hint box. A hint shown for a duration closes itself after that many seconds; a
/// duration of 0 keeps it until CloseHint.
/// </summary>
public class UIHintManager : MonoBehaviour
{
	public static UIHintManager inst;

	public GameObject root;
	public UILabel hintLabel;

	// The text of each hint, indexed by HintType; a type without text shows nothing.
	public string[] typeHints;

	void Awake()
	{
		UIHintManager.inst = this;
	}

	public void ShowHint(HintType type, float duration)
	{
		if ((int)type < this.typeHints.Length)
		{
			this.ShowHint(this.typeHints[(int)type], duration);
		}
	}

	public void ShowHint(string hint, float duration)
	{
		this.StopAllCoroutines();
		this.hintLabel.text = hint;
		NGUITools.SetActive(this.root, true);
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

	public void CloseHint()
	{
		NGUITools.SetActive(this.root, false);
	}

	/// <summary>
	/// Leaving the level drops the hint and any pending timed close.
	/// </summary>
	public void Shutdown()
	{
		this.StopAllCoroutines();
		this.CloseHint();
	}
}
