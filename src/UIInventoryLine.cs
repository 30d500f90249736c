/*
 * Draws a connector line from a fixed start segment to a target position, adjusted by the scroll
 * amount and a 45-unit offset. The vertical sprite's width stands for its length, clamped to at
 * most 3000 units. Outside tech input mode, a target beyond the visible range hides the segments,
 * and the arrows are set from that offset.
 */
using UnityEngine;

public class UIInventoryLine : MonoBehaviour 
{
	public UISprite vLine;
	public UICharacterPanel charPanel;
	public Transform[] lineSegments;
	public GameObject[] arrows;

	public float scaleFactor = 150f;

	public void Populate(Vector3 pos, float scrollY = 0f)
	{
		Vector3 diff = pos - lineSegments[0].localPosition;

		float res = scrollY - 45;

		vLine.width = Mathf.Abs(Mathf.Clamp(Mathf.RoundToInt(diff.y + res), -3000, Mathf.RoundToInt(lineSegments[0].localPosition.y)));
		lineSegments[2].localPosition = new Vector3(lineSegments[2].localPosition.x, Mathf.Clamp(diff.y + 1f + res, -3000f, lineSegments[0].localPosition.y), 0f);
		

		if (charPanel.owner.rpgCharacter.inputMode != InputMode.Tech)
		{
			// scaleFactor is reused to hold the current vertical offset, overwriting its inspector
			// value on each call.
			scaleFactor = (diff.y + res);
			
			if (scaleFactor > 1f || scaleFactor < -Screen.height)
			{
				if (lineSegments[0].gameObject.activeSelf)
				{
					for (int i = 0; i < lineSegments.Length; i++)
					{
						lineSegments[i].gameObject.SetActive(false);
					}
				}

				arrows[0].SetActive(scaleFactor > 1f);
				arrows[1].SetActive(scaleFactor < -700f);
			}
			else
			{
				if (!lineSegments[0].gameObject.activeSelf)
				{
					for (int i = 0; i < lineSegments.Length; i++)
					{
						lineSegments[i].gameObject.SetActive(true);
					}

					arrows[0].SetActive (false);
					arrows[1].SetActive (false);
				}
			}
		}
	}
}
