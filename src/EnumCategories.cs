/*
 * Declares global enums for tiles, props, menus, toolbars, teleporting, triggers, rewards, stats,
 * rarity, ring perks, sounds, input sticks, server links and stat display. No member has an
 * explicit value, so each is numbered by its position from zero and default(T) is the first member
 * listed. Where None comes last, a zero value is not None. Adding a member anywhere but the end
 * renumbers every member after it.
 */
using System;
using RPG;
using Paloma;
using PlaygroundSplines;

public enum TrapType
{
	None,
	Lava
}

/// <summary>
/// None is the last member, at 10, so default(TileType) is Level, not None.
/// </summary>
public enum TileType
{
	Level,
	Water,
	Lava,
	Bridge,
	Steps,
	Toxic,
	Mud,
	Swamp,
	DarkWater,
	BrownWater,
	None
}

public enum TileSideType
{
	Normal,
	Beveled
}

public enum TileNavigation
{
	None,
	Up,
	Right,
	Down,
	Left
}

public enum TileFace
{
	Top,
	Front,
	Left,
	Right,
	Back
}

public enum TileGeoType
{
	Cube,
	Wedge
}

/// <summary>
/// The blank line only groups members; numbering runs on, so PostAdventure is 3, PostShrine 10 and
/// Shrine 12.
/// </summary>
public enum TileMenuProp
{
	None,
	Hut,
	Stump,

	PostAdventure,
	PostCreate,
	PostCustomsie,
	PostOnline,
	PostSparring,
	PostDragon,
	PostGraveyard,
	PostShrine,

	DragonTeleporter,
	Shrine
}

public enum ToolbarType
{
	Paint,
	Prop,
	Trap,
	Decal,
	Effect,
	Enemy
}

public enum StepSFX
{
	Light,
	Heavy
}

/// <summary>
/// NONE is 0 and KEY, the last member, is 41, a value distinct from KEYS at 28.
/// </summary>
public enum PropType
{
	NONE,
	LIGHT,
	FLAG,
	ROCK,
	TREE,
	BUSH,
	BARREL,
	OBELISK,
	PILLAR,
	LOOT,
	DOOR,
	DECORATION,
	STRUCTURE,
	GRAVEYARD,
	TRAP,
	GROUNDDECAL,
	WALLGLYPH,
	EFFECTS,
	BRIDGE,
	GATE,
	SWITCH,
	MOVEABLE,
	STATUE,
	POTIONS,
	HIDDEN,
	TRAVERSABLE,
	CRATES,
	STEPS,
	KEYS,
	HANGING,
	CRYSTAL,
	FACADE,
	INTERIOR,
	MINES,
	VASES,
	EXTERIOR,
	SLIDING,
	SPAWNER,
	DESTROY,
	TREASURE,
	TELEPORTER,
	KEY
}

public enum PropCategory
{
	Static,
	Interactive,
	Destructible,
	Chests,
	Decals,
	Traps,
	Bridges,
	Effects,
	Hidden,
	Steps,
	Spawner,
	Teleporter
}

public enum ViewSynchronization
{
	Off,
	ReliableDeltaCompressed,
	Unreliable,
	UnreliableOnChange
}

public enum TeleportType
{
	Lerp,
	Instant
}

public enum TeleportUse
{
	Everyone,
	Player,
	Enemies
}

public enum TimeOfDayMoveType
{
	Forward,
	Backwards,
	Reset
}

public enum Visibility
{
	None,
	Partial,
	Full
}

public enum ReceiverType
{
	Uncategorized,
	Light,
	Trap,
	Enemy,
	Breakable,
	NPC,
	Gate,
	Teleporter,
	LogicBlock,
	Static,
	Trigger,
	Key,
	Effect
}

public enum TriggerType
{
	Generic,
	Tutorial,
	EnvFX
}

public enum TriggerGateRules
{
	InActive,
	Enter,
	Exit,
	Stay,
	OnOneOn
}

/// <summary>
/// Members rise from None at 0 to Platinum at 4, so integer comparison follows the listed order;
/// Rarity below likewise runs from Junk 0 to Legendary 4.
/// </summary>
public enum RewardStage
{
	None,
	Bronze,
	Silver,
	Gold,
	Platinum
}

public enum Restrictions
{
	NotSet,
	Blocked,
	Ok
}

public enum StatType
{
	Strength,
	Defense,
	Luck,
	Endurance
}

public enum Rarity
{
	Junk,
	Common,
	Rare,
	Extraordinary,
	Legendary
}

public enum RingPerk
{
	None,
	Fencer,
	OnTheEdge,
	Vampiric,
	Skill,
	Alchemy,
	Duplication,
	Fireproof,
	Bloodlust,
	Immunity
}

/// <summary>
/// None is last, at 16, so a zero or default SFX value is SwooshSmall.
/// </summary>
public enum SFX
{
	SwooshSmall,
	SwooshBig,
	Pound,
	Pickup_Coins,
	Loot_Drop,
	Loot_Pickup,
	Potion_Drop,
	Potion_Drink,
	SwitchWeapon,
	ClimbFemale,
	ClimbMale,
	Jump,
	Land,
	RollFemale,
	RollMale,
	KeyPickup,
	None
}

public enum RandomType
{
	Random,
	NoRepeats
}

public enum SpecialAttackType
{
	None,
	First,
	Second,
	Third,
	Fourth
}

public enum ServerConnection
{
	MasterServer,
	GameServer,
	NameServer
}

/// <summary>
/// As in SFX, None sits last, at 4, so the default value is ElectricMine.
/// </summary>
public enum RogueHandVisualType
{
	ElectricMine,
	FocusShard,
	BubbleShield,
	Venom,
	None
}

public enum Sticks
{
	Left,
	Right,
	DPadLeft,
	DPadRight,
	DPadUp,
	DPadDown
}

public enum TransitType
{
	Bidirectional,
	OnlyReceive,
	OnlySend
}

public enum StatDisplayType
{
	Heading,
	Details,
	Total
}
