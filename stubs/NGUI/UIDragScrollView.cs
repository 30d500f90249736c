// Stand-in for NGUI (UIDragScrollView): names the scroll view a drag on this object would move.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void OnEnable()
	{
		if (scrollView == null) scrollView = GetComponentInParent<UIScrollView>();
	}
}
