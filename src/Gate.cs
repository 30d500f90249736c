/*
 * Animates a gate between open and closed. It tweens the gate's vertical scale and a bottom
 * piece's local position, plays open and close sounds, and marks the nearest pathfinding node
 * walkable only while open. While enabled it subscribes to LevelManager's static hooks, which
 * initialise, reset and prune its onOpened and onClosed event lists. When a state change is
 * requested with fireEvents, the matching list fires after the tween completes. gameStartTime is
 * set on initialise and cleared on reset, and it controls whether that firing happens.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gate : MonoBehaviour
{
	public Transform gate;

	public Transform bottom;

	public List<EventReference> onOpened = new List<EventReference>();

	public List<EventReference> onClosed = new List<EventReference>();

	public bool open;

	public bool test;

	public bool eventDriven;

	private AudioSource sfx;

	public AudioClip sfx_Open;

	public AudioClip sfx_Close;

	private FeatherPath.Node node;

	private float gameStartTime = -1f;

	private bool lastState;

	private void OnEnable()
	{
		LevelManager.onInitialiseEvents += InitialiseEvents;
		LevelManager.onPostInitialiseEvents += PostInitialiseEvents;
		LevelManager.onResetEvents += ResetEvents;
		LevelManager.onCheckEvents += CheckEvents;
		LevelManager.getEventsWithTarget += GetEventsWithTarget;
	}

	private void OnDisable()
	{
		LevelManager.onInitialiseEvents -= InitialiseEvents;
		LevelManager.onPostInitialiseEvents -= PostInitialiseEvents;
		LevelManager.onResetEvents -= ResetEvents;
		LevelManager.onCheckEvents -= CheckEvents;
		LevelManager.getEventsWithTarget -= GetEventsWithTarget;
	}

	/// <summary>
	/// Adds the references from both lists that target er.
	/// </summary>
	private void GetEventsWithTarget(EventReceiver er, ref List<EventReference> result, ref List<GameObject> sources)
	{
		EventReceiver.GetReferencesWithTarget(onOpened, base.gameObject, er, ref result, ref sources);
		EventReceiver.GetReferencesWithTarget(onClosed, base.gameObject, er, ref result, ref sources);
	}

	private void InitialiseEvents()
	{
		gameStartTime = Time.time;
		EventReceiver.InitialiseEvents(onOpened, base.gameObject);
		EventReceiver.InitialiseEvents(onClosed, base.gameObject);
	}

	private void PostInitialiseEvents()
	{
		EventReceiver.PostInitialiseEvents(onOpened, base.gameObject);
		EventReceiver.PostInitialiseEvents(onClosed, base.gameObject);
	}

	private void ResetEvents()
	{
		gameStartTime = -1f;
		EventReceiver.ResetEvents(onOpened);
		EventReceiver.ResetEvents(onClosed);
	}

	/// <summary>
	/// Removes entries with this id from both lists.
	/// </summary>
	private void CheckEvents(int id)
	{
		EventReceiver.ClearEventsWithID(ref onOpened, id);
		EventReceiver.ClearEventsWithID(ref onClosed, id);
	}

	public void OnEnterCraft()
	{
		SetDoorState(false, false);
	}

	/// <summary>
	/// Clears the cached node, so SetNode looks up the nearest node again.
	/// </summary>
	public void OnEnterGame()
	{
		node = null;
		if (!eventDriven)
		{
			SetDoorState(false, false);
		}
	}

	/// <summary>
	/// Any running tween on the gate is killed first, so the new one starts from the current scale.
	/// Opening takes 1.5 s to squash Y to 0.2, and closing takes 1 s back to 1. lastState records
	/// which list OnFinishedTween will fire.
	/// </summary>
	public void SetDoorState(bool state, bool fireEvents)
	{
		lastState = state;
		Go.killAllTweensWithTarget(gate);
		if (fireEvents)
		{
			Go.to(gate, (!state) ? 1f : 1.5f, new GoTweenConfig().scale(new Vector3(1f, state ? 0.2f : 1f, 1f), false).onComplete(OnFinishedTween));
		}
		else
		{
			Go.to(gate, (!state) ? 1f : 1.5f, new GoTweenConfig().scale(new Vector3(1f, state ? 0.2f : 1f, 1f), false));
		}
		if ((Object)bottom != (Object)null)
		{
			Go.killAllTweensWithTarget(bottom);
			Go.to(bottom, (!state) ? 1f : 1.5f, new GoTweenConfig().localPosition(new Vector3(0f, state ? 2.33f : 0.06f, 0f), false));
		}
		// The sound plays only when the open state actually changes, and never in the editor.
		if (open != state && GM.inst.state != GameState.Editor)
		{
			PlayGateSound(state);
		}
		open = state;
		SetNode();
	}

	/// <summary>
	/// Fires only in Game or Test state, only after InitialiseEvents, and only more than 1.5 s
	/// later. A gate set during level start therefore does not fire its events. The Prop's tile ID
	/// is passed as the source.
	/// </summary>
	private void OnFinishedTween(AbstractGoTween tween)
	{
		if (GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)
		{
			if (Time.time - gameStartTime > 1.5f && gameStartTime != -1f)
			{
				EventReceiver.FireEvents((!lastState) ? onClosed : onOpened, base.gameObject, GetComponent<Prop>().tile._ID, false);
			}
		}
	}

	/// <summary>
	/// The node is looked up lazily and cached. Walkability follows open, so a closed gate blocks
	/// its node.
	/// </summary>
	private void SetNode()
	{
		if (node == null)
		{
			node = FeatherPath.inst.GetNearestSpecial(base.transform.position);
		}
		if (node != null)
		{
			FeatherPath.inst.SetNodeWalkable(node, open, false);
		}
	}

	private void OnDrawGizmos()
	{
		if (node != null)
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawSphere(node.position, 1f);
		}
	}

	public void OnLogicGateChanged(bool state)
	{
		SetDoorState(state, true);
	}

	private void PlayGateSound(bool state)
	{
		if (!GM.CanSFX())
		{
			return;
		}
		if ((Object)sfx == (Object)null)
		{
			sfx = base.gameObject.AddComponent<AudioSource>();
			sfx.playOnAwake = false;
		}
		if ((Object)sfx != (Object)null && (Object)GM.theCharacter.controller != (Object)null)
		{
			float playerDistance = Vector3.Distance(base.transform.position, GM.theCharacter.controller._transform.position);
			// In splitscreen the nearer of the two players is used.
			if (CameraManager.inst.isSplitscreen)
			{
				playerDistance = Mathf.Min(playerDistance, Vector3.Distance(base.transform.position, GM.theCharacters[1].controller._transform.position));
			}
			sfx.clip = ((!state) ? sfx_Close : sfx_Open);
			sfx.pitch = 1f;
			// The first argument is distance × 0.11 clamped to 0.1–1. For example, 5 units gives
			// 0.55 and 20 units gives 1.
			sfx.PlayProximity(Mathf.Clamp(playerDistance * 0.11f, 0.1f, 1f), UserManager.master.s.volumeSound);
		}
	}
}
