/// <summary>
/// Names twelve dragon sound effects, numbered implicitly 0 to 11.
/// </summary>
public enum DragonSFX
{
	Fireball,
	BreathFire1,
	BreathFire2,
	Stomp,
	Flap,
	Fly,
	Taunt1,
	Taunt2,
	Swoosh1,
	Swoosh2,
	EnterPortal,
	ActivatePortal,
}
