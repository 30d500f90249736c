/*
 * Runs a network-spawned turret that grows in, sinks into place, then shoots at enemies for a
 * limited time. Only the owning client searches for targets, aims, fires and decides when it
 * expires. Other clients follow it through the AimAndShoot and Kill RPCs, which call the same
 * FireProjectile and Kill code locally.
 */
using UnityEngine;

public class IceTurret : MonoBehaviour 
{	
	public PhotonView _pview;
	public Transform _transform;
	public CharController owner; 
	public float lifeTime = 10.0f;
	public float range = 5.0f;
	public float fireSpeed = 1.0f;
	public float velocity = 15.0f;
	private float startTime;
	public LayerMask targetMask;
	public EnemyController currentTarget;
	
	public Transform deathEffectPosition;
	
	public Projectile fireProjectile;
	public Transform firePoint;
	private float lastFire;

	public GameObject deathEffect;
 
 	#region Init
	void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		startTime = Time.time;
		
		// Starts at a tenth of full scale and grows to full size over 0.8 seconds while moving 3
		// units down with quad easing.
		_transform.localScale = Vector3.one * 0.1f;
		_transform.scaleTo(0.8f, Vector3.one, false);
 		Go.to(_transform, 0.8f, new GoTweenConfig().position(_transform.position - (Vector3.up * 3.0f), false).setEaseType(GoEaseType.QuadOut));
 	}
 	#endregion
 	
 	#region UpdateMethods
	void Update () 
	{		
		if(_pview.isMine == true)
		{
			// The first enemy found is kept until it becomes null, even after it leaves range.
			if(currentTarget == null)
			{
				Collider[] allTargets = Physics.OverlapSphere(_transform.position, range, targetMask);
				EnemyController eController = null;
				for (int i = 0; i < allTargets.Length; i++) 
				{
					eController = allTargets[i].GetComponent<EnemyController>();
					if(eController != null)
					{
						currentTarget = eController;
						break;
					}
				}
			}
			
			// With no enemy in hand, the turret aims at the dragon if one exists.
			if(currentTarget != null || DragonController.inst != null)
			{
				Vector3 aimPosition = Vector3.zero;
				if(currentTarget != null)
				{
					aimPosition = currentTarget._transform.position;
				}
				else if(DragonController.inst != null)
				{
					aimPosition = DragonController.inst._transform.position;
				}
				// The aim point is set to the turret's own height, so it only turns about the
				// vertical axis.
				aimPosition.y = _transform.position.y;
				_transform.LookAt(aimPosition);
				
				if(Time.time > lastFire + fireSpeed)
				{
 					lastFire = Time.time;
					FireProjectile();

					// Sends the owner's forward vector so other clients face the same way and
					// spawn their own projectile.
					if(NM.inst.isOnlineGame == true && NM.inst.inTransition == false)
					{
	        			_pview.RPC("AimAndShoot", PhotonTargets.Others, _transform.forward.x, _transform.forward.y, _transform.forward.z);
	        		}
				}
			}
 			 
			if(Time.time > startTime + lifeTime || GM.inst.state == GameState.Editor)
			{
				if(NM.inst.isOnlineGame == true && NM.inst.inTransition == false)
				{
	        		_pview.RPC("Kill", PhotonTargets.Others);
	        	}
	        	Kill();
 			}
		}
	}
	
	void FireProjectile()
	{
		Projectile firedProjectile = Instantiate(fireProjectile, firePoint.position, Quaternion.LookRotation(_transform.forward)) as Projectile;
		if(firedProjectile != null)
		{
 			firedProjectile.characterOwner = owner;
			firedProjectile._rigidbody.velocity = _transform.forward.normalized * velocity;
		}
	}
	
	[RPC]
	public void AimAndShoot(float x, float y, float z)
	{
		// Remote clients use the owner's direction instead of picking a target themselves.
		_transform.forward = new Vector3(x, y, z);
		FireProjectile();
	}
	#endregion
	
 	#region Kill
 	[RPC]
	public void Kill()
	{
		if(deathEffect != null)
		{
			Instantiate(deathEffect, deathEffectPosition.position, _transform.rotation);
		}
		
		// Every client plays the death effect, but only the owner destroys the networked object.
		if(_pview.isMine == true)
		{
			PhotonNetwork.Destroy(_pview);
		}
	}
	#endregion
}
