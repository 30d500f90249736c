/*
 * Uses the material count as the random cap, so AssignRandom puts one random material on the
 * target renderer.
 */
using UnityEngine;

public class EnemyRandomSwitcher_Material : EnemyRandomSwitcher {

    public Renderer targetRenderer;
    public Material[] availableMaterials;

    public override int RandomCap
    {
        get
        {
            // An empty array gives a cap of 0, and AssignRandom then changes nothing.
            return availableMaterials.Length;
        }
    }

    public override void AssignRandomResult ( int result )
    {
        targetRenderer.material = availableMaterials[result];
    }
}
