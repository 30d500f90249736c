// Stand-in for Steamworks.NET SteamUtils: the gamepad text overlay never opens and no text is entered.
namespace Steamworks
{
	public static class SteamUtils
	{
		public static bool ShowGamepadTextInput(EGamepadTextInputMode eInputMode, EGamepadTextInputLineMode eLineInputMode, string pchDescription, uint unCharMax, string pchExistingText)
		{
			return false;
		}

		public static bool GetEnteredGamepadTextInput(out string pchText, uint cchText)
		{
			pchText = "";
			return false;
		}

		public static uint GetEnteredGamepadTextLength()
		{
			return 0;
		}
	}
}
