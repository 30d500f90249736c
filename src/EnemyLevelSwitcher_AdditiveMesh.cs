/*
 * Turns renderers on cumulatively by level. SetLevel(0) becomes 1, which enables entries 0 and 1
 * and disables the rest. Null slots are skipped.
 */
using UnityEngine;

public class EnemyLevelSwitcher_AdditiveMesh : EnemyLevelSwitcher
{
    public Renderer[] levelRenderers = new Renderer[3];

    public override void SetLevel ( int level )
    {
        level++;
        for (int i = 0; i < levelRenderers.Length; i++)
        {
            if (levelRenderers[i] != null)
            {
                levelRenderers[i].enabled = ( i <= level );
            }
        }
    }
}
