/*
 * Shows only the level root at index level plus one. It rewires the lightning elemental's
 * animator, UI target, first renderer, and both fire points to that level's entries.
 */
using UnityEngine;

public class EnemyLevelSwitcher_LightningElemental : EnemyLevelSwitcher
{
	public EC_LightningElemental enemy;
	public GameObject [] levelRoots;
	public Animator[] animators;
	public Transform[] uiTargets;
	public Renderer[] renderers;
	public Transform[] leftFirePoints;
	public Transform[] rightFirePoints;
	
	public override void SetLevel ( int level )
	{
		// SetLevel(1) activates levelRoots[2] and uses entry 2 of every array.
		level ++;
		for (int i=0; i<3; i ++)
		{
			levelRoots[i].SetActive ( i == level );
			if (i == level)
			{
				enemy._animator = animators[i];
				enemy.uiTarget = uiTargets[i];
				enemy._renderers[0] = renderers[i];
				enemy.firePoints[0] = leftFirePoints[i];
				enemy.firePoints[1] = rightFirePoints[i];
			}
		}
	}
}
