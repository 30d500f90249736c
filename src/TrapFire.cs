/*
 * Fire trap: springing starts the particles and light, and unless event-driven they stop after
 * delay seconds. ToggleTrap switches an event-driven fire on or off together with its distance
 * collider. Its effect is always Fire, with strength equal to the target's start health times
 * damageAmount.
 */
using UnityEngine;
using System.Collections;

public class TrapFire : TrapBase {
    public ParticleSystem particles;
    public Light light;
    public float delay = 3f;
    public float effectDuration = 2f;

    public override void SpringTrap() {
        // Entries while the fire is already burning do nothing, so they do not start extra
        // StopTrap timers.
        if (particles != null && !particles.isPlaying) {
            particles.Play();
            if (light!=null)
                light.enabled=true;

            if (!eventDriven)
                StartCoroutine(StopTrap());
        }
    }

    public override void CloseTrap() {
        if (particles != null) {
            particles.Stop();
            if (light!=null)
                light.enabled=false;
        }
    }

    public override void ToggleTrap(bool state) {
        base.ToggleTrap(state);
        // The distance collider follows isActive, so it is off whenever the fire is toggled off.
        if (distanceCollider!=null)
            distanceCollider.enabled = isActive;

        if (isActive) {
            if (particles != null) {
                particles.Play();
                if (light!=null)
                    light.enabled=true;
            }
        }
        else
            CloseTrap();
    }

    IEnumerator StopTrap() {
        yield return new WaitForSeconds(delay);
        CloseTrap();
    }

    public override bool AppliesEffect() {
        return true;
    }

    public override Effect GetEffect(CharController controller) {
        Effect effect = new Effect(effectDuration, EffectType.Fire, (float)controller.startHealth * damageAmount);
        return effect;
    }
}
