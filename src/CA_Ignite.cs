/*
 * Sets nearby enemies on fire. A coroutine locks the local caster, shows the fire cast, plays the
 * ignite animation and waits for deployIgniteAttack, then spawns the fire area effect and sound on
 * every copy. Only the local caster shakes the camera and finds colliders within 3 units of its
 * collider center on attackMask. It either burns and knocks back each enemy or, if a dragon
 * exists, damages only the dragon, then unlocks and finishes.
 */
using UnityEngine;
using System.Collections;

public class CA_Ignite : CharacterAbility 
{
    public GameObject fireCastObject;
    public GameObject fireAOEEffect;

    private int specialIgniteAttack = Animator.StringToHash("Special Attacks.SpecialIgniteAttack");

    public override void FireAbility(CharController c, bool network)
    {
        base.FireAbility(c, network);

        StartCoroutine(IgniteAttack(c,network));
    }

    private IEnumerator IgniteAttack(CharController c, bool network = false)
    {
        if (!network)
        {
            UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED IGNITE!", c.rpgCharacter.name));
        }

        if (!network)
        {
            c.blockInput = true;
            c.invulnerable = true;
        }

        GameObject go = null;
        if (!c.isDead)
        {
            go = Instantiate(fireCastObject, _transform.position, _transform.rotation) as GameObject;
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
            go = Instantiate(fireAOEEffect, _transform.position, _transform.rotation) as GameObject;
            if (LevelManager.inst)
            {
                LevelManager.inst.AddPlayOnlyGameObject(go);
            }

            SoundManager.inst.PlaySpecialAttack(_transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 0);
        }
        
        if (!network && !c.isDead)
        {
            CameraManager.inst.ShakeCamera(c.rpgCharacter.cameraID, 0, 0.2f, 0.6f);
            Collider[] attackHit = Physics.OverlapSphere(c._collider.bounds.center, 3, c.attackMask);
            if (attackHit.Length > 0)
            {
                for (int i = 0; i < attackHit.Length; i++)
                {
                    if (DragonController.inst == null)
                    {
                        EnemyController enemy = attackHit[i].transform.GetComponent<EnemyController>();
                        if (enemy != null)
                        {
                            // A 4-second Fire effect whose third argument is half the enemy's
                            // startHealth; a startHealth of 200 gives 100.
                            enemy.AddEffect(new Effect(4, EffectType.Fire, enemy.startHealth * 0.5f, c));
                            // The impulse points from this ability's position to the enemy; an
                            // enemy 3 units along x and 4 along z is pushed along (0.6, 0, 0.8).
                            enemy.ApplyPhysicsForce((enemy._transform.position - _transform.position).normalized, c.secondaryAttackSplashForce, ForceMode.Impulse);
                        }
                    }
                    else
                    {
                        // Only the dragon's own collider counts; other enemies in range get
                        // nothing while a dragon exists.
                        if (attackHit[i] == DragonController.inst._collider)
                        {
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
