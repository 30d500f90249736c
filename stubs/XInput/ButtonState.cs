// Stand-in for XInputDotNetPure ButtonState.
namespace XInputDotNetPure
{
	public enum ButtonState
	{
		Pressed,
		Released
	}
}
