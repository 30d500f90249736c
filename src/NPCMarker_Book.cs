/*
 * Book variant that opens its cover while any player collider is inside the trigger and plays a
 * page turn on each dialogue step. inRange exists only in gameplay: OnEnterGameplay creates it and
 * closes the book, OnEnterCraft sets it to null and opens the book, so trigger events in the
 * editor skip the counting.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPCMarker_Book : NPCMarker {

	int pageTurn = Animator.StringToHash("Base Layer.PageChange");

	List<Collider> inRange;

	public GameObject toggleRoot;

	protected override void OnTriggerEnter(Collider other)
	{
		base.OnTriggerEnter(other);

		if(inRange == null) return;

		if(other.gameObject.CompareTag("Player"))
		{
			if(!inRange.Contains(other)){
				inRange.Add(other);
			}
		}

		// Open stays true while one collider remains; e.g. two players in range and one leaving
		// keeps it open.
		_animator.SetBool("Open", inRange.Count > 0);
	}

	protected override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit(other);

		if(inRange == null) return;

		if(other.gameObject.CompareTag("Player"))
		{
			if(inRange.Contains(other)){
				inRange.Remove(other);
			}
		}

		_animator.SetBool("Open", inRange.Count > 0);
	}

	public override void OnEnterCraft (){

		base.OnEnterCraft();

		inRange = null;

		_animator.SetBool("Open", true);
	}

	public override void OnEnterGameplay ()
	{
		base.OnEnterGameplay();

		inRange = new List<Collider>();
	
		_animator.SetBool("Open", false);
	}

	public override void DisplayText(CharController target, out NPCMarker.DialogueState newState)
	{
		base.DisplayText(target, out newState);

		_animator.Play(pageTurn);
	}

	public override void ToggleNPCViaEvent(bool state){
		base.ToggleNPCViaEvent(state);

		toggleRoot.SetActive(state);
	}
}
