/*
 * Periodically enrages other enemies around the owner. The owning client counts down while in
 * combat, deploys locally and sends the same call to other clients. Every client spawns the
 * visual, but only the owner's client applies the Enraged effect, so it is applied once rather
 * than once per client.
 */
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Makes nearby enemies more agressive.
/// </summary>
public class Mutator_Rage : Mutator
{
    public GameObject effectVisual;
    public float effectRadius = 3;
    public float effectDuration = 5;
    public float frequency = 7;
    public LayerMask effectMask;
    private float nextTimer;

    public override void Setup(EnemyController by)
    {
        base.Setup(by);
        // The first pulse comes after half a period, 3.5 s with the default 7. The timer is not
        // reset outside combat, so it resumes where it stopped.
        nextTimer = frequency*0.5f;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (!owner._pview.isMine) return;
        if (IsInCombatState)
        {
            nextTimer -= Time.deltaTime;
            if (nextTimer < 0)
            {
                nextTimer = frequency;
                DeployEffect();
                SendNetworkMessage("DeployEffect");
            }
        }
    }

    [UsedImplicitly]
    public void DeployEffect()
    {
        if (effectVisual != null)
        {
            Instantiate(effectVisual, owner._transform.position, owner._transform.rotation);
        }
        if (!owner._pview.isMine) return;
        Collider[] nearby = Physics.OverlapSphere(owner._transform.position, effectRadius, effectMask);
        for (int i = 0; i < nearby.Length; i++)
        {
            // The owner's own collider is skipped so it does not enrage itself.
            if (nearby[i] != owner._collider && nearby[i].CompareTag("Enemy"))
            {
                EnemyController ec = nearby[i].GetComponent<EnemyController>();
                if (ec != null)
                {
                    ec.AddEffect(new Effect(effectDuration, EffectType.Enraged));
                }
            }
        }
    }
}
