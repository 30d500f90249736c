using UnityEngine;

/// <summary>
/// One row in the moderation list: the adventure, its creator and its report and vote counts.
/// Index -1 or a null entry hides the row.
/// </summary>
public class UIButtonLoadLevelModerator : MonoBehaviour
{
	public Transform _transform;
	public UILabel adventureName;
	public UILabel adventureCreator;
	public UILabel reports;
	public UILabel votes;
	public AdventureModStub item;

	public void Populate(int index, AdventureModStub entry)
	{
		item = entry;
		if (index < 0 || entry == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}

		adventureName.text = string.Format("{0} [999999]v{1}", entry.name.ToUpper(), entry.version);
		adventureCreator.text = string.Format("[aaaaaa]by [ffffff]{0}", entry.creator);
		reports.text = string.Format("[999999]REPORTS O[ffffff]{0} [999999]E[ffffff]{1} [999999]C[ffffff]{2} [999999]P[ffffff]{3}", entry.repO, entry.repE, entry.repC, entry.repP);
		votes.text = string.Format("[999999]VOTES O[ffffff]{0} [999999]E[ffffff]{1} [999999]C[ffffff]{2} [999999]P[ffffff]{3} [999999]OK[ffffff]{4}", entry.vOC, entry.vEX, entry.vCO, entry.vPT, entry.vOK);
		// Rows stack downward 40 units apart by list index.
		_transform.localPosition = new Vector3(0, -40 * index, 0);
		NGUITools.SetActive(gameObject, true);
	}

	// A click on the row opens its adventure in the editor, fetched with the moderation grab.
	public void OnClick()
	{
		if (item != null)
			AdventureManager.inst.adventureTools.RetrieveSingleAdventureMods(item.id);
	}
}
