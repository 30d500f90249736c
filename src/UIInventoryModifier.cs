/*
 * Shows one modifier line with an optional plus or minus marker and small badges for the classes
 * it applies to. Populate first resets the markers. A null or empty name hides the row; otherwise
 * Populate sets the text, greys it when requirements fail, and places the badges after the printed
 * text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine;
using System.Collections;

public class UIInventoryModifier : MonoBehaviour 
{
	public Color[] classColours;

	public UILabel modifierText;
	public GameObject minus;
	public GameObject plus;
	public GameObject root;

	public GameObject[] classIcons;
	public UISprite[] classIcons_Back;
	public UILabel[] classIcons_Label;

	public Transform classRoot;

	string[] classInitials = new string[]{
		string.Empty, "FI", "FL", "IW", "BR"
	};

	public void Populate(string name, int compare, int classes = 0, bool passRequirements = true)
	{
		Compare(0);

		if (!string.IsNullOrEmpty(name))
		{
			modifierText.text = name;
			modifierText.color = passRequirements?  Color.white : Color.grey;
			Compare(compare);

			if (classIcons.Length > 0)
			{
				classRoot.localPosition = new Vector3(modifierText.cachedTransform.localPosition.x + modifierText.printedSize.x + 30f, 0f, 0f);

				for (int i = 0; i < classIcons.Length; i++)
				{
					NGUITools.SetActive(classIcons[i], false);
				}

				int posit = 0;

				if (classes > 0)
				{
					// classes is a bit mask: each set bit i fills the next free badge with
					// initials and colour i, so a mask of 6 shows badges for indices 1 and 2.
					BitArray ba = new BitArray(new int[] {classes});

					for (int i = 0; i < ba.Length; i++ )
					{
						if (ba[i])
						{
							classIcons_Label[posit].text = classInitials[i];
							classIcons_Back[posit].color = classColours[i];
							
							NGUITools.SetActive(classIcons[posit], true);

							posit++;
						}
					}
				}
			}

			root.SetActive(true);
		}
		else
		{
			root.SetActive(false);

			if (classIcons.Length > 0)
			{
				for (int i = 0; i < classIcons.Length; i++)
				{
					NGUITools.SetActive(classIcons[i], false);
				}
			}
		}
	}


	void Compare(int compare)
	{
		if (minus != null)
		{
			minus.SetActive(compare == -1);
		}
		if (plus != null)
		{
			plus.SetActive(compare == 1);
		}
	}
}
