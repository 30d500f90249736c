// Stand-in for Steamworks.NET EGamepadTextInputMode.
namespace Steamworks
{
	public enum EGamepadTextInputMode
	{
		k_EGamepadTextInputModeNormal = 0,
		k_EGamepadTextInputModePassword = 1
	}
}
