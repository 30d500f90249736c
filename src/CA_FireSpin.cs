/*
 * Runs a two-stage ring attack. After the shared FireAbility setup, a coroutine shows the cast
 * effect, plays the spin animation and waits for the character's fireSpinFinished flag. On the
 * first raise it bursts 500 particles, flattens them into an outward ground ring and runs a
 * two-second tween that scales the emitter. On the second raise it releases the caster. Input lock
 * and invulnerability are set and cleared only when network is false, so replicated copies play
 * the visuals without touching local state.
 */
using UnityEngine;
using System.Collections;

public class CA_FireSpin : CharacterAbility
{
    public GameObject fireCastObject;

    public ParticleSystem fireExpander; 

    /// <summary>
    /// Hashed once so Play receives the int state id instead of rehashing the path on each cast.
    /// </summary>
    private int specialFireRing = Animator.StringToHash("Special Attacks.SpecialFireRing");
    public override void FireAbility(CharController c, bool network)
    {
        base.FireAbility(c, network);

        StartCoroutine(FireSpin(c, network));
    }

    private IEnumerator FireSpin(CharController c, bool network = false)
    {
        if (!network)
        {
            UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED FIRE SPIN!", c.rpgCharacter.name));
        }

        if (!c.isDead)
        {
            GameObject go = Instantiate(fireCastObject, _transform.position, _transform.rotation) as GameObject;
            if (LevelManager.inst)
            {
                LevelManager.inst.AddPlayOnlyGameObject(go);
            }

            c._animator.Play(specialFireRing);
            SoundManager.inst.PlaySummon(_transform.position, c.rpgCharacter.charClass);
            SoundManager.inst.PlaySpecialAttack(_transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 1);
        }

        if (!network && !c.isDead)
        {
            c.blockInput = true;
            c.invulnerable = true; 
        }

        // This coroutine only clears fireSpinFinished and never raises it, so the wait ends when
        // the character sets it or dies.
        while (!c.fireSpinFinished && !c.isDead)
        {
            yield return null;
        }

        
        if (!c.isDead)
        {
            fireExpander.Emit(500);
            Go.to(fireExpander.transform, 2, new GoTweenConfig().scale(1).onComplete(OnFinishedFireSpin));

            // Sized from particleCount right after Emit so GetParticles fills every live particle,
            // including the new burst.
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[fireExpander.particleCount];
            fireExpander.GetParticles(particles);

            float groundPos = fireExpander.transform.position.y;
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].position = new Vector3(particles[i].position.x, groundPos, particles[i].position.z);
                // Each particle moves straight away from the emitter at 3 to 4 units per second; a
                // particle at (2, 0.4, 0) with the emitter at (0, 0.4, 0) gets direction (1, 0,
                // 0).
                particles[i].velocity = (particles[i].position - fireExpander.transform.position).normalized * Random.Range(3.0f, 4.0f);
            }

            fireExpander.SetParticles(particles, particles.Length);
        }

        // Cleared so the same flag can signal the second stage; otherwise the next loop would exit
        // at once.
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
	/// Tween callback that puts the emitter back at local (0, 0.4, 0) with unit scale for the next
	/// cast.
	/// </summary>
	public void OnFinishedFireSpin(AbstractGoTween tween)
	{
		fireExpander.transform.localPosition = new Vector3(0,0.4f,0);
		fireExpander.transform.localScale = Vector3.one;
    }



}
