/*
 * Forwards a PLAY CLIP event to a LogicAudioClip, using its tile for the id and its customName, or
 * LOGIC AUDIO CLIP, as the display name.
 */
using UnityEngine;

public class EventReceiver_LogicAudioClip : EventReceiver 
{
   public LogicAudioClip logic;

   #region Properties
   /// <summary>
   /// Refreshes the cached id from the logic's tile and keeps the last value when either is
   /// missing.
   /// </summary>
   public override int id {  get 
     { 
         if (logic != null && logic._tile != null)
            cachedIndex = logic._tile._ID;
            
         return cachedIndex;
        }
   }

   public override string publicName 
   {
      get
      {
         // With no logic assigned the name is empty rather than the default label.
         if (logic == null)
            return string.Empty;

			if (logic != null && !string.IsNullOrEmpty(logic.customName))
	            return logic.customName;
				else
				return "LOGIC AUDIO CLIP";
      }
   }

   public override Tile _tile
   {
      get
        { 
           if (logic != null)
              return logic._tile;
           else
              return base._tile;
        }
   }
   #endregion

   public override void SetupEvents()
   {
      base.SetupEvents();

      availableActions.Add("PLAY CLIP", PlayClip);
   }

   public void PlayClip()
   {
      logic.PlayClip();
   }
}
