/*
 * Names seventeen text input kinds, numbered implicitly 0 to 16, so reordering them changes their
 * numbers.
 */
using UnityEngine;

public enum InputValueType
{
	AdventureName,
	AdventureAuthor,
	CharacterName,
	Dialogue,
	AdventureDescription,
	Chat,
	Vanilla,
	EnemyName,
	NPCName,
	SearchTerm,
	IPAddress,
	CampaignName,
	CampaignDescription,
	SpecialCharName,
	WorkshopItemName,
	WorkshopDescription,
	Feedback
}
