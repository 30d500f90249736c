/*
 * Plants a smoke bomb. A coroutine locks the local caster, hides the rogue hand item, plays the
 * mine-plant animation and waits for deployRogueMine. It then plays the sound and, if
 * specialAttackActive is still set, spawns the smoke bomb with this caster as owner. After a 0.8
 * second recovery it unlocks the local caster and clears specialAttackActive.
 */
using UnityEngine;
using System.Collections;

public class CA_FlashPowder : CharacterAbility
{
    private int anim_rogueMinePlant = Animator.StringToHash("Special Attacks.RogueMinePlant");

    public RogueSmokeBombEventReceiver smokeBombEffect;

    public override void FireAbility(CharController c, bool network)
    {
        base.FireAbility(c, network);

        StartCoroutine(FlashPowderAttack(c, network));
    }

    private IEnumerator FlashPowderAttack(CharController c, bool network = false)
    {
        if (!network)
        {
            UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED FLASH POWDER!", c.rpgCharacter.name));
        }

        if (!network)
        {
            c.blockInput = true;
            c.invulnerable = true;
        }

        c.rogueHandVisualType = RogueHandVisualType.None;
        // Cleared before the animation so a stale raise cannot skip the wait.
        c.deployRogueMine = false;
        if (!c.isDead)
        {
            c._animator.Play(anim_rogueMinePlant);
        }

        while (!c.deployRogueMine && !c.isDead)
        {
            yield return null;
        }

        c.deployRogueMine = false;

        SoundManager.inst.PlaySpecialAttack(c._transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 3);

        if (c.specialAttackActive)
        {
            // Plain Instantiate, so every copy running this coroutine spawns its own smoke bomb.
            RogueSmokeBombEventReceiver rs = Instantiate(smokeBombEffect, c._transform.position, smokeBombEffect._transform.rotation) as RogueSmokeBombEventReceiver;
            if (rs != null)
            {
                rs.owner = c;
            }
        }

        // Recovery pause, cut short if the caster dies.
        float timer = 0.8f;
        while (timer > 0 && !c.isDead)
        {
            timer -= Time.deltaTime;
            yield return null;
        }

        if (!network)
        {
            c.blockInput = false;
            c.invulnerable = false;
        }

        c.specialAttackActive = false;
    }
}
