// Stand-in for NGUI (UIScrollView): a clipped panel with its scroll bars; nothing is dragged, so it keeps its position.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	/// <summary>Back to the start: both scroll bars at 0.</summary>
	public void ResetPosition()
	{
		if (horizontalScrollBar != null) horizontalScrollBar.value = 0f;
		if (verticalScrollBar != null) verticalScrollBar.value = 0f;
	}

	public void UpdateScrollbars() { }

	public void UpdateScrollbars(bool recalculateBounds) { }
}
