/*
 * An enemy whose melee attack is a one-second particle burst that pins it in place, and whose hits
 * poison instead of dealing direct damage. Death takes two KillUnit calls. The first starts the
 * explode animation and a one-second fallback coroutine. The real kill happens when
 * FinishedDeathAnimation or that fallback sets playedAnimation and calls KillUnit again. Its intro
 * walks it one unit forward with its collider and gravity off, then restores both.
 */
using UnityEngine;
using System.Collections;

public class EC_Slug : EnemyController
{
    public ParticleSystem attackParticle;

    private bool playingParticle;

    private bool playedAnimation;

    private bool startedAnimation;

    private int anim_Explode = Animator.StringToHash("Base Layer.Explode");

    public override void DeployAttack(int type)
    {
        if (combatType == CombatType.Melee)
        {
            // The playingParticle check stops a second burst from starting while one is still
            // running.
            if (attackParticle != null && !playingParticle)
            {
                StartCoroutine(PlayForDuration(1f));
            }
        }
        else if (combatType == CombatType.Ranged)
        {
            base.DeployAttack(type);
            PlayAttackSound(1);
        }
    }

    protected override void LateUpdate()
    {
        // During a burst the base update, and with it normal movement, is skipped. Velocity is
        // zeroed every frame, but height death is still checked.
        if (!playingParticle)
        {
            base.LateUpdate();
        }
        else
        {
            _rigidbody.velocity = Vector3.zero;
            CheckHeightDeath();
        }
    }

    public override void KillUnit()
    {
        if (!playedAnimation)
        {
            // startedAnimation makes repeated kill calls during the explode animation do nothing,
            // so the animation and death sound play once.
            if (!startedAnimation)
            {
                startedAnimation = true;
                _animator.Play(anim_Explode);
                PlayAudio_Death();
                StartCoroutine(SlugAnimationFallback());
            }
        }
        else
        {
            // Stopping all coroutines cancels the pending fallback when the animation event
            // arrives first, so the fallback cannot call KillUnit a second time.
            StopAllCoroutines();
            base.KillUnit();
        }
    }

    private IEnumerator SlugAnimationFallback()
    {
        yield return new WaitForSeconds(1f);
        playedAnimation = true;
        Debug.LogWarning("Killed a slug via coroutine, it musn't have gotten the animation event!");
        playedAnimation = true;
        KillUnit();
    }

    public override void FinishedDeathAnimation()
    {
        playedAnimation = true;
        KillUnit();
    }

    private IEnumerator PlayForDuration(float time)
    {
        attackParticle.Play();
        playingParticle = true;
        blockInput = true;
        PlayAttackSound(1);
        yield return new WaitForSeconds(time);
        attackParticle.Stop();
        playingParticle = false;
        blockInput = false;
        // The cooldown starts only after the burst ends. With actualAttackSpeed 2, a burst begun
        // at time 10 ends at 11 and allows the next attack after 13.
        nextAttackTime = Time.time + actualAttackSpeed;
    }

    public override void TriggerDamage(CharController target, float multiplier = 1f)
    {
        // The multiplier is ignored. Each hit adds a two-second poison effect whose strength is
        // GetDamageAmount().
        target.AddEffect(new Effect(2f, EffectType.Poison, GetDamageAmount()));
    }

    protected override void PlayIntroSequence()
    {
        behaviourData.behaviourType = BehaviourType.Attack;
        StartCoroutine(MoveAndStop());
    }

    private IEnumerator MoveAndStop()
    {
        _collider.enabled = false;
        _rigidbody.useGravity = false;
        blockInput = true;
        // MoveTowards caps each step at one unit per second of frame time, so over the one-second
        // timer the slug covers at most one unit.
        Vector3 end = _transform.position + _transform.forward * 1f;
        float timer = 1f;
        while (timer > 0f)
        {
            _animator.SetBool(animWalking, true);
            _transform.position = Vector3.MoveTowards(_transform.position, end, Time.deltaTime);
            timer -= Time.deltaTime;
            yield return null;
        }
        _animator.SetBool(animWalking, false);
        _collider.enabled = true;
        _rigidbody.useGravity = true;
        blockInput = false;
        ToggleCharacterCollisions(false, null);
    }
}
