using UnityEngine;
using System.Collections;

/// <summary>
/// Gives the owner timed protection. On the owning client, while in combat and not already hardy, a
/// countdown calls DeployEffect locally and by network message. EngageProtection then sets
/// owner.hardy for effectDuration seconds while a spinning scaler object is shown.
/// </summary>
public class Mutator_Hardy : Mutator
{
    public Transform scaler;
    public GameObject scalerGameObject;
    public float scaleBonusRadius = 0.2f;
    public float rotateSpeed = 5f;
    public float effectDuration = 4f;
    public float frequency = 7f;
    float nextTimer = 0f;

    public override void Setup ( EnemyController by )
    {
        base.Setup ( by );
        CapsuleCollider col = owner._capsuleCollider;
        scalerGameObject.SetActive ( false );
        // The scaler is sized to the capsule radius plus the bonus on X and Z, keeping Y. For
        // example, 0.5 + 0.2 gives 0.7.
        scaler.localScale = new Vector3 ( col.radius + scaleBonusRadius, scaler.localScale.y, col.radius + scaleBonusRadius );
        nextTimer = frequency * 0.5f;
    }

    public override void OnUpdate ()
    {
        base.OnUpdate ();

        if (!owner._pview.isMine)
        {
            return;
        }

        // owner.hardy also acts as the running flag, so the countdown pauses while protection is
        // active. There is no reset outside combat, so remaining time carries over to the next
        // fight.
        if (IsInCombatState && !owner.hardy)
        {
            nextTimer -= Time.deltaTime;
            if (nextTimer < 0)
            {
                nextTimer = frequency;
                DeployEffect ();
                SendNetworkMessage ( "DeployEffect" );
            }
        }
    }

    public void DeployEffect ()
    {
        StartCoroutine ( EngageProtection ());
    }

    IEnumerator EngageProtection ()
    {
        float timer = effectDuration;
        owner.hardy = true;
        scalerGameObject.SetActive ( true );

        while (timer > 0)
        {
            timer -= Time.deltaTime;
            scaler.Rotate ( Vector3.up * rotateSpeed * Time.deltaTime );
            yield return null;
        }

        scalerGameObject.SetActive ( false );
        owner.hardy = false;
    }
}
