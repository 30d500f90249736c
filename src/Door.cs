/*
 * A trigger-driven door that swings open for players and for enemies able to open doors, counts
 * who is inside and closes when the last one leaves. A keyed or perma-locked door asks
 * LevelManager to use a key on entry. A keyed door unlocks for good on success, making its nearest
 * pathfinding node walkable. Editor entry closes the door and shows its key or lock icon, while
 * gameplay entry sets the lock state and the node.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Door : MonoBehaviour
{
	public Transform[] doorRoots;

	public BoxCollider[] doorColliders;
	
	public Renderer keyIcon;
	
	public GameObject lockIcon;
	
	public bool open;
	
	public int requiresKey;
	public bool permaLocked;

	public AudioClip sfx_Open;
	public AudioClip sfx_Close;
	
	/// <summary>
	/// Collider width and center x captured in Start. They are restored when the door closes and
	/// halved when a double door opens.
	/// </summary>
	float startSize;
	bool forward;
	/// <summary>
	/// Count of players and door-opening enemies inside the trigger; the door closes only when it
	/// returns to 0.
	/// </summary>
	int inhabitants;
	FeatherPath.Node node;

	bool isLocked;

	float[] startPos = new float[2];

	void Start()
	{
		startSize = doorColliders[0].size.x;

		startPos[0] = doorColliders[0].center.x;
		
		if (doorColliders.Length > 1)
		{
			startPos[1] = doorColliders[1].center.x;
		}
	}
	
	void Setup(FeatherPath.Node n)
	{
	}

	public void OnEnterCraft()
	{
		inhabitants = 0;

		if (open)
			SetDoorState(false);
		
		ShowDoorKey(true);
	}
	
	public void OnEnterGameplay()
	{
		// Only keyed doors that are not perma-locked start locked; locked and perma-locked doors
		// start with their node unwalkable.
		isLocked = requiresKey > 0 && !permaLocked;
		SetNode(!isLocked && !permaLocked);

		ShowDoorKey(false, false);
	}

	public void ShowDoorKey(bool state, bool fade = false)
	{
		if (state && requiresKey > 0)
		{
			keyIcon.material.SetColor("_Color", GM.inst.keyColors[requiresKey - 1]);
			keyIcon.gameObject.SetActive(true);
			lockIcon.SetActive(false);
		}
		else if (state && permaLocked)
		{
			keyIcon.gameObject.SetActive(false);
			lockIcon.SetActive(true);
		}
		else
		{
			keyIcon.gameObject.SetActive(false);
			lockIcon.SetActive(false);
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (LevelManager.inst != null)
		{
			// Reads as (keyed and still locked) or perma-locked. When Key_Use fails the entrant is
			// turned back, and players see the key icon flash.
			if (requiresKey > 0 && isLocked || permaLocked)
			if (!LevelManager.inst.Key_Use((LockKeys)requiresKey, other.CompareTag("Player")))
			{
				if (other.CompareTag("Player"))
					StartCoroutine(FlashMyKey());

				return;
			}
		}

		// Reached only after a successful key use, so a keyed door unlocks once and stays walkable
		// for pathfinding.
		if (isLocked)
		{
			isLocked = false;
			SetNode(!isLocked);

			CharController cc = other.GetComponent<CharController>();
			if (cc != null)
			{
				// The owning player gets the message on their own camera's panel; a remote
				// player's unlock goes to panel 0 with that player's name.
				if (cc._pview.isMine)
					UIPlayerInfo.inst(cc.rpgCharacter.cameraID).AddInfo(string.Format("UNLOCKED DOOR WITH {0} KEY", (LockKeys)requiresKey));
				else
					UIPlayerInfo.inst(0).AddInfo(string.Format("{0} UNLOCKED DOOR WITH {1} KEY", cc._pview.owner.name, (LockKeys)requiresKey));
			}
		}

		if (other.CompareTag("Player"))
		{
			// The side of entry decides which way the leaves swing.
			forward = GetForward(other.bounds.center);
			SetDoorState(true);
			inhabitants ++;
		}
		else if (other.CompareTag("Enemy"))
		{
			EnemyController enemy = other.GetComponent<EnemyController>();
			
			// Enemies that can't open doors neither open it nor count as inside, which matches the
			// exit check.
			if (enemy.canOpenDoors)
			{
				forward = GetForward(other.bounds.center);
				SetDoorState(true);
				inhabitants++;
			}
		}
	}

	bool GetForward(Vector3 target)
	{
		// Returns true when the target lies behind the door's forward axis; for example someone
		// straight behind gives a negative dot product.
		Vector3 forward = transform.TransformDirection(Vector3.forward);
		Vector3 toOther = target - transform.position;

		if (Vector3.Dot(forward, toOther) < 0)
			return true;
			else
				return false;
	}

	void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			// Clamped at 0 so an exit without a counted entry can't push the count below zero.
			inhabitants = Mathf.Clamp(inhabitants - 1, 0, 10000);

			if (inhabitants == 0)
			SetDoorState(false);
		}
		else if (other.CompareTag("Enemy"))
		{
			EnemyController enemy = other.GetComponent<EnemyController>();
			
			if (enemy.canOpenDoors)
			{
				inhabitants = Mathf.Clamp(inhabitants - 1, 0, 10000);

				if (inhabitants == 0)
				SetDoorState(false);
			}
		}
	}

	bool lastState;

	public void SetDoorState(bool state)
	{
		// Calls with the current state do nothing, so more entrants don't restart the tween or the
		// sound.
		if (open != state)
		{
			lastState = state;

			// Running tweens are killed first, so a close started mid-open takes over from the
			// current angle.
			Go.killAllTweensWithTarget(doorRoots[0]);
			if (doorRoots.Length > 1)
				Go.killAllTweensWithTarget(doorRoots[1]);

			if (!forward)
			{
				// Leaves rotate to absolute angles: 90 and -90 when opened from one side, reversed
				// from the other side, and 0 when closed.
				Go.to(doorRoots[0], 0.5f, new GoTweenConfig().localRotation(new Vector3(0, (state == true) ? 90 : 0, 0), false).onComplete(OnFinishedTween));

				if (doorRoots.Length > 1)
				Go.to(doorRoots[1], 0.5f, new GoTweenConfig().localRotation(new Vector3(0, (state == true) ? -90 : 0, 0), false));
			}
			else
			{
				Go.to(doorRoots[0], 0.5f, new GoTweenConfig().localRotation(new Vector3(0, (state == true) ? -90 : 0, 0), false).onComplete(OnFinishedTween));
				
				if (doorRoots.Length > 1)
				Go.to(doorRoots[1], 0.5f, new GoTweenConfig().localRotation(new Vector3(0, (state == true) ? 90 : 0, 0), false));
			}

			open = state;

			// Double doors keep their colliders but halve width and center x when open; a single
			// door just disables its collider.
			if (doorRoots.Length > 1)
			{
				for (int i = 0; i < doorColliders.Length; i++)
				{
					doorColliders[i].size = new Vector3(open == true? startSize * 0.5f : startSize, doorColliders[i].size.y, doorColliders[i].size.z);
					
					doorColliders[i].center = new Vector3(open == true? startPos[i] * 0.5f : startPos[i], doorColliders[i].center.y, doorColliders[i].center.z);
				}
			}
			else
			{
				doorColliders[0].enabled = !state;
			}

			// Sounds are skipped in the editor, so the close in OnEnterCraft is silent.
			if (GM.inst.state != GameState.Editor)
			{
				if (open)
				{
					SoundManager.inst.PlayProximityClipAtPos(sfx_Open, transform.position, 1, 1);
				}
				else
				{
					SoundManager.inst.PlayProximityClipAtPos(sfx_Close, transform.position, 1, 1);
				}
			}
		}
	}

	void OnFinishedTween(AbstractGoTween tween)
	{

	}

	void SetColliders(bool state)
	{
		for (int i = 0; i < doorColliders.Length; i++)
		{
			doorColliders[i].enabled = state;
		}
	}

	void SetNode(bool state)
	{
		// The node is looked up at the door's position on the first call and cached.
		if (node == null)
		{
			node = FeatherPath.inst.GetNearest(transform.position);
		}

		if (node != null)
		{
			FeatherPath.inst.SetNodeWalkable(node, state);
		}
	}

	IEnumerator FlashMyKey()
	{
		// Three on/off flashes of 0.25 seconds each, ending with the icon hidden.
		ShowDoorKey(true);

		yield return new WaitForSeconds(0.25f);

		ShowDoorKey(false);

		yield return new WaitForSeconds(0.25f);

		ShowDoorKey(true);

		yield return new WaitForSeconds(0.25f);

		ShowDoorKey(false);

		yield return new WaitForSeconds(0.25f);

		ShowDoorKey(true);

		yield return new WaitForSeconds(0.25f);

		ShowDoorKey(false);
	}
}
