/*
 * Drops eight frost projectiles around the caster. After the cast effect and animation, a
 * coroutine waits for the character's fireRainSummoned flag. The local caster then spawns one
 * networked projectile every half second, about four seconds in all, before clearing
 * invulnerability and finishing the ability.
 */
using UnityEngine;
using System.Collections;

public class CA_IceRain : CharacterAbility 
{
    public GameObject frostCastObject;
    public Projectile frostRainProjectile;

    private int specialIceRain = Animator.StringToHash("Special Attacks.SpecialIceRain");
    public override void FireAbility(CharController c, bool network)
    {
        base.FireAbility(c, network);

        StartCoroutine(IceRain(c, network));
    }

    private IEnumerator IceRain(CharController c, bool network = false)
    {
        if (!network)
        {
            UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED ICE RAIN!", c.rpgCharacter.name));
        }

        if (!c.isDead)
        {
            GameObject go = Instantiate(frostCastObject, _transform.position, _transform.rotation) as GameObject;
            if (LevelManager.inst)
            {
                LevelManager.inst.AddPlayOnlyGameObject(go);
            }

            c._animator.Play(specialIceRain);
            SoundManager.inst.PlaySummon(_transform.position, c.rpgCharacter.charClass);
        }

        if (!network)
        {
            c.blockInput = true;
            c.invulnerable = true;
        }

        while (!c.fireRainSummoned && !c.isDead)
        {
            yield return null;
        }

        c.fireRainSummoned = false;

        float time = 0;
        if (!network && !c.isDead)
        {
            int count = 8;
            for (int i = 0; i < count; i++)
            {
                if (!c.isDead)
                {
                    // Random offset of 1 to 3 units, then height pinned to 15; center (0,1,0) with
                    // direction (0.6,0.8,0) and length 2 gives (1.2,17.6,0), stored as (1.2,15,0).
                    Vector3 spawnPos = c._collider.bounds.center + Vector3.up * 15 + (Random.onUnitSphere * Random.Range(1f, 3f));
                    spawnPos.y = 15;

                    // Carries the caster's index in the level's character list so receiving
                    // clients can tell who cast it.
                    object[] data = new object[] { LevelManager.inst._characters.IndexOf(c) };
                    PhotonNetwork.Instantiate(frostRainProjectile.gameObject.name, spawnPos, frostRainProjectile.transform.rotation, 0, data);
                }

                // Gap between drops; a death ends the wait, and the remaining iterations spawn
                // nothing.
                time = 0.5f;
                while (time > 0 && !c.isDead)
                {
                    time -= Time.deltaTime;
                    yield return null;
                }

                
            }
            
            c.invulnerable = false;
            OnFinishedAbility();
        }
    }
}
