/*
 * Names twenty-two editor modes plus None at 0; values are implicit, so inserting a member
 * renumbers every later one.
 */
using UnityEngine;

public enum EditModes
{
	None,
	Design,
	Markers,
	Enemies,
	Tools,
	LoadSave,
	Test,
	LoadLevel,
	Props,
	SelectedTile,
	SaveLevel,
	TimeOfDay,
	Analytics,
	VFX,
	PublishLevel,
	Quests,
	EnvFX,
	Music,
	CampaignMain,
	CampaignLoadSave,
	NPC,
	ModeratorTools,
	Logic
}
