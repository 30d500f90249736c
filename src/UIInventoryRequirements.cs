/*
 * Shows requirement rows and flashes the failing ones when equipping is refused. Populate fills or
 * hides a row and records whether it fails. FlashEquipIssue then reddens the background and each
 * failing row's stat label, found by the row's heading, and tweens both back. canEquip is set from
 * outside and read through meetsRequirements.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIInventoryRequirements : MonoBehaviour 
{
	public UILabel[] headings;
	public UILabel[] values;

	public bool[] issues;
	public UILabel[] statsToFlash;

	public Color[] defaultStatColor;

	public GameObject[] root;

	public UISprite requirementsBackground;

	public bool meetsRequirements
	{
		get {return canEquip;}
	}

	public bool canEquip;

	Dictionary<string, int> statsHookup = new Dictionary<string, int>();

	void Awake()
	{
		// A failing row's heading must be one of these keys, because FlashEquipIssue looks it up
		// directly.
		statsHookup.Add("LVL", 0);
		statsHookup.Add("STR", 1);
		statsHookup.Add("DEF", 2);
		statsHookup.Add("LUC", 3);
		statsHookup.Add("END", 4);

		// The starting label colours are saved so flashed labels can tween back to them.
		defaultStatColor = new Color[statsToFlash.Length];

		for (int i = 0; i < statsToFlash.Length; i++)
		{
			if (statsToFlash[i] != null)
			{
				defaultStatColor[i] = statsToFlash[i].color;
			}
		}
	}


	public void Populate(int index, string heading, int value , bool issue = false)
	{
		// An empty heading or a negative value hides the row and clears its issue flag.
		if (!string.IsNullOrEmpty(heading) && value > -1)
		{
			headings[index].text = heading;
			values[index].text = value.ToString();
			issues[index] = issue;
			values[index].color = issue ? Color.red : new Color(0.75f, 0.75f, 0.75f, 1f);

			root[index].SetActive(true);
		}
		else
		{
			issues[index] = false;
			root[index].SetActive(false);
		}
	}

	TweenColor currentTween;

	public void SetRequiremetsBackgroundState(bool issue)
	{
		if (!issue && currentTween != null)
		{
			currentTween.StopAllCoroutines();
		}

		if (requirementsBackground != null)
		{
			requirementsBackground.color = issue ? new Color(0.25f, 0f, 0f, 0.7f) : new Color(0.18f, 0.18f, 0.18f, 0.7f);
		}
	}

	public void FlashEquipIssue()
	{
		if (requirementsBackground != null)
		{
			requirementsBackground.color = new Color(0.75f, 0f, 0f, 0.7f);
			currentTween = TweenColor.Begin(requirementsBackground.gameObject, 0.3f, new Color(0.25f, 0f, 0f, 0.7f));
			for (int i = 0; i < issues.Length; i++)
			{
				if (issues[i])
				{
					int tabID = statsHookup[headings[i].text];
					statsToFlash[tabID].color = Color.red;
					TweenColor.Begin(statsToFlash[tabID].gameObject, 0.3f, defaultStatColor[tabID]);
				
				}
			}
		}
	}
}
