/*
 * Moves the owning enemy onto a free tile next to its current target. This happens only while the
 * enemy has a target standing on a tile and is in combat. The owner's client counts down, picks a
 * tile with FindTeleportTile and sends the tile ID, so every client runs DeployEffect, which looks
 * the tile up and moves the owner there. The timer restarts after each attempt, even when no tile
 * qualifies.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Teleports to a tile next to the player.
/// </summary>
public class Mutator_Teleporter : Mutator
{
    public GameObject teleportEffect;
    public float minTeleportDistance = 0.7f;
    public float frequency = 5;

    public LayerMask colliderMask;

    private float nextTimer;

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (!owner._pview.isMine) return;
        if (owner.targetController != null && owner.targetController.currentTile != null && IsInCombatState )
        {
                nextTimer -= Time.deltaTime;
                if (nextTimer < 0)
                {
                    Tile target = FindTeleportTile();
                    if (target != null)
                    {
                        DeployEffect(target._ID);
                        SendNetworkMessage("DeployEffect", target._ID);
                    }
                    nextTimer = frequency;
                }
        }
        else
        {
            nextTimer = frequency;
        }
    }

    private Tile FindTeleportTile()
    {
        Vector3 rayUp = Vector3.up*3;
        Tile chosenTile = null;
        // The start index is random and advances before each check, so each neighbour is tried
        // once in wrapped order and the first one that qualifies wins.
        int randomStartTile = Random.Range(0, owner.targetController.currentTile._neighbours.Length);
        for (int i = 0; i < owner.targetController.currentTile._neighbours.Length; i++)
        {
            randomStartTile++;
            if (randomStartTile >= owner.targetController.currentTile._neighbours.Length) randomStartTile = 0;
            chosenTile = owner.targetController.currentTile._neighbours[randomStartTile];
            // A tile qualifies only if it exists, holds no prop, is farther than
            // minTeleportDistance from the owner and has no collider in the 3 units above its top.
            if (chosenTile != null && chosenTile._blockedByProp == null && Vector3.Distance(owner._transform.position, chosenTile._centerTop) > minTeleportDistance && !Physics.Linecast(chosenTile._centerTop, chosenTile._centerTop + rayUp, colliderMask))
            {
                // The tile's height must exactly match the target's tile, and a non-empty path
                // must lead from it to the target, so the enemy lands on the target's level and
                // can reach it.
                if (chosenTile._centerTop.y == owner.targetController.currentTile._centerTop.y) 
                {
                    List<Vector3> checkPath = FeatherPath.inst.FindPath(chosenTile._centerTop, owner.targetController.currentTile._centerTop);
                    if (checkPath != null && checkPath.Count > 0)
                    {
                        return chosenTile;
                    }
                }
            }
        }
        return null;
    }

    [UsedImplicitly]
    public void DeployEffect(int targetTile)
    {
        // Tiles travel as IDs and are looked up on each client; an unknown ID does nothing.
        Tile target = MeshBuilder.inst._tiles.Find((Tile p) => p._ID == targetTile);
        if (target != null)
        {
            if (teleportEffect != null)
            {
                Instantiate(teleportEffect, owner._transform.position, owner._transform.rotation);
                Instantiate(teleportEffect, target._centerTop, target._transform.rotation);
            }
            owner._transform.position = target._centerTop;
        }
        
    }
}
