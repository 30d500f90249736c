/*
 * Runs an aimed flame attack in two timed phases. For three seconds the caster stays invulnerable
 * but keeps input, and a local mouse-and-keyboard player in the default mouse mode turns toward
 * the mouse direction. Then input is blocked, the finish trigger fires, and a half-second
 * wind-down follows before the flamers are switched off. aimingFlames stays true across both
 * phases on every copy, while the input and invulnerability flags change only for the local
 * caster.
 */
using UnityEngine;
using System.Collections;

public class CA_Flamethrower : CharacterAbility
{
    public GameObject fireCastObject;

    private int specialFlamethrowerStart = Animator.StringToHash("Special Attacks.SpecialFlameThrowerStart");
    /// <summary>
    /// Trigger parameter hash that moves the animator out of the flamethrower loop.
    /// </summary>
    private int animTrigger_FinishedFlamethrower = Animator.StringToHash("FinishedFlamethrower");

    public override void FireAbility(CharController c, bool network)
    {
        base.FireAbility(c, network);

        StartCoroutine(AimedFlames(c, network));
    }

    private IEnumerator AimedFlames(CharController c, bool network = false)
    {
        if (!network)
        {
            UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED AIMED FLAMES!", c.rpgCharacter.name));
        }

        if (!c.isDead)
        {
            GameObject go = Instantiate(fireCastObject, _transform.position, _transform.rotation) as GameObject;
            if (LevelManager.inst)
            {
                LevelManager.inst.AddPlayOnlyGameObject(go);
            }

            c.aimingFlames = true;
            c._animator.Play(specialFlamethrowerStart);
            SoundManager.inst.PlaySummon(_transform.position, c.rpgCharacter.charClass);
            SoundManager.inst.PlaySpecialAttack(_transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 2);
        }

        if (!network)
        {
            c.invulnerable = true;
        }

        // Aiming phase; it ends early if the caster dies.
        float timer = 3f;
        while (timer > 0 && !c.isDead)
        { 
            if (!network)
            {
                if (c.rpgCharacter.inputMode == InputMode.Mouse)
                {
                    if (c.lastMouseAttackInput == MouseAttackInput.Keyboard)
                    {
                        if (c.lastSpecialAttackInput == MouseAttackInput.Keyboard)
                        {
                            if (UserManager.master.s.mouseInputType == MouseInputType.Default)
                            {
                                // LookRotation needs a non-zero direction, so no turn happens
                                // without a mouse vector.
                                if (c.mouseLook != Vector3.zero)
                                {
                                    // Lerp covers a fraction deltaTime * playerRotSpeed of the
                                    // remaining turn each frame; 0.02 s at speed 10 covers 20
                                    // percent.
                                    c._transform.rotation = Quaternion.Lerp(c._transform.rotation, Quaternion.LookRotation(c.mouseLook), Time.deltaTime * c.playerRotSpeed);
                                }
                            }
                        }
                    }
                }
            }

            timer -= Time.deltaTime;
            yield return null;
        }

        if (!network)
        {
            c.blockInput = true;
        }

        if (!c.isDead)
        {
            c._animator.SetTrigger(animTrigger_FinishedFlamethrower);
        }
        // Wind-down that gives the finish animation half a second before the flamers stop.
        timer = 0.5f;

        while (timer > 0 && !c.isDead)
        {
            timer -= Time.deltaTime;
            yield return null;
        }

        c.ToggleMageFlamers(false);

        if (!network)
        { 
            c.invulnerable = false;
            c.blockInput = false;
            OnFinishedAbility();
        }

        // Cleared last, after the flamers are off and the caster is released.
        c.aimingFlames = false;
    }
}
