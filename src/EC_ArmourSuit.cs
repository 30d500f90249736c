/*
 * Plays an attack animation chosen by the distance to the target: the first entry when within one
 * unit and the second otherwise. On online games it also sends the chosen animation to the other
 * clients.
 */
using UnityEngine;

public class EC_ArmourSuit : EnemyController
{
	public override void StartAttack()
	{
		nextAttackTime = Time.time + actualAttackSpeed;
		int animAttack = anims_Attacks[Random.Range(0, anims_Attacks.Length)];

		// First attack if really close, otherwise the second
		if (rangeFromTarget < 1f)
			animAttack = anims_Attacks[0];
		else
			animAttack = anims_Attacks[1];

		_animator.Play(animAttack);

		if (NM.inst.isOnlineGame && !NM.inst.inTransition)
		{
			_pview.RPC("Network_PlayAnimation", PhotonTargets.Others, animAttack);
		}
	}
}
