/*
 * Runs a shield push that fires one HeatWaveEffect straight ahead. For a local mouse-mode use, it
 * first turns the caster toward the camera or mouse direction. It then plays the animation and
 * waits on triggeredShieldPush to spawn the wave and shake the camera. Next it waits on
 * completedShieldPush, and only after that is a local caster unlocked and OnFinishedAbility
 * called.
 */
using UnityEngine;
using System.Collections;

public class CA_ShieldPush : CharacterAbility
{
	public HeatWaveEffect shieldPushEffect;
	
	int specialForcePush	= Animator.StringToHash("Special Attacks.SpecialForcePush");
	
	public override void FireAbility(CharController c,bool network)
	{
		base.FireAbility(c, network);
		StartCoroutine(ShieldPush(c, network));
	}
	
	IEnumerator ShieldPush(CharController c,bool network=false)
	{
		if(!network)
			UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED SHIELD PUSH!", c.rpgCharacter.name));
		if(!network){
			c.invulnerable		= true;
			c.blockInput		= true;
		}
		
		// Reset before the animation so a leftover true cannot skip the final wait.
		c.completedShieldPush	= false;
		
		yield return null;
		
		// Re-aims only when a local mouse-mode player last attacked with the mouse but fired this
		// special from the keyboard.
		if(!network && c.rpgCharacter.inputMode == InputMode.Mouse && c.lastMouseAttackInput == MouseAttackInput.Mouse && c.lastSpecialAttackInput == MouseAttackInput.Keyboard){
			// In Batman mode the camera's forward is used only when there is no movement input.
			// Otherwise the stored mouseLook is used, skipped when zero because LookRotation needs
			// a non-zero direction.
			if(UserManager.master.s.mouseInputType == MouseInputType.Batman){
				if((c.currentInput.x == 0f) 
				&& (c.currentInput.y == 0f)){
					c._transform.rotation	= Quaternion.LookRotation(c.GetCameraForwardRotation());
				}
			}else{
				if(c.mouseLook != Vector3.zero){
					c._transform.rotation	= Quaternion.LookRotation(c.mouseLook);
				}
			}
		}
		
		SoundManager.inst.PlaySpecialAttack(c._transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 0);
		
		c._animator.Play(specialForcePush);
		
		while(!c.triggeredShieldPush && !c.isDead){
			yield return null;
		}
		c.triggeredShieldPush	= false;
		if(!c.isDead){

			// Spawned at the collider's vertical centre and facing the caster's forward.
			HeatWaveEffect go = Instantiate(shieldPushEffect, new Vector3(c._transform.position.x, c._collider.bounds.center.y, c._transform.position.z), Quaternion.LookRotation(c._transform.forward)) as HeatWaveEffect;
			go.owner	= c;
			if(LevelManager.inst!=null) LevelManager.inst.AddPlayOnlyGameObject(go.gameObject);
			
			CameraManager.inst.ShakeCamera(c.rpgCharacter.cameraID, 0f, 0.2f, 0.6f);
		}
		
		while(!c.completedShieldPush && !c.isDead){
			yield return null;
		}
		c.completedShieldPush	= false;
		
		if(!network){
			c.invulnerable		= false;
			c.blockInput		= false;
			
			OnFinishedAbility();
		}
	}
}
