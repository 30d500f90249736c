/*
 * Places a talkable NPC, sign, book or lectern on a level tile and runs its dialogue with nearby
 * local players. OnEnterGameplay and OnEnterCraft switch the marker between play and editing.
 * Gameplay registers it in staticList under its tile ID, spawns a name plate and enables the
 * trigger only when the first text stage is non-empty. Craft mode empties that registry, hides
 * open dialogues and restores the editor rotation. DisplayText opens or reopens a per-character
 * dialogue display, reports whether stages remain, and on the last stage fires onFinishedDialog
 * and hides the icon. NPCMarkerData copies these settings to and from a save record.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPCMarker : Marker
{
	/// <summary>
	/// Result of DisplayText: HasNext while stages remain after the shown one, LastStage when the
	/// final stage is shown (which fires onFinishedDialog), and Initial when the display's stage is
	/// -1 or the target is null.
	/// </summary>
	public enum DialogueState
	{
		HasNext = 0,
		LastStage = 1,
		Initial = 2
	}

	/// <summary>
	/// Copied from the tile's _ID when entering gameplay or craft mode, and -1 until then; it is
	/// the staticList key and the argument of the Network_UpdateNPC RPC.
	/// </summary>
	public int runtimeID = -1;

	public static NPCMarker current = null;

	/// <summary>
	/// Only the first marker added under an ID is kept; OnEnterCraft empties the whole dictionary
	/// and OnDestroy removes the entry keyed by this marker's runtimeID.
	/// </summary>
	public static Dictionary<int, NPCMarker> staticList = new Dictionary<int, NPCMarker>();
	/// <summary>
	/// The marker each character last opened dialogue with, where null means none; every marker
	/// entering gameplay replaces it with an empty dictionary.
	/// </summary>
	public static Dictionary<CharController, NPCMarker> perCharacterCurrentNPC = new Dictionary<CharController, NPCMarker>();

	public Renderer selectedVisual;
	public Animator _animator;
	public Collider _trigger;
	public Transform _transform;
	/// <summary>
	/// Model spawned by SetCurrentAnimator; SetCurrentAnimationSet uses it to switch the visible
	/// prop.
	/// </summary>
	NPCStub currentNPC = null;

	//npcs only
	public Transform uiTarget;
	public Transform uiTargetOffsetRoot;
	
	/// <summary>
	/// Index into dynamicPrefabList for characters; any negative value marks a sign, with -2 a book
	/// and -3 a lectern.
	/// </summary>
	public int npcType;
	public NPCFaction npcFaction;
	public bool lookAt = true;
	/// <summary>
	/// Friendly and enemy arrays come in parallel sets, and the dynamic properties below choose
	/// between them by faction.
	/// </summary>
	public NPCStub[] npcPrefabs;
	public string[] prefabVisualNames;
	public RuntimeAnimatorController[] animatorControllers;
	public string[] animatorVisualNames;
	public NPCStub[] enemyPrefabs;
	public string[] enemyPrefabVisualNames;
	public RuntimeAnimatorController[] enemyAnimatorControllers;
	public string[] enemyAnimatorVisualNames;
	/// <summary>
	/// Index into dynamicAnimatorList and into the spawned model's prop array.
	/// </summary>
	public int animationSet;
	public GameObject npcDisplayPrefab;
	public Transform uiRoot;

	//signs
	public string npcGameName = string.Empty;

	/// <summary>
	/// Root of the name plate spawned in OnEnterGameplay; the null check there stops a second
	/// spawn, and OnEnterCraft destroys it.
	/// </summary>
	private GameObject deployedDisplay = null;

	public InteractiveObject interactiveObject;

	//dialogue stage info
	public List<string> displayText = new List<string>();
	/// <summary>
	/// Events fired when a character reaches the last stage; the LevelManager callbacks hooked in
	/// OnEnable initialise, reset and prune this list.
	/// </summary>
	public List<EventReference> onFinishedDialog = new List<EventReference>();

	//dialogue handler
	List<CharController> encounteredControllers = new List<CharController>();


	/// <summary>
	/// One display per character. Exits hide a display rather than remove it, so a returning
	/// character gets the same display and its stage.
	/// </summary>
	Dictionary<CharController, UIDialogueDisplay> activeDialogues = new Dictionary<CharController, UIDialogueDisplay>();

	/// <summary>
	/// Scratch list reused by Update to collect dead characters before exiting them.
	/// </summary>
	List<CharController> deadToBeRemoved = new List<CharController>();

	//animation vars
	int anim_Talking = Animator.StringToHash("Talking");

	//curated list polling
	public NPCStub[] dynamicPrefabList{
		get{
			// The Enemy faction selects the enemy arrays and every other faction the friendly
			// ones; the three properties below follow the same rule.
			if(npcFaction == NPCFaction.Enemy){
				return enemyPrefabs;
			}
			return npcPrefabs;
		}
	}

	public string[] dynamicVisualNameList{
		get{
			if(npcFaction == NPCFaction.Enemy){
				return enemyPrefabVisualNames;
			}
			return prefabVisualNames;
		}
	}

	public RuntimeAnimatorController[] dynamicAnimatorList{
		get{
			if(npcFaction == NPCFaction.Enemy){
				return enemyAnimatorControllers;
			}
			return animatorControllers;
		}
	}

	public string[] dynamicAnimatorNames{
		get{
			if(npcFaction == NPCFaction.Enemy){
				return enemyAnimatorVisualNames;
			}
			return animatorVisualNames;
		}
	}

	public HighlightType iconType;
	public GameObject iconObject;
	public Renderer[] iconRenderer;
	public Material[] iconMaterials;
	public bool showIcon{
		get{
			// Any type but None shows an icon, and the type's integer value indexes iconMaterials
			// in SetupIcon.
			return iconType != HighlightType.None;
		}
	}

	/// <summary>
	/// Rotation captured on entering gameplay and restored in OnEnterCraft, because GetText can
	/// turn the NPC to face a speaker.
	/// </summary>
	Quaternion cachedEditorRotation = Quaternion.identity;

	//recording var
	Vector3 tempVec = Vector3.zero;

	//exposed
	public bool isSign{
		get{
			// Because every negative type counts as a sign, books and lecterns are signs too, and
			// GetMarkerFromData spawns no model for them.
			return npcType < 0;
		}
	}

	public bool isBook{
		get{
			return npcType == -2;
		}
	}

	public bool isLectern{
		get{
			return npcType == -3;
		}
	}

	public virtual bool isInvisible{
		get{
			return false;
		}
	}

	/// <summary>
	/// OnDisable removes the same five handlers, so a disabled marker stops taking part in
	/// LevelManager's event passes.
	/// </summary>
	void OnEnable(){
		LevelManager.onInitialiseEvents += InitialiseEvents;
		LevelManager.onPostInitialiseEvents += PostInitialiseEvents;
		LevelManager.onResetEvents += ResetEvents;
		LevelManager.onCheckEvents += CheckEvents;
		LevelManager.getEventsWithTarget += GetEventsWithTarget;
	}

	void OnDisable(){
		LevelManager.onInitialiseEvents -= InitialiseEvents;
		LevelManager.onPostInitialiseEvents -= PostInitialiseEvents;
		LevelManager.onResetEvents -= ResetEvents;
		LevelManager.onCheckEvents -= CheckEvents;
		LevelManager.getEventsWithTarget -= GetEventsWithTarget;
	}

	void GetEventsWithTarget(EventReceiver er, ref List<EventReference> result, ref List<GameObject> sources){
		EventReceiver.GetReferencesWithTarget(onFinishedDialog, gameObject, er, ref result, ref sources);
	}

	void InitialiseEvents(){
		EventReceiver.InitialiseEvents(onFinishedDialog, gameObject);
	}

	void PostInitialiseEvents(){
		EventReceiver.PostInitialiseEvents(onFinishedDialog, gameObject);
	}

	void ResetEvents(){
		EventReceiver.ResetEvents(onFinishedDialog);
	}

	/// <summary>
	/// onFinishedDialog is passed by ref so the helper can change or replace the list for the given
	/// id.
	/// </summary>
	void CheckEvents(int id){
		EventReceiver.ClearEventsWithID(ref onFinishedDialog, id);
	}

	public override NPCMarker _NPCMarker{
		get{
			return this;
		}
	}

	/// <summary>
	/// Unregisters by runtimeID and destroys the editor label created by ShowNameDisplay.
	/// </summary>
	void OnDestroy(){
		if(staticList.ContainsKey(runtimeID)){
			staticList.Remove(runtimeID);
		}

		if(editorNameDisplay != null){
			Destroy(editorNameDisplay.gameObject);
		}
	}

	/// <summary>
	/// Unseen characters get a null entry, so the result stays null until SetCurrentNPC has run for
	/// them.
	/// </summary>
	public static NPCMarker GetCurrentNPC(CharController c){
		if(!perCharacterCurrentNPC.ContainsKey(c)){
			perCharacterCurrentNPC.Add(c, null);
		}
		return perCharacterCurrentNPC[c];
	}

	public static void SetCurrentNPC(CharController c, NPCMarker npc){
		if(!perCharacterCurrentNPC.ContainsKey(c)){
			perCharacterCurrentNPC.Add(c, npc);
		}else{
			perCharacterCurrentNPC[c] = npc;
		}
	}

	/// <summary>
	/// Adds the dialogue stage. For old scenes, in new ones the NPC will have all its text at once.
	/// </summary>
	/// <param name="text">Text.</param>
	/// <param name="action">Action.</param>
	public void AddDialogueStage(string text, NPCAction action){
		displayText.Add(text);
	}

	/// <summary>
	/// Removes the dialogue stage.
	/// </summary>
	/// <param name="stage">Stage.</param>
	public void RemoveDialogueStage(int stage){
		// stage must be a valid index into displayText.
		displayText.RemoveAt(stage);
	}

	public override void OnEnterGameplay ()
	{
		// A second marker with the same tile ID is not registered.
		runtimeID = tile._ID;

		if(!staticList.ContainsKey(runtimeID)){
			staticList.Add(runtimeID, this);
		}

		cachedEditorRotation = transform.rotation;

		if(selectedVisual != null){
			selectedVisual.enabled = false;
		}

		encounteredControllers = new List<CharController>();

		if(displayText == null){
			displayText = new List<string>();
		}

		int actualCount = displayText.Count;

		// Clears every character's current NPC, not only those of this marker.
		perCharacterCurrentNPC = new Dictionary<CharController, NPCMarker>();

		if(!string.IsNullOrEmpty(npcGameName) && deployedDisplay == null && npcDisplayPrefab != null){
			// The spawned prefab's first child carries the UINPCDisplay; its parent, the spawned
			// root, is kept so it can be toggled and destroyed.
			GameObject spawn = NGUITools.AddChild(UIManager.inst.enemyDisplayAnchor.gameObject, npcDisplayPrefab.gameObject);
			UINPCDisplay nd = spawn.transform.GetChild(0).GetComponent<UINPCDisplay>();

			nd.attachedNPC = uiRoot;
			nd.UpdateGameName(npcGameName);

			deployedDisplay = nd.transform.parent.gameObject;
		}

		//make sure the NPCs do not broadcast if they do not have any functions to run.
		if(_trigger != null){
			// The trigger stays off when there is no text, when it was already disabled, or when
			// the first stage is empty; e.g. texts "" and "HI" disable it.
			if(actualCount > 0 && _trigger.enabled){
				_trigger.enabled = string.IsNullOrEmpty(displayText[0]) == false;
			}else{
				_trigger.enabled = false;
			}
		}

		if(iconObject != null){
			iconObject.SetActive(showIcon);
		}

		HideNameDisplay();
		SetupIcon();
	}

	/// <summary>
	/// Applies the icon once on start and shows the editor label when the scene starts in the
	/// editor.
	/// </summary>
	public void Start(){
		SetupIcon();
		
		if(GM.inst.state == GameState.Editor){
			ShowNameDisplay();
		}
	}

	void Update(){
		if(GM.inst.state == GameState.Game || GM.inst.state == GameState.Test){
			// About every 60 frames, dialogues of dead characters are force-closed through
			// ProcessExit, which hides the display even while the body lies inside the trigger
			// radius.
			if (Time.frameCount % 60 == 0 && activeDialogues.Count > 0) {
				deadToBeRemoved.Clear ();
				foreach(KeyValuePair<CharController, UIDialogueDisplay> k in activeDialogues){
					if(k.Key != null && k.Key.isDead){
						deadToBeRemoved.Add(k.Key);
					}
				}

				if(deadToBeRemoved.Count > 0){
					for(int i = 0; i < deadToBeRemoved.Count; i++){
						if(deadToBeRemoved[i] != null){
							ProcessExit(deadToBeRemoved[i]._collider, true);
						}
					}
				}
			}
		}

		// The rest billboards the icon every third frame around Y only: LookAt aims at the camera,
		// then tempVec, whose x and z stay 0, removes the tilt.
		if (GM.isQuitting || !showIcon)
			return;

		if (Time.frameCount % 3 != 0)
			return;
		
		iconRenderer[0].transform.LookAt(CameraManager.inst.actualCamera[0].position);
		tempVec.y = iconRenderer[0].transform.localEulerAngles.y;
		iconRenderer[0].transform.localEulerAngles = tempVec;
		
		// In splitscreen the second renderer faces the second camera.
		if (CameraManager.inst.isSplitscreen){
			iconRenderer[1].transform.LookAt(CameraManager.inst.actualCamera[1].position);
			tempVec.y = iconRenderer[1].transform.localEulerAngles.y;
			iconRenderer[1].transform.localEulerAngles = tempVec;
		}
	}

	[ContextMenu("Setup Icons")]
	public void SetupIcon()
	{
		// Two renderers are needed, one per camera billboarded in Update; with fewer the method
		// does nothing.
		if(iconRenderer.Length < 2){
			return;
		}

		if (showIcon) {
			iconObject.SetActive(true);
			// (int)iconType indexes iconMaterials, so the material order must follow
			// HighlightType.
			iconRenderer[0].material = iconMaterials[(int)iconType];
			iconRenderer[1].material = iconMaterials[(int)iconType];
		} else {
			iconObject.SetActive (false);
		}
	}

	/// <summary>
	/// Only staticList is reset; perCharacterCurrentNPC is left as it is.
	/// </summary>
	public static void ClearStatics(){
		if(staticList != null){
			staticList.Clear();
		}else{
			staticList = new Dictionary<int, NPCMarker>();
		}
	}

	//npc behaviours
	public void SetCurrentAnimator(int type) {
		//if we have an animator, nuke it, and replace it!
		if(_animator != null){
			Destroy (_animator.gameObject);
		}

		//instantiate a copy of the current npc prefab, and make it a child.
		NPCStub spawn = Instantiate(dynamicPrefabList[type], transform.position, transform.rotation) as NPCStub;
		if (spawn != null) {
			spawn.transform.parent = transform;
			
			//replace the current animator
			_animator = spawn._animator;
			// Applies the stored animationSet to the new animator, then shows that set's prop.
			SetCurrentAnimationSet(animationSet);

			currentNPC = spawn;
			currentNPC.DisplayProps(animationSet);

			// The icon and UI anchor are moved to heights supplied by the spawned model.
			iconObject.transform.localPosition = new Vector3(0, currentNPC.iconOffset, 0);

			if(uiTargetOffsetRoot != null){
				uiTargetOffsetRoot.localPosition = new Vector3(0, currentNPC.uiTargetOffset, 0);
			}
		}
	}

	/// <summary>
	/// Does nothing until SetCurrentAnimator has supplied an animator. The parameter shadows the
	/// animationSet field, which is left unchanged.
	/// </summary>
	public void SetCurrentAnimationSet(int animationSet) {
		if(_animator != null){
			_animator.runtimeAnimatorController = dynamicAnimatorList[animationSet];
			
			if(currentNPC != null){
				currentNPC.DisplayProps(animationSet);
			}
		}
	}

	public override void OnEnterCraft ()
	{
		// Empties the whole gameplay registry, not only this marker's entry.
		if(staticList.Count > 0){
			staticList.Clear();
		}

		runtimeID = tile._ID;
		
		// Open displays are hidden and the dictionary is dropped; the display objects are not
		// destroyed here.
		foreach(KeyValuePair<CharController, UIDialogueDisplay> k in activeDialogues){
			k.Value.gameObject.SetActive(false);
		}
		
		activeDialogues = new Dictionary<CharController, UIDialogueDisplay>();
		
		transform.rotation = cachedEditorRotation;
		
		// Trigger and model are re-enabled for editing even if an event turned them off during
		// play.
		if(_trigger != null){
			_trigger.enabled = true;
		}

		if(_animator != null){
			_animator.gameObject.SetActive(true);
		}

		if(deployedDisplay != null){
			Destroy(deployedDisplay);
		}

		SetupIcon();

		ShowNameDisplay();
	}

	//we dynamically set the talking boolean based on the active displays.
	void SetTalkState(){
		bool talking = false;

		if(activeDialogues.Count == 0){
			talking = false;
		}else{
			// Talking is true if at least one display is visible; hidden displays kept for reuse
			// do not count.
			foreach(KeyValuePair<CharController, UIDialogueDisplay> k in activeDialogues){
				if(k.Value.gameObject.activeSelf){
					talking = true;
					break;
				}
			}
		}

		if(_animator != null && _animator.gameObject.activeInHierarchy){
			_animator.SetBool(anim_Talking, talking);
		}
	}
		
	//inputs
	protected virtual void OnTriggerEnter(Collider other){
		if(other.gameObject.CompareTag("Player")){
			CharController cc = other.GetComponent<CharController>();
			
			// Only locally owned characters are recorded, each once; the talk state is refreshed
			// for any player collider.
			if(cc != null && cc._pview.isMine && !encounteredControllers.Contains(cc)){
				encounteredControllers.Add(cc);
			}
			
			SetTalkState();
		}
	}
	
	/// <summary>
	/// Raises the trigger exit event.
	/// </summary>
	/// <param name="other">Other.</param>
	protected virtual void OnTriggerExit(Collider other){
		ProcessExit(other, false);
	}

	void ProcessExit(Collider other, bool force){
		if(other.gameObject.CompareTag("Player")){
			CharController cc = other.GetComponent<CharController>();
			
			if(cc != null && cc._pview.isMine){
				// _trigger is cast to SphereCollider, so a sphere trigger is required. A plain
				// exit hides the display only beyond the radius; e.g. radius 3 and distance 2.5
				// keeps it open unless force is set.
				if(Vector3.Distance(_transform.position, cc._transform.position) > ((SphereCollider)_trigger).radius || force){
					if(activeDialogues.ContainsKey(cc)){
						activeDialogues[cc].gameObject.SetActive(false);
					}
				}
			}
			
			SetTalkState();
		}
	}

	//stages
	/// <summary>
	/// Displays the text on the HUD.
	/// </summary>
	public virtual void DisplayText(CharController target, out DialogueState newState){
		newState = DialogueState.Initial;

		if(target != null){
			//current npc management, reset anyone who had a different NPC
			NPCMarker curNPC = GetCurrentNPC(target);

			// A character already in dialogue with another marker has that one force-closed, so
			// only one stays open per character.
			if(curNPC != null && curNPC != this){
				curNPC.ProcessExit(target._collider, true);
			}
			
			SetCurrentNPC(target, this);

			// First visit deploys a display from the menu or in-game UI manager, and the state
			// depends only on the count: one text gives LastStage at once, two give HasNext.
			if(!activeDialogues.ContainsKey(target)){
				UIDialogueDisplay spawn = null;
				if(GM.inst.state == GameState.Menu){
					spawn = MenuManager.inst.DeployDialogueDisplay(target, this);
				}else{
					spawn = UIManager.inst.DeployDialogueDisplay(target, this);
				}

				spawn.follow = uiTarget;
				
				activeDialogues.Add(target, spawn);
				
				if(displayText.Count > 1){
					newState = DialogueState.HasNext;
				}else{
					newState = DialogueState.LastStage;
				}
			}else{
				// Later visits reshow and refresh the display and read its stage; e.g. with 3
				// texts, stage 1 gives HasNext and stage 2 LastStage.
				activeDialogues[target].gameObject.SetActive(true);
				activeDialogues[target].UpdateDisplay();

				if(activeDialogues[target].stage == -1){
					newState = DialogueState.Initial;
				}else if(activeDialogues[target].stage < displayText.Count - 1){
					newState = DialogueState.HasNext;
				}else{
					newState = DialogueState.LastStage;
				}
			}
			
			if(newState == DialogueState.LastStage){
				EventReceiver.FireEvents(onFinishedDialog, gameObject, tile._ID, false);
				
				if(iconObject != null){
					// Online, other clients are told by runtimeID to update this NPC only if its
					// icon was still showing; the local icon is hidden either way.
					if(NM.inst.isOnlineGame){
						if(showIcon && iconObject.activeInHierarchy){
							NM.inst._pview.RPC("Network_UpdateNPC", PhotonTargets.Others, new object[]{runtimeID});
						}
					}

					DisableHighlight();
				}
			}

			SetTalkState();
		}
	}
	
	public void DisableHighlight(){
		if(iconObject != null){
			iconObject.SetActive(false);
		}
	}
	
	public string GetText(int stage, bool playAction, CharController target){
		// Out-of-range stages are clamped, e.g. stage 5 with 3 texts reads text 2.
		stage = Mathf.Clamp(stage, 0, displayText.Count - 1);
			
		if(playAction && _animator != null)
		{
			// Turns only around Y to face the speaker, and only when playing an action with a
			// model present.
			if(lookAt){
				transform.LookAt(new Vector3(target._transform.position.x, transform.position.y, target._transform.position.z));
			}	
		}
		
		return displayText[stage].TrimEnd(new char[]{'\r', '\n'}).ToUpper();
	}
	
	/// <summary>
	/// Toggles the NPC via an event.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	public virtual void ToggleNPCViaEvent(bool state){
		// Books and lecterns keep their model active; other NPCs show or hide it.
		if(!isLectern && !isBook){
			_animator.gameObject.SetActive(state);
		}

		// Turning on re-applies the empty-first-stage rule from OnEnterGameplay instead of
		// restoring the earlier trigger state.
		if(state) {
			if(_trigger != null){
				if(displayText.Count > 0){
					_trigger.enabled = string.IsNullOrEmpty(displayText[0]) == false;
				}else{
					_trigger.enabled = false;
				}
			}
		}else{
			_trigger.enabled = false;
		}
		
		// Turning off closes every dialogue, then sends OnTriggerExit for each level character's
		// collider so the talk state is refreshed.
		if(!state){
			//fire an exit command on everything
			foreach(KeyValuePair<CharController, UIDialogueDisplay> k in activeDialogues){
				k.Value.gameObject.SetActive(false);
			}
			
			activeDialogues = new Dictionary<CharController, UIDialogueDisplay>();
			
			for(int i = 0; i < LevelManager.inst._characters.Count; i++){
				SendMessage("OnTriggerExit", LevelManager.inst._characters[i]._collider, SendMessageOptions.DontRequireReceiver);
			}
		}

		if(deployedDisplay != null){
			deployedDisplay.gameObject.SetActive(state);
		}
	}

	/// <summary>
	/// Editor label, created on first ShowNameDisplay and destroyed in OnDestroy.
	/// </summary>
	UIEditorNameDisplay editorNameDisplay;

	public void ShowNameDisplay(){
		if(editorNameDisplay == null){
			editorNameDisplay = UIManager.inst.DeployEditorNameDisplay(_transform);
			editorNameDisplay.nameLabel.text = npcGameName;
		}

		if(editorNameDisplay != null){
			// The label is shown only while npcGameName is set.
			if(string.IsNullOrEmpty(npcGameName)){
				editorNameDisplay.Toggle(false);
			}else{
				editorNameDisplay.nameLabel.text = npcGameName;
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
	/// Height hooks do nothing here; NPCMarker_Invisible overrides them, and the 0 from GetHeight
	/// is what a save stores for other markers.
	/// </summary>
	public virtual void Raise(){ }

	public virtual void Lower(){ }

	public virtual void SetHeight(float h){ }

	public virtual float GetHeight(){ return 0; }
}

/// <summary>
/// Fields map to the marker as set in the copying constructor: n name, gn npcGameName, r rotation,
/// an animationSet, npcT npcType, h iconType, f npcFaction, tID tile ID, hgt height, text the
/// dialogue, finished the events.
/// </summary>
public class NPCMarkerData
{
	public string n = string.Empty;
	public string gn = string.Empty;
	public int id;
	public int t;
	public int npcT;
	public int tID;
	public Vector3 p = Vector3.zero;
	public Vector3 r = Vector3.zero;
	public int an;
	public List<string> text = new List<string>();
	public List<NPCAction> actions = new List<NPCAction>();
	public int h;
	public int f;
	/// <summary>
	/// Stays 0.5 when built by the parameterless constructor, which does not assign it.
	/// </summary>
	public float hgt = 0.5f;
	public List<EventReference> finished = new List<EventReference>();

	public NPCMarkerData(){
		id = 0;
		t = 0;
		n = string.Empty;
		gn = string.Empty;
		tID = -1;
		npcT = 0;
		p = Vector3.zero;
		r = Vector3.zero;
		text = new List<string>();
		actions = new List<NPCAction>();
		h = 0;
		f = 0;
	}
	
	public NPCMarkerData(NPCMarker from){
		n = from.gameObject.name;
		r = from.transform.localEulerAngles;
		// text is the marker's own list, while finished below is a new list.
		text = from.displayText;
		an = from.animationSet;
		gn = from.npcGameName;
		npcT = from.npcType;
		h = (int)from.iconType;
		
		if(from.tile != null) {
			tID = from.tile._ID;
		}else{
			tID = -1;
		}

		// Each event is prepared for saving before the list is copied.
		for(int o = 0; o < from.onFinishedDialog.Count; o++){
			from.onFinishedDialog[o].PrepareForSave();
		}
		
		finished = new List<EventReference>(from.onFinishedDialog);

		f = (int)from.npcFaction;
		hgt = from.GetHeight();
	}

	/// <summary>
	/// Loads a marker state from data.
	/// </summary>
	/// <param name="to">To.</param>
	public void GetMarkerFromData(ref NPCMarker to)
	{
		to.name = n;
		to.transform.localEulerAngles = r;
		to.displayText = text;
		to.npcGameName = gn;
		to.npcType = npcT;
		to.animationSet = an;
		to.iconType = (HighlightType)h;
		// Faction is set before SetCurrentAnimator so that the matching prefab list is used.
		to.npcFaction = (NPCFaction)f;
		
		if(tID > -1){
			// Find yields null when no tile has that ID; -1 skips the lookup.
			to.tile = MeshBuilder.inst._tiles.Find(x => x._ID == tID);
		}
		
		// Non-signs spawn a model by npcType, which doubles as the prefab index.
		if(!to.isSign){
			to.SetCurrentAnimator(npcT);
		}

		char[] toRemove = new char[]{'\n'};

		//chop chop!
		for(int u = 0; u < to.displayText.Count; u++){
			// Only trailing LF is trimmed here; GetText also strips CR when showing. As
			// displayText is the record's text list, the record changes too.
			to.displayText[u] = to.displayText[u].TrimEnd(toRemove);
		}

		// Events are copied into a new list, and each one is told it has been loaded.
		to.onFinishedDialog = new List<EventReference>(finished);
		for(int o = 0; o < to.onFinishedDialog.Count; o++){
			to.onFinishedDialog[o].OnLoaded();
		}

		to.SetHeight(hgt);
	}
}
