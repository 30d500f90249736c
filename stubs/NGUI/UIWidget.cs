// Stand-in for NGUI (UIWidget): holds color, alpha, size and depth; draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth;
	protected int mWidth = 100;
	protected int mHeight = 100;

	public override float alpha { get { return color.a; } set { color.a = value; } }

	public int width { get { return mWidth; } set { mWidth = Mathf.Max(2, value); } }
	public int height { get { return mHeight; } set { mHeight = Mathf.Max(2, value); } }

	public Vector2 localSize { get { return new Vector2(width, height); } }

	public override Vector3[] worldCorners { get { return Corners(0f, 0f, width, height); } }

	public Vector3 worldCenter { get { return transform.position; } }

	public void SetDimensions(int w, int h) { width = w; height = h; }

	/// <summary>
	/// Empty here; in NGUI this marks the widget for its panel to rebuild.
	/// </summary>
	public void MarkAsChanged() { }
}
