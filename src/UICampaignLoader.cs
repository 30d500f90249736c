using UnityEngine;

/// <summary>
/// Campaign panel on the world map: lists the campaign's adventures, with those past the best one
/// reached locked, and stays up as the loading screen while a campaign adventure loads. One
/// instance, reached through inst.
/// </summary>
public class UICampaignLoader : MonoBehaviour
{
	public static UICampaignLoader inst;

	public GameObject root;
	public UIContainer container;
	public UILabel campaignName;
	public UILabel campaignCreator;
	public UILabel campaignDescription;
	public GameObject[] adventureRows;
	public UILabel[] adventureNames;
	public UIControllerKeys[] adventureKeys;
	public GameObject playButton;
	public GameObject closeButton;
	public UILabel downloadingMessage;

	public bool open;

	void Awake()
	{
		inst = this;
	}

	/// <summary>
	/// Shows the gallery entry while the campaign itself downloads; Populate or ShowCloseButton
	/// follows.
	/// </summary>
	public void Preload(AdventureStub stub)
	{
		campaignName.text = stub.name.ToUpper();
		campaignCreator.text = string.Format("[aaaaaa]by [ffffff]{0}", stub.creator);
		campaignDescription.text = string.Empty;
		for (int i = 0; i < adventureRows.Length; i++)
			NGUITools.SetActive(adventureRows[i], false);
		NGUITools.SetActive(playButton, false);
		NGUITools.SetActive(closeButton, false);
		ShowMessage("DOWNLOADING CAMPAIGN...");
		Show();
	}

	/// <summary>
	/// Makes c the current campaign and lists it. checkMissing asks the server for any of its
	/// adventures not held locally; a campaign just downloaded from the gallery brings them along.
	/// </summary>
	public void Populate(Campaign c, bool checkMissing)
	{
		CampaignManager.inst.currentCampaign = c;
		c.LoadProgress();
		if (checkMissing)
			AdventureManager.inst.CheckForMissingCampaignAdventures(c.adventures);

		campaignName.text = c.name.ToUpper();
		campaignCreator.text = string.Format("[aaaaaa]by [ffffff]{0}", c.creator);
		campaignDescription.text = c.description;

		for (int i = 0; i < adventureRows.Length; i++)
		{
			bool used = i < c.adventures.Count;
			NGUITools.SetActive(adventureRows[i], used);
			if (!used)
				continue;
			Adventure a = AdventureManager.inst.adventuresCampaign.Find(p => p.id == c.adventures[i]);
			adventureNames[i].text = string.Format("[aaaaaa]{0} [ffffff]{1}", i + 1, a != null ? a.name.ToUpper() : "[999999]DOWNLOADING...");
			adventureKeys[i].SetDisabled(a == null || i > Mathf.Max(c.progress.adventureBest, c.progress.adventureIndex));
		}

		NGUITools.SetActive(playButton, c.adventures.Count > 0);
		NGUITools.SetActive(closeButton, true);
		NGUITools.SetActive(downloadingMessage.cachedGameObject, false);
		Show();
	}

	/// <summary>
	/// Lists the campaign and starts the adventure at its progress index at once.
	/// </summary>
	public void PopulateAndPlay(Campaign c)
	{
		Populate(c, false);
		Play(c.progress.adventureIndex);
	}

	public void OnClickedPlay()
	{
		Campaign c = CampaignManager.inst.currentCampaign;
		if (c != null && c.adventures.Count > 0)
			Play(Mathf.Clamp(c.progress.adventureIndex, 0, c.adventures.Count - 1));
	}

	/// <summary>
	/// Shows the panel as the loading screen for the restart of the current campaign adventure;
	/// the caller loads the level.
	/// </summary>
	public void ShowRetry()
	{
		Populate(CampaignManager.inst.currentCampaign, false);
		SetLoading();
	}

	public void ShowCloseButton()
	{
		NGUITools.SetActive(closeButton, true);
	}

	public void Close()
	{
		open = false;
		// The continue press closes the campaign's loading screen in place of the adventure's.
		GM.inst.waitForInput = false;
		NGUITools.SetActive(root, false);
	}

	void Play(int index)
	{
		Campaign c = CampaignManager.inst.currentCampaign;
		c.progress.adventureIndex = index;
		CampaignManager.inst.SaveCampaigns_Progress();

		GM.inst.FadeToBlack(true, 0);
		GM.inst.adventureIsCampaign = true;
		GM.inst.adventureToLoad = c.adventures[index];
		if (PhotonNetwork.room != null)
			NM.inst.TellClientsPrepareForTransition();
		SetLoading();
		GM.inst.LoadLevel("_Adventure", 1f);
	}

	void SetLoading()
	{
		// As the adventure's loading screen, the level waits for the continue press.
		GM.inst.waitForInput = true;
		NGUITools.SetActive(playButton, false);
		NGUITools.SetActive(closeButton, false);
		ShowMessage("LOADING ADVENTURE...");
	}

	void ShowMessage(string message)
	{
		downloadingMessage.text = message;
		NGUITools.SetActive(downloadingMessage.cachedGameObject, true);
	}

	void Show()
	{
		open = true;
		NGUITools.SetActive(root, true);
		GamepadManager.inst.SetUIContainer(IC.inst.masterID, container, false, false, true);
	}
}
