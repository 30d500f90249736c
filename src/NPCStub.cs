/*
 * Holds a spawned NPC model's animator and its icon and UI heights. DisplayProps activates only
 * the prop at the animation-set index and hides every other one.
 */
using UnityEngine;

public class NPCStub : MonoBehaviour {

	public Animator _animator;

	public GameObject[] behaviourProp = new GameObject[7];

	public float iconOffset;
	public float uiTargetOffset;

	public void DisplayProps(int index){
		for(int p = 0; p < behaviourProp.Length; p++){
			if(behaviourProp[p] != null){
				behaviourProp[p].SetActive(index == p);
			}
		}
	}

	void Reset(){
		_animator = GetComponent<Animator>();
	}
}
