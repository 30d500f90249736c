// Stand-in for XInputDotNetPure GamePadState: one reading of a pad.
namespace XInputDotNetPure
{
	public struct GamePadState
	{
		public GamePadState(bool isConnected, GamePadButtons buttons, GamePadDPad dPad, GamePadThumbSticks thumbSticks, GamePadTriggers triggers)
		{
			IsConnected = isConnected;
			Buttons = buttons;
			DPad = dPad;
			ThumbSticks = thumbSticks;
			Triggers = triggers;
		}

		public bool IsConnected { get; }
		public GamePadButtons Buttons { get; }
		public GamePadDPad DPad { get; }
		public GamePadThumbSticks ThumbSticks { get; }
		public GamePadTriggers Triggers { get; }
	}
}
