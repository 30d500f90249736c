// Stand-in for Steamworks.NET GamepadTextInputDismissed_t: sent when the gamepad text overlay closes (never, here).
namespace Steamworks
{
	public struct GamepadTextInputDismissed_t
	{
		public bool m_bSubmitted;
		public uint m_unSubmittedText;
	}
}
