// Stand-in for XInputDotNetPure GamePad: pads read as disconnected unless the host sets their state; vibration does nothing.
namespace XInputDotNetPure
{
	public static class GamePad
	{
		static readonly GamePadState[] states = new GamePadState[4];

		static readonly GamePadState disconnected = new GamePadState(false,
			new GamePadButtons(ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released,
				ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released),
			new GamePadDPad(ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released),
			new GamePadThumbSticks(), new GamePadTriggers());

		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			GamePadState s = states[(int)playerIndex];
			return s.IsConnected ? s : disconnected;
		}

		public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
		{
		}

		// Host only: the state the pad reports from now on (a state with isConnected false unplugs it).
		public static void SetState(PlayerIndex playerIndex, GamePadState state)
		{
			states[(int)playerIndex] = state;
		}
	}
}
