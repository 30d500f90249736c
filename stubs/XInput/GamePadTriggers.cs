// Stand-in for XInputDotNetPure GamePadTriggers: the two triggers of a pad reading, each 0..1.
namespace XInputDotNetPure
{
	public struct GamePadTriggers
	{
		public GamePadTriggers(float left, float right)
		{
			Left = left;
			Right = right;
		}

		public float Left { get; }
		public float Right { get; }
	}
}
