/*
 * Picks one of three animator rigs by level plus one and activates only that rig. It points the
 * enemy's animator, UI target and right weapon root at the chosen rig.
 */
using UnityEngine;

public class EnemyLevelSwitcher_Brigand : EnemyLevelSwitcher
{
	public EnemyController enemy;
	public Transform[] rightWeaponRoots;
	public Animator[] animators;
	public Transform[] uiTargets;
	
	public override void SetLevel ( int level )
	{
		base.SetLevel ( level );
		// The shift maps SetLevel(-1) to index 0 and SetLevel(1) to index 2.
		level ++;
		for (int i=0; i<3; i ++)
		{
			if (level == i)
			{
				enemy._animator = animators[i];
				enemy.uiTarget = uiTargets[i];
				animators[i].gameObject.SetActive ( true );
				enemy.rightWeaponRoot = rightWeaponRoots[i];
			}
			else
			{
				animators[i].gameObject.SetActive ( false );
			}
		}
	}
}
