/*
 * Lets event references drive a LevelBlocker through TURN ON, TURN OFF and TOGGLE, using the
 * blocker's tile id to identify the receiver and its customName, or BLOCKER, as the display name.
 */
using UnityEngine;

public class EventReceiver_Blocker : EventReceiver 
{
   public LevelBlocker trigger;
   public GameObject root;

   #region Properties
   /// <summary>
   /// Refreshes the cached id from the trigger's tile and falls back to the last cached value, or
   /// -1 if none was read.
   /// </summary>
   public override int id {  get 
     { 
         if (trigger != null && trigger._tile != null)
            cachedIndex = trigger._tile._ID;
            
         return cachedIndex;
        }
   }

   public override string publicName {
      get
      {
         if (trigger != null && !string.IsNullOrEmpty(trigger.customName))
            return trigger.customName;
         else
            return "BLOCKER";
      }
   }

   public override Tile _tile
   {
      get
        { 
           if (trigger != null)
              return trigger._tile;
           else
              return base._tile;
        }
   }
   #endregion

   public override void SetupEvents()
   {
      base.SetupEvents();

      availableActions.Add("TURN ON", TurnOn);
      availableActions.Add("TURN OFF", TurnOff);
      availableActions.Add("TOGGLE", Toggle);
   }

   public override void ResetEvent()
   {
      base.ResetEvent();

      // Restores the blocker's starting state, passing true as the second argument where the event
      // handlers pass false.
      if (trigger != null)
         trigger.SetBlockState(trigger.startsBlocked, true);
   }

   #region Events
   public void TurnOn()
   {
		if (trigger != null)
		   trigger.SetBlockState(true, false);
   }

   public void TurnOff()
   {
		if (trigger != null)
		   trigger.SetBlockState(false, false);
   }

   public void Toggle()
   {
		if (trigger != null)
		   trigger.SetBlockStateToggle();
   }
   #endregion
}
