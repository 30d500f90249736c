/// <summary>
/// Index into Item.ValidClassArray, which lists the classes in Item.ValidClasses order without Classes.None,
/// so each value is one less than the matching Classes value.
/// </summary>
public enum PlayerClass
{
	Fighter,
	Firelord,
	Icewizard,
	Rogue
}
