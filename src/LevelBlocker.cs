/*
 * Colours a blocker renderer black when blocked and white when open. Entering gameplay applies
 * startsBlocked at once, and a Player-tagged collider entering fades it open.
 */
using UnityEngine;

public class LevelBlocker : LevelTrigger 
{
	public Renderer triggerBlocker;

	public bool startsBlocked = true;
	bool isBlocked;

	public override bool IsBlocker { get { return true; } }
	public override LevelBlocker Blocker { get { return this; } }

	public override void OnEnterGameplay ()
	{
		base.OnEnterGameplay ();
		SetBlockState(startsBlocked, true);
	}

	public override void OnEnterCraft ()
	{
		base.OnEnterCraft ();
	}

	public void SetBlockState(bool state, bool immediate = false)
	{
		if(!immediate)
		{
			// Stops earlier tweens on the material before starting a 0.5-second fade, so they do
			// not overlap.
			Go.killAllTweensWithTarget(triggerBlocker.material);
			triggerBlocker.material.colorTo(0.5f, state ? new Color(0,0,0,1) : new Color(1,1,1,1), "_Color");
		}
		else 
		{
			triggerBlocker.material.color = state ? new Color(0,0,0,1) : new Color(1,1,1,1);
		}

		isBlocked = state;
	}

	public void SetBlockStateToggle()
	{
		// Flips the stored state and fades to it.
		isBlocked = !isBlocked;
		SetBlockState(isBlocked);
	}

	public override void OnTriggerEnter (Collider other)
	{
		if(!other.CompareTag("Player"))
			return;

		SetBlockState(false);
	}


	public override void OnTriggerExit(Collider other)
	{

	}
}
