// Stand-in for NGUI (TweenWidth): tweens the width of the UIWidget on its object.
using UnityEngine;

public class TweenWidth : UITweener
{
	public int from = 100;
	public int to = 100;

	public int value
	{
		// With no UIWidget, this stub returns to and ignores writes; NGUI needs the widget.
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.width : to; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.width = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.RoundToInt(from * (1f - factor) + to * factor); }

	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth comp = Begin<TweenWidth>(widget.gameObject, duration);
		comp.from = widget.width;
		comp.to = width;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}
