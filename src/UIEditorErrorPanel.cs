using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Editor error messages. The newest error is at the bottom; each one stays for showTime seconds
/// of real time, and a repeat of a shown error only restarts its time.
/// </summary>
public class UIEditorErrorPanel : MonoBehaviour
{
	public static UIEditorErrorPanel inst;

	public UILabel errorLabel;
	public int maxLines = 5;
	public float showTime = 3f;

	private List<string> errors = new List<string>();
	private List<float> endTimes = new List<float>();

	void Awake()
	{
		UIEditorErrorPanel.inst = this;
	}

	public void AddError(string error)
	{
		int i = this.errors.IndexOf(error);
		if (i > -1)
		{
			this.errors.RemoveAt(i);
			this.endTimes.RemoveAt(i);
		}
		this.errors.Add(error);
		this.endTimes.Add(RealTime.time + this.showTime);
		if (this.errors.Count > this.maxLines)
		{
			this.errors.RemoveAt(0);
			this.endTimes.RemoveAt(0);
		}
		this.Refresh();
	}

	void Update()
	{
		if (this.errors.Count > 0 && this.endTimes[0] < RealTime.time)
		{
			this.errors.RemoveAt(0);
			this.endTimes.RemoveAt(0);
			this.Refresh();
		}
	}

	void Refresh()
	{
		this.errorLabel.text = string.Join("\n", this.errors.ToArray());
		NGUITools.SetActive(this.errorLabel.gameObject, this.errors.Count > 0);
	}
}
