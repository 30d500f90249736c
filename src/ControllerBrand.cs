/// <summary>
/// The pad brands ControllerProfile.brand holds; IC.LoadControllerProfiles sets 2 for the DualShock 4 and 3
/// for the DualShock 3 (1 is the Xbox 360 pad, -1 no profile).
/// </summary>
public enum ControllerBrand
{
	PS4 = 2,
	PS3 = 3
}
