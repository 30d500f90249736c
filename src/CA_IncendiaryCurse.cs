/*
 * Curses enemies around the caster. A coroutine locks the local caster, shows the fire cast, plays
 * the ignite animation and waits for deployIgniteAttack, then spawns the area effect and sound.
 * Only the local caster then runs CurseEnemies, unlocks and finishes the ability.
 */
using UnityEngine;
using System.Collections;

public class CA_IncendiaryCurse : CharacterAbility 
{
    /// <summary>
    /// Layers searched by CurseEnemies; the Enemy tag check narrows the result further.
    /// </summary>
    public LayerMask enemyMask;

    public GameObject fireCastObject;
    public GameObject fireAOEEffect;

  

    private int specialIgniteAttack = Animator.StringToHash("Special Attacks.SpecialIgniteAttack");
    /// <summary>
    /// Search radius in world units, 5 by default.
    /// </summary>
    public float radius = 5;
    public override void FireAbility(CharController c, bool network)
    {
        base.FireAbility(c, network);

        StartCoroutine(IgniteAttack(c,network));
    }

    private IEnumerator IgniteAttack(CharController c, bool network = false)
    {
        if (!network)
        {
            UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED INCENDIARY CURSE!", c.rpgCharacter.name));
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
            CurseEnemies(c, network);

            c.invulnerable = false;
            c.blockInput = false;
            OnFinishedAbility();
        }
    }

    /// <summary>
    /// Gives a 10-second IncendiaryCurse effect, credited to the caster, to each collider within
    /// radius of this ability's position that is on enemyMask, is tagged Enemy and carries an
    /// EnemyController. The search centers on this ability's transform, not the caster's collider
    /// center.
    /// </summary>
    void CurseEnemies(CharController by, bool network)
    {
        Collider[] enemiesNearby = Physics.OverlapSphere(_transform.position, radius, enemyMask);
        EnemyController ec = null;
        for (int i = 0; i < enemiesNearby.Length; i++)
        {
            if (enemiesNearby[i].gameObject.CompareTag("Enemy"))
            { 
                ec = enemiesNearby[i].GetComponent<EnemyController>();
                if (ec != null)
                {
                    ec.AddEffect(new Effect(10, EffectType.IncendiaryCurse, 0, by));
                }
            }
        }
    }
}
