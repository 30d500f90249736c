// Stand-in for NGUI (UIPanel): holds alpha and clip region; draws nothing.
using UnityEngine;

public class UIPanel : UIRect
{
	public Vector4 baseClipRegion;
	float mAlpha = 1f;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	/// <summary>Clip centre (x, y) and size (z, w); a panel without a clip size covers the screen. Nothing scrolls, so there is no offset.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			Vector4 r = baseClipRegion;
			if (r.z <= 0f || r.w <= 0f) { r.z = Screen.width; r.w = Screen.height; }
			return r;
		}
	}

	public override Vector3[] worldCorners
	{
		get { Vector4 c = finalClipRegion; return Corners(c.x, c.y, c.z, c.w); }
	}
}
