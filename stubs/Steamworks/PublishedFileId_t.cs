// Stand-in for Steamworks.NET PublishedFileId_t: a workshop item id.
namespace Steamworks
{
	public struct PublishedFileId_t
	{
		public ulong m_PublishedFileId;

		public PublishedFileId_t(ulong value)
		{
			m_PublishedFileId = value;
		}
	}
}
