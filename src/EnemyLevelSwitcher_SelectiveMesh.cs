/*
 * Enables only the renderer at index level plus one and disables the others, skipping null slots.
 * SetLevel(0) shows entry 1 alone.
 */
using UnityEngine;

public class EnemyLevelSwitcher_SelectiveMesh : EnemyLevelSwitcher
{
	public Renderer[] levelRenderers = new Renderer[3];
	
	public override void SetLevel ( int level )
	{
		level ++;
		for (int i=0; i<levelRenderers.Length; i++)
		{
			if (levelRenderers[i] != null)
			{
				levelRenderers[i].enabled = (level == i);
			}
		}
	}
}
