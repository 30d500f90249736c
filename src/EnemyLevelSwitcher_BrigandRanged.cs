/*
 * Picks one of three animator rigs by level plus one and activates only that rig. It points the
 * enemy's animator, UI target and both weapon roots at the chosen rig's entries.
 */
using UnityEngine;

public class EnemyLevelSwitcher_BrigandRanged : EnemyLevelSwitcher
{
	public EnemyController enemy;
	public Transform[] rightWeaponRoots;
	public Transform[] leftWeaponRoots;
	public Animator[] animators;
	public Transform[] uiTargets;
	
	public override void SetLevel ( int level )
	{
		base.SetLevel ( level );
		// SetLevel(-1) selects index 0, SetLevel(0) index 1. The three arrays must have at least
		// three entries each.
		level ++;
		for (int i=0; i<3; i ++)
		{
			if (level == i)
			{
				enemy._animator = animators[i];
				enemy.uiTarget = uiTargets[i];
				animators[i].gameObject.SetActive ( true );
				enemy.rightWeaponRoot = rightWeaponRoots[i];
				enemy.leftWeaponRoot = leftWeaponRoots[i];
			}
			else
			{
				animators[i].gameObject.SetActive ( false );
			}
		}
	}
}
