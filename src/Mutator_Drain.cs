/*
 * Drains mana from a nearby player. On the owner's controlling client, while in combat and no beam
 * is running, it picks a random nearby player who has mana, starts the drain locally, and sends a
 * DeployNetworkEffect message carrying the player's object name. DrainMana is a coroutine that
 * shows two particle effects aimed between owner and target for effectDuration seconds. Only the
 * client that owns the target player lowers its magicCharge. beamActive blocks a new drain until
 * the coroutine ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Mutator_Drain : Mutator
{
    public GameObject playerParticlesGo;
    public Transform playerParticlesT;
    public GameObject localParticlesGo;
    public Transform localParticlesT;
    public LayerMask effectMask;
    public float effectRadius = 3f;
    public float effectDuration = 4f;
    /// <summary>
    /// Seconds between one-point mana deductions. With 0.2 and a 4 s duration, the target loses
    /// about 20 mana.
    /// </summary>
    public float manaDeductTick = 0.2f;
    public float frequency = 4f;
    float nextTimer                                     = 0f;
    private List<CharController> targetList             = new List<CharController> ();
    bool beamActive = false;

    public override void OnUpdate ()
    {
        base.OnUpdate ();
        // Only the client that owns the enemy decides when to drain. Other clients act only on
        // received messages.
        if (!owner._pview.isMine)
        {
            return;
        }

        if (IsInCombatState && !beamActive)
        {
            nextTimer -= Time.deltaTime;
            if (nextTimer < 0)
            {
                // The countdown is reset before the search, so a search that finds nobody also
                // waits a full period.
                nextTimer = frequency;
                CharController target = GetNearbyPlayer ();
                if (target != null)
                {
                    DeployEffect (target);
                    SendNetworkMessage ("DeployNetworkEffect", target.name);
                }
            }
        }
        else
        {
            // Outside combat, or while a beam runs, the countdown is held at full. The next drain
            // then comes frequency seconds later.
            nextTimer = frequency;
        }
    }

    /// <summary>
    /// Returns nearby player on mask
    /// </summary>
    public CharController GetNearbyPlayer ()
    {
        Collider[] cols = Physics.OverlapSphere ( owner._transform.position, effectRadius, effectMask );

        if (cols.Length > 0)
        {
            // Starting at a random collider and wrapping around makes the choice among several
            // players random. start is incremented before use. With 3 colliders and start 2, the
            // order checked is 0, 1, 2.
            int start = Random.Range ( 0, cols.Length );
            for (int i = 0; i < cols.Length; i++)
            {
                start++;
                if (start >= cols.Length)
                {
                    start = 0;
                }
                if (cols[start].gameObject.CompareTag ( "Player" ))
                {
                    CharController cont = cols[start].GetComponent<CharController> ();

                    // if the player has mana return them
                    if (cont != null && cont.magicCharge > 0)
                    {
                        return cont;
                    }
                }
            }
        }

        return null;
    }

    public void DeployNetworkEffect ( string input )
    {
        // Matches the name sent by the owning client against the controllers in GM.theCharacters.
        // No match does nothing.
        Character target = GM.theCharacters
            .Find ( p => p.controller != null && p.controller.name == input );

        if (target != null)
        {
            DeployEffect ( target.controller );
        }
    }

    public void DeployEffect ( CharController target )
    {
        if (target == null)
        {
            return;
        }

        StartCoroutine ( DrainMana ( target ) );
    }

    IEnumerator DrainMana ( CharController target )
    {
        beamActive = true;
        float timer = effectDuration;
        localParticlesGo.SetActive ( true );
        playerParticlesGo.SetActive ( true );
        // The player-side particles are unparented so they can follow the target in world space.
        // They are re-parented to this mutator when the drain ends.
        playerParticlesT.parent = null;

        float nextManaTick = 0;

        // The drain ends early if the target is destroyed or dies.
        while (timer > 0f && target != null && !target.isDead)
        {
            // local portion
            if (target._pview.isMine)
            {
                // Only the target's own client changes its mana: one point per tick, clamped to
                // 0..100.
                if (Time.time > nextManaTick)
                {
                    nextManaTick = Time.time + manaDeductTick;
                    target.magicCharge = Mathf.Clamp ( target.magicCharge - 1f, 0f, 100f );
                }
            }

            // Each particle effect is turned toward the other party, using
            // VectorUtilities.FlattenY with the height of the side the effect sits on.
            playerParticlesT.LookAt ( VectorUtilities.FlattenY ( owner._transform.position, target._transform.position.y ) );
            localParticlesT.LookAt ( VectorUtilities.FlattenY ( target._transform.position, owner._transform.position.y ) );
            timer -= Time.deltaTime;
            playerParticlesT.position = target._transform.position;
            yield return null;
        }

        localParticlesGo.SetActive ( false );
        playerParticlesGo.SetActive ( false );
        playerParticlesT.parent = _transform;
        beamActive = false;
    }
}
