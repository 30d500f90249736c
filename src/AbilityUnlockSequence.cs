using System.Collections.Generic;

/// <summary>
/// The abilities a class unlocks, in order, with the level each needs (filled in the inspector).
/// </summary>
[System.Serializable]
public class AbilityUnlockSequence
{
	[System.Serializable]
	public class Upgrade
	{
		public AbilityType unlockedAbility;
		public int requiredLevel = 1;
		public CharacterAbility abilityPrefab;
	}

	public Classes targetClass;
	public List<Upgrade> upgrades = new List<Upgrade>();

	public CharacterAbility GetAbility(AbilityType type)
	{
		for (int i = 0; i < upgrades.Count; i++)
		{
			if (upgrades[i] != null && upgrades[i].unlockedAbility == type)
			{
				return upgrades[i].abilityPrefab;
			}
		}
		return null;
	}
}
