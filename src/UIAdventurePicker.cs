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
		List<Adventure> choices = AdventureManager.inst.adventuresLocal.FindAll(p => !c.adventures.Contains(p.id) && (string.IsNullOrEmpty(p.campaignID) || p.campaignID == c.id));
		for (int i = 0; i < rows.Length; i++)
		{
			NGUITools.SetActive(rows[i].cachedGameObject, i < choices.Count);
			if (i < choices.Count)
				rows[i].text = choices[i].name.ToUpper();
		}
		GamepadManager.inst.SetUIContainer(container, true);
	}
}
