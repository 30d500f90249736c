// Stand-in for Steamworks.NET SteamUser: the one local user.
namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			return new CSteamID(76561197960265729UL);
		}
	}
}
