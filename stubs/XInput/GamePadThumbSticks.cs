// Stand-in for XInputDotNetPure GamePadThumbSticks: the two sticks of a pad reading, each -1..1 per axis.
namespace XInputDotNetPure
{
	public struct GamePadThumbSticks
	{
		public struct StickValue
		{
			public StickValue(float x, float y)
			{
				X = x;
				Y = y;
			}

			public float X { get; }
			public float Y { get; }
		}

		public GamePadThumbSticks(StickValue left, StickValue right)
		{
			Left = left;
			Right = right;
		}

		public StickValue Left { get; }
		public StickValue Right { get; }
	}
}
