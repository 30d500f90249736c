/*
 * Every frequency seconds in combat, the owning client fires a lightning pulse locally and tells
 * other clients to fire it too. DeployEffect spawns the visual and waits one second. Then each
 * client stuns, for two seconds, only the players it owns inside the radius, so each affected
 * player is hit once by its own client.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Shocks nearby players into place.
/// </summary>
public class Mutator_Lightning : Mutator
{
    public GameObject lightningEffect;
    public float effectRadius = 3;
    public float frequency = 5;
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
            // Leaving combat refills the countdown, so after combat resumes the next pulse comes a
            // full period later.
            nextTimer = frequency;
        }
    }

    [UsedImplicitly]
    public void DeployEffect()
    {
        if (lightningEffect != null)
        {
            Instantiate(lightningEffect, owner._transform.position, owner._transform.rotation);
        }
        // The position is copied now, so the strike lands where the owner stood at deploy time
        // even if it moves during the delay.
        StartCoroutine(DelayEffect(owner._transform.position));
    }

    private IEnumerator DelayEffect(Vector3 sourcePos)
    {
        yield return new WaitForSeconds(1);
        Collider[] nearby = Physics.OverlapSphere(sourcePos, effectRadius, effectMask);
        if (nearby.Length > 0)
        {
            for (int i = 0; i < nearby.Length; i++)
            {
                if (nearby[i].gameObject.CompareTag("Player"))
                {
                    CharController cc = nearby[i].GetComponent<CharController>();
                    if (cc != null && cc._pview.isMine) cc.AddEffect(new Effect(2f, EffectType.Lightning));
                }
            }
        }
    }
}
