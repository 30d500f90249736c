// Stand-in for Steamworks.NET UGCUpdateHandle_t: the handle of a workshop item update.
namespace Steamworks
{
	public struct UGCUpdateHandle_t
	{
		public ulong m_UGCUpdateHandle;

		public UGCUpdateHandle_t(ulong value)
		{
			m_UGCUpdateHandle = value;
		}
	}
}
