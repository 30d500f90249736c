// Stand-in for NGUI (UIGrid): lays its active children out in cells, in child order.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>Child i goes to column/row i (wrapping after maxPerLine), x to the right, y downwards, z kept.</summary>
	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform c = t.GetChild(i);
			if (c.gameObject.activeInHierarchy) children.Add(c);
		}
		for (int i = 0; i < children.Count; ++i)
		{
			int a = maxPerLine > 0 ? i % maxPerLine : i;
			int b = maxPerLine > 0 ? i / maxPerLine : 0;
			Vector3 p = children[i].localPosition;
			children[i].localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * a, -cellHeight * b, p.z)
				: new Vector3(cellWidth * b, -cellHeight * a, p.z);
		}
	}
}
