/*
 * Puts a per-level material on up to two renderers and skips whichever renderer is unassigned.
 */
using UnityEngine;

public class EnemyLevelSwitcher_Material : EnemyLevelSwitcher
{
	public Renderer targetRenderer;
	public Renderer targetRenderer2;
	public Material [] levelMaterial = new Material[3];
    public Material[] levelMaterial2 = new Material[3];
	
	public override void SetLevel ( int level )
	{
		// Level is shifted by one, so SetLevel(0) uses entry 1 of both material arrays.
		level ++;
        if (targetRenderer != null)
        {
            targetRenderer.material = levelMaterial[level];
        }
        
        if (targetRenderer2 != null)
        {
            targetRenderer2.material = levelMaterial2[level];
        }
    }
}
