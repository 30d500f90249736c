/*
 * Makes a GoToNode addressable by events through its tile id, offering a single CALL TARGET action
 * name under the fixed display name GO TO NODE.
 */
using UnityEngine;

public class EventReceiver_GoToNode : EventReceiver 
{
   public GoToNode goToNode;

   /// <summary>
   /// Unlike the other receivers this id is not cached; with goToNode unset it returns the base
   /// value of -1.
   /// </summary>
   public override int id 
   { 
      get
      { 
         if (goToNode != null)
            return goToNode._tile._ID;
         else 
            return base.id;
      }
   }

   public override Tile _tile
   {
      get
      { 
         if (goToNode != null)
            return goToNode._tile;
         else
            return base._tile;
      }
   }

   public override string publicName
   {
      get {return "GO TO NODE"; }
   }

   public override void SetupEvents()
   {
      base.SetupEvents();

      availableActions.Add("CALL TARGET", CallTarget);
   }

   public void CallTarget()
   {
   }
}
