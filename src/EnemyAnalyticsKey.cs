/// <summary>
/// Names enemy kinds used as analytics keys, numbered implicitly 0 to 31 as the trailing notes
/// record; because values follow declaration order, inserting or reordering a member shifts every
/// later number and the notes would no longer match.
/// </summary>
public enum EnemyAnalyticsKey
{
	GoblinRanged,	// 0
	MinotaurMelee,	// 1
	MummyMelee,		// 2
	NecromancerRanged,	// 3
	OrcMelee,		//4
	PyromancerRanged,	// 5
	RatMelee,			// 6
	RockGolemMelee,	// 7
	RockGolemMini,	// 8
	SkeletonMelee,	// 9
	SkeletonRanged,	// 10
	TrollMelee,		// 11
	Wraith,			// 12
	ScarabMelee,	// 13
	ScarabSelfDestruct,	// 14
	SlugMelee,		// 15
	SlugSpiked,		// 16
	WormMelee,		// 17
	EyeRanged,			// 18
	Crypt,			// 19
	Zombie,			// 20
	Sarcophagus,		// 21
	EggNest,			// 22
	ArmourSuit,		// 23
	FrostElemental,	// 24
	Spider,			// 25
	FireElemental,		// 26
	LightningElemental,  // 27
	Brigand,			// 28
	SkeletonKing,		// 29
	Snake,              // 30
    Blob                // 31
};
