/*
 * Builds a mini golem from randomly picked rock prefabs. On setup each of the fifteen body slots
 * gets a rock that appears scattered around the unit and tweens into its slot while the animator
 * is off. After spawnTime a coroutine turns setup and the animator back on. On death that
 * coroutine is stopped, flash materials are restored, and every rock still without a Rigidbody
 * becomes a loose physics piece under one new container with a Ragdoll component, pushed away from
 * the last attacker if there is one.
 */
using UnityEngine;
using System.Collections;

public class EC_GolemMini : EnemyController {

	public GameObject[] footRocks, handRocks, headRocks, largeRocks, mediumRocks, smallRocks;
	public Transform armAtL, armAtR, chestAt, footAtL, footAtR, forearmAtL,forearmAtR, handAtL, handAtR,
	headAt, pelvisAt, shinAtL, shinAtR, thighAtL, thighAtR;
	/// <summary>
	/// Fixed at fifteen entries, one per slot filled in SetupEnemy; KillUnit walks the same indices
	/// and stores each rock's Rigidbody and collider at that index in the Ragdoll arrays.
	/// </summary>
	GameObject[] spawnedRocks = new GameObject[15];
	public float scatterRange = 2f;
	public float spawnTime = 1f;
	public AudioClip[] spawnClips;

	public override void SetupEnemy ()
	{
		base.SetupEnemy ();

		// Stop spawn animation
		setup = false;
		_animator.enabled = false;

		// Spawn rocks
		spawnedRocks[0] = PositionObject (mediumRocks[ Random.Range(0, mediumRocks.Length)], armAtL);
		spawnedRocks[1] = PositionObject (mediumRocks[ Random.Range(0, mediumRocks.Length)], armAtR);
		spawnedRocks[2] = PositionObject (largeRocks[ Random.Range(0, largeRocks.Length)], chestAt);

		spawnedRocks[3] = PositionObject (footRocks[ Random.Range(0, footRocks.Length)], footAtL);
		spawnedRocks[4] = PositionObject (footRocks[ Random.Range(0, footRocks.Length)], footAtR);

		spawnedRocks[5] = PositionObject (mediumRocks[ Random.Range(0, mediumRocks.Length)], forearmAtL);
		spawnedRocks[6] = PositionObject (mediumRocks[ Random.Range(0, mediumRocks.Length)], forearmAtR);

		spawnedRocks[7] = PositionObject (handRocks[ Random.Range(0, handRocks.Length)], handAtL);
		spawnedRocks[8] = PositionObject (handRocks[ Random.Range(0, handRocks.Length)], handAtR);

		spawnedRocks[9] = PositionObject (headRocks[ Random.Range(0, headRocks.Length)], headAt);

		spawnedRocks[10] = PositionObject (largeRocks[ Random.Range(0, largeRocks.Length)], pelvisAt);

		spawnedRocks[11] = PositionObject (mediumRocks[ Random.Range(0, mediumRocks.Length)], shinAtL);
		spawnedRocks[12] = PositionObject (mediumRocks[ Random.Range(0, mediumRocks.Length)], shinAtR);

		spawnedRocks[13] = PositionObject (mediumRocks[ Random.Range(0, mediumRocks.Length)], thighAtL);
		spawnedRocks[14] = PositionObject (mediumRocks[ Random.Range(0, mediumRocks.Length)], thighAtR);

		// Collected after the rocks are parented to their slots, so any rock under visualRoot is
		// in the renderer list that CacheFlashMaterials and KillUnit use.
		_renderers = visualRoot.GetComponentsInChildren<Renderer> ();
		CacheFlashMaterials ();

		StartCoroutine(DelaySetup (spawnTime));

		// Play spawn sound
		SoundManager.inst.PlayProximityClipAtPos ( spawnClips[ Random.Range(0, spawnClips.Length) ], _transform.position, 1f, 1f);
	}

	/// <summary>
	/// Places the rock in world space first, at a random X/Z offset of up to scatterRange either
	/// way, half a unit below the unit and with a random rotation. Parenting keeps that world pose,
	/// so the tween to zero local position and rotation is what carries it into the slot.
	/// </summary>
	GameObject PositionObject (GameObject prefab, Transform slot) {
		Vector3 startPos = transform.position;
		startPos.x += Random.Range(-scatterRange, scatterRange);
		startPos.z += Random.Range(-scatterRange, scatterRange);
		startPos.y = transform.position.y - 0.5f;

		GameObject spawnedEnemy = Instantiate( prefab, startPos, Random.rotation ) as GameObject;
		spawnedEnemy.transform.parent = slot;
				
		GoTweenConfig tweenConfig = new GoTweenConfig ();
		tweenConfig.localPosition (Vector3.zero, false);
		tweenConfig.localRotation (Vector3.zero, false);
		tweenConfig.setEaseType (GoEaseType.QuadInOut);
		// With spawnTime 1 the start delay is under 0.2 s and the duration runs from just over 0.5
		// s up to 1 s, so the rocks arrive at staggered times.
		tweenConfig.setDelay (Random.Range(0f, spawnTime * 0.2f));
		
		Go.to( spawnedEnemy.transform, spawnTime - Random.Range(0f, spawnTime * 0.5f), tweenConfig );

		return spawnedEnemy;
	}

	IEnumerator DelaySetup (float time) {
		yield return new WaitForSeconds(time);
		this.setup = true;
		_animator.enabled = true;
	}

	public override void KillUnit ()
	{
		// Also stops DelaySetup, so a unit killed during its spawn does not get its animator
		// switched back on.
		StopAllCoroutines ();
		ClearEffects ();
		for (int i = 0; i < _renderers.Length; i++)
		{
			if (_renderers[i] != null && _renderers[i].enabled && cachedMaterials[i] != null)
			{
				_renderers[i].material = cachedMaterials[i];
			}
		}
	
		int unitLayer = LayerMask.NameToLayer("EnemyUnit");
		string ragdollTag = "Ragdoll";

		// Apply knockback from lastAttacker
		Vector3 knockback = Vector3.zero;
		if (lastAttacker != null)
		{
			knockback = (_transform.position - lastAttacker._transform.position).normalized * 5f;
		}

		// Create a ragdoll container object
		GameObject ragdollObj = new GameObject("MiniGolem_Ragdoll");
		Transform ragdollTransform = ragdollObj.transform;
		Ragdoll ragRoot = ragdollObj.AddComponent<Ragdoll>();
		ragRoot.objectColliders = new Collider[spawnedRocks.Length];
		ragRoot.objectRigidbodies = new Rigidbody[spawnedRocks.Length];

		for (int i = 0; i < spawnedRocks.Length; i++)
		{
			// Rocks that already carry a Rigidbody are left in place, and their Ragdoll entries
			// stay null.
			if (spawnedRocks[i] != null && spawnedRocks[i].GetComponent<Rigidbody>() == null)
			{
				Rigidbody rb = spawnedRocks[i].AddComponent<Rigidbody>();
				
				BoxCollider col = spawnedRocks[i].AddComponent<BoxCollider>();
				col.size = new Vector3(0.1f, 0.1f, 0.1f);
				col.center = Vector3.zero;

				spawnedRocks[i].layer = unitLayer;
				spawnedRocks[i].transform.parent = ragdollTransform;
				spawnedRocks[i].tag = ragdollTag;

				ragRoot.objectRigidbodies[i] = rb;
				ragRoot.objectColliders[i] = col;

				rb.AddForce(knockback, ForceMode.Impulse);

				LevelManager.inst.AddPlayOnlyGameObject(spawnedRocks[i]);
			}
		}
		base.KillUnit ();
	}
}
