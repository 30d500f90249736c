/*
 * Shows only the level root at index level plus one. It rewires the EC_Iceman's animator, UI
 * target, first renderer, and left and right fire points to that level's objects.
 */
using UnityEngine;

public class EnemyLevelSwitcher_FrostElemental : EnemyLevelSwitcher
{
	public EC_Iceman enemy;
	public GameObject [] levelRoots;
	public Animator[] animators;
	public Transform[] uiTargets;
	public Renderer[] renderers;
	public Transform[] leftFirePoints;
	public Transform[] rightFirePoints;
	
	
	public override void SetLevel ( int level )
	{
		// SetLevel(-1) activates levelRoots[0] and uses entry 0 of every array.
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
