using UnityEngine;

/// <summary>
/// Lays its active children out in one row, cellWidth apart, centred on the table.
/// </summary>
public class UITableCentre : MonoBehaviour
{
	public float cellWidth = 82f;

	/// <summary>
	/// Children keep their y and z; offset moves the centre of the row along x, e.g. three children
	/// with offset 0 sit at -82, 0 and 82.
	/// </summary>
	public void Reposition(int offset)
	{
		Transform t = transform;
		int count = 0;
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf) count++;

		float x = offset - cellWidth * (count - 1) * 0.5f;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if (!c.gameObject.activeSelf) continue;
			c.localPosition = new Vector3(x, c.localPosition.y, c.localPosition.z);
			x += cellWidth;
		}
	}
}
