// Stand-in for GoKit (prime31) GoShakeType: what a shake moves.
public enum GoShakeType
{
	Position = 1
}
