// Stand-in for Steamworks.NET EGamepadTextInputLineMode.
namespace Steamworks
{
	public enum EGamepadTextInputLineMode
	{
		k_EGamepadTextInputLineModeSingleLine = 0,
		k_EGamepadTextInputLineModeMultipleLines = 1
	}
}
