/*
 * A spider that re-chooses between melee and ranged combat on each attack-state tick before
 * running the base attack logic, and sets running after every AI state change. Beyond ranged
 * range, it walks toward the target's reported position when that position is flagged as blocked.
 * When close, after more than three ranged shots, or when the target is webbed, it switches to
 * melee. Otherwise it goes back to ranged at most once every ten seconds.
 */
using UnityEngine;

public class EC_Spider : EnemyController
{
    public float lastRangedTransition;

    public Ragdoll[] spiderRagdolls;

    private int rangedCount;

    protected override void State_Attacking()
    {
        if (!attacking && targetController != null)
        {
            if (rangeFromTarget > rangedAttackRange)
            {
                bool blocked = false;
                Vector3 target = targetController.GetTargetPosition(out blocked);
                if (blocked)
                {
                    WalkTo(target);
                    return;
                }
            }
            else if (rangeFromTarget < meleeAttackRange * 1.5f || rangedCount > 3 || targetController.HasEffect(EffectType.Webbed))
            {
                if (combatType == CombatType.Ranged)
                {
                    combatType = CombatType.Melee;
                }
            }
            else if (combatType == CombatType.Melee && Time.time - lastRangedTransition > 10f)
            {
                lastRangedTransition = Time.time;
                combatType = CombatType.Ranged;
            }
        }
        base.State_Attacking();
    }

    public override void DeployAttack(int type)
    {
        if (combatType == CombatType.Ranged)
        {
            rangedCount++;
        }
        base.DeployAttack(type);
    }

    public override void SwitchAIState(EnemyStates newState)
    {
        base.SwitchAIState(newState);
        running = true;
    }
}
