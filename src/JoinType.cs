/// <summary>
/// Names four join choices, visible only inside its assembly, numbered 0 to 3.
/// </summary>
internal enum JoinType
{
	CreateGame,
	JoinGame,
	JoinRandomGame,
	JoinOrCreateOnDemand
}
