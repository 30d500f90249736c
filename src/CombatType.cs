/// <summary>
/// Names three combat styles; Melee is 0 and thus the default.
/// </summary>
public enum CombatType
{
	Melee,
	Ranged,
	Dumb,
}
