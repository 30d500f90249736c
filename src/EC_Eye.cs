/*
 * Drives an eye enemy whose attack is a timed laser beam. StartAttack plays the start animation
 * and blocks input, and OnPrepareToAttack fades the light in through PrepareLaser.
 * OnAttackStartEnd with state 1 runs BurstLaser, which turns the eye toward the target, draws a
 * fixed-length beam and damages characters along it in ticks. When the beam ends, BurstLaser
 * closes the attack. The laserActive flag, shared with LateUpdate, stops the look transform from
 * snapping back to its rest rotation while a coroutine controls it. High climbs run as a coroutine
 * that snaps the facing to a right angle and rises toward the tile top.
 */
using UnityEngine;
using System.Collections;

public class EC_Eye : EC_Ranged
{
	public GameObject beam;
	public LineRenderer beamRenderer;
	public ParticleSystem beamParticlesWorld;
	public ParticleSystem beamParticlesEnd;
	public ParticleSystem beamParticles;
	public Light beamLight;
	public Transform beamRoot;
	public Transform beamEnd;
	public Transform lookTransform;
	public Transform raycastStart;
	public GameObject audioRoot;
	public LayerMask rayLayers;

	private bool laserActive;

	public float beamLength = 4f;
	public float beamDuration = 4f;
	public float lookSpeed = 2f;
	public float rayTickFrequency = 0.25f;

	private int anim_EndAttack = Animator.StringToHash("EndAttack");

	private Quaternion targetRotation = Quaternion.identity;
	private Quaternion startLocalRotation = Quaternion.identity;


	public override void SetupEnemy()
	{
		base.SetupEnemy();
		// Both attack lists hold only the start animation, so every attack begins the same way.
		anims_Attacks = new int[1] { Animator.StringToHash("AttackStart") };
		anims_RangedAttacks = new int[1] { Animator.StringToHash("AttackStart") };
		startLocalRotation = lookTransform.localRotation;

		anim_Idle = Animator.StringToHash("Idle01");

		audioRoot.SetActive(false);
	}
	public override void OnPrepareToAttack()
	{
		StartCoroutine(PrepareLaser());
	}
	protected override void LateUpdate()
	{
		base.LateUpdate();
		if (!laserActive)
		{
			// Outside a laser, the look transform is held at its setup rotation each frame.
			lookTransform.localRotation = startLocalRotation;
		}
	}

	IEnumerator PrepareLaser()
	{
		laserActive = true;
		targetRotation = lookTransform.rotation;
		beamParticlesEnd.transform.position = beamRoot.position;
		beamParticlesEnd.Play();
		beamLight.intensity = 0f;
		beamLight.enabled = true;
		// The light eases toward 1 and the loop stops at 0.7; at 60 fps, each frame closes a sixth
		// of the remaining gap.
		while (beamLight.intensity < 0.7f)
		{
			beamLight.intensity = Mathf.Lerp(beamLight.intensity,1f,Time.deltaTime * 10f);
			yield return null;
		}
	}

	IEnumerator BurstLaser()
	{
		audioRoot.SetActive(true);
		float nextRayTick = Time.time;
		laserActive = true;
		targetRotation = lookTransform.rotation;
		beamParticlesWorld.Play();
		beamParticles.gameObject.SetActive(true);
		beamParticles.Play();
		beamRenderer.enabled = true;
		beamLight.intensity = 1.3f;
		float timeLeft = beamDuration;
		while (timeLeft > 0f)
		{
			timeLeft -= Time.deltaTime;
			// Tracking pauses while the eye has an ice or lightning effect or the target is
			// stealthed, leaving the beam where it points.
			if (targetController != null && !HasEffect(EffectType.Ice) && !HasEffect(EffectType.Lightning) && !targetController.isStealthed)
			{
				targetRotation = Quaternion.LookRotation(targetController._collider.bounds.center - lookTransform.position);
				lookTransform.rotation = Quaternion.Lerp(lookTransform.rotation, targetRotation, lookSpeed * Time.deltaTime);
			}

			if (timeLeft < 1f && beamParticlesWorld.isPlaying)
				beamParticlesWorld.Stop();

			// Input blocking is reasserted every frame for the whole beam.
			blockInput = true;


			beamRenderer.SetPosition(0, beamRoot.position);
			// Beam always lasts x length
			Vector3 posEnd = beamRoot.position + (beamRoot.forward * beamLength);

			beamRenderer.SetPosition(1,posEnd);
			beamEnd.position = posEnd;
			// Check damage
			nextAttackTime += Time.deltaTime;
			if (Time.time >= nextRayTick)
			{
				// Hits are checked every 0.25 seconds, giving about 16 ticks over the default
				// 4-second beam.
				nextRayTick = Time.time + 0.25f;
				RaycastHit[] hit = Physics.RaycastAll(raycastStart.position, beamRoot.forward, beamLength + 0.2f, rayLayers);
				for (int i = 0; i < hit.Length; i++)
				{
					CharController charController = hit[i].collider.GetComponent<CharController>();
					if (charController != null)
					{
						// Extra damage the closer the target is
						float normalisedDistance = Mathf.Clamp(0.1f - ((hit[i].distance / beamLength) * 0.1f), 0f, 0.1f);
						TriggerDamage(charController, 0.25f + normalisedDistance);
					}
				}
			}

			yield return null;
		}
		_animator.SetTrigger(anim_EndAttack);
		blockInput = false;
		beamLight.enabled = false;
		beamRenderer.enabled = false;
		beamParticlesWorld.Stop();
		beamParticlesEnd.Stop();
		beamParticles.Stop();
		beamParticles.gameObject.SetActive(false);
		// Copies the look transform's local yaw onto the body, so the body faces where the beam
		// ended.
		_transform.localEulerAngles = new Vector3(_transform.localEulerAngles.x,lookTransform.localEulerAngles.y, _transform.localEulerAngles.z);
		audioRoot.SetActive(false);
		yield return null;
		// laserActive is cleared a frame after the body turn, and only then does LateUpdate reset
		// the look transform.
		laserActive = false;
	}

	public override void StartAttack()
	{
		blockInput = true;
		nextAttackTime = Time.time + actualAttackSpeed;
		int animAttack = anims_Attacks[Random.Range(0, anims_Attacks.Length)];

		_animator.Play(animAttack);

		if (NM.inst.isOnlineGame && !NM.inst.inTransition)
		{
			_pview.RPC("Network_PlayAnimation", PhotonTargets.Others, animAttack);
		}
	}

	protected override void UpdateAnimator()
	{
		_animator.SetBool(animWalking, moved);
	}

	public override void OnAttackStartEnd(int state)
	{
		base.OnAttackStartEnd(state);
		// State 1 starts the beam.
		if (state == 1)
		{
			StartCoroutine(BurstLaser());
		}
	}
	
	protected override void HighClimb(Tile t)
	{
		StartCoroutine(ProcessHighClimb(t));
	}

	IEnumerator ProcessHighClimb(Tile t)
	{
		highClimbing = true;
		blockInput = true;
		_rigidbody.useGravity = false;
		_collider.enabled = false;

		Vector3 initial = t._centerTop;
		initial.y = _transform.position.y;
		_transform.LookAt(initial, Vector3.up);
		Vector3 startEuler = _transform.eulerAngles;
		Vector3 newEuler = startEuler;
		// Snaps the yaw to the nearest right angle; for example, 100 becomes 90. Exact boundary
		// values such as 45 keep their yaw.
		if (startEuler.y > 315f || startEuler.y < 45f)
		{
			newEuler.y = 0f;
		}
		else if (startEuler.y > 45 && startEuler.y < 135f)
		{
			newEuler.y = 90f;
		}
		else if (startEuler.y > 135 && startEuler.y < 225f)
		{
			newEuler.y = 180f;
		}
		else if (startEuler.y > 225 && startEuler.y < 315f)
		{
			newEuler.y = 270f;
		}

		_transform.localEulerAngles = newEuler;

		// Move up
		float climbTimer = 0f;
		// Moves toward the tile top at one unit per second for one second, with gravity and the
		// collider switched off during the climb.
		while (climbTimer < 1f)
		{
			climbTimer += Time.deltaTime;
			_transform.position = Vector3.MoveTowards(_transform.position, t._centerTop, Time.deltaTime);
			yield return null;
		}
		_rigidbody.useGravity = true;
		_collider.enabled = true;
		highClimbing = false;
		blockInput = false;
	}
}
