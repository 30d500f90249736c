/// <summary>
/// Values for MeshMaterial's category and stripPriority fields.
/// </summary>
public enum MaterialCategories
{
	None,
	All,
	Grass,
	Dirt,
	Rock,
	Sand,
	Border,
	Water,
	Lava,
}
public enum MeshPriotiry
{
	None,
	Low,
	Mid,
	High,
}
