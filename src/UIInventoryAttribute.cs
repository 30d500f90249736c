/*
 * Shows one bonus-stat row, placed vertically by Populate or horizontally by PopulateX, and hides
 * the row when its value is zero. When comparison is on, Compare is reset to 0 before the row
 * changes and then set to the given result, which turns on the minus or plus marker.
 */
using UnityEngine;

public class UIInventoryAttribute : MonoBehaviour 
{
	public UILabel attributeText;
	public GameObject minus;
	public GameObject plus;
	public GameObject root;
	public UISprite back;
	
	Color[] backState;
	
	void Awake()
	{
		// Three background tints that differ only in alpha; Compare uses the opaque one.
		backState = new Color[3];
		backState[0] = new Color(1f,1f,1f,0.2f);
		backState[1] = new Color(1f,1f,1f,0.5f);
		backState[2] = new Color(1f,1f,1f,1f);
	}

	public void Populate(int val, int pos, int compare = 0 ,  bool ignore = true)
	{
		root.transform.localPosition = new Vector3(0f, pos, 0f);
		if (!ignore)
		{
			Compare(0);
		}
		
		if (val != 0)
		{
			attributeText.text = string.Format("+{0}", val);
			root.SetActive(true);
		}	
		else
		{
			attributeText.text = string.Empty;
			root.SetActive(false);
		}
		
		if (!ignore)
		{
			Compare(compare);
		}
	}
	
	public void PopulateX(int val, int pos, int compare = 0 ,  bool ignore = true)
	{
		root.transform.localPosition = new Vector3(pos, 0f, 0f);
		if (!ignore)
		{
			Compare(0);
		}

		if (val != 0)
		{
			attributeText.text = string.Format("+{0}", val);
			root.SetActive(true);
		}	
		else
		{
			attributeText.text = string.Empty;
			root.SetActive(false);
		}

		if (!ignore)
		{
			Compare(compare);
		}
	}
	
	public void Compare(int compare)
	{
		if (minus != null)
		{
			minus.SetActive(compare == -1);
		}
		if (plus != null)
		{
			plus.SetActive(compare == 1);
		}

		if (back != null && backState!=null)
		{
			back.color = backState[2];
		}
	}
}
