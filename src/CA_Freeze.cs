/*
 * Freezes nearby enemies. A coroutine locks the local caster, shows the frost cast, plays the
 * ignite animation and waits for the character's deployIgniteAttack flag, then spawns the frost
 * area effect and sound on every copy. Only the local caster shakes the camera, queries colliders
 * within 3 units of its collider center on attackMask and applies the hits, then unlocks and
 * finishes the ability. With a dragon present, hits damage only the dragon; otherwise each hit
 * enemy gets an Ice effect for freezeDuration seconds.
 */
using UnityEngine;
using System.Collections;

public class CA_Freeze : CharacterAbility 
{
    public GameObject frostCastObject;
    public GameObject frostAOEEffect;

    private int specialIgniteAttack = Animator.StringToHash("Special Attacks.SpecialIgniteAttack");
    public float freezeDuration = 5;
    public override void FireAbility(CharController c, bool network)
    {
        base.FireAbility(c, network);

        StartCoroutine(FreezeAttack(c,network));
    }

    private IEnumerator FreezeAttack(CharController c, bool network = false)
    {

        if (!network)
        {
            UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED FREEZE!", c.rpgCharacter.name));
        }

        if (!network)
        {
            c.blockInput = true;
            c.invulnerable = true;
        }

        GameObject go = null;
        if (!c.isDead)
        {
            go = Instantiate(frostCastObject, _transform.position, _transform.rotation) as GameObject;
            if (LevelManager.inst)
            {
                LevelManager.inst.AddPlayOnlyGameObject(go);
            }

            c._animator.Play(specialIgniteAttack);
            SoundManager.inst.PlaySummon(_transform.position, c.rpgCharacter.charClass);
        }

        while (!c.deployIgniteAttack && !c.isDead)
        {
            yield return null;
        }

        // Reset so the next ignite-style cast waits for a fresh raise.
        c.deployIgniteAttack = false;

        if (!c.isDead)
        {
            go = Instantiate(frostAOEEffect, _transform.position, _transform.rotation) as GameObject;
            if (LevelManager.inst)
            {
                LevelManager.inst.AddPlayOnlyGameObject(go);
            }

            SoundManager.inst.PlaySpecialAttack(_transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 0);
        }
        
        if (!network && !c.isDead)
        {
            CameraManager.inst.ShakeCamera(c.rpgCharacter.cameraID, 0, 0.2f, 0.6f);
            // Sphere of radius 3 around the caster's collider center; the default freezeDuration
            // of 5 gives each frozen enemy 5 seconds.
            Collider[] attackHit = Physics.OverlapSphere(c._collider.bounds.center, 3, c.attackMask);
            if (attackHit.Length > 0)
            {
                for (int i = 0; i < attackHit.Length; i++)
                {
                    // Checked per hit: while a dragon exists, other enemies in range are not
                    // frozen at all.
                    if (DragonController.inst == null)
                    {
                        EnemyController enemy = attackHit[i].transform.GetComponent<EnemyController>();
                        if (enemy != null)
                        {
                            enemy.AddEffect(new Effect(freezeDuration, EffectType.Ice, 0, c));
                        }
                    }
                    else
                    {
                        if (attackHit[i] == DragonController.inst._collider)
                        {
                            // The dragon takes the caster's normal damage amount; other colliders
                            // in range are ignored.
                            DragonController.inst.DamageUnit(c.GetDamageAmount(), c);
                        }
                    }
                }
            }

            c.invulnerable = false;
            c.blockInput = false;
            OnFinishedAbility();
        }
    }
}
