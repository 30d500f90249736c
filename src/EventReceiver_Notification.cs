/// <summary>
/// Wraps a NotificationNode as an event target, reporting its tile, tile ID and name (custom or
/// "NOTIFICATION NODE"), and mapping one action to ShowNotification.
/// </summary>
public class EventReceiver_Notification : EventReceiver
{
	public NotificationNode node;
	
	public override int id {
		get {
			// Keeps the last known ID when the node or its tile is missing.
			if(node != null && node._tile != null)
				cachedIndex = node._tile._ID;
			
			return cachedIndex;
		}
	}
	
	public override string publicName {
		get {
			if(node == null) return string.Empty;

			if(node != null && !string.IsNullOrEmpty(node.customName))
				return node.customName;
			else return "NOTIFICATION NODE";
		}
	}
	public override Tile _tile {
		get {
			
			if(node != null)
				return node._tile;
			
			return base._tile;
		}
	}
	
	public override void SetupEvents ()
	{
		base.SetupEvents ();
		availableActions.Add ("FIRE NOTIFIFCATION", FireNotification);
	}
	
	public void FireNotification()
	{
		node.ShowNotification();
	}
}
