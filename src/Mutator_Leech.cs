/*
 * Periodically picks a random nearby player and drains its health into the owning enemy through a
 * timed beam. Only the owning client runs the countdown in OnUpdate. When it fires, that client
 * calls DeployEffect locally and sends the target's name, and other clients run
 * DeployNetworkEffect to turn the name back into a controller. DeployEffect weakens the leech and
 * heal fractions on every use and starts DrainHealth. DrainHealth moves the particles on every
 * client but applies damage and healing only on the target's own client. beamActive blocks a new
 * pick until the current beam ends.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Affects nearby players & restores some health to this object.
/// </summary>
public class Mutator_Leech : Mutator
{
    public float effectRadius = 3;
    public float effectDuration = 4;
    public float healthDeductTick = 0.2f;
    public float healthLeechAmount = 0.2f;
    public float healthRestoreAmount = 0.5f;

    public float frequency = 4;
    [UsedImplicitly] public GameObject playerParticlesGo;
    public Transform playerParticlesT;
    public GameObject localParticlesGo;
    public Transform localParticlesT;
    public LayerMask effectMask;
    private float nextTimer;

    private readonly List<CharController> targetList = new List<CharController>();
    /// <summary>
    /// Set by DrainHealth while a beam runs. OnUpdate treats it like being out of combat, so the
    /// countdown restarts from the full frequency after every beam.
    /// </summary>
    private bool beamActive;

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (!owner._pview.isMine) return;
        if (IsInCombatState && !beamActive)
        {
            nextTimer -= Time.deltaTime;
            if (nextTimer < 0)
            {
                nextTimer = frequency;
                var target = GetNearbyPlayer();
                if (target != null)
                {
                    DeployEffect(target);
                    SendNetworkMessage("DeployNetworkEffect", target.name);
                }
            }
        }
        else
        {
            nextTimer = frequency;
        }
    }

    public CharController GetNearbyPlayer()
    {
        Collider[] nearby = Physics.OverlapSphere(owner._transform.position, effectRadius, effectMask);
        if (nearby.Length > 0)
        {
            // Starts at a random index and advances before each check, so every collider is
            // visited exactly once in wrapped order: with 3 colliders and a random 1, the order is
            // 2, 0, 1.
            int i = Random.Range(0, nearby.Length);
            for (int r = 0; r < nearby.Length; r++)
            {
                i++;
                if (i >= nearby.Length) i = 0;
                if (nearby[i].gameObject.CompareTag("Player"))
                {
                    CharController cc = nearby[i].GetComponent<CharController>();
                    // Players at or below 20% of starting health are skipped; 20 out of 100 is not
                    // above 0.2.
                    if (cc != null && (cc.Health/(float) cc.startHealth) > 0.2f) return cc;
                }
            }
        }
        return null;
    }

    [UsedImplicitly]
    public void DeployNetworkEffect(string input)
    {
        // Controllers are matched by GameObject name, the string OnUpdate sends. If no character
        // matches, nothing happens.
        Character cc = GM.theCharacters.Find((Character p) => p.controller != null && p.controller.name == input);
        if (cc != null)
        {
            DeployEffect(cc.controller);
        }
    }

    public void DeployEffect(CharController target)
    {
        if (target == null) return;
        // Both fractions shrink before the drain starts, so the first beam already uses 0.4
        // restore and 0.15 leech: 0.2 minus 0.04 is 0.16, which is clamped to 0.15. Later beams
        // drop to about 0.3 and 0.11, and so on down to the 0.001 floor.
        healthRestoreAmount = Mathf.Clamp(healthRestoreAmount - 0.1f, 0.001f, 0.5f);
        healthLeechAmount = Mathf.Clamp(healthLeechAmount - 0.04f, 0.001f, 0.15f);
        StartCoroutine(DrainHealth(target));
    }

    private IEnumerator DrainHealth(CharController target)
    {
        beamActive = true;
        float timer = effectDuration;
        localParticlesGo.SetActive(true);
        playerParticlesGo.SetActive(true);
        // Detached so the player-side particles can follow the target; it is reattached to this
        // object when the loop ends.
        playerParticlesT.parent = null;
        // The amount is spread over effectDuration/healthDeductTick ticks, 20 with the defaults. A
        // 100-health target at 0.15 leech gives 0.75 per tick, which is raised to the minimum of
        // 1.
        float stealPerTick = Mathf.Clamp(target.startHealth*healthLeechAmount/(effectDuration/healthDeductTick), 1f, float.MaxValue);
        float healPerTick = Mathf.Clamp(owner.startHealth*healthRestoreAmount/(effectDuration/healthDeductTick), 1f, float.MaxValue);
        // Zero, so the first tick lands on the first loop pass.
        float nextHealthTick = 0;
        while (timer > 0 && target != null && !target.isDead)
        {
            // Damage and healing run only on the client that owns the target, so they happen once
            // even though every client runs this coroutine.
            if (target._pview.isMine && Time.time > nextHealthTick)
            {
                nextHealthTick = Time.time + healthDeductTick;
                target.DamageCharacterViaEffect(stealPerTick);
                owner.HealUnit(healPerTick);
            }
            playerParticlesT.LookAt(VectorUtilities.FlattenY(owner._transform.position, target._transform.position.y));
            localParticlesT.LookAt(VectorUtilities.FlattenY(target._transform.position, owner._transform.position.y));
            // The beam's lifetime counts down in frame time, separately from the damage ticks.
            timer -= Time.deltaTime;
            playerParticlesT.position = target._transform.position;
            yield return null;
        }
        localParticlesGo.SetActive(false);
        playerParticlesGo.SetActive(false);
        playerParticlesT.parent = _transform;
        beamActive = false;
    }
    
}
