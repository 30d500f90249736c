/// <summary>
/// Wraps a LogicCameraShake as an event target: it reports the shake's tile, tile ID and display
/// name, and maps the single "SHAKE CAMERA" action to the shake's ShakeCamera.
/// </summary>
public class EventReceiver_LogicCameraShake : EventReceiver
{
	public LogicCameraShake cameraShake;

	public override int id {
		get {
		 	// Refreshes cachedIndex while a tile exists; once the shake or its tile is gone, the
		 	// last known ID is returned.
		 	if(cameraShake != null && cameraShake._tile != null)
					cachedIndex = cameraShake._tile._ID;

			return cachedIndex;
		}
	}

	public override string publicName {
		get {
			if(cameraShake == null) return string.Empty;

			if(cameraShake != null && !string.IsNullOrEmpty(cameraShake.customName))
				return cameraShake.customName;
			else return "CAMERA SHAKE";
		}
	}
	public override Tile _tile {
		get {

			if(cameraShake != null)
				return cameraShake._tile;

			return base._tile;
		}
	}
	
	public override void SetupEvents ()
	{
		base.SetupEvents ();
		availableActions.Add ("SHAKE CAMERA", ShakeCamera);
	}
	
	public void ShakeCamera()
	{
		cameraShake.ShakeCamera();
	}
}
