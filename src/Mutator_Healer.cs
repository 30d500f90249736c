using UnityEngine;


/// <summary>
/// Heals nearby enemies. On the owning client, every frequency seconds of unbroken combat,
/// DeployEffect runs locally and by network message. Each client spawns the visuals on enemies in
/// healRadius other than the owner, while only the owning client heals them.
/// </summary>
public class Mutator_Healer : Mutator
{
    public GameObject deployEffect;
    public GameObject unitHealEffect;
    public LayerMask healMask;
    public float hpPercentageToHeal = 0.25f;
    public float healRadius = 5f;
    public float frequency = 5f;
    float nextTimer = 0f;

    public override void Setup ( EnemyController by )
    {
        base.Setup ( by );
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
            // Leaving combat restarts the full countdown.
            nextTimer = frequency;
        }
    }

    public void DeployEffect ()
    {
        if (deployEffect != null)
        {
            Instantiate ( deployEffect, owner._transform.position, owner._transform.rotation );
        }

        Collider[] cols = Physics.OverlapSphere ( owner._transform.position, healRadius, healMask );

        if (cols.Length > 0)
        {
            for (int i = 0; i < cols.Length; i++)
            {
                // Comparing against the owner's own collider keeps the healer from healing itself.
                if (cols[i].gameObject.CompareTag ( "Enemy" ) && cols[i] != owner._collider)
                {
                    EnemyController cont = cols[i].GetComponent<EnemyController> ();
                    if (cont != null)
                    {
                        // DeployEffect also runs on clients that receive the message, so only the
                        // owner's client applies the heal. A startHealth of 200 at 0.25 heals 50.
                        if ( owner._pview.isMine )
                        {
                            cont.HealUnit ( cont.startHealth * hpPercentageToHeal );
                        }
                        if (unitHealEffect != null)
                        {
                            Instantiate ( unitHealEffect, cont._transform.position, cont._transform.rotation );
                        }
                    }
                }
            }
        }
    }
}
