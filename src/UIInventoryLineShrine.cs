/*
 * Stretches an elbow connector from a fixed start to a target shifted right by offsetDelta. The
 * vertical sprite spans the height difference, and segment 1 is mirrored when the target is above.
 * The horizontal sprite spans the x gap, measured on the side set by isLeft.
 */
using UnityEngine;

public class UIInventoryLineShrine : MonoBehaviour 
{
	public UISprite vLine;
	public UISprite hLine;
	public Transform[] lineSegments;

	public int offsetDelta = 80;

	public bool isLeft = true;

	public void Populate(Vector3 pos)
	{
		pos.x = pos.x + offsetDelta;
		Vector3 diff = pos - lineSegments[0].localPosition;
		float yOffset = 0f;
		if (pos.y > lineSegments[0].localPosition.y)
		{
			lineSegments[1].localScale = new Vector3(-1f, 1f, 1f);
			yOffset = pos.y;
		}
		else
		{
			lineSegments[1].localScale = Vector3.one;
			yOffset = -pos.y;
		}
		
		vLine.width = Mathf.RoundToInt(Mathf.Abs(diff.y));
		lineSegments[2].localPosition = new Vector3(lineSegments[2].localPosition.x, -yOffset, 0f);

		float width = 0f;

		if (isLeft == true)
		{
			width = lineSegments[2].localPosition.x - pos.x;
		}
		else
		{
			width = pos.x - lineSegments[2].localPosition.x;
		}

		hLine.width = Mathf.RoundToInt(width);
	
	}
}
