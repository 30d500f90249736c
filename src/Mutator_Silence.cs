/*
 * Periodically silences players around the owning enemy for four seconds. The owning client counts
 * down in combat and deploys locally and over the network. Every client runs DeployEffect, but
 * each applies the effect only to the players it owns, so each player is silenced by its own
 * client.
 */
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Mutes nearby players, preventing them from using special abilities for a few seconds.
/// </summary>
public class Mutator_Silence : Mutator
{
    public GameObject silenceEffect;
    public float effectRadius = 3;
    public float frequency = 4;

    public LayerMask effectMask;

    private float nextTimer;

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (!owner._pview.isMine) return;
        if (IsInCombatState)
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
            // Resetting outside combat means the first silence comes a full period after combat
            // resumes.
            nextTimer = frequency;
        }
    }

    [UsedImplicitly]
    public void DeployEffect()
    {
        if (silenceEffect != null)
        {
            Instantiate(silenceEffect, owner._transform.position, owner._transform.rotation);
        }
        Collider[] nearby = Physics.OverlapSphere(owner._transform.position, effectRadius, effectMask);
        if (nearby.Length > 0)
        {
            for (int i = 0; i < nearby.Length; i++)
            {
                if (nearby[i].gameObject.CompareTag("Player"))
                {
                    CharController cc = nearby[i].GetComponent<CharController>();
                    if (cc != null && cc._pview.isMine) cc.AddEffect(new Effect(4f, EffectType.Silenced));
                }
            }
        }
    }
}
