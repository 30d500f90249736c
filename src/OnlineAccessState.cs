/// <summary>
/// OK is zero and so the default value of an unset field.
/// </summary>
public enum OnlineAccessState
{
	OK,
	NOUSER,
	PSN,//not signed in to PSN
	SIGNEDOUT,
	PARENTAL,//parental control of selected user disables online
	PSPLUS//PS Plus is required
}
