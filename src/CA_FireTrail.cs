/*
 * Leaves a trail of tile effects for duration seconds. Each frame it checks the caster's current
 * tile. When that tile differs from the last one used, it spawns tileSpawnEffect there and plays
 * the trail sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CA_FireTrail : CharacterAbility
{
    public GameObject tileSpawnEffect;

    private Tile lastSpawnedTile;
    public float duration = 4f;
    public int maxActiveEffects = 5;
    List<GameObject> spawnedTileEffects = new List<GameObject>();

    public override void FireAbility(CharController c, bool network)
    {
        base.FireAbility(c, network);

        StartCoroutine(LeaveTrail(c, network));
    }

    private IEnumerator LeaveTrail(CharController c, bool network) 
    {
        // Reset so the first tile of each cast always gets an effect.
        lastSpawnedTile = null;
        float t = duration;

        if (!network)
        {
            UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED FLAME TRAIL!", c.rpgCharacter.name));
        }

        while (t > 0)
        {
            // Only the last tile is remembered, so walking A, B, A spawns three effects, while
            // standing still on A spawns one.
            if (c.currentTile != null && c.currentTile != lastSpawnedTile)
            {
                // Network-instantiated, so only the local caster spawns it; network copies
                // receive the replicated effect.
                if (!network)
                    PhotonNetwork.Instantiate(tileSpawnEffect.name, c.currentTile._centerTop, Quaternion.identity, 0);

                lastSpawnedTile = c.currentTile;
                SoundManager.inst.PlaySpecialAttack(_transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 2);
            }

            // Counts down in frame time; the default 4 seconds ends after about 240 frames at 60
            // fps.
            t -= Time.deltaTime;
            yield return null;
        }

        OnFinishedAbility();
    }
}
