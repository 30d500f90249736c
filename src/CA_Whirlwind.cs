/*
 * Runs a spin lasting two 3-second phases. A local caster is marked spinning and invulnerable, and
 * the weapon trail, particle effect and Tornado component switch on. Afterwards the spin-end
 * animation plays and a local caster's input is blocked for a 0.8-second recovery. A second
 * coroutine keeps the tornado enabled for 2.5 seconds after the spin ends.
 */
using UnityEngine;
using System.Collections;

public class CA_Whirlwind : CharacterAbility
{
	public ParticleSystem whirlwindEffect;
	public Tornado tornadoComponent;
	
	int specialSpinStart			= Animator.StringToHash("Special Attacks.SpecialSpinStart");
	int specialSpinEnd				= Animator.StringToHash("Special Attacks.SpecialSpinEnd");
	
	public override void FireAbility(CharController c,bool network)
	{
		base.FireAbility(c, network);
		StartCoroutine(SpinAttack(c, network));
	}
	
	IEnumerator SpinAttack(CharController c,bool network=false)
	{
		if(!network)
			UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED WHIRLWIND!", c.rpgCharacter.name));
		if(!network){
			c.spinning		= true;
			c.invulnerable	= true;
		}
		if(!c.isDead)
			c._animator.Play(specialSpinStart);
		c.ToggleWeaponTrail(1);
		whirlwindEffect.Play(true);
		tornadoComponent.enabled	= true;

		SoundManager.inst.PlaySpecialAttack(c._transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 2);
		float time		= 3f;
		while(time > 0 && !c.isDead)
		{
			time		-= Time.deltaTime;
			// In the first phase the tornado is re-enabled whenever something else turned it off;
			// the second phase does not do this.
			if(!tornadoComponent.enabled)
				tornadoComponent.enabled	= true;
			yield return null;
		}
		
		time			= 3f;
		while(time > 0 && !c.isDead)
		{
			time		-= Time.deltaTime;
			yield return null;
		}
		
		// Input is blocked only from the spin end, for the recovery window.
		if(!network)
			c.blockInput			= true;
		c.ToggleWeaponTrail(0);
		c._animator.Play(specialSpinEnd);
		whirlwindEffect.Stop(true);
		
		// Started before the recovery wait, so the tornado outlives the 0.8-second recovery by
		// about 1.7 seconds. If the caster dies, both timers stop and the tornado is disabled at
		// once.
		StartCoroutine(DelayTornadoDeactivation(c));
		
		time			= 0.8f;
		while(time > 0 && !c.isDead)
		{
			time		-= Time.deltaTime;
			yield return null;
		}
		
		if(!network){
			c.blockInput			= false;
			c.spinning		= false;
			c.invulnerable	= false;
			
			OnFinishedAbility();
		}
	}
	
	IEnumerator DelayTornadoDeactivation(CharController c){
		float time		= 2.5f;
		while(time > 0 && !c.isDead){
			time		-= Time.deltaTime;
			yield return null;
		}
		
		tornadoComponent.enabled	= false;
	}
}
