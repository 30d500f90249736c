/*
 * Frost counterpart of the fire ring. After the cast effect and spin animation, a coroutine waits
 * for the character's fireSpinFinished flag, then bursts 500 frost particles into a flat ring
 * pushed outward while a two-second tween scales the emitter. It clears the flag, waits for a
 * second raise and clears it again. The local caster is then unlocked and the ability finished.
 */
using UnityEngine;
using System.Collections;

public class CA_IceSpin : CharacterAbility
{
    public GameObject frostCastObject;

    public ParticleSystem frostExpander;

    private int specialFireRing = Animator.StringToHash("Special Attacks.SpecialFireRing");

    public override void FireAbility(CharController c, bool network)
    {
        base.FireAbility(c, network);

        StartCoroutine(IceSpin(c, network));
    }

    private IEnumerator IceSpin(CharController c, bool network = false)
    {
        if (!network)
        {
            UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED ICE SPIN!", c.rpgCharacter.name));
        }

        if (!c.isDead)
        {
            GameObject go = Instantiate(frostCastObject, _transform.position, _transform.rotation) as GameObject;
            if (LevelManager.inst)
            {
                LevelManager.inst.AddPlayOnlyGameObject(go);
            }

            c._animator.Play(specialFireRing);
            SoundManager.inst.PlaySummon(_transform.position, c.rpgCharacter.charClass);
        }

        if (!network)
        {
            c.blockInput = true;
            c.invulnerable = true;
        }

        while (!c.fireSpinFinished && !c.isDead)
        {
            yield return null;
        }

        // These burst steps run after the wait even when it ended because the caster died.
        SoundManager.inst.PlaySpecialAttack(_transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 1);
        
        frostExpander.Emit(500);
        Go.to(frostExpander.transform, 2, new GoTweenConfig().scale(1).onComplete(OnFinishedFrostSpin));

        // Sized from particleCount after Emit so the new particles are included.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[frostExpander.particleCount];
        frostExpander.GetParticles(particles);

        float groundPos = frostExpander.transform.position.y;
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].position = new Vector3(particles[i].position.x, groundPos, particles[i].position.z);
            // Slower spread than the fire ring: 1.33 to 1.88 units per second outward, after
            // flattening to the emitter's height.
            particles[i].velocity = (particles[i].position - frostExpander.transform.position).normalized * Random.Range(1.33f, 1.88f);
        }

        frostExpander.SetParticles(particles, particles.Length);

        
        // Cleared so the second wait needs a new raise.
        c.fireSpinFinished = false;

        while (!c.fireSpinFinished && !c.isDead)
        {
            yield return null;
        }

        c.fireSpinFinished = false;

        if (!network)
        {
            c.invulnerable = false;
            c.blockInput = false;
            OnFinishedAbility();
        }
    }


    /// <summary>
    /// Tween callback that restores the emitter to local (0, 0.4, 0) and unit scale.
    /// </summary>
    public void OnFinishedFrostSpin(AbstractGoTween tween)
    {
        frostExpander.transform.localPosition = new Vector3(0, 0.4f, 0);
        frostExpander.transform.localScale = Vector3.one;
    }
}
