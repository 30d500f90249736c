/*
 * Lets events spawn a KeyProp: initialising any reference to it sets keyProp.eventDriven,
 * ResetEvent clears that flag, and SPAWN calls keyProp.Spawn.
 */
using UnityEngine;

public class EventReceiver_KeyProp : EventReceiver 
{
   public Prop _prop;
   public KeyProp keyProp;

   /// <summary>
   /// Unity's editor Reset callback fills both fields from components on the same GameObject.
   /// </summary>
   void Reset()
   {
      _prop = GetComponent<Prop>();
      keyProp = GetComponent<KeyProp>();
   }

   #region Properties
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

      availableActions.Add("SPAWN", Spawn);
   }

   /// <summary>
   /// The flag is set whatever the reference's action, unlike the enemy receiver, which checks for
   /// SPAWN.
   /// </summary>
   public override void InitialiseEvent(EventReference er, GameObject source)
   {
      base.InitialiseEvent(er, source);
      keyProp.eventDriven = true;
   }

   public override void ResetEvent()
   {
      base.ResetEvent();
      keyProp.eventDriven = false;
   }

   #region Events
   public void Spawn()
   {
      keyProp.Spawn();
   }
   #endregion
}
