// Stand-in for NGUI (UIRect): anchors held as fields, cached references, alpha; draws nothing.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public GameObject cachedGameObject { get { return gameObject; } }
	public Transform cachedTransform { get { return transform; } }

	public abstract float alpha { get; set; }
	public abstract Vector3[] worldCorners { get; }

	public void UpdateAnchors() { }

	/// <summary>World corners of a centred rectangle of the given local size: bottom-left, top-left, top-right, bottom-right.</summary>
	protected Vector3[] Corners(float x, float y, float w, float h)
	{
		Transform t = transform;
		float l = x - w * 0.5f, r = x + w * 0.5f, b = y - h * 0.5f, u = y + h * 0.5f;
		return new Vector3[] {
			t.TransformPoint(new Vector3(l, b, 0f)), t.TransformPoint(new Vector3(l, u, 0f)),
			t.TransformPoint(new Vector3(r, u, 0f)), t.TransformPoint(new Vector3(r, b, 0f)) };
	}
}
