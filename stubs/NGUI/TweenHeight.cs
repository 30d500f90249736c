// Stand-in for NGUI (TweenHeight): tweens the height of the UIWidget on its object.
using UnityEngine;

public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;

	public int value
	{
		// With no UIWidget, this stub returns to and ignores writes; NGUI needs the widget.
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.height : to; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.height = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.RoundToInt(from * (1f - factor) + to * factor); }

	public static TweenHeight Begin(UIWidget widget, float duration, int height)
	{
		TweenHeight comp = Begin<TweenHeight>(widget.gameObject, duration);
		comp.from = widget.height;
		comp.to = height;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}
