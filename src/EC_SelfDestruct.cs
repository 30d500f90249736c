using UnityEngine;
using System.Collections;

public class EC_SelfDestruct : EnemyController {

	[InspectorNote ("Self Destruct", "")]
	public bool noteSelfDestruct;

	public GameObject explodePrefab;
	public AudioClip explodeClip;
	public float explodeTimer = 2f;
	public LayerMask explodeMask = -1;
	public float explodeRadius = 3f;
	public float explodeDamageMultiplier = 1.5f;
	
	Color[] startC;
	bool stopFlash;
	bool ticked;
	bool armed;
	
	[RPC]
	IEnumerator TickThenExplode () {
		float t = explodeTimer;
		while (t > 0) {
			t -= Time.deltaTime;
			stunned = false;			// Cheeky trick to stop units stopping their self-destruct by nudging them
			yield return null;
		}

		// ticked makes the next KillUnit actually explode instead of restarting the countdown.
		ticked = true;
		KillUnit();
	}

	IEnumerator FlashUnit (float frequency) {
		stopFlash = false;
		startC = new Color[_renderers.Length];
		for (int i=0; i<_renderers.Length; i++) {
			startC[i] = _renderers[i].material.GetColor("_Color");
		}

		bool flash = false;
		while (!stopFlash) {
			flash = !flash;
			for (int i=0; i<_renderers.Length; i++) {
				_renderers[i].material.SetColor("_Color", flash ? startC[i] : Color.red);
			}
			yield return new WaitForSeconds(frequency);
		}
	}
	
	public override void KillUnit ()
	{
		// The first kill only arms the bomb; the unit dies when the timer ends.
		if (!ticked) {
			if (armed)
				return;
			armed = true;
			StartCoroutine(TickThenExplode());
			StartCoroutine(FlashUnit(0.25f));
			// Also speeds up by 20 percent while armed; repeated kills during the countdown are ignored.
			hardy = true;				// Means the unit cannot do anything but their self dest action until they tick down
			stunned = false;			// Cheeky trick to stop units stopping their self-destruct by nudging them
			moveSpeed *= 1.2f;
			if ( _pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition )
				_pview.RPC ("TickThenExplode", PhotonTargets.Others);
		}
		else {
			if ( explodePrefab != null) {
				GameObject explosion = Instantiate(explodePrefab, _transform.position, _transform.rotation) as GameObject;
				// Add this object to the play only objects list so the PlayerSetup doesn't try to re-setup the FX!!
				if (LevelManager.inst != null)
					LevelManager.inst.AddPlayOnlyGameObject(explosion);

				if ( explodeClip != null)
					SoundManager.inst.PlayProximityClipAtPos (explodeClip, _transform.position, 1f, 1f);
			}

			// Only characters owned by this client get knocked back; each client handles its own.
			Collider[] c = Physics.OverlapSphere(_transform.position, explodeRadius, explodeMask);
			for (int i=0; i<c.Length; i++) {
				CharController target = c[i].GetComponent<CharController>();
				if (target != null && target._pview.isMine)
					target.KnockbackCharacter(target._transform.position - _transform.position, 2f);
			}

			base.KillUnit();
		}
	}
}
