using UnityEngine;


/// <summary>
/// Periodically chills nearby players. On the owning client, every frequency seconds of unbroken
/// combat, it runs DeployEffect locally and by network message. Each client spawns the visual and
/// applies a short Ice effect only to the player characters it controls within freezeRadius.
/// </summary>
public class Mutator_Frostbite : Mutator
{
    public GameObject deployEffect;
    public LayerMask freezeMask;
    public float freezeDuration = 0.3f;
    public float freezeRadius = 5f;
    public float frequency = 7f;
    float nextTimer = 0f;

    public override void Setup ( EnemyController by )
    {
        base.Setup ( by );
        // The countdown starts full, so with the default of 7 the first burst comes 7 s into
        // combat.
        nextTimer = frequency;
    }

    public override void OnUpdate ()
    {
        base.OnUpdate ();
        if (!owner._pview.isMine)
        {
            return;
        }

        if (IsInCombatState)
        {
            nextTimer -= Time.deltaTime;
            if (nextTimer < 0)
            {
                DeployEffect ();
                SendNetworkMessage ( "DeployEffect" );
                nextTimer = frequency;
            }
        }
        else
        {
            // Leaving combat restarts the full countdown, so short fights may never trigger it.
            nextTimer = frequency;
        }
    }
    
    public void DeployEffect ()
    {
        if (deployEffect != null)
        {
            Instantiate ( deployEffect, owner._transform.position, owner._transform.rotation );
        }

        Collider[] cols = Physics.OverlapSphere ( owner._transform.position, freezeRadius, freezeMask );

        if (cols.Length > 0)
        {
            for (int i = 0; i < cols.Length; i++)
            {
                if (cols[i].gameObject.CompareTag ( "Player" ))
                {
                    CharController cont = cols[i].GetComponent<CharController> ();
                    // Every client runs DeployEffect, but only the player's own client adds the
                    // effect, so each player is frozen once.
                    if (cont != null && cont._pview.isMine)
                    {
                        cont.AddEffect ( new Effect ( freezeDuration, EffectType.Ice, 0f ) );
                    }
                }
            }
        }
    }
}
