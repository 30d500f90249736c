/*
 * Shows only the level root at index level plus one. It gives the enemy that level's animator, UI
 * target and move speed, and uses that level's renderer both as the first renderer and as the skin
 * renderer.
 */
using UnityEngine;

public class EnemyLevelSwitcher_Zombie : EnemyLevelSwitcher
{
	public EnemyController enemy;
	public GameObject [] levelRoots;
	public Animator[] animators;
	public Transform[] uiTargets;
	public Renderer[] renderers;
	public float[] speeds;
	
	public override void SetLevel ( int level )
	{
		// SetLevel(0) activates levelRoots[1] and uses speeds[1].
		level ++;
		for (int i=0; i<3; i ++)
		{
			levelRoots[i].SetActive ( i == level );
			if (i == level)
			{
				enemy._animator = animators[i];
				enemy.uiTarget = uiTargets[i];
				enemy.moveSpeed = speeds[i];
				enemy._renderers[0] = renderers[i];
				enemy.skinRenderer = renderers[i];
			}
		}
	}
}
