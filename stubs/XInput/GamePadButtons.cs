// Stand-in for XInputDotNetPure GamePadButtons: the face, shoulder, stick and menu buttons of a pad reading.
namespace XInputDotNetPure
{
	public struct GamePadButtons
	{
		public GamePadButtons(ButtonState start, ButtonState back, ButtonState leftStick, ButtonState rightStick, ButtonState leftShoulder,
			ButtonState rightShoulder, ButtonState a, ButtonState b, ButtonState x, ButtonState y)
		{
			Start = start;
			Back = back;
			LeftStick = leftStick;
			RightStick = rightStick;
			LeftShoulder = leftShoulder;
			RightShoulder = rightShoulder;
			A = a;
			B = b;
			X = x;
			Y = y;
		}

		public ButtonState Start { get; }
		public ButtonState Back { get; }
		public ButtonState LeftStick { get; }
		public ButtonState RightStick { get; }
		public ButtonState LeftShoulder { get; }
		public ButtonState RightShoulder { get; }
		public ButtonState A { get; }
		public ButtonState B { get; }
		public ButtonState X { get; }
		public ButtonState Y { get; }
	}
}
