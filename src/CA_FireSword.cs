/*
 * Lights the caster's weapon. A coroutine locks the local caster, shows the cast effect, plays the
 * ignite animation and waits for the character's deployIgniteAttack flag. It then plays the attack
 * sound. For the local caster only, it adds a FireLance effect lasting duration seconds and
 * unlocks.
 */
using UnityEngine;
using System.Collections;

public class CA_FireSword : CharacterAbility
{
    public GameObject fireCastObject;
    public float duration = 10f;

    private int specialIgniteAttack = Animator.StringToHash("Special Attacks.SpecialIgniteAttack");
    public override void FireAbility(CharController c, bool network)
    {
        base.FireAbility(c, network);

        StartCoroutine(IgniteAttack(c, network));
    }

    private IEnumerator IgniteAttack(CharController c, bool network = false)
    {
        if (!network)
        {
            UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED FLAME SWORD!", c.rpgCharacter.name));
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

            // Cleared before the animation starts so a flag left raised by an earlier cast cannot
            // end the wait below at once.
            c.deployIgniteAttack = false;
            c._animator.Play(specialIgniteAttack);
            SoundManager.inst.PlaySummon(_transform.position, c.rpgCharacter.charClass);
        }

        while (!c.deployIgniteAttack && !c.isDead)
        {
            yield return null;
        }

        // Reset after the wait so the next ignite-style cast starts from false.
        c.deployIgniteAttack = false;

        if (!c.isDead)
        { 
            SoundManager.inst.PlaySpecialAttack(_transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 0);
        }

        if (!network && !c.isDead)
        {
            // With the default of 10, the FireLance effect runs for 10 seconds; its third argument
            // is 0.
            c.AddEffect(new Effect(duration, EffectType.FireLance, 0));
            c.invulnerable = false;
            c.blockInput = false;
            OnFinishedAbility();
        }
    }
}
