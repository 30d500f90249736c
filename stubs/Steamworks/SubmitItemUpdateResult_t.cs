// Stand-in for Steamworks.NET SubmitItemUpdateResult_t: the result of SteamUGC.SubmitItemUpdate.
namespace Steamworks
{
	public struct SubmitItemUpdateResult_t
	{
		public EResult m_eResult;
		public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
		public PublishedFileId_t m_nPublishedFileId;
	}
}
