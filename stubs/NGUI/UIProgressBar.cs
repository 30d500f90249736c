// Stand-in for NGUI (UIProgressBar): a 0..1 value (optionally stepped) that fires onChange while active; draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	public float value
	{
		get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
		set
		{
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			if (before == this.value || !isActiveAndEnabled) return;
			UIProgressBar old = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = old; }
		}
	}

	/// <summary>
	/// Empty in this stub, where NGUI's ForceUpdate redraws the foreground to match the value.
	/// </summary>
	public void ForceUpdate() { }
}
