/*
 * Short-lived effect zone that applies a timed effect of the chosen type. Its collider turns off
 * at 60% of lifeTime. After lifeTime it sinks for 2 s, then is destroyed through the network by
 * its owner, or locally when it has no PhotonView.
 */
using UnityEngine;
using System.Collections;

public class TrapEnemyEffect : TrapBase {
	public float lifeTime = 4f;
	private float startTime;
	public float effectDuration = 2f;
	public EffectType effectType = EffectType.Fire;
	private bool destroying;
	public PhotonView _pview;

	void Start () {
		startTime = Time.time;
        StartCoroutine(DisableCollider());
	}

    IEnumerator DisableCollider() {
        // Example: with lifeTime 4, the collider stops at 2.4 s, while sinking starts after 4 s.
        yield return new WaitForSeconds(lifeTime*0.6f);
        GetComponent<Collider>().enabled = false;
    }

	void Update () {
		if (GM.isQuitting)
			return;
		// Stops Update from starting the sinking coroutine again on every frame.
		if (destroying)
			return;
		if (startTime + lifeTime < Time.time) {
			StartCoroutine(DestroyObject());
		}
	}

	IEnumerator DestroyObject() {
		destroying = true;
		float time = 2f;
		Rigidbody rb = GetComponent<Rigidbody>();
		while (time > 0) {
			time -= Time.deltaTime;
			// Moves down 5 units per second, about 10 units over the 2 s.
			rb.MovePosition(transform.position + (-Vector3.up)*Time.deltaTime*5);
			yield return null;
		}

		// With a PhotonView only the owner destroys; other clients wait for the network destroy.
		if (_pview!=null) {
			if (_pview.isMine) {
				PhotonNetwork.Destroy(this.gameObject);
			}
		}
		else {
			Destroy(this.gameObject);
		}
	}

	public override bool AppliesEffect() {
		return true;
	}

	public override Effect GetEffect(CharController controller) {
		Effect effect = new Effect(effectDuration, effectType, (float)controller.startHealth * damageAmount);
		return effect;
	}
}
