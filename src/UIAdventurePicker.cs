using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List of the local adventures that can still join the current campaign; shown over the campaign
/// details.
/// </summary>
public class UIAdventurePicker : MonoBehaviour
{
	public static UIAdventurePicker inst;

	public UILabel[] rows;
	public UIContainer container;
	List<Adventure> choices = new List<Adventure>();

	void Awake()
	{
		inst = this;
	}

	/// <summary>
	/// Adventures already in the campaign or belonging to another campaign are left out; rows
	/// beyond the list are hidden.
	/// </summary>
	public void Toggle(bool state)
	{
		NGUITools.SetActive(gameObject, state);
		if (!state)
			return;

		Campaign c = CampaignManager.inst.currentCampaign;
		choices = AdventureManager.inst.adventuresLocal.FindAll(p => !c.adventures.Contains(p.id) && (string.IsNullOrEmpty(p.campaignID) || p.campaignID == c.id));
		for (int i = 0; i < rows.Length; i++)
		{
			NGUITools.SetActive(rows[i].cachedGameObject, i < choices.Count);
			if (i < choices.Count)
				rows[i].text = choices[i].name.ToUpper();
		}
		GamepadManager.inst.SetUIContainer(container, true);
	}

	/// <summary>
	/// A picked row's adventure joins the current campaign (at most five) and belongs to it from
	/// then on; the picker closes and the campaign's list is shown again.
	/// </summary>
	public void OnPick(int row)
	{
		Campaign c = CampaignManager.inst.currentCampaign;
		if (c == null || row < 0 || row >= choices.Count || c.adventures.Count >= 5)
			return;
		c.adventures.Add(choices[row].id);
		choices[row].campaignID = c.id;
		AdventureManager.inst.Save_InternalAdventures(AdventureType.Local);
		UIPanelLoadCampaignMenu.inst.CloseAAdventurePicker();
		UIPanelLoadCampaignMenu.inst.PoplateCampaignAdventureList();
	}
}
