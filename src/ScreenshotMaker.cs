/*
 * Runs an interactive screenshot capture for the current adventure. Enabling the component
 * registers it as the static instance, gives its container to the gamepad manager and starts the
 * capture coroutine. Each frame, the coroutine copies a centred 500x500 area of the effect's
 * render texture into the preview until Y (controller) or Space (mouse) is pressed. It then stores
 * the image as the adventure's thumbnail, saves it as a PNG, restores the hidden objects and UI,
 * and deactivates its own GameObject.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class ScreenshotMaker : MonoBehaviour
{

	public static ScreenshotMaker inst = null;
	public UIContainer container;
	private UIContainer prevContainer;
	
	public ScreenshotEffect effect;

	bool screenShot = false;
	public UITexture preview;
	public UITexture previewPublish;

	public GameObject[] stuffToTurnOff;

	// Use this for initialization
	void OnEnable ()
	{
		inst = this;
		GamepadManager.inst.SetUIContainer( container );
		TakeScreenshot();
	}

	void OnDisable()
	{
		inst = null;
	}

	public void TakeScreenshot( bool publish = false )
	{
		// Without a current adventure there is nothing to attach a thumbnail to, so no coroutine
		// starts.
		if (AdventureManager.inst.currentAdventure != null) {
			StartCoroutine (TakeScreenshotNow (publish));
		} else {
			Debug.LogError("No current adventure - Can't take screenshot of nothing!");
		}

	}

	IEnumerator TakeScreenshotNow( bool publish )
	{
		screenShot = true;

		effect.enabled = true;

		// The active render texture is saved so it can be restored after each read from the
		// effect's texture.
		RenderTexture currentActiveRT = RenderTexture.active;

		LevelManager.inst.currentEditSubMode = EditSubModes.PublishScreenshot;

		//wait until user takes a nice screenshot
		bool waiting = true;
		var screenCenter = new Vector2(Screen.width / 2 - 250, Screen.height / 2 - 250);

		
		var tex = new Texture2D(500, 500, TextureFormat.RGB24, false);
		// Two frames pass after the effect and edit sub-mode are switched on, before the first
		// pixel read.
		yield return null;
		yield return null;

		while ( waiting )
		{
			//wait until some kind of button is pressed
			bool breakLoop = false;
			switch( GM.theCharacter.inputMode )
			{
				case InputMode.Controller:
					if( IC.inst.GetInputDown(GamePadInput.Y) )
						breakLoop = true;
					break;
				case InputMode.Mouse:
					if( Input.GetKeyDown( KeyCode.Space ) )
						breakLoop = true;
					break;
				default:
					Debug.LogError("No Input");
					break;
			}

			if( breakLoop )
			{
				//turn off stuff			
				foreach( GameObject obj in stuffToTurnOff )
					obj.SetActive(false);
			
				if( LevelManager.inst != null && LevelManager.inst.OldTile != null )
				{
					LevelManager.inst.OldTile.ShowHighlight(false);
					LevelManager.inst.OldTile.ShowSelected(false);
				}

				// The loop still runs once more after this, so the final capture is taken with the
				// listed objects and tile highlight hidden.
				waiting = false;
				yield return null;	
			}

			RenderTexture.active = effect.rt;
			// Integer division places the origin, e.g. 1920x1080 gives (710, 290).
			tex.ReadPixels(new Rect((float)(Screen.width/2 - 250),(float)(Screen.height/2 - 250),500f,500f),0,0);
			yield return new WaitForEndOfFrame();
			tex.Apply();
			preview.mainTexture = tex;

			RenderTexture.active = currentActiveRT;

			if( preview.color != Color.white )
				preview.color = Color.white;

			yield return null;
		}

		effect.enabled = false;

		preview.color = Color.black;
		LevelManager.inst.currentEditSubMode = EditSubModes.None;

		yield return new WaitForEndOfFrame();

		//show stuff
		foreach( GameObject obj in stuffToTurnOff )
			obj.SetActive(true);

		var thumbnail = JPGTools.TextureResize( tex, 500, 500, true);
		yield return new WaitForEndOfFrame();
		thumbnail.Apply();
		yield return new WaitForEndOfFrame();

		JPGEncoder encoder_150 = new JPGEncoder(thumbnail, 85);
		encoder_150.doEncoding();

	
		AdventureManager.inst.currentAdventure.thumbnail = thumbnail;
		previewPublish.mainTexture = thumbnail;
		previewPublish.color = Color.white;


		var bytes = thumbnail.EncodeToPNG();
		// The file is named z_ plus the adventure id, with a .bytes extension, though it holds PNG
		// data.
		File.WriteAllBytes( Application.persistentDataPath + "/z_" + AdventureManager.inst.currentAdventure.id + ".bytes", bytes);
		yield return null;
		
		Destroy(tex);



		//show ui
		if( prevContainer != null )
			prevContainer.gameObject.SetActive(true);
		LevelManager.inst.ToggleEditorMenu( false );
		GamepadManager.inst.ProcessBack( IC.inst.masterID );
		// Deactivating the object triggers OnDisable, which clears the static instance.
		gameObject.SetActive(false);

		screenShot = false;
	}

	public void UploadThumbComplete( string data, bool success )
	{
		if( success )
			Debug.Log("Thumbnail Upload Success");
		else
			Debug.Log("Thumbnail Upload FAIL");

	}


}
