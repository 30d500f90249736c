// Stand-in for GoKit (prime31) GoEaseType: the ease curves the game uses (Linear is the default).
public enum GoEaseType
{
	Linear,
	SineIn,
	QuadIn,
	QuadOut,
	QuadInOut,
	CubicIn,
	CubicOut,
	CircIn,
	BackIn,
	BackOut,
	BounceOut,
	BounceInOut,
	ElasticOut
}
