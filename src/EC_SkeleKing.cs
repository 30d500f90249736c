/*
 * An EC_Heavy variant that turns its body and weapon hit colliders on and off together, picks one
 * of two frontal attack animations at random, and voices unique attacks with either an attack
 * sound or a random taunt clip.
 */
using UnityEngine;

public class EC_SkeleKing : EC_Heavy
{
    public Collider[] weaponColliders;

    public AudioClip[] tauntClips;

    public override void ToggleWeaponCollider(int state)
    {
        hitCollider.enabled = state == 1;
        for (int i = 0; i < weaponColliders.Length; i++)
        {
            weaponColliders[i].enabled = state == 1;
        }
        // Any state other than 1 counts as off. While the weapons are on, continuous dynamic
        // detection stops fast swings from passing through targets between physics steps. Off
        // returns to discrete mode.
        if (state == 1)
        {
            _rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        }
        else
        {
            _rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
        }
    }

    protected override int anim_AttackFrontal
    {
        get
        {
            // The integer Range gives 0 to 99. Values 51 to 99 (49 in 100) pick the first
            // animation, and 0 to 50 (51 in 100) pick the second.
            if (Random.Range(0, 100) > 50)
            {
                return Animator.StringToHash("Attacks.Frontal Attack");
            }
            return Animator.StringToHash("Attacks.Frontal Attack 2");
        }
    }

    protected override void PlayAudio_Attack(bool pitch)
    {
    }

    public override void PlayUniqueAttack(int type)
    {
        base.PlayUniqueAttack(type);
        // Type 0 plays attack sound 1. Every other type plays a random taunt at the unit's
        // position.
        if (type == 0)
        {
            PlayAttackSound(1);
        }
        else
        {
            SoundManager.inst.PlayProximityClipAtPos(tauntClips[Random.Range(0, tauntClips.Length)], _transform.position, 1f, 1f);
        }
    }
}
