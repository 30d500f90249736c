/*
 * Heals the owning enemy in bursts while it is in combat and below starting health. The owner's
 * client drives the timer and sends the call on; other clients only show the visual.
 */
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Restores health to this unit.
/// </summary>
public class Mutator_Regen : Mutator
{
    public GameObject unitHealEffect;
    public float hpPercentageToHeal = 0.25f;
    public float frequency = 5;

    private float nextTimer;

    public override void Setup(EnemyController by)
    {
        base.Setup(by);
        nextTimer = frequency;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (!owner._pview.isMine) return;
        // Any pause in combat, or reaching full health, refills the countdown.
        if (IsInCombatState && owner.Health < owner.startHealth)
        {
            nextTimer -= Time.deltaTime;
            if (nextTimer < 0)
            {
                DeployEffect();
                SendNetworkMessage("DeployEffect");
                nextTimer = frequency;
            }
        }
        else
        {
            nextTimer = frequency;
        }
    }

    [UsedImplicitly]
    public void DeployEffect()
    {
        if (unitHealEffect != null)
        {
            Instantiate(unitHealEffect, owner._transform.position, owner._transform.rotation);
        }
        if (owner._pview.isMine)
        {
            // The fraction drops 0.01 per heal within 0.01 to 0.1, so the default 0.25 is first
            // clamped to 0.1. A 300-health unit then heals 30, then 27, 24, and down to 3.
            hpPercentageToHeal = Mathf.Clamp(hpPercentageToHeal - 0.01f, 0.01f, 0.1f);
            owner.HealUnit(owner.startHealth * hpPercentageToHeal);
        }
    }
}
