/*
 * Relays named events from the character's GameObject to a CharController assigned in the
 * inspector, so the events can drive combat, movement, effects and camera shake. Every method
 * first checks that controller is set, then either calls the controller method of the same name or
 * sets a public flag on it. The methods are private and nothing in this class calls them, so they
 * are reached by name from outside and renaming one cuts that link. Integer arguments that act as
 * on/off switches become booleans by comparing them with 1, and the only logic of its own is the
 * camera shake and thud sound.
 */
using UnityEngine;

public class CharacterEventForwarder : MonoBehaviour {

    /// <summary>
    /// If this is never assigned, every event arriving here is silently dropped.
    /// </summary>
    public CharController controller;

    /// <summary>
    /// Used only by ShakeCameraWeapon; ShakeCamera uses a fixed 0.6 seconds instead.
    /// </summary>
    private float shakeDuration = 0.1f;

    void AttackStep(int val)
    {
        if (controller != null)
        {
            controller.AttackStep(val);
        }
    }


    void OnAttackEnd(string attack)
    {
        if (controller != null)
        {
            controller.OnAttackEnd(attack);
        }
    }

    void OnAttackStart(string attack)
    {
        if (controller != null)
        {
            controller.OnAttackStart(attack);
        }
    }

    void OnAttackReset(string attack)
    {
        if (controller != null)
        {
            controller.OnAttackReset(attack);
        }
    }

    void SetDamageMultiplier(float multi)
    {
        if (controller != null)
        {
            controller.SetDamageMultiplier(multi);
        }
    }



    void PlayCombatSFX(int type)
    {
        if (controller != null)
        {
            controller.PlayCombatSFX(type); 
        }
    }

    /// <summary>
    /// Same as ToggleTrailsOnly except for the second argument, true here and false there; state
    /// goes through as a raw int.
    /// </summary>
    void ToggleWeaponTrail ( int state )
    {
        if ( controller != null )
        {
            controller.ToggleWeaponTrail ( state, true );
        }
    }

    void ToggleTrailsOnly ( int state )
    {
        if ( controller != null )
        {
            controller.ToggleWeaponTrail ( state, false );
        }
    }

    void OnFinishedHighClimb()
    {
        if ( controller != null )
        {
            controller.OnFinishedHighClimb ();
        }
    }

    /// <summary>
    /// The force is halved before it is passed on, so an event value of 4 pushes with 2.
    /// </summary>
    void PushPlayer(float force)
    {
        if (controller != null)
        {
            controller.PushPlayer(force*0.5f);
        }
    }

    void StopPlayer()
    {
        if (controller != null)
        {
            controller.StopPlayer();
        }
    }

    /// <summary>
    /// Sets a flag rather than calling a method; nothing here sets it back to false.
    /// </summary>
    void DeployRogueMine()
    {
        if (controller != null)
        {
            controller.deployRogueMine = true;
        }

    }
    void EnableAttack()
    {
        if (controller != null)
        {
            controller.EnableAttack();
        }
    }
    void IdleReset()
    {
        if (controller != null)
        {
            controller.IdleReset();
        }
    }

    void DeploySecondaryEffect()
    {
        if (controller != null)
        {
            controller.DeploySecondaryEffect();
        }
    }

    void DeployMagic()
    {
    }

    /// <summary>
    /// The int goes through unchanged, so the controller decides what each value means.
    /// </summary>
    void ToggleInvulnerability ( int val )
    {
        if ( controller != null )
        {
          controller.ToggleInvulnerability ( val );
        }
    }

    /// <summary>
    /// Only the owning client shakes its own camera, at a quarter of the magnitude: 0.8 becomes 0.2
    /// for 0.1 seconds.
    /// </summary>
    void ShakeCameraWeapon(float magnitude)
    {
        if(controller != null)
        {
            if(controller._pview.isMine){
                CameraManager.inst.ShakeSingleCamera(controller.rpgCharacter.cameraID,0,magnitude * 0.25f,shakeDuration);
        }

            // The thud plays whether or not this client owns the character, and only above 0.2, so
            // exactly 0.2 stays silent.
            if(magnitude > 0.2f)
            {
                SoundManager.inst.PlayLandThudAt(0,controller._transform.position);
            }
        }

        
    }

    void ToggleCastMagic ( int val )
    {
        if ( controller != null )
        {
            controller.ToggleCastMagic ( val );
        }
    }

    void RotateDodgeEnd()
    {
        if ( controller != null )
        {
            controller.RotateDodgeEnd ();
        }

    }

    void DodgeComplete()
    {
        if ( controller != null )
        {
            controller.DodgeComplete ();
        }
    }

    /// <summary>
    /// Unlike ShakeCameraWeapon, this has no ownership check and uses the full force for 0.6
    /// seconds; a cameraID of -1 or lower skips the shake.
    /// </summary>
    void ShakeCamera ( float force )
    {
        if ( controller != null && controller.rpgCharacter.cameraID > -1 )
        {
            CameraManager.inst.ShakeCamera ( controller.rpgCharacter.cameraID, 0, force, 0.6f );
        }

    }

    void ResetLadder()
    {
        if ( controller != null )
        {
            controller.ResetLadder ();
        }

    }

    void SpecialVacuumPushback()
    {
        if ( controller != null )
        {
            controller.vacuumPushBack = true;
        }
    }

    /// <summary>
    /// Only 1 blocks input, and any other value, including 2, unblocks it.
    /// </summary>
    void BlockInput( int state )
    {
        if(controller != null)
        {
            controller.blockInput = (state == 1);
        }
    }
    /// <summary>
    /// Sets the animator speed directly, and it stays at that value until another event or code
    /// changes it.
    /// </summary>
    void SetAnimatorSpeed(float speed)
    {
        if(controller != null)
        {
            controller._animator.speed = speed;
        }
    }

    void ToggleMageFlamers(int state)
    {
        if(controller != null)
        {
            controller.ToggleMageFlamers((state == 1));     
        }
    }

    /// <summary>
    /// This flag and the others set below (ignite, fire rain, shield push, ice chain) are only ever
    /// set to true here.
    /// </summary>
    void FinishedFireRain()
    {
        if(controller != null)
        {
            controller.fireSpinFinished = true;   
        }
    }

    void DeployIgniteAttack()
    {
        if(controller != null)
        {
            controller.deployIgniteAttack = true;   
        }
    }

    void DeployFireRain()
    {
        if(controller != null)
        {
            controller.fireRainSummoned = true;   
        }
    }

    void TriggerForcePush()
    {
        if(controller != null)
        {
            controller.triggeredShieldPush = true;   
        }
    }

    void CompletedForcePush()
    {
        if(controller != null)
        {
            controller.completedShieldPush = true;   
        }
    }

    void BeginIceChain()
    {
        if(controller != null)
        {
            controller.beginIceChain = true;
        }
    }

    void ToggleWeapons ( int state )
    {
        if ( controller != null )
        {
            controller.ToggleVisibleWeapons ( state == 1 );
        }
    }

    void FootStepLight()
    {
        if(controller != null)
        {
            controller.FootStepLight();
        }
    }

    /// <summary>
    /// Unlike the other toggles, state is passed as an int and not turned into a bool.
    /// </summary>
    void SetLeftHandRanged(int state)
    {
        if(controller != null)
        {
            controller.SetLeftHandRanged(state);
        }
    }

    void TurnOnMageEffects()
    {
        if(controller != null)
        {
            controller.TurnOnMageEffects();
        }
    }

    void OnWeaponSecondaryAttack()
    {
        if(controller != null)
        {
            controller.OnWeaponSecondaryAttack();
        }
    }

    void ActivateMineHandVisual ()
    {
        if ( controller != null )
        {
            controller.ActivateMineHandVisual ();
        }
    }

    /// <summary>
    /// 1 shows the right weapon and any other value hides it, the same rule as ToggleWeapons and
    /// ToggleMageFlamers.
    /// </summary>
    void ToggleRightWeapon ( int state )
    {
        if ( controller != null )
        {
            controller.ToggleRightWeapon ( state == 1 );
        }
    }
}
