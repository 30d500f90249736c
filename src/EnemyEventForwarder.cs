/*
 * Relays calls that arrive by method name to the assigned EnemyController, so events raised on
 * this GameObject can reach an enemy component that may sit on another object. The methods are
 * private, so they are reached by name, as Unity animation events and SendMessage do. Most of them
 * first check that enemy is set and ignore the call if it is not. They then pass their argument on
 * unchanged.
 */
using UnityEngine;

public class EnemyEventForwarder : MonoBehaviour {

    /// <summary>
    /// Target of every forwarded call. It can be left unassigned only for the methods that
    /// null-check it.
    /// </summary>
    public EnemyController enemy;

    void OnAttackStartEnd ( int state )
    {
        if (enemy == null)
        {
            return;
        }
        enemy.OnAttackStartEnd ( state );
    }

    void OnAttackApex ( int type )
    {
        if (enemy == null)
        {
            return;
        }
        enemy.OnAttackApex ( type );
    }

    void ToggleChargeMovement ( int state )
    {
        if (enemy == null)
        {
            return;
        }
        enemy.ToggleChargeMovement ( state );
    }

    void OnFinishedHighClimb ()
    {
        if (enemy == null)
        {
            return;
        }
        enemy.OnFinishedHighClimb ();
    }

    void PushCharacter ( float amount )
    {
        if (enemy == null)
        {
            return;
        }
        enemy.PushCharacter ( amount );
    }

    void StopCharacter ()
    {
        if (enemy == null)
        {
            return;
        }
        enemy.StopCharacter ();
    }

    void OnPrepareToAttack ()
    {
        if (enemy == null)
        {
            return;
        }
        enemy.OnPrepareToAttack ();
    }

    void StopCharacterAndAttack ()
    {
        if (enemy == null)
        {
            return;
        }
        enemy.StopCharacterAndAttack ();
    }

    void PlayAttackSwoosh ()
    {
        if (enemy == null)
        {
            return;
        }
        enemy.PlayAttackSwoosh ();
    }

    void BlockInput ( int val )
    {
        if (enemy == null)
        {
            return;
        }
        // Converts the int event argument to a bool. Only 1 blocks input; 0, 2 or any other value
        // unblocks it.
        enemy.blockInput = ( val == 1 );
    }

    void OrientEnemy ()
    {
        if (enemy == null)
        {
            return;
        }
        enemy.OrientEnemy ();
    }

    void ToggleLungeRange ( int state )
    {
        if (enemy == null)
        {
            return;
        }
        enemy.ToggleLungeRange ( state );
    }

    void OnSpecialAttack ( int state )
    {
        if (enemy == null)
        {
            return;
        }
        enemy.OnSpecialAttack ( state );
    }

    void OnSpecialAttackApex ()
    {
        if (enemy == null)
        {
            return;
        }
        enemy.OnSpecialAttackApex ();
    }

    /// <summary>
    /// Empty bodies, so a name-based call to these completes with no effect.
    /// </summary>
    void EnableAttack () { }
    void IdleReset () { }

    /// <summary>
    /// Reaches the EC_Heavy spin methods through an as cast, so the assigned enemy must be an
    /// EC_Heavy when this or StopHeavySpin fires.
    /// </summary>
    void StartHeavySpin ( float angle )
    {
        if (enemy == null)
        {
            return;
        }
        ( enemy as EC_Heavy ).StartHeavySpin ( angle );
    }

    void StopHeavySpin ()
    {
        if (enemy == null)
        {
            return;
        }
        ( enemy as EC_Heavy ).StopHeavySpin ();
    }

    void ToggleWeaponCollider ( int state )
    {
        if (enemy == null)
        {
            return;
        }
        enemy.ToggleWeaponCollider ( state );
    }

    void RefreshIdleAnimation ( string animation )
    {
        if (enemy == null)
        {
            return;
        }
        enemy.RefreshIdleAnimation ( animation );
    }

    /// <summary>
    /// From here on the methods call enemy without a null check, so enemy must be assigned before
    /// any of these events fire.
    /// </summary>
    void ResetIdle ()
    {
        enemy.ResetIdle ();
    }

    void FinishedDeathAnimation ()
    {
        enemy.FinishedDeathAnimation ();
    }

    void SetWormRotationMultiplier ( float multi )
    {
        enemy.SetWormRotationMultiplier ( multi );
    }

    void FinishedIntro ()
    {
        enemy.FinishedIntro ();
    }

    /// <summary>
    /// The event carries no arguments, so DeployRadialDamage always receives 1f and 1f.
    /// </summary>
    void DeployRadialDamage ()
    {
        enemy.DeployRadialDamage ( 1f, 1f );
    }

    void PlayUniqueAttack ( int type )
    {
        enemy.PlayUniqueAttack ( type );
    }
}
