using System.IO;
using System.Text;
using UnityEngine;
using Steamworks;
using Pathfinding.Serialization.JsonFx;

/// <summary>
/// The game's wrapper over Steamworks: starts the API (made on first use, so scripts that wake
/// before it can still ask Initialized), runs its callbacks each frame, clears Steam Cloud files
/// and publishes the current workshop item.
/// </summary>
public class SteamManager : MonoBehaviour
{
	public static SteamManager inst;
	// True while the Steam overlay is open (IC blocks game input meanwhile).
	public static bool overlayActive;
	static bool initialized;

	public uint appID;
	public bool workshopUploading;
	public bool LastPublishSuccess;

	CallResult<CreateItemResult_t> createItemResult;
	CallResult<SubmitItemUpdateResult_t> submitItemResult;

	public static bool Initialized
	{
		get
		{
			if (inst == null)
				new GameObject("SteamManager").AddComponent<SteamManager>();
			return initialized;
		}
	}

	static string WorkshopFolder
	{
		get { return Path.Combine(Application.persistentDataPath, "Workshop"); }
	}

	void Awake()
	{
		if (inst != null)
		{
			Destroy(gameObject);
			return;
		}
		inst = this;
		DontDestroyOnLoad(gameObject);

		initialized = SteamAPI.Init();
		if (!initialized)
			Debug.LogError("SteamAPI.Init() failed: the Steam features stay off.");

		createItemResult = CallResult<CreateItemResult_t>.Create(OnCreateItem);
		submitItemResult = CallResult<SubmitItemUpdateResult_t>.Create(OnSubmitItem);
	}

	void Update()
	{
		if (initialized)
			SteamAPI.RunCallbacks();
	}

	void OnDestroy()
	{
		if (inst != this)
			return;
		inst = null;
		if (initialized)
			SteamAPI.Shutdown();
		initialized = false;
	}

	public static void ClearSteamCloud(string fileName)
	{
		if (Initialized && SteamRemoteStorage.FileExists(fileName))
			SteamRemoteStorage.FileDelete(fileName);
	}

	/// <summary>
	/// Makes sure the folder the workshop items are staged in exists.
	/// </summary>
	public void CheckWSFilexists()
	{
		Directory.CreateDirectory(WorkshopFolder);
	}

	/// <summary>
	/// Publishes UIWorkshopManager's current item: a new item is created on the workshop first.
	/// workshopUploading stays true until Steam answers; LastPublishSuccess then holds the result.
	/// </summary>
	public void Workshop_Publish_ISteamUGC()
	{
		workshopUploading = true;
		LastPublishSuccess = false;
		if (UIWorkshopManager.inst.current.publishedFileID > 0)
			SubmitItem(UIWorkshopManager.inst.current);
		else
			createItemResult.Set(SteamUGC.CreateItem(new AppId_t(appID), EWorkshopFileType.k_EWorkshopFileTypeCommunity));
	}

	void OnCreateItem(CreateItemResult_t result, bool ioFailure)
	{
		if (ioFailure || result.m_eResult != EResult.k_EResultOK)
		{
			Debug.LogError(string.Format("Workshop item not created: {0}", ioFailure ? "no connection" : result.m_eResult.ToString()));
			workshopUploading = false;
			return;
		}
		UIWorkshopManager.inst.current.publishedFileID = result.m_nPublishedFileId.m_PublishedFileId;
		SubmitItem(UIWorkshopManager.inst.current);
	}

	// The item's data and files go to a folder of their own, uploaded with the item's icon as preview.
	void SubmitItem(SerialisedWorkshopItem item)
	{
		string folder = Path.Combine(WorkshopFolder, item.id);
		Directory.CreateDirectory(folder);
		StringBuilder sb = new StringBuilder();
		new JsonWriter(sb).Write(item);
		File.WriteAllText(Path.Combine(folder, "item.json"), sb.ToString());
		foreach (string file in new[] { item.meshFN, item.textFN, item.textAFN })
		{
			if (File.Exists(file))
				File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
		}
		string preview = Path.Combine(WorkshopFolder, item.id + ".png");
		File.WriteAllBytes(preview, UIAddCustomItem.inst.newItem.icon.EncodeToPNG());

		UGCUpdateHandle_t handle = SteamUGC.StartItemUpdate(new AppId_t(appID), new PublishedFileId_t(item.publishedFileID));
		SteamUGC.SetItemTitle(handle, item.itemName);
		SteamUGC.SetItemDescription(handle, item.description);
		SteamUGC.SetItemContent(handle, folder);
		SteamUGC.SetItemPreview(handle, preview);
		submitItemResult.Set(SteamUGC.SubmitItemUpdate(handle, string.Format("VERSION {0}", item.v)));
	}

	void OnSubmitItem(SubmitItemUpdateResult_t result, bool ioFailure)
	{
		LastPublishSuccess = !ioFailure && result.m_eResult == EResult.k_EResultOK;
		if (!LastPublishSuccess)
			Debug.LogError(string.Format("Workshop upload failed: {0}", ioFailure ? "no connection" : result.m_eResult.ToString()));
		workshopUploading = false;
	}
}
