/*
 * Keeps the caster in a turtle state for duration seconds. A local caster also gets a Turtle
 * Effect. Every instance plays the turtle particles, sets turtling, and enables the looping sound
 * object until the timer runs out, then reverses all three.
 */
using UnityEngine;
using System.Collections;

public class CA_Turtle : CharacterAbility
{
	public GameObject loopingSFX;
	public float duration				= 10f;
	
	int specialBeserk					= Animator.StringToHash("Special Attacks.SpecialBeserk");
	
	public override void FireAbility(CharController c,bool network)
	{
		base.FireAbility(c, network);
		StartCoroutine(Turtle(c, network));
	}
	
	IEnumerator Turtle(CharController c,bool network)
	{
		float t		= duration;
		if(!network){
			UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED TURTLE!", c.rpgCharacter.name));
			c.AddEffect(new Effect(duration, EffectType.Turtle, 0));
		}
		SoundManager.inst.PlaySpecialAttack(c._transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 3);
		c.turtleEffect.Play();
		c.turtling	= true;
		loopingSFX.SetActive(true);
		c._animator.Play(specialBeserk);
		// The countdown does not check for death, so the state lasts the full duration, about 600
		// frames at 60 fps for 10 seconds.
		while(t>0){
			t	-= Time.deltaTime;
			yield return null;
		}
		loopingSFX.SetActive(false);
		c.turtleEffect.Stop();
		c.turtling	= false;
		if(!network)
			UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo("TURTLE FINISHED!");
		OnFinishedAbility();
	}
	
}
