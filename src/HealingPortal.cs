/*
 * Acts as a checkpoint that heals players from a shared HP pool and awards lives the first time it
 * is triggered. OnTriggerEnter registers locally owned players in healingPlayers, shows the
 * checkpoint UI and handles the first activation, and OnTriggerExit unregisters them. Every 0.5 s,
 * Update asks each registered player how much healing it needs and subtracts that from
 * availableHP. It drops players more than 1.5 units away, and online it sends the new pool to
 * other clients. Each frame it also spins the rings and lights while healing and winds them down
 * afterwards. Instances are indexed by tile ID in staticList, filled by SetProp and emptied by
 * OnDestroy and ClearStatics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealingPortal : MonoBehaviour
{
	private float startHP;

	public Transform ringMiddle;

	public Transform ringInner;

	public Light lightMiddle;

	public Light lightInner;

	public Prop _prop;

	public Color ringsOff;

	public Color ringsOn;

	public Renderer[] ringRenderers;

	public GameObject[] arrows;

	public Transform[] arrowsT;

	public ParticleEmitter emitter;

	public AudioClip _clip;

	private int numCharacters;

	private bool isHealing;

	private float nextHealStep;

	private float spinSpeed;

	private float lerpSpeed;

	public MarkerHealerSpawn _ownerMarker;

	private bool hasBeenTriggered;

	public int runtimeID = -1;

	/// <summary>
	/// Keyed by the prop's tile ID. When two portals share an ID, the first one registered keeps
	/// the entry.
	/// </summary>
	public static Dictionary<int, HealingPortal> staticList = new Dictionary<int, HealingPortal>();

	/// <summary>
	/// Keyed by collider, so OnTriggerExit can find and remove the entry.
	/// </summary>
	private Dictionary<Collider, CharController> healingPlayers = new Dictionary<Collider, CharController>();

	public float availableHP = 50f;

	private void Awake()
	{
		lightInner.intensity = 0f;
		lightMiddle.intensity = 0f;
		ringRenderers[0].material.color = ringsOff;
		ringRenderers[1].material.color = ringsOff;
		// The inspector value is always overwritten: 150 by default, 300 on High, 0 on Low, where
		// the portal never heals.
		startHP = (availableHP = 150f);
		if (AdventureManager.inst.difficultySettings.diff_checkPointHealAmount == DifficultyLevel.High)
		{
			startHP = (availableHP = 300f);
		}
		else if (AdventureManager.inst.difficultySettings.diff_checkPointHealAmount == DifficultyLevel.Low)
		{
			startHP = (availableHP = 0f);
		}
	}

	/// <summary>
	/// runtimeID stays -1 until this is called.
	/// </summary>
	public void SetProp(Prop p)
	{
		_prop = p;
		runtimeID = _prop.tile._ID;
		if (!staticList.ContainsKey(runtimeID))
		{
			staticList.Add(runtimeID, this);
		}
	}

	public void ShowArrow(int id, bool state)
	{
		arrows[id].SetActive(state);
	}

	public void SetHasbeenTriggered()
	{
		hasBeenTriggered = true;
	}

	private void Update()
	{
		if (GM.isQuitting)
		{
			return;
		}
		// Turns the arrows to face the cameras. The second arrow is hidden when only one camera
		// exists.
		if (arrows[0].activeSelf)
		{
			arrowsT[0].LookAt(CameraManager.inst.actualCamera[0], Vector3.up);
		}
		if (arrows[1].activeSelf)
		{
			if (CameraManager.inst.actualCamera.Count > 1)
			{
				arrowsT[1].LookAt(CameraManager.inst.actualCamera[1], Vector3.up);
			}
			else
			{
				arrows[1].SetActive(false);
			}
		}
		if (availableHP > 0f)
		{
			if (nextHealStep < Time.time)
			{
				int healedCount = 0;
				if (healingPlayers.Count > 0)
				{
					// Removals are collected first, because changing the dictionary while
					// enumerating its Values would break the foreach.
					List<Collider> outOfRangeColliders = new List<Collider>();
					foreach (CharController healingPlayer in healingPlayers.Values)
					{
						if ((UnityEngine.Object)healingPlayer != (UnityEngine.Object)null && Vector3.Distance(healingPlayer._transform.position, base.transform.position) < 1.5f)
						{
							// NeedsHealing is given the remaining pool, and its return value is
							// taken from the pool. Example: pool 150, request 40, leaving 110. Any
							// overdraw clamps to 0, and at 0 healing stops entirely.
							float healAmount = healingPlayer.NeedsHealing(this, availableHP);
							if (healAmount > 0f)
							{
								healedCount++;
								availableHP = Mathf.Clamp(availableHP - healAmount, 0f, 1000f);
								UICheckpoint.inst.UpdateDetails(healingPlayer.rpgCharacter.cameraID, availableHP, startHP);
							}
						}
						else if ((UnityEngine.Object)healingPlayer != (UnityEngine.Object)null)
						{
							outOfRangeColliders.Add(healingPlayer._collider);
						}
					}
					if (outOfRangeColliders.Count > 0)
					{
						for (int i = 0; i < outOfRangeColliders.Count; i++)
						{
							if (healingPlayers.ContainsKey(outOfRangeColliders[i]))
							{
								UICheckpoint.inst.Show(false, healingPlayers[outOfRangeColliders[i]].rpgCharacter.cameraID, 0f);
								healingPlayers.Remove(outOfRangeColliders[i]);
							}
						}
					}
					// The pool is sent only when players are registered, and not during a network
					// transition.
					if (NM.inst.isOnlineGame && !NM.inst.inTransition)
					{
						NM.inst._pview.RPC("Network_UpdateHealingPortal", PhotonTargets.Others, runtimeID, availableHP, arrows[0].activeSelf);
					}
				}
				nextHealStep = Time.time + 0.5f;
				if (healedCount > 0)
				{
					// Healing counts as active when at least one player was healed in the last
					// step. Restarting it resets lerpSpeed, so the ring colour fades in from off.
					if (!isHealing)
					{
						isHealing = true;
						lerpSpeed = 0f;
					}
				}
				else if (isHealing)
				{
					isHealing = false;
				}
			}
		}
		else if (isHealing)
		{
			isHealing = false;
		}
		// Spin speed, in degrees per second, rises by 50 per second up to 700 and falls by 70 per
		// second. Light intensity is spin × 0.015, capped at 3, so it peaks at spin 200. The
		// colour blend takes 1 s each way. The inner ring turns 1.5 times as fast in the opposite
		// direction.
		if (isHealing || spinSpeed > 0f)
		{
			if (isHealing)
			{
				spinSpeed = Mathf.Clamp(spinSpeed + Time.deltaTime * 50f, 0f, 700f);
				lerpSpeed = Mathf.Clamp(lerpSpeed + Time.deltaTime, 0f, 1f);
				ringRenderers[0].material.color = Color.Lerp(ringsOff, ringsOn, lerpSpeed);
				ringRenderers[1].material.color = Color.Lerp(ringsOff, ringsOn, lerpSpeed);
			}
			else
			{
				spinSpeed = Mathf.Clamp(spinSpeed - Time.deltaTime * 70f, 0f, 700f);
				lerpSpeed = Mathf.Clamp(lerpSpeed - Time.deltaTime, 0f, 1f);
				ringRenderers[0].material.color = Color.Lerp(ringsOff, ringsOn, lerpSpeed);
				ringRenderers[1].material.color = Color.Lerp(ringsOff, ringsOn, lerpSpeed);
			}
			lightInner.intensity = Mathf.Clamp(spinSpeed * 0.015f, 0f, 3f);
			lightMiddle.intensity = Mathf.Clamp(spinSpeed * 0.015f, 0f, 3f);
			ringMiddle.Rotate(Vector3.up * Time.deltaTime * spinSpeed);
			ringInner.Rotate(Vector3.up * Time.deltaTime * spinSpeed * -1.5f);
			// The emitter runs for as long as the rings are spinning.
			if (!emitter.emit)
			{
				emitter.emit = true;
			}
		}
		else if (emitter.emit)
		{
			emitter.emit = false;
		}
	}

	/// <summary>
	/// Skipped while healing, so the colour tweens do not fight the colour lerp in Update.
	/// </summary>
	public void Pulse()
	{
		if (!isHealing)
		{
			StartCoroutine(PulseNow());
		}
	}

	private IEnumerator PulseNow()
	{
		ringRenderers[0].material.colorTo(1f, ringsOn, "_Color");
		ringRenderers[1].material.colorTo(1f, ringsOn, "_Color");
		yield return new WaitForSeconds(2f);
		ringRenderers[0].material.colorTo(2f, ringsOff, "_Color");
		ringRenderers[1].material.colorTo(2f, ringsOff, "_Color");
	}

	private void OnTriggerEnter(Collider trigger)
	{
		// Ignores players already registered and colliders without a CharController.
		if (trigger.CompareTag("Player") && !healingPlayers.ContainsKey(trigger))
		{
			CharController player = trigger.GetComponent<CharController>();
			if ((UnityEngine.Object)player == (UnityEngine.Object)null)
			{
				return;
			}
			// Only the client that owns the character registers and heals it. A remote player
			// entering only marks the portal as triggered, so this client never awards lives for
			// it afterwards.
			if (player._pview.isMine)
			{
				UICheckpoint.inst.UpdateDetails(player.rpgCharacter.cameraID, availableHP, startHP);
				UICheckpoint.inst.Show(true, player.rpgCharacter.cameraID, 2f);
				if (!hasBeenTriggered)
				{
					if (GM.inst.state != GameState.Editor && GM.CanSFX())
					{
						SoundManager.inst.PlayProximityClipAtPos(_clip, base.transform.position, 0.7f, 1f);
					}
					// Offline, every character in LevelManager gets the lives and each local one
					// gets a message. Online, only the entering player gets them, and the other
					// clients are told through the AwardLife RPC with the portal's position.
					if (!NM.inst.isOnlineGame)
					{
						EventReceiver.FireEvents(_ownerMarker.onAwardedLife, _ownerMarker.gameObject, _prop.tile._ID, false);
						if (AdventureManager.inst.difficultySettings.diff_checkPointsLives > 0)
						{
							for (int i = 0; i < LevelManager.inst._characters.Count; i++)
							{
								LevelManager.inst._characters[i].AwardLife(this);
								if (LevelManager.inst._characters[i].rpgCharacter.isLocal)
								{
									// A count of 1 gets the singular message. Any other count is
									// shown as a number.
									if (AdventureManager.inst.difficultySettings.diff_checkPointsLives == 1)
									{
										UIPlayerInfo.inst(LevelManager.inst._characters[i].rpgCharacter.cameraID).AddInfo("RECEIVED A LIFE!");
									}
									else
									{
										UIPlayerInfo.inst(LevelManager.inst._characters[i].rpgCharacter.cameraID).AddInfo($"RECEIVED {AdventureManager.inst.difficultySettings.diff_checkPointsLives} LIVES!");
									}
									player.rpgCharacter.LogStat_CheckpointActivated();
								}
							}
						}
						Debug.Log("Checkpoint has awarded everybody one life");
					}
					else
					{
						EventReceiver.FireEvents(_ownerMarker.onAwardedLife, _ownerMarker.gameObject, _prop.tile._ID, false);
						if (AdventureManager.inst.difficultySettings.diff_checkPointsLives > 0)
						{
							player.AwardLife(this);
							if (player.rpgCharacter.isLocal)
							{
								if (AdventureManager.inst.difficultySettings.diff_checkPointsLives == 1)
								{
									UIPlayerInfo.inst(player.rpgCharacter.cameraID).AddInfo("RECEIVED A LIFE!");
								}
								else
								{
									UIPlayerInfo.inst(player.rpgCharacter.cameraID).AddInfo($"RECEIVED {AdventureManager.inst.difficultySettings.diff_checkPointsLives} LIVES!");
								}
								player.rpgCharacter.LogStat_CheckpointActivated();
							}
						}
						NM.inst._pview.RPC("AwardLife", PhotonTargets.Others, base.transform.position);
					}
					hasBeenTriggered = true;
				}
				// Runs on every entry, not just the first activation.
				player.JustSetCheckPoint(this);
				healingPlayers.Add(trigger, player);
				// Only the master client records the analytics key.
				if (PhotonNetwork.isMasterClient)
				{
					AnalyticsManager.inst.AddKey(player.rpgCharacter.index, RPG.Key.Checkpoint, player.currentTile);
				}
			}
			else if (!hasBeenTriggered)
			{
				hasBeenTriggered = true;
			}
		}
	}

	private void OnTriggerExit(Collider trigger)
	{
		if (trigger.CompareTag("Player") && healingPlayers.ContainsKey(trigger))
		{
			UICheckpoint.inst.Show(false, healingPlayers[trigger].rpgCharacter.cameraID, 0f);
			healingPlayers.Remove(trigger);
		}
	}

	/// <summary>
	/// Removes the entry under this portal's runtimeID, which is -1 if SetProp never ran.
	/// </summary>
	private void OnDestroy()
	{
		if (staticList.ContainsKey(runtimeID))
		{
			staticList.Remove(runtimeID);
		}
	}

	/// <summary>
	/// Recreates the dictionary if it is null, so later Add calls have a list to use.
	/// </summary>
	public static void ClearStatics()
	{
		if (staticList != null)
		{
			staticList.Clear();
		}
		else
		{
			staticList = new Dictionary<int, HealingPortal>();
		}
	}
}
