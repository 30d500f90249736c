using UnityEngine;

/// <summary>
/// One row in the local campaign list; clicking it opens the campaign's details for editing.
/// </summary>
public class UIButtonLoadCampaign : MonoBehaviour
{
	public Transform _transform;
	public UILabel campaignName;
	public UILabel adventureCount;
	public UILabel campaignState;
	public UIControllerKeys keys;

	private Campaign cachedCampaign;

	public void Populate(Campaign c, int index)
	{
		cachedCampaign = c;
		campaignName.text = c.name.ToUpper();
		adventureCount.text = string.Format("[999999]ADVENTURES [ffffff]{0}", c.adventures.Count);
		campaignState.text = c.state.ToString();
		gameObject.name = c.name;
		// Rows stack downward 40 units apart by list index, so index 3 sits at y = -120.
		_transform.localPosition = new Vector3(0, -40 * index, 0);
		NGUITools.SetActive(gameObject, true);
	}

	public void OnClick()
	{
		if (cachedCampaign != null)
		{
			// The open campaign's edits are saved before switching to this one.
			UIPanelLoadCampaignMenu.inst.UpdateCurrentCampaign();
			CampaignManager.inst.currentCampaign = cachedCampaign;
			UIPanelLoadCampaignMenu.inst.LoadCampaignDetails();
		}
	}

	public void Close()
	{
		cachedCampaign = null;
		NGUITools.SetActive(gameObject, false);
	}
}
