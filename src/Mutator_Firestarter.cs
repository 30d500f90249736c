/*
 * Setup sets the owner's tileUpdateInterval to 0.25 s, or to 0.1 s if the owner can run. On the
 * owning client, OnUpdate compares the current tile with lastSpawnedTile. On a change it calls
 * DeployEffect with the tile ID, both locally and by network message. DeployEffect resolves
 * lastSpawnedTile from that ID, so every client that runs it tracks the same last tile.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// In combat, spawns a fire effect on each new Level tile the owner steps onto, and mirrors it over
/// the network.
/// </summary>
public class Mutator_Firestarter : Mutator
{
    public GameObject tileSpawnEffect;
    public int maxActiveEffects = 5;
    List<GameObject> spawnedTileEffects = new List<GameObject> ();
    Tile lastSpawnedTile;

    public override void Setup ( EnemyController by )
    {
        base.Setup ( by );
        owner.tileUpdateInterval = 0.25f;

        if (owner.canRun)
        {
            owner.tileUpdateInterval = 0.1f;
        }
    }

    public override void OnUpdate ()
    {
        if (!owner._pview.isMine)
        {
            return;
        }

        if (IsInCombatState)
        {
            // Only Level tiles count, and a tile is handled once until the owner moves to a
            // different one.
            if (owner.currentTile != null && owner.currentTile != lastSpawnedTile && owner.currentTile._Type == TileType.Level)
            {
                DeployEffect ( owner.currentTile._ID );
                SendNetworkMessage ( "DeployEffect", owner.currentTile._ID );
            }
        }
    }

    public void DeployEffect ( int tileId )
    {
        // lastSpawnedTile is updated even when no effect is spawned below, so the same tile is not
        // retried every frame.
        lastSpawnedTile = MeshBuilder.inst._tiles.Find ( p => p._ID == tileId );

        // Drops entries whose effect objects have been destroyed. It steps i back so the entry
        // that shifts into place is not skipped.
        for (int i = 0; i < spawnedTileEffects.Count; i++)
        {
            if (spawnedTileEffects[i] == null)
            {
                spawnedTileEffects.RemoveAt ( i );
                i--;
            }
        }

        // No new effect while 8 live ones are tracked. A ninth spawns only after one is destroyed.
        if (lastSpawnedTile != null && tileSpawnEffect != null && spawnedTileEffects.Count < 8)
        {
            GameObject go = Instantiate ( tileSpawnEffect, lastSpawnedTile._centerTop, lastSpawnedTile._transform.rotation ) as GameObject;
            spawnedTileEffects.Add ( go );
            LevelManager.inst.AddPlayOnlyGameObject ( go );
        }
    }
}
