/*
 * Detonates once on Start: every enemy inside the radius takes damage, gets a Venom effect and is
 * pushed away from the centre.
 */
using UnityEngine;

public class VenomExplosion : MonoBehaviour 
{
	public LayerMask effectMask;
	public CharController owner;
	public Transform _transform;
	public float radius = 3.0f;
	public float damageMultiplier = 1.5f;
	public float knockBackAmount = 2.0f;
 
	public void Start ()
	{  
		Detonate();
	}
	
	private void Detonate()
	{
		Collider[] allHits = Physics.OverlapSphere(_transform.position, radius, effectMask);
		EnemyController eController = null;
		for (int i = 0; i < allHits.Length; i++) 
		{
			eController = null;
			eController = allHits[i].GetComponent<EnemyController>();
			if(eController != null)
			{
				if(owner != null)
				{
					owner.TriggerDamage(eController, damageMultiplier, 1.0f);
  					// The shake grows as the explosion gets closer to the owner: at 2 units
  					// distMult is (5 - 2) / 5 = 0.6, giving 0.12, and at 5 or more units it is
  					// zero.
  					float distMult = Mathf.Clamp(Vector3.Distance(transform.position, owner._transform.position), 0.0f, 5.0f);
					distMult = (5.0f - distMult) / 5.0f;
					CameraManager.inst.ShakeCamera(owner.rpgCharacter.cameraID, 0.0f, 0.2f * distMult, 0.6f);
				}  
				
				eController.AddEffect(new Effect(120.0f, EffectType.Venom, 0.0f, owner));
				eController.ApplyPhysicsForce((eController._transform.position - _transform.position).normalized, knockBackAmount, ForceMode.Impulse);
			}
		}
	}
}
