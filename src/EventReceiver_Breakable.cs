/*
 * Exposes a single BREAK action that deals 100 damage to the attached Breakable, or to the
 * DestructibleTrigger when no Breakable is set; the prop's tile supplies the id.
 */
using UnityEngine;

public class EventReceiver_Breakable : EventReceiver 
{
   public Prop _prop;
   public Breakable _breakable;
	public DestructibleTrigger _destructible;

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
         // The prop's tileSize string serves as the display name.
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

      availableActions.Add("BREAK", Break);
   }

   public void Break()
   {
		if (_breakable != null)
			_breakable.Damage(100.0f); // KABOOM - 100 damage should do it
		else if (_destructible != null)
			_destructible.Damage(100.0f, null);
   }

   /// <summary>
   /// Unity's editor Reset callback fills _breakable and _prop from the same GameObject;
   /// _destructible is not filled here and must be assigned by hand.
   /// </summary>
   void Reset()
   {
      _breakable = GetComponent<Breakable>();
      _prop = GetComponent<Prop>();
   }
}
