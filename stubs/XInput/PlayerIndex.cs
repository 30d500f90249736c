// Stand-in for XInputDotNetPure PlayerIndex: pads One..Four.
namespace XInputDotNetPure
{
	public enum PlayerIndex
	{
		One,
		Two,
		Three,
		Four
	}
}
