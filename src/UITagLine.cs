/*
 * Places one tag count row, starting at y 207 and stepping 26 down per index, or hides the row
 * when index is negative. tagDetails is read only for a non-negative index.
 */
using UnityEngine;

public class UITagLine : MonoBehaviour
{
	public UILabel tag;
	public Transform _transform;
	
	public void Populate(int index, AdventureTagLine tagDetails)
	{
		if (index > -1)
		{
			this._transform.localPosition = new Vector3(-505f, (float)(207 - index * 26), 0f);
			base.name = string.Format("tag_row_{0}", index);
			this.tag.text = string.Format("[ffffff]{0} [999999]{1}", tagDetails.num, tagDetails.tag);
		}
		else
		{
			NGUITools.SetActive(base.gameObject, false);
		}
	}
}
