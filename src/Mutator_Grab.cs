using UnityEngine;
using System.Collections;


/// <summary>
/// Pulls a distant player toward the owner. On the owning client, while the owner has a target, is
/// in combat and no grab is running, a countdown checks that the target is beyond melee range, not
/// high climbing, not in a special attack, not more than 0.25 below the owner's height, and not
/// hidden behind tiles. It then runs GrabPlayer locally and sends the target's name. GrabPlayerNow
/// draws a line between the two colliders for 4 s. On the target's own client it drags the player
/// in to targetRadius and then holds them there.
/// </summary>
public class Mutator_Grab : Mutator
{
    public LineRenderer deployEffect;
    public float pullForce = 2f;
    public float pullDuration = 3f;
    public float targetPullMultiplier = 0.8f;
    public float rangeAdditon = 0.3f;
    public float frequency = 7f;
    float nextTimer                                     = 0f;
    bool grabbing = false;

    public override void Setup ( EnemyController by )
    {
        base.Setup ( by );
        deployEffect.gameObject.SetActive ( false );
        // The first grab check comes half a period into combat, which is 3.5 s with a frequency of
        // 7.
        nextTimer = frequency * 0.5f;
        by.ignoreHoldingPattern = true;
    }

    public override void OnUpdate ()
    {
        base.OnUpdate ();
        if (!owner._pview.isMine)
        {
            return;
        }

        if (owner.targetController != null && IsInCombatState && !grabbing)
        {
            nextTimer -= Time.deltaTime;
            if (nextTimer < 0)
            {
                // The countdown is reset whether or not the checks below allow a grab.
                nextTimer = frequency;

                if (owner.rangeFromTarget > owner.meleeAttackRange && !owner.targetController.highClimbing && !owner.targetController.specialAttackActive)
                {
                    // The target must be no more than 0.25 below the owner's height.
                    if (owner._transform.position.y - 0.25f < owner.targetController._transform.position.y)
                    {
                        // can see target
                        if (!Physics.Linecast ( owner._collider.bounds.center, owner.targetController._collider.bounds.center, owner.tileMask ))
                        {
                            GrabPlayer ( owner.targetController.name );
                            SendNetworkMessage ( "GrabPlayer", owner.targetController.name );
                        }
                    }
                }
            }
        }
    }

    void GrabPlayer ( string playerID )
    {
        StartCoroutine ( GrabPlayerNow ( playerID ) );
    }

    float targetRadius
    {
        get
        {
            if (owner == null)
            {
                return 0f;
            } 
            // Capsule radius plus rangeAdditon. For example, 0.5 + 0.3 gives 0.8.
            return owner._capsuleCollider.radius + rangeAdditon;
        }
    }

    IEnumerator GrabPlayerNow ( string playerID )
    {
        grabbing = true;
        // The name must match a character in GM.theCharacters, because .controller is read
        // directly from the Find result.
        CharController target = GM.theCharacters.Find ( p => p.controller != null && p.controller.name == playerID ).controller;
        deployEffect.gameObject.SetActive ( true );
        float timer = 4f;
        Vector3 playerPos = target._transform.position;
        bool lockPos = false;

        while (target != null && timer > 0f && !target.isDead)
        {
            deployEffect.SetPosition ( 0, owner._collider.bounds.center );
            deployEffect.SetPosition ( 1, target._collider.bounds.center );

            // Only the grabbed player's own client moves them. Other clients only draw the line.
            if (target._pview.isMine)
            {
                float range = Vector3.Distance ( owner._transform.position, target._transform.position );
                // player is not locked in place
                if (!lockPos)
                {
                    // Horizontal velocity toward the enemy, scaled by pullForce; the player's own
                    // vertical velocity is kept.
                    Vector3 vel = ( owner._transform.position - target._transform.position ).normalized * pullForce;
                    vel.y = target._rigidbody.velocity.y;
                    target._rigidbody.velocity = vel;
                    playerPos = target._transform.position;

                    // Once the player is closer than targetRadius, the pull stops and the position
                    // is locked.
                    if (range < targetRadius)
                    {
                        lockPos = true;
                        target._rigidbody.velocity = Vector3.zero;
                    }
                }
                else if (range > targetRadius)
                {
                    // A locked player who moves beyond targetRadius is put back along their
                    // current direction, at capsule radius + 0.6 from the owner. A radius of 0.5
                    // places them 1.1 away.
                    target._transform.position = owner._transform.position + ( target._transform.position - owner._transform.position ).normalized * ( owner._capsuleCollider.radius + 0.6f );
                }
            }

            timer -= Time.deltaTime;
            yield return null;
        }
        deployEffect.gameObject.SetActive ( false );
        grabbing = false;
    }
}
