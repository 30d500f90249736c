/*
 * Tile node that shows a timed full-screen message in a chosen swatch colour. Static helpers
 * create nodes on a tile, keep tile and notificationNodes in step, and pass craft and gameplay
 * mode changes to each live node. In the editor the card faces the camera and the custom name
 * shows as a label; in gameplay root and label are hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationNode : MonoBehaviour {

	public static NotificationNode currentNotification = null;

	public static List<NotificationNode> notificationNodes = new List<NotificationNode>();

	public Tile _tile;

	public GameObject root;
	public Transform card;

	Vector3 temp;

	public Transform _transform;
	public int colour;

	private UIEditorNameDisplay editorNameDisplay;

	public string message = string.Empty;
	public float messageDuration = 3.0f;

	public string customName = string.Empty;

	#region Notification Management

	/// <summary>
	/// Adds the new Notification Node
	/// </summary>
	/// <returns>The notification node.</returns>
	/// <param name="t">T.</param>
	public static NotificationNode AddNotificationNode(Tile t){
		// Logs and returns null when there is no tile or level manager.
		if(t == null || LevelManager.inst == null){
			Debug.LogError("ERROR PLACING NOTIFICATION NODE");
			return null;
		}
	
		//instantiate a copy of the prefab
		NotificationNode lb = Instantiate(LevelManager.inst._notificationNode, t._centerTop, Quaternion.identity) as NotificationNode;
		
		//if that worked, set some values for the tile and the prefab.
		if(lb != null){
			// Tile and node are linked both ways so RemoveNotificationNode can clear the tile's
			// slot.
			lb._tile = t;
			t._notificationNode = lb;
			notificationNodes.Add (lb);
		}
		
		return lb;
	}
	
	public static void RemoveNotificationNode(NotificationNode lb){
		if(lb != null){
			if(lb._tile != null){
				lb._tile._notificationNode = null;
			}

			if(notificationNodes.Contains(lb)){
				notificationNodes.Remove(lb);
			}
			Destroy(lb.gameObject);
		}
	}

	public static void NotifyNotificationsCraftModeStart(){
		for(int n = 0; n < notificationNodes.Count; n++){
			if(notificationNodes[n] != null){
				notificationNodes[n].OnEnterCraft();
			}
		}
	}

	public static void NotifyNotificationsGameModeStart(){
		for(int n = 0; n < notificationNodes.Count; n++){
			if(notificationNodes[n] != null){
				notificationNodes[n].OnEnterGameplay();
			}
		}
	}

	/// <summary>
	/// Null entries are skipped, and the list is emptied afterwards.
	/// </summary>
	public static void DestroyAllNotificationNodes(){
		for(int n = 0; n < notificationNodes.Count; n++){
			if(notificationNodes[n] != null){
				Destroy(notificationNodes[n].gameObject);
			}
		}

		notificationNodes.Clear();
	}
	#endregion

	void Start(){
		if(GM.inst.state == GameState.Editor){
			ShowNameDisplay();
		}
	}

	void Update() {
		if(GM.inst.state != GameState.Editor){
			return;
		}

		if(card != null){
			// Turns around Y only, toward the first camera.
			card.LookAt(CameraManager.inst.actualCamera[0].position);
			temp.y = card.localEulerAngles.y;
			card.localEulerAngles = temp;
		}
	}

	public void ShowNotification(){
		if(string.IsNullOrEmpty(message)){
			return;
		}

		// colour indexes the inspector's colour swatch.
		UIFullscreenDialogueDisplay.inst.ShowMessage(message, UINotificationInspector.inst.colorSwatch.colors[colour], messageDuration);
	}

	public void OnEnterGameplay(){
		root.SetActive(false);
		HideNameDisplay();
	}

	public void OnEnterCraft(){
		root.SetActive(true);
		ShowNameDisplay();
	}

	//editor display
	void ShowNameDisplay(){
		if(editorNameDisplay == null){
			editorNameDisplay = UIManager.inst.DeployEditorNameDisplay(_transform);
			editorNameDisplay.nameLabel.text = customName;
		}
		
		if(editorNameDisplay != null){
			if(string.IsNullOrEmpty(customName)){
				editorNameDisplay.Toggle(false);
			}else{
				editorNameDisplay.Toggle(true);
			}
		}
	}
	
	void HideNameDisplay(){
		if(editorNameDisplay != null){
			editorNameDisplay.Toggle(false);
		}
	}

	/// <summary>
	/// Shows the label even for an empty name, whereas ShowNameDisplay hides it then.
	/// </summary>
	public void SetCustomName(string n){
		customName = n;

		if(editorNameDisplay != null){
			editorNameDisplay.nameLabel.text = customName;
			editorNameDisplay.Toggle(true);
		}
	}

	void OnDestroy(){
		if(editorNameDisplay != null){
			Destroy(editorNameDisplay._gameObject);
		}
	}
}
