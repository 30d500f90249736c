// Stand-in for Steamworks.NET SteamFriends: the local user's name; the overlay does nothing.
namespace Steamworks
{
	public static class SteamFriends
	{
		public static string GetPersonaName()
		{
			return "Player";
		}

		public static void ActivateGameOverlayToWebPage(string pchURL)
		{
		}
	}
}
