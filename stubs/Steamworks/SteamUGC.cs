// Stand-in for Steamworks.NET SteamUGC (the workshop): the service is unreachable, so every call result completes with an IO failure.
namespace Steamworks
{
	public static class SteamUGC
	{
		static ulong lastUpdate;

		public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
		{
			return SteamAPI.NewCall(new CreateItemResult_t { m_eResult = EResult.k_EResultIOFailure });
		}

		public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
		{
			return new UGCUpdateHandle_t(++lastUpdate);
		}

		/// <summary>
		/// These setters ignore their arguments and return true; Steam's record the value against
		/// the update handle.
		/// </summary>
		public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle)
		{
			return true;
		}

		public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription)
		{
			return true;
		}

		public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder)
		{
			return true;
		}

		public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile)
		{
			return true;
		}

		public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
		{
			return SteamAPI.NewCall(new SubmitItemUpdateResult_t { m_eResult = EResult.k_EResultIOFailure });
		}
	}
}
