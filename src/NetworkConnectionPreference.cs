/// <summary>
/// Names four connection preferences; Offline, at 0, is the default value.
/// </summary>
public enum NetworkConnectionPreference
{
	Offline,
	Choose,
	AlwaysLocal,
	AlwaysGlobal,
}
