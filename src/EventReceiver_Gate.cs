/*
 * Lets OPEN and CLOSE events drive a Gate, setting its eventDriven flag whenever an event moves
 * it; ResetEvent closes it and clears the flag.
 */
using UnityEngine;

public class EventReceiver_Gate : EventReceiver 
{
   public Prop _prop;
   public Gate _gate;

   #region Properties
   /// <summary>
   /// Follows the prop's tile and keeps the last cached value when the prop or its tile is missing.
   /// </summary>
   public override int id {  get 
     { 
         if (_prop != null && _prop.tile != null)
            cachedIndex = _prop.tile._ID;
            
         return cachedIndex;
        }
   }

   public override string publicName {
      get
      {
         if (_prop != null)
               return _prop.tileSize;
            else
               return string.Empty;
        }
   }

   public override Tile _tile
   {
      get
        { 
           if (_prop != null)
              return _prop.tile;
           else
              return base._tile;
        }
   }
   #endregion

   public override void SetupEvents()
   {
      base.SetupEvents();

      availableActions.Add("OPEN", Open);
      availableActions.Add("CLOSE", Close);
   }

   public override void ResetEvent()
   {
      base.ResetEvent();

      // Reset passes false as the second argument while Open and Close pass true.
      _gate.SetDoorState(false, false);
      _gate.eventDriven = false;
   }

   #region Events
   public void Open()
   {
      _gate.SetDoorState(true, true);
      _gate.eventDriven = true;
   }

   public void Close()
   {
      _gate.SetDoorState(false, true);
      _gate.eventDriven = true;
   }
   #endregion
}
