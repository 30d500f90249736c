/*
 * Fills one gallery tile from an AdventureStub and handles clicks on it. Populate sets the labels
 * and badges, hides the map image and requests the icon bytes, which arrive later in
 * LoadAdventureIcon. The stub and its id are cached for OnClick and for naming the texture.
 * OnClick uses the on-map marker set by Populate to choose between loading directly and fetching
 * online.
 */
using UnityEngine;

public class UIGalleryAdventureItem : MonoBehaviour 
{
	public UIControllerKeys key;
	public GameObject root;
	public Transform _transform;

	[InspectorNoteAttribute("UI Hookups", "")]
	public bool noteUI = false;
	public UITexture aMap;
	public UILabel aName;
	public UILabel aCreator;
	public UILabel aDiff;
	public UILabel[] stats;
	public GameObject friend;
	public GameObject favcreator;
	public GameObject rankGO;
	public GameObject reward;
	public UILabel rankNumber;
	public GameObject onMap;

	private Texture2D tex;
	private string adventureid = string.Empty;

	[InspectorNoteAttribute("UI Additional", "")]
	public bool noteUIAdditional = false;
	

	public UILabel tabHeading;
	public UIWidget tabBack;
	public Color colorCampaign;
	public Color colorAdventure;

	private AdventureStub cachedStub;


	public void Populate(AdventureStub stub, int pX, int py, int showRank = -1)
	{
		_transform.localPosition = new Vector3(pX, py, 0);
		cachedStub = stub;
		adventureid = stub.id;
		aName.text = stub.name;
		aCreator.text = string.Format("[999999]by [ffffff]{0}", stub.creator);
		aDiff.text = ((AdventureDifficulty)stub.diff).ToString();
		// Difficulty doubles as an index into the gallery colour table; clamping sends the stub
		// default of -1 to the first colour and too-high values to the last.
		aDiff.color = UIGalleryAdventure.inst.diffColours[Mathf.Clamp(stub.diff, 0, UIGalleryAdventure.inst.diffColours.Length-1)];
		stats[0].text = stub.likes.ToString();
		stats[1].text = stub.nlikes.ToString();
		stats[2].text = stub.dislikes.ToString();
		rankNumber.text = string.Format("#{0}", showRank);
		// The default showRank of -1 hides the rank badge; any value from 0 upward shows it as
		// "#n".
		NGUITools.SetActive(rankGO, showRank > -1);

		if (stub.acount > 0)
		{
			tabHeading.text = string.Format("[ffffff]{0} [999999]PART CAMPAIGN", stub.acount);
			tabBack.color = colorCampaign;
		}
		else
		{
			tabHeading.text = "ADVENTURE";
			tabBack.color = colorAdventure;
		}

		bool showReward = AdventureManager.inst.dailyRewardIDs.Contains(stub.id) && !UserManager.master.s.playedDailies.Contains(stub.id);
		reward.SetActive(showReward);

		// The friend badge takes precedence over the favourite-creator badge, so at most one of
		// the two is shown.
		if (GM.inst.platformFriends.Contains(stub.creatorid))
		{
			NGUITools.SetActive(friend, true);
			NGUITools.SetActive(favcreator, false);
		}
		else if (UserManager.master.s.favouriteCreators.Contains(stub.creatorid))
		{
			NGUITools.SetActive(favcreator, true);
			NGUITools.SetActive(friend, false);
		}
		else
		{
			NGUITools.SetActive(favcreator, false);
			NGUITools.SetActive(friend, false);
		}

		// The map stays hidden until LoadAdventureIcon gets usable bytes, so a failed or empty
		// download leaves it hidden.
		aMap.enabled = false;
		// When listing campaigns outside world map mode, the icon is keyed by aid rather than by
		// the stub's own id.
		if (!UIGalleryAdventure.inst.worldMapMode && UIGalleryAdventure.inst.isCampaigns)
			CoroutineHandler.GrabAdventureIcon(stub.aid, LoadAdventureIcon);
		else
			CoroutineHandler.GrabAdventureIcon(stub.id, LoadAdventureIcon);


		// In world map mode every tile is marked as on the map, so OnClick always loads it
		// directly.
		if (!UIGalleryAdventure.inst.worldMapMode)
		{
			Adventure found = AdventureManager.inst.adventuresMap.Find(p => p.id == stub.id);
			if (found != null)
			{
				NGUITools.SetActive(onMap, true);
				key.SetDisabled(false);
			}
			else
			{
				NGUITools.SetActive(onMap, false);
				key.SetDisabled(false);
			}
		}
		else
		{
			NGUITools.SetActive(onMap, true);
			key.SetDisabled(false);
		}

	}

	public void OnClick()
	{
		// Marked tiles load straight away by the cached stub id; unmarked ones go through the id
		// saved in Populate.
		if (onMap.activeInHierarchy)
		{
			MenuManager.inst.LoadAdventureFromGallery(cachedStub.id);
		}
		else
		{
			if (!string.IsNullOrEmpty(adventureid))
			{
				if (UIGalleryAdventure.inst.worldMapMode)
					MenuManager.inst.LoadAdventureFromGallery(adventureid);
				else
					UIGalleryAdventure.inst.GrabOnlineAdventure(adventureid, cachedStub);
			}
		}
	}
	

	public void Close()
	{
		key.SetDisabled(true);
	}

	public void LoadAdventureIcon(byte[] map, bool success)
	{
		if (success && map.Length > 0)
		{
			tex = new Texture2D(1, 1);
			tex.name = string.Format("MAP_{0}", adventureid);
			tex.LoadImage(map);
			aMap.mainTexture = tex;

			// Scales the image so that its longer side is 52 units while keeping the aspect ratio:
			// a 104x60 image gives 52/104 = 0.5, which makes it 52x30.
			float size = Mathf.Max(tex.width, tex.height);
			float resizeAmount = 52f / size;
			aMap.width = Mathf.RoundToInt(tex.width * resizeAmount);
			aMap.height = Mathf.RoundToInt(tex.height * resizeAmount);
			aMap.MarkAsChanged();
			aMap.enabled = true;
		}
	}
}
