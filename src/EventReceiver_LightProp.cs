/*
 * Switches a prop's light, particle object, shuriken particle systems and Fire component on and
 * off in response to TOGGLE, TURN OFF and TURN ON. ResetEvent turns everything back on, and the
 * editor Reset callback wires the fields from the prop's Fire component and its child connector
 * objects.
 */
using UnityEngine;

public class EventReceiver_LightProp : EventReceiver
{
   public Light targetLight;
   public GameObject particleSystem;
	public ParticleSystem[] fireShuriken;
   public Prop prop;
   public Fire fire;

   #region Properties
   public override int id { get {
         if (prop != null && prop.tile != null)
            cachedIndex = prop.tile._ID;
            
         return cachedIndex;
        }
   }

   public override string publicName
   {
      get
      {
         if (prop != null)
            return prop.tileSize;
         else
            return "ERROR";
      }
   }

   public override Tile _tile
   {
      get
        { 
           if (prop != null)
              return prop.tile;
           else
              return base._tile;
        }
   }
   #endregion

   public override void SetupEvents()
   {
      base.SetupEvents();

      availableActions.Add("TOGGLE", Toggle);
      availableActions.Add("TURN OFF", TurnOff);
      availableActions.Add("TURN ON", TurnOn);
   }

   #region Events
   
   /// <summary>
   /// Switches the Fire texture off before disabling the component, the reverse of the order in
   /// TurnOn.
   /// </summary>
   public void TurnOff()
   {
		if (targetLight != null)
			targetLight.enabled = false;

		if (particleSystem != null)
			particleSystem.SetActive(false);

		foreach (ParticleSystem p in fireShuriken)
			p.Stop();

		if (fire != null)
		{
			fire.SwitchTexture(false);
			fire.enabled = false;
		}
   }

   public void TurnOn()
   {
		if (targetLight != null)
			targetLight.enabled = true;

		if (particleSystem != null)
			particleSystem.SetActive(true);

		foreach (ParticleSystem p in fireShuriken)
			p.Play();

		if (fire != null)
		{
			fire.enabled = true;
			fire.SwitchTexture(true);
		}
   }

   /// <summary>
   /// Flips the light first and sets every other part from its new enabled state, so parts out of
   /// step are brought back into line: light off and particles on become light on and particles on.
   /// Unlike TurnOn and TurnOff, the Fire texture is not switched.
   /// </summary>
   public void Toggle()
   {
		if (targetLight != null)
			targetLight.enabled = !targetLight.enabled;

		if (particleSystem != null)
			particleSystem.SetActive(targetLight.enabled);

		foreach (ParticleSystem p in fireShuriken)
		{
			if (targetLight.enabled)
				p.Play();
			else
				p.Stop();
		}

		if (fire != null)
			fire.enabled = targetLight.enabled;
   }
   #endregion

	public override void ResetEvent()
	{
		base.ResetEvent();
		
      TurnOn();
	}
	
   void Reset()
   {
      // Expects child objects named ConnectorVisual and ConnectorVisualActive; Find returns null
      // otherwise and reading gameObject then throws.
      connecterVisual = transform.Find("ConnectorVisual").gameObject;
      connecterVisualActive = transform.Find("ConnectorVisualActive").gameObject;
      prop = GetComponent<Prop>();
      fire = GetComponent<Fire>();

      if (fire != null)
      {
		   // targetLight and particleSystem are only filled when a Fire component is present.
		   targetLight = fire.fireLight;

      if (fire.fireParticles != null)
         particleSystem = fire.fireParticles.gameObject;
      
      }

      receiverType = ReceiverType.Light;
   }
}
