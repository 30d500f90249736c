/*
 * Names twelve dragon attacks; TailSlam, at 0, is the default value.
 */
using UnityEngine;

public enum DragonAttackType
{
	TailSlam,
	TailWhip,
	LongFireBreath,
	LongFireball,
	ShortAimedBreath,
	ShortPanBreath,
	SingleFootStomp,
	TripleStomp,
	WingBash,
	WingForwardBash,
	WingGust,
	ShortFireball,
}
