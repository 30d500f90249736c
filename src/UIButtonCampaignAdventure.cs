using UnityEngine;

/// <summary>
/// One of the five adventure slots in the campaign details; shows the local adventure with the
/// given id.
/// </summary>
public class UIButtonCampaignAdventure : MonoBehaviour
{
	public UILabel adventureName;

	public void Populate(string id, int index)
	{
		Adventure a = AdventureManager.inst.adventuresLocal.Find(p => p.id == id);
		adventureName.text = string.Format("[aaaaaa]{0} [ffffff]{1}", index + 1, a != null ? a.name.ToUpper() : id);
		NGUITools.SetActive(gameObject, true);
	}

	public void Close()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
