using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

/// <summary>
/// Editor panel that edits one sender's list of event references: attached entries on one list,
/// candidate receivers of the current filter type sorted nearest-first on the other, and an add
/// slot once a receiver is picked.
/// </summary>
public class UIEventActionPicker : MonoBehaviour {
	public GameObject _root;
	public UIContainer container;

	// The toggle state of the picker
	private enum InputSpace {
		Available = 0,
		Selected = 1,
		Attached = 2
	}

	private InputSpace space;
	
	// The name of the event that we're binding
	public UILabel eventNameLabel;
	// The callback invoked when we're done picking
	private System.Action onComplete;

	// The list of event references that we're editing
	public List<EventReference> editingList;

	// The scroll view of the available receivers
	public UIScrollView availableScrollView;
	// The prefab of the buttons used on this list
	public UIEventActionButton availableButtonPrefab;
	// The real-time available buttons
	private List<UIEventActionButton> availableButtons = new List<UIEventActionButton>();
	// The number of buttons that are currently active
	private int currentlyAvailableCount;
	// The root gameobject of this list
	public GameObject availableRoot;

	// The scroll view of attached receivers
	public UIScrollView attachedScrollView;
	// The prefab of the buttons used on this list
	public UIEventActionButton attachedButtonPrefab;
	// The real-time list of attached buttons
	private List<UIEventActionButton> attachedButtons = new List<UIEventActionButton>();
	// The number of buttons currently active in this list
	private int currentAttachedCount;
	// The root of the attached GameObject
	public GameObject attachedRoot;

	// The add root
	public GameObject addRoot;
	// The name of the referenced item
	public UILabel itemNameLabel;
	// The fires once toggle
	public UISprite firesOnceSprite;

	// The root gameobject when there is no 'fires once' option
	public GameObject fireOnceRoot;
	
	// The label of the current filter
	public UILabel filterLabel;
	// The current filter
	private ReceiverType currentFilter = ReceiverType.Enemy;
	/// <summary>
	/// Must equal the number of ReceiverType values, since the filter cycling wraps on this count
	/// and casts the index straight back to the enum.
	/// </summary>
	private int numberOfFilters = 13;

	// The current selected receiver
	public EventReceiver selectedReceiver;
	
	// The toggly options available on the add
	public List<UIEventActionToggle> actionToggles = new List<UIEventActionToggle>();
	// The cached submode of the editor
	public EditSubModes cachedSubMode;
	
	// the available receivers
	private List<EventReceiver> availableReceivers;
	// the attached receivers
	private List<EventReceiver> attachedReceivers = new List<EventReceiver>();
	/// <summary>
	/// Declared here but never read or written in this file.
	/// </summary>
	private List<EventReceiver> referencedReceivers = new List<EventReceiver>();

	// The chose event
	private int selectedEvent = 0;
	// Should we prevent the event from firing more than once?
	private bool firesOnce = false;

	// the transform of the sender
	public Transform sourceTransform;

	/// <summary>
	/// Sets the static instance, so only the last picker to wake is reachable through inst.
	/// </summary>
	void Awake() {
		inst = this;
		availableReceivers = new List<EventReceiver>();
	}

	public static UIEventActionPicker inst = null;
	private bool lTrigger = false;
	private bool rTrigger = false;
	public GameObject eventPickerHudDisplay;

	/// <summary>
	/// Runs only while the panel is open. With a controller, a trigger counts as pressed above zero
	/// and acts on release, so holding it switches lists only once.
	/// </summary>
	void Update() {
		if (!_root.activeInHierarchy) {
			return;
		}

		if(GM.theCharacter.inputMode == InputMode.Controller) {
			bool GetLTrigger = (IC.inst.GetLeftTrigger(GM.theCharacter.controllerID)) > 0 ? true : false;
			bool GetRTrigger = (IC.inst.GetRightTrigger(GM.theCharacter.controllerID)) > 0 ? true : false;

			// Left trigger release moves focus from the attached list to the available list,
			// falling back to the default control when that list is empty.
			if (lTrigger && !GetLTrigger) {
				// Switch from space to bottom space
				if (space == InputSpace.Attached) {
					space = InputSpace.Available;
					if (currentlyAvailableCount > 0) {
						container.SetCurrentControl(availableButtons[0].keys);
					}
					else {
						container.SetCurrentControl(container.defaultControl);
					}
				}
			}
			else if (rTrigger && !GetRTrigger) {
				// Switch from space to bottom space
				if (space == InputSpace.Available) {
					if (currentAttachedCount > 0) {
						container.SetCurrentControl(attachedButtons[0].keys);
						space = InputSpace.Attached;
					}
				}
			}
			// Store this frame's trigger state so the next frame can detect the release edge.
			lTrigger = GetLTrigger;
			rTrigger = GetRTrigger;
		}
		else if(GM.theCharacter.inputMode == InputMode.Mouse) {
			// Escape closes on key up, deferred to the end of the frame by DelayClose.
			if(Input.GetKeyUp(KeyCode.Escape)) {
				StartCoroutine(DelayClose());
			}
		}
	}

	IEnumerator DelayClose() {
		yield return new WaitForEndOfFrame();
		OnLostContainerFocus();
	}

	/// <summary>
	/// Opens or closes the panel. When closing, the list, callback and transform may be null
	/// because only the open branch reads them; blockBack follows the state either way.
	/// </summary>
	public void Toggle(bool state, List<EventReference> editList, System.Action onCompleteCallback, Transform calledBy, string eventName, bool isRepeatable = true) {
		_root.SetActive(state);

		if(state) {
			// If we're opening, we cache the initiator
			sourceTransform = calledBy;
			// Cache the incoming button
			onComplete = onCompleteCallback;
			// set the cached list
			this.editingList = editList;

			// Prune stale entries before the attached receivers are built from this list.
			EventReceiver.CleanupOldConnections(ref editingList);

			eventNameLabel.text = string.Format("EVENT PICKER - {0}", eventName);
			selectedEvent = 0;
			selectedReceiver = null;

			LevelManager.inst.uiOpen = true;
			GamepadManager.inst.SetUIContainer(container, false);

			// Populate reads sourceTransform and editingList, so they must be set before this
			// call.
			Populate();
			if(fireOnceRoot != null) {
				fireOnceRoot.SetActive(isRepeatable);
			}

			if(GM.theCharacter.inputMode == InputMode.Controller) {
				container.SetCurrentControl(container.defaultControl);
			}
		}

		GamepadManager.inst.blockBack = state;
	}

	/// <summary>
	/// Rebuilds both lists and the add slot from editingList, currentFilter, selectedReceiver,
	/// selectedEvent and firesOnce. Buttons are pooled: created only when the pool is short, then
	/// shown or hidden, never destroyed.
	/// </summary>
	void Populate() {
		for(int i = 0; i < mouseObjects.Length; i++) {
			if(mouseObjects[i] != null) {
                mouseObjects[i].SetActive(GM.theCharacter.inputMode == InputMode.Mouse);
			}
		}
		for (int i = 0; i < controllerObjects.Length; i++) {
			if (controllerObjects[i] != null) {
                controllerObjects[i].SetActive(GM.theCharacter.inputMode == InputMode.Controller);
			}
		}

		// Indexes line up with editingList, so an entry whose receiver is not found adds null
		// here.
		attachedReceivers = new List<EventReceiver>();
		int attachedIndex = 0;

		currentAttachedCount = 0;
		for(int i = 0; i < editingList.Count; i++) {
			attachedReceivers.Add(EventReceiver.GetReceiverForReference(editingList[i]));

			// Generate the object as-needed
			if (i >= attachedButtons.Count) {
				GameObject att = NGUITools.AddChild(attachedRoot, attachedButtonPrefab.gameObject);
				UIEventActionButton cb = att.GetComponent<UIEventActionButton>();
				att.SetActive(true);

				// Set the nav
				UIEventActionButton previous = null;
				if(attachedButtons.Count > 0) {
					previous = attachedButtons[attachedButtons.Count - 1];
				}
				if(previous != null) {
					previous.keys.selectOnDown = cb.keys;
					cb.keys.selectOnUp = previous.keys;
				}

				attachedButtons.Add(cb);

				// Set the position
				Vector3 pos = Vector3.zero;
				if(previous != null) {
					pos = previous.transform.localPosition;
				}
				else {
					pos.y = 35f;
				}
				att.transform.localPosition = new Vector3(pos.x, pos.y - 35f, pos.z);
			}

			attachedIndex++;
			currentAttachedCount++;
			attachedButtons[i].gameObject.SetActive(true);
			attachedButtons[i].Populate(editingList[i]);
		}

		// Hide pooled buttons beyond the count used this time. If editingList is empty, all of
		// them are hidden.
		if(attachedIndex < attachedButtons.Count) {
			// Toggle our activeness of each
			for(int i = 0; i < attachedButtons.Count; i++) {
				attachedButtons[i].gameObject.SetActive(attachedIndex > i);
			}
		}

		// Get our receivers and sort them by distance
		availableReceivers.Clear();
		// A receiver is a candidate only if it is not already attached, matches the current filter
		// and is not the sender itself.
		for(int i = 0; i < EventReceiver.receivers.Count; i++) {
			if (!attachedReceivers.Contains(EventReceiver.receivers[i])) {
				if(EventReceiver.receivers[i].receiverType == currentFilter) {
					// we don't own and are not attached to it, so add it as an option, and set the distance
					// If the receiver is this object, don't put in the available list
					if(EventReceiver.receivers[i].transform != sourceTransform) {
						availableReceivers.Add(EventReceiver.receivers[i]);
						// Distance is scaled by 1000 and rounded to an int for sorting. For
						// example, 2.3456 units becomes 2346, so the sort keeps millimetre
						// precision.
						EventReceiver.receivers[i].distanceHack = Mathf.RoundToInt(Vector3.Distance(EventReceiver.receivers[i].transform.position, sourceTransform.position) * 1000);
					}
				}
			}
		}

		// Sort the available receivers
		availableReceivers.Sort(SortRecieverByDistance);

		// Populate the available buttons
		int availableIndex = 0;
		currentlyAvailableCount = 0;
		for(int i = 0; i < availableReceivers.Count; i++) {
			if (availableIndex >= availableButtons.Count) {
				GameObject att = NGUITools.AddChild(availableRoot, availableButtonPrefab.gameObject);
				UIEventActionButton cb = att.GetComponent<UIEventActionButton>();
				att.SetActive(true);

				// Set the nav
				UIEventActionButton previous = null;
				if(availableButtons.Count > 0) {
					previous = availableButtons[availableButtons.Count - 1];
				}
				if(previous != null) {
					previous.keys.selectOnDown = cb.keys;
					cb.keys.selectOnUp = previous.keys;
				}
				else {
					// The first available button links up to the filter control, so navigation can
					// move between the filter and the list.
					cb.keys.selectOnUp = filterKeys;
					filterKeys.selectOnDown = cb.keys;
				}

				availableButtons.Add(cb);

				// Set the position
				Vector3 pos = Vector3.zero;
				if(previous != null) {
					pos = previous.transform.localPosition;
				}
				else {
					pos.y = 35f;
				}
				att.transform.localPosition = new Vector3(pos.x, pos.y - 35f, pos.z);
			}

			availableButtons[availableIndex].gameObject.SetActive(true);
			availableButtons[availableIndex].Populate(availableReceivers[i]);
			currentlyAvailableCount++;

			availableIndex++;
		}

		if(availableIndex < availableButtons.Count) {
			// Toggle our activeness of each
			for(int i = 0; i < availableButtons.Count; i++) {
				availableButtons[i].gameObject.SetActive(availableIndex > i);
			}
		}

		// Check to see if we have a selected reciever so we can populate the add slot
		if (selectedReceiver != null) {
			addRoot.SetActive(true);
			itemNameLabel.text = selectedReceiver.publicName;
			
			// Populate the available options
			Dictionary<string, System.Action>.Enumerator actionEnum = selectedReceiver.availableActions.GetEnumerator();
			List<string> eventiDee = new List<string>();
			while (actionEnum.MoveNext()) {
				eventiDee.Add(actionEnum.Current.Key);
			}

			// Ensure that we can
			if (selectedEvent > eventiDee.Count - 1) {
				selectedEvent = 0;
			}

			// Only as many toggles as there are actions are shown; any actions beyond the toggle
			// count never get a toggle.
			for (int i = 0; i < actionToggles.Count; i++) {
				if (i < eventiDee.Count) {
					actionToggles[i]._gameObject.SetActive(true);
					actionToggles[i].Populate(eventiDee[i], selectedEvent == i);
				}
				else {
					actionToggles[i]._gameObject.SetActive(false);
				}
			}

			// Check fires once
			firesOnceSprite.enabled = firesOnce;
		}
		else {
			addRoot.SetActive(false);
		}
		
		// This one name is written by hand; every other filter shows its enum name in capitals.
		if (currentFilter == ReceiverType.LogicBlock) {
			filterLabel.text = "LOGIC BLOCK";
		}
		else {
			filterLabel.text = currentFilter.ToString().ToUpper();
		}

		availableScrollView.ResetPosition();
		attachedScrollView.ResetPosition();
	}

	/// <summary>
	/// Ascending order, so the nearest receiver comes first; it depends on distanceHack having been
	/// set in Populate.
	/// </summary>
	public int SortRecieverByDistance(EventReceiver x, EventReceiver y) {
		return x.distanceHack.CompareTo(y.distanceHack);
	}

	/// <summary>
	/// Back clears the current selection first; pressing it again with nothing selected closes the
	/// picker.
	/// </summary>
	public void OnB() {
		Debug.Log("on b");
		if(selectedReceiver != null) {
			selectedReceiver = null;
			if(GM.theCharacter.inputMode == InputMode.Controller) {
				container.SetCurrentControl(availableButtons[0].keys);
			}

			Populate();
			space = InputSpace.Available;
		}
		else {
			// Quit out
			OnLostContainerFocus();
		}
	}

	/// <summary>
	/// Picking a receiver switches the filter to its type, so it stays listed after Populate.
	/// Populate must run before focus moves to the action toggles.
	/// </summary>
	public void OnClickedAvailableButton(EventReceiver receiver) {
		if (receiver != null) {
			if(currentFilter != receiver.receiverType) {
				currentFilter = receiver.receiverType;
			}
		}

		selectedReceiver = receiver;
		Populate();

		if(GM.theCharacter.inputMode == InputMode.Controller) {
			container.SetCurrentControl(actionToggles[0].keys);
		}

		eventPickerHudDisplay.SetActive(false);
		space = InputSpace.Selected;
		
		// Swap the lines over to the attached receiver
		// First, disable all connectors
		for (int i = 0; i < EventReceiver.receivers.Count; i++) {
			EventReceiver.receivers[i].ToggleConnectorDisplay(false, false);
		}

		EnableLines(sourceTransform, editingList);
		EventReceiver.DisplayConnections(editingList);

		if(receiver != null) {
			// The indicator is placed one unit above the receiver, and its rigidbody is moved to
			// the receiver position itself.
			LevelManager.inst.indicator.position = receiver.transform.position + Vector3.up;
			LevelManager.inst.indicatorRB.MovePosition(LevelManager.inst.indicator.position - (Vector3.up));

			if(GM.theCharacter.inputMode == InputMode.Mouse) {
				CameraManager.inst._transform[0].positionTo(
					.5f,
					new Vector3(LevelManager.inst.indicator.position.x, CameraManager.inst._transform[0].position.y, LevelManager.inst.indicator.position.z)
				);
			}
		}
	}

	/// <summary>
	/// Removes the clicked reference and redraws lines and the lists; removing a reference that is
	/// not present changes nothing.
	/// </summary>
	public void OnClickedAttachedButton(EventReference reference) {
		// Remove and repopulate
		if (editingList.Contains(reference)) {
			editingList.Remove(reference);
		}

		// Check our receivers to see if we have any connections left
		if(editingList.Count == 0) {
			
			Debug.Log("Try and go back to available");
		}

		EnableLines(sourceTransform, editingList);
		EventReceiver.DisplayConnections(editingList);
		Populate();
        LogicBlock.UpdateLogicBlockConnections();
	}

	/// <summary>
	/// Needs a selected receiver. The action name is taken from the chosen toggle's label text, so
	/// the labels must keep the exact action keys.
	/// </summary>
	public void OnClickedAdd() {
		EventReference eRef = new EventReference();
		eRef.id = selectedReceiver.id;
		eRef.tile = selectedReceiver._tile;
		eRef.action = actionToggles[selectedEvent].eventLabel.text;
		eRef.fireOnce = firesOnce;

		editingList.Add(eRef);
		Debug.Log(string.Format("Added event with id {0} and event name {1}", eRef.id, eRef.action));

		// Reset the add slot state before Populate so the add panel is hidden again.
		selectedReceiver = null;
		selectedEvent = 0;
		firesOnce = false;
		space = InputSpace.Available;

		Populate();

		if (availableButtons.Count > 0) {
			container.SetCurrentControl(availableButtons[0].keys);
		}

		EnableLines(sourceTransform, editingList);
		EventReceiver.DisplayConnections(editingList);
        LogicBlock.UpdateLogicBlockConnections();
    }

	/// <summary>
	/// Hides the panel and switches the editor to receiver selection; OnCancelledPicker restores
	/// the cached submode.
	/// </summary>
	public void OnClickedFind() {
		IC.inst.ConsumeClick();
		
		_root.SetActive(false);
		LevelManager.inst.uiOpen = false;

		cachedSubMode = LevelManager.inst.currentEditSubMode;
		LevelManager.inst.currentEditSubMode = EditSubModes.EventReceiverSelection;
		// show connection menu
		for(int i = 0; i < EventReceiver.receivers.Count; i++) {
			// check to see if we have something attached, if we do, don't change it
			if (!attachedReceivers.Contains(EventReceiver.receivers[i])){
				EventReceiver.receivers[i].ToggleConnectorDisplay(true, true);
			}
		}

		eventPickerHudDisplay.SetActive(true);
	}

	public void OnClickedOption0() {
		selectedEvent = 0;
		Populate();
	}

	public void OnCLickedOption1() {
		selectedEvent = 1;
		Populate();
	}

	public void OnClickedOption2() {
		selectedEvent = 2;
		Populate();
	}

	public void OnClickedOption3() {
		selectedEvent = 3;
		Populate();
	}

	/// <summary>
	/// Returns the indicator and camera to the sender, closes the panel, then runs the completion
	/// callback.
	/// </summary>
	public void OnLostContainerFocus() {

		LevelManager.inst.indicator.position = sourceTransform.position + Vector3.up;
		LevelManager.inst.indicatorRB.MovePosition(LevelManager.inst.indicator.position - (Vector3.up));
		
		if(GM.theCharacter.inputMode == InputMode.Mouse) {
			CameraManager.inst._transform[0].positionTo(
				.5f,
				new Vector3(LevelManager.inst.indicator.position.x, CameraManager.inst._transform[0].position.y, LevelManager.inst.indicator.position.z)
			);
		}

		// Closing through Toggle leaves onComplete untouched, so the callback can still run below.
		Toggle(false, null, null, null, string.Empty);
		
		if(onComplete != null) {
			onComplete();
		}
	}

	public void OnClickedFiresOnce() {
		firesOnce = !firesOnce;
		Populate();
	}

	/// <summary>
	/// Undoes OnClickedFind: restores the submode, reopens the panel and hides every connector.
	/// </summary>
	public void OnCancelledPicker() {
		LevelManager.inst.uiOpen = true;
		LevelManager.inst.currentEditSubMode = cachedSubMode;

		eventPickerHudDisplay.SetActive(false);
		_root.SetActive(true);
		
		for(int i = 0; i < EventReceiver.receivers.Count; i++) {
			EventReceiver.receivers[i].ToggleConnectorDisplay(false, false);
		}

		LevelManager.inst.indicator.position = sourceTransform.position + Vector3.up;
		LevelManager.inst.indicatorRB.MovePosition(LevelManager.inst.indicator.position - (Vector3.up));
		
		if(GM.theCharacter.inputMode == InputMode.Mouse) {
			CameraManager.inst._transform[0].positionTo(
				.5f,
				new Vector3(LevelManager.inst.indicator.position.x, CameraManager.inst._transform[0].position.y, LevelManager.inst.indicator.position.z)
			);
		}
	}

	public void HoveredOver(UIEventActionButton button) {
		// See if we have anything to display on, using the reference
		if (selectedReceiver != null) {
			// don't do anything, we have a selected receiver in add mode
			return;
		}

		if(button.cachedReceiver != null) {
		}
		else if(button.cachedReference != null) {
			EventReceiver r = EventReceiver.GetReceiverForReference(button.cachedReference);
			if(r != null) {
			}
		}
	}

	/// <summary>
	/// Wraps from the first filter to the last; the selection is cleared because the selected
	/// receiver may not match the new filter.
	/// </summary>
	public void OnCycledFilterLeft() {
		// decrement the filter
		int index = (int)currentFilter;
		index -= 1;
		if (index < 0) {
			index = numberOfFilters - 1;
		}

		currentFilter = (ReceiverType)index;

		selectedReceiver = null;
		Populate();
	}

	/// <summary>
	/// Wraps from the last filter back to the first.
	/// </summary>
	public void OnCycledFilterRight() {
		int index = (int)currentFilter;
		index += 1;
		if (index == numberOfFilters) {
			index = 0;
		}

		currentFilter = (ReceiverType)index;

		selectedReceiver = null;
		Populate();
	}

	// Visible effect when both are selected
	private VectorLine spawnedLine;

	public GameObject[] mouseObjects;
	public GameObject[] controllerObjects;

	public UIControllerKeys filterKeys;

	/// <summary>
	/// Draws one segment per reference whose receiver is found, from the sender to the receiver's
	/// connector or its transform. Any previous line stops drawing first.
	/// </summary>
	public void EnableLines(Transform source, params List<EventReference>[] targets) {
		// Track how many we have to have
		int neededSize = 0;
		for (int i = 0; i < targets.Length; i++) {
			neededSize += targets[i].Count;
		}
		
		// We end up with two vertices per
		Vector3[] vertices = new Vector3[neededSize * 2];

		if(spawnedLine != null) {
			spawnedLine.StopDrawing3DAuto();
			VectorLine.Destroy(ref spawnedLine);
		}

		EventReceiver eventReceiver = null;
		int index = 0;

		for (int ind = 0; ind < targets.Length; ind++) {
			for (int i = 0; i < targets[ind].Count; i++) {
				if (targets[ind][i] != null) {
					eventReceiver = EventReceiver.GetReceiverForReference(targets[ind][i]);
					if (eventReceiver != null) {
						vertices[index] = source.position;
						index++;
						vertices[index] = (eventReceiver.connecterVisual != null) ? eventReceiver.connecterVisual.transform.position : eventReceiver.transform.position;
						index++;
					}
				}
			}
		}

		// With no references, the stopped line is left as it is and no new line is made.
		if(neededSize > 0) {
			spawnedLine = new VectorLine("EventLine", vertices, Color.magenta, null, 2f);
			spawnedLine.Draw3DAuto();
		}
	}

	void OnDestroy() {
		DisableLines();
	}

	public void DisableLines() {
		if(spawnedLine != null) {
			spawnedLine.StopDrawing3DAuto();
		}
	}
}
