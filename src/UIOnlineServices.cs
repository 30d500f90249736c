/*
 * Runs the online overlay during network games. It slides the online panel in and out as rooms are
 * joined and left, shows key or button hints for the current input mode, and turns polled input
 * into opening the server list or the chat box. Update checks the Get*Input helpers each frame;
 * OpenChatPanel, SendChatPanel and CloseChatPanel share the inChat flag and turn the character
 * controller's isReady off while chat is open and back on when it closes.
 */
using UnityEngine;

public class UIOnlineServices : MonoBehaviour 
{
	public Transform _root;
	public Transform _mainHideRoot;
	public Vector3 rootPosOpen;
	public Vector3 rootPosClosed;
	
	public Transform _chat;
	public Vector3 chatPosOpen;
	public Vector3 chatPosClosed;
	public UIInputData chatInput;	
	public UIWidget chatWidget;
	public UILabel chatMessageLabel;
	public GameObject chatKeyHelp;
	public UILabel chatKey;
	
	public GameObject openKeyHelp;
	public UILabel openKey;
	
	bool inChat;
	
	public UISprite ySprite;
	public UISprite dpadSprite;
	bool yState;
	
	public static UIOnlineServices inst = null;

	public GameObject chatMouseRoot;
	public GameObject chatControllerRoot;
		
	void Awake()
	{
		inst = this;
		
		// inst is assigned before the check, so other code can reach this object even when it
		// disables itself because Steam is not initialized.
		if(!SteamManager.Initialized)
		{
			enabled = false;
			return; 
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		
		// Both panels start at their closed positions until OnJoinedRoom slides the root in.
		_root.localPosition = rootPosClosed;
		_chat.localPosition = chatPosClosed;
		
	}
	
	void Update()
	{
		if(!NM.inst.isOnlineGame)
			return;
		
		// Nothing is polled while the server list is open, so its shortcuts cannot reopen it or
		// open chat over it.
		if(UIOnlineServerListV3.inst.isOpen)
			return;
		
		if(GM.theCharacter.inputMode == InputMode.Controller)
		{
			// While Y is held the dpad hint replaces the Y hint, since a dpad direction completes
			// each controller shortcut; keyboard hints are hidden in controller mode.
			bool invertedY = GetYInput();
			if(invertedY && !dpadSprite.cachedGameObject.activeInHierarchy)
			{
				NGUITools.SetActive(dpadSprite.cachedGameObject, true);
				NGUITools.SetActive(ySprite.cachedGameObject, false);
			}
			else
			if(!invertedY && !ySprite.cachedGameObject.activeInHierarchy)
			{
				NGUITools.SetActive(dpadSprite.cachedGameObject, false);
				NGUITools.SetActive(ySprite.cachedGameObject, true);
			}
			
			if(chatKeyHelp.activeInHierarchy)
				NGUITools.SetActive(chatKeyHelp, false);
			if(openKeyHelp.activeInHierarchy)
				NGUITools.SetActive(openKeyHelp, false);
		}
		else
		if(GM.theCharacter.inputMode == InputMode.Mouse)
		{
			// Labels are written only when the bound key text differs, not every frame.
			if(chatKey.text != IC.inst.GetKeyCodeString(KBAction.OpenChat))
				chatKey.text = IC.inst.GetKeyCodeString(KBAction.OpenChat);
			if(openKey.text != IC.inst.GetKeyCodeString(KBAction.OnlineOptions))
				openKey.text = IC.inst.GetKeyCodeString(KBAction.OnlineOptions);
			
			// Each keyboard hint is shown only while its action is bound to the letter the hint
			// expects, T for chat and O for online options.
			if(chatKeyHelp.activeInHierarchy && chatKey.text != "T")
				NGUITools.SetActive(chatKeyHelp, false);
			else
			if(!chatKeyHelp.activeInHierarchy && chatKey.text == "T")
				NGUITools.SetActive(chatKeyHelp, true);
			
			if(openKeyHelp.activeInHierarchy && openKey.text != "O")
				NGUITools.SetActive(openKeyHelp, false);
			else
			if(!openKeyHelp.activeInHierarchy && openKey.text == "O")
				NGUITools.SetActive(openKeyHelp, true);
			
			if(dpadSprite.cachedGameObject.activeInHierarchy || ySprite.cachedGameObject.activeInHierarchy)
			{
				NGUITools.SetActive(dpadSprite.cachedGameObject, false);
				NGUITools.SetActive(ySprite.cachedGameObject, false);
			}
		}
			
		// In controller mode Y plus dpad Up opens the online menu and Y plus dpad Down opens chat;
		// the menu is not opened while chat is open.
		if(!inChat && GetOpenOnlineMenu())
		{
			OpenOnlinePanel();
		}
		
		// Because submit and cancel sit in the else branch, the frame that opens chat does not
		// also test them, so the opening press cannot close it at once.
		if(!inChat && GetOpenChatInput())
		{
			OpenChatPanel();
		}
		else
		if(inChat)
		{
			// Submit is checked before cancel, so it wins when both arrive in the same frame.
			if(GetSubmitChatInput())
			{
				SendChatPanel();
			}
			else
			if(GetCancelChatInput())
			{
				CloseChatPanel();
			}
		}
		
	}
	
	public void HidePanel(bool hide)
	{
		// Hiding slides the root to x = 400 over 0.5 s; showing reactivates it first and then
		// slides it back to the origin.
		if(hide)
			Go.to(_mainHideRoot, 0.5f, new GoTweenConfig().localPosition(new Vector3(400f,0f,0f), false).setEaseType(GoEaseType.QuadOut));
		else
		{
			_mainHideRoot.gameObject.SetActive(true);
			Go.to(_mainHideRoot, 0.5f, new GoTweenConfig().localPosition(Vector3.zero, false).setEaseType(GoEaseType.QuadOut));
		}
	}
	
	bool GetYInput()
	{
		if(!NM.inst.isOnlineGame)
			return false;
		
		if(GM.theCharacter.inputMode == InputMode.Controller && GM.theCharacter != null && GM.theCharacter.controller != null)
		return IC.inst.GetInput(GM.theCharacter.controllerID, GamePadInput.Y);
		
		return false;
	}
	
	bool GetOpenChatInput()
	{
		if(!NM.inst.isOnlineGame)
			return false;
		
		// Key shortcuts are ignored while the gallery or character customisation screen is open;
		// the controller path does not consult this flag.
		bool hasUIFocus = true;
		
		if(UIGalleryAdventure.inst != null)
		{
			if(UIGalleryAdventure.inst.open)
				hasUIFocus = false;
		}
		
		if(UICustomiseCharacter.inst != null)
		{
			if(UICustomiseCharacter.inst.isOpen)
				hasUIFocus = false;
		}
		
		if(GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return IC.inst.GetKeyUp( KBAction.OpenChat ) && hasUIFocus;
		}
		else
		if(GM.theCharacter.inputMode == InputMode.Controller && GM.theCharacter != null && GM.theCharacter.controller != null)
		{
			return IC.inst.GetInput(GM.theCharacter.controllerID, GamePadInput.Y)
				&& GM.theCharacter.controller.currentDpadNavigation == Navigation.Down;
		}
			
		return false;
	}
	
	bool GetSubmitChatInput()
	{
		if(!NM.inst.isOnlineGame)
			return false;
		
		// Return submits in either input mode, while the A button counts only in controller mode.
		if(Input.GetKeyUp(KeyCode.Return))
			return true;
		if(GM.theCharacter.inputMode == InputMode.Controller && IC.inst.GetInput(GM.theCharacter.controllerID, GamePadInput.A))
			return true;
		
		return false;
	}
	
	bool GetCancelChatInput()
	{
		if(!NM.inst.isOnlineGame)
			return false;
		
		if(Input.GetKeyUp(KeyCode.Escape))
			return true;
		if(GM.theCharacter.inputMode == InputMode.Controller && IC.inst.GetInput(GM.theCharacter.controllerID, GamePadInput.B))
			return true;
		
		return false;
	}
	
	bool GetOpenOnlineMenu()
	{
		if(!NM.inst.isOnlineGame)
			return false;
		
		bool hasUIFocus = true;
		
		if(UIGalleryAdventure.inst != null)
		{
			if(UIGalleryAdventure.inst.open)
				hasUIFocus = false;
		}
		
		if(UICustomiseCharacter.inst != null)
		{
			if(UICustomiseCharacter.inst.isOpen)
				hasUIFocus = false;
		}
			
		if(GM.theCharacter.inputMode == InputMode.Mouse)
		{
			return IC.inst.GetKeyUp( KBAction.OnlineOptions ) && hasUIFocus;
		}
		else
		if(GM.theCharacter.inputMode == InputMode.Controller && GM.theCharacter != null && GM.theCharacter.controller != null)
		{
			return IC.inst.GetInput(GM.theCharacter.controllerID, GamePadInput.Y)
				&& GM.theCharacter.controller.currentDpadNavigation == Navigation.Up;
		}
		
		return false;
	}
	
	public void OnJoinedRoom()
	{
		_mainHideRoot.gameObject.SetActive(true);
		Go.to(_root, 0.5f, new GoTweenConfig().localPosition(rootPosOpen, false).setEaseType(GoEaseType.QuadOut));
	}
	
	public void OnLeftRoom()
	{
		// Skipped during application quit or once the root is gone, so no tween starts on a
		// torn-down object.
		if(PhotonHandler.AppQuits || GM.isQuitting || _root == null) return;
		
		Go.to(_root, 0.5f, new GoTweenConfig().localPosition(rootPosClosed, false).setEaseType(GoEaseType.QuadOut));
	}
	
	public void OpenOnlinePanel()
	{
		if(UIGameOverPanel.inst != null && UIGameOverPanel.inst.root.activeInHierarchy)
			return;
		
		if(UIAlertBox.inst.open)
			return;
		
		if(GM.theCharacter.controller != null && GM.theCharacter.controller.inMenu)
			return;
		
		// Outside the menu state the list toggles only for a real Photon connection, not in
		// offline mode.
		if(GM.inst.state != GameState.Menu && PhotonNetwork.offlineMode)
			return;
		
		UIOnlineServerListV3.inst.Toggle();
	}
	
	public void OpenChatPanel()
	{
		if(UIAlertBox.inst.open)
			return;
		
		if(GM.theCharacter.controller != null && GM.theCharacter.controller.inMenu)
			return;
		
		// Character input is suspended while typing; SendChatPanel and CloseChatPanel restore it.
		if(GM.theCharacter.controller != null)
			GM.theCharacter.controller.isReady = false;
		
		if(chatMouseRoot != null) chatMouseRoot.SetActive(GM.theCharacter.inputMode == InputMode.Mouse);
		if(chatControllerRoot != null) chatControllerRoot.SetActive(GM.theCharacter.inputMode == InputMode.Controller);
		
		inChat = true;
		// Places the input below the chat log: with chatSize.y 200, y is -100 - 100 = -200.
		chatWidget.cachedTransform.localPosition = new Vector3(-90f, -UIOnlineChatInfo.inst.chatSize.y*0.5f-100f, 0f);
		TweenAlpha.Begin(chatWidget.cachedGameObject, 0.2f, 1f);
		// A simulated click focuses the input field when it is not already selected.
		if(!chatInput.uiInput.isSelected)
			chatInput.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		chatInput.uiInput.value = string.Empty;
	}
	
	public void CloseChatPanel()
	{
		if(GM.isQuitting) return;
		
		TweenAlpha.Begin(chatWidget.cachedGameObject, 0.2f, 0f);
		inChat = false;
		chatInput.uiInput.value = string.Empty;
		if(chatInput.uiInput.isSelected)
			chatInput.uiInput.isSelected = false;
		
		if(GM.theCharacter.controller != null)
			GM.theCharacter.controller.isReady = true;
	}
	
	public void SendChatPanel()
	{
		// Empty text and a lone T in either case are dropped rather than sent; the panel closes
		// either way.
		if(!string.IsNullOrEmpty(chatInput.uiInput.value) && chatInput.uiInput.value.ToUpper() != "T")
		{
			NM.inst.SendChatMessage(chatInput.uiInput.value);
		}
		TweenAlpha.Begin(chatWidget.cachedGameObject, 0.2f, 0f);
		inChat = false;
		chatInput.uiInput.value = string.Empty;
		
		if(GM.theCharacter.controller != null)
			GM.theCharacter.controller.isReady = true;
	}
	
	void OnDestroy()
	{
		// Stops pending slide tweens so none keeps running on a destroyed transform.
		Go.killAllTweensWithTarget(_chat);
		Go.killAllTweensWithTarget(_root);
	}
}
