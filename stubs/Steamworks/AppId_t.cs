// Stand-in for Steamworks.NET AppId_t: an app id.
namespace Steamworks
{
	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}
	}
}
