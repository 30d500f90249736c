/*
 * Drives the level editor's side panel for one enemy, always the one held in EnemyMarker.current,
 * and writes each choice straight into that enemy's EnemyBehaviourData. Awake stores the single
 * instance and hides the panel. RefreshEnemy is the hub: almost every cycle or button handler
 * changes a field on the data and then calls it to redraw all labels, blockers and key states from
 * scratch. Show, the container focus callbacks and the event editing pair set which panel roots,
 * toolbar and editor modes are visible. The event picker round trip relies on a flag that makes
 * lost-focus handling return early until FinishedEditingEvents clears it.
 */
using UnityEngine;
using System;

public class UIEnemyControlManager : MonoBehaviour
{
	/// <summary>
	/// Cap shared by both the prioritised and the suppressed mutate counts, used for the count
	/// label and the overflow skipping in the mutate type cycle.
	/// </summary>
	public const int MAX_ENEMIES_MARKED_FOR_MUTATE = 5;
	/// <summary>
	/// Single instance set in Awake; other code reaches the panel through it.
	/// </summary>
	public static UIEnemyControlManager inst;

	[InspectorNote("Cached Controls","")]
	public bool noteControls;
	public GameObject root;
	public UIControlPosition positionControl;
	public UIContainer container;
	public GameObject mkbRoot;
	public UIWidget topBack;

	[InspectorNote("UI Hook-ups","")]
	public bool noteUI;
	public UILabel enemyName;
	public UILabel attackMele;
	public UILabel attackRanged;
	public UILabel behaviourLabel;
	public UILabel diffLevelLabel;
	public GameObject pathingBlocker;
	public UIControllerKeys[] pathingKeys;
	public UILabel pathTypeLabel;
	public UILabel pathPointsLabel;
	public UILabel mutateCountLabel;
	public UILabel mutateLabel;
	public UILabel mutateTypeLabel;
	public UIControllerKeys mutateKeys;
	public UILabel wakeUpRadiusLabel;
	public UILabel radiusDescription;
	public UILabel dropTypeDescription;
	public UIControllerKeys enemyKeyControllerKey;
	public UILabel onKilledLabel;
	public UILabel onHalfHPLabel;
	public UIInputData enemyNameInput;
	public UIControllerKeys enemyNameKeys;
	public UIControllerKeys enemyBehaviourKeys;
	public UIControllerKeys reverseButton;
	public GameObject[] disableViewItems;
	public GameObject movementBlocker;

	public GameObject generalRoot;
	public GameObject behaviourRoot;
	public GameObject deathRoot;
	public GameObject visualRoot;

	[InspectorNote("Behaviour Descriptions","")]
	public bool noteBehaviour;
	public UILabel behaviourDesc;
	public Transform behaviourDescT;

	[InspectorNote("Key Drop Control", "")]
	public bool noteKeyDrop;
	public GameObject keySetter;
	public UILabel keyLabel;

	[InspectorNote("Enemy Visuals", "")]
	public bool noteEnemyVisuals;
	public UIColorSwatchController visColor;
	public GameObject visColorBlocker;
	public UILabel visColorType;
	public UILabel visScale;
	public GameObject visScaleBlocker;

	public enum EnemyControlState
	{
		General,
		Behaviour,
		Death,
		Visual
	}

	/// <summary>
	/// Only written false in OnLostContainerFocus; while true, RefreshEnemy also updates the
	/// mouse-and-keyboard root.
	/// </summary>
	private bool open;
	/// <summary>
	/// Reference to the current enemy's data, taken in Show(true) and again in each RefreshEnemy;
	/// handlers that use it edit the enemy directly.
	/// </summary>
	private EnemyBehaviourData data;
	/// <summary>
	/// Set while the event action picker is open so OnLostContainerFocus returns early instead of
	/// leaving enemy editing.
	/// </summary>
	private bool blockLostContainerFocus;

	/// <summary>
	/// Indexed by the integer value of DropType, so it needs one entry per value in the 0 to 3
	/// range that the drop type cycle wraps within.
	/// </summary>
	private string[] dropTypeDescriptions = new string[]{
		"LOOT & POTIONS","JUST LOOT","JUST POTIONS", "NOTHING"
	};

	void Awake()
	{
		inst = this;
		// Hides the panel at start-up by running the close path of Show.
		Show(false);
	}

	public void Show(bool state = true)
	{
		// On open the panel follows the enemy's look-at point; on close the target is cleared.
		positionControl.SetTarget( (state) ? EnemyMarker.current.lookAtPos : null );

		if(state)
		{
			data = EnemyMarker.current.enemyData;

			//Cleanup on open
			EventReceiver.CleanupOldConnections(ref data.onKilled);
			EventReceiver.CleanupOldConnections(ref data.onHalfHP);

			//Set defaults
			if(EnemyMarker.current != null)
			{
				enemyNameKeys.SetDisabled(false);
				enemyNameInput.uiInput.value = EnemyMarker.current.enemyGameName;
				// Puts the name field's keys in focus first when the panel opens.
				container.SetCurrentControl(enemyNameKeys);
			}
		}
		else
		{
			if(EnemyMarker.current != null)
			{
				// Restores the name shown over the marker in the scene once the panel closes.
				EnemyMarker.current.ShowNameDisplay();
			}
		}

		// Root visibility is switched last, after the target and data have been set.
		root.SetActive(state);
	}

	public void OnPanelSelected()
	{
		mkbRoot.SetActive( !(GM.theCharacter.inputMode == InputMode.Controller) );
		SetDisabledViewItems(false);
		// The movement blocker covers the behaviour controls for enemies that cannot move.
		NGUITools.SetActive(movementBlocker, !EnemyMarker.current.canMove);
	}

	//Refresh controls panel
	public void RefreshEnemy()
	{
		if(open)
		{
			mkbRoot.SetActive( !(GM.theCharacter.inputMode == InputMode.Controller) );
		}

		if(EnemyMarker.current != null && EnemyMarker.current.lookAtPos != null)
		{
			//Setup defaults for defense radius
			if(EnemyMarker.current.enemyData.wakeRadius == -1f)
			{
				EnemyMarker.current.enemyData.wakeRadius = EnemyMarker.current.MaxWakeupRange;
			}

			//Show panel
			if(!root.activeSelf)
			{
				// Opening through Show(true) before filling labels also runs event cleanup and
				// sets the name input.
				Show(true);
			}
			//Update path blocker
			pathingBlocker.SetActive(EnemyMarker.current.enemyData.behaviourType != BehaviourType.Patrol);
			for(int i = 0; i < pathingKeys.Length; i++)
			{
				pathingKeys[i].SetDisabled(EnemyMarker.current.enemyData.behaviourType != BehaviourType.Patrol);
			}

			//Refresh enemy panel
			positionControl.SetTarget(EnemyMarker.current.lookAtPos);

			// Bracketed hex codes are NGUI colour tags inside the label text.
			enemyName.text = string.Format("{0} [999999]{1}", EnemyMarker.current.enemyName.ToUpper(), EnemyMarker.current.enemyType.ToString().ToUpper());
			attackMele.text = EnemyMarker.current.enemyMeleeDescription;
			attackRanged.text = EnemyMarker.current.enemyRangedDescription;
			wakeUpRadiusLabel.text = string.Format("{0:0} UNITS", EnemyMarker.current.enemyData.wakeRadius);
			radiusDescription.text = (EnemyMarker.current.enemyData.behaviourType == BehaviourType.Defend) ? "DEFENSE RADIUS" : "AWAKE RADIUS";
			data = EnemyMarker.current.enemyData;
			// The stored key index is cast to LockKeys so the label shows the enum name.
			keyLabel.text = string.Format("{0} KEY", (LockKeys)EnemyMarker.current.enemyData.dropsKey);

			if(EnemyMarker.current.canMove)
			{
				behaviourLabel.text = data.behaviourType.ToString().ToUpper();
				enemyBehaviourKeys.SetDisabled(false);
			}
			else
			{
				behaviourLabel.text = "NON MOVING ENEMY";
				enemyBehaviourKeys.SetDisabled(true);
			}

			//Set diff level
			switch(EnemyMarker.current.enemyData.difficulty)
			{
				// Difficulty is held as -1, 0 or 1 by the cycle handlers; any value other than -1
				// or 1 reads as NORMAL.
				case -1:
					diffLevelLabel.text = "EASIER";
					break;
				case 1:
					diffLevelLabel.text = "HARDER";
					break;
				default:
					diffLevelLabel.text = "NORMAL";
					break;
			}

			//Bottom panel
			mutateTypeLabel.text = data.mutateType.ToString().ToUpper();
			// Throws if dropType is cast from a value outside 0 to 3, since the array has four
			// entries.
			dropTypeDescription.text = dropTypeDescriptions[(int)data.dropType];

			//Update mutate count
			int markedCount = EnemyManager.inst.GetNumberOfEnemiesMarkedForMutate();
			int suppressedCount = EnemyManager.inst.GetNumberOfEnemiesMarkedForSuppress();
			// Both counts are shown against the same cap, for example 2/5 PRIORITISED | 0/5
			// SUPPRESSED.
			mutateCountLabel.text = string.Format("[ffffff]{0}[999999]/[ffffff]{1} [999999]PRIORITISED | [ffffff]{2}[999999]/[ffffff]{3} [999999]SUPPRESSED", markedCount, MAX_ENEMIES_MARKED_FOR_MUTATE, suppressedCount, MAX_ENEMIES_MARKED_FOR_MUTATE);

			//Update pathing
			pathTypeLabel.text = data.patrolType.ToString().ToUpper();
			pathPointsLabel.text = string.Format("[999999]PATROL POINTS [FFFFFF]{0}", data.pathLength);
			// Reversing is only offered for a Loop patrol with at least three points; a PingPong
			// path or a path of two points leaves the button disabled.
			reverseButton.SetDisabled( (EnemyMarker.current.enemyData.patrolType != PatrolType.Loop || data.pathLength < 3 ) );

			//Update behaviour
			behaviourDesc.text = GetBehaviourDescription(data.behaviourType);

			//Update on killed
			onKilledLabel.text = string.Format("[996699]ON KILLED [ffffff]{0} [999999]ACTIONS", data.onKilled.Count);

			//Update on HP
			onHalfHPLabel.text = string.Format("[996699]ON BELOW 50% HP [ffffff]{0} [999999]ACTIONS", data.onHalfHP.Count);

			//Fill possible color swatch data
			if(EnemyMarker.current.possibleColours.Count > 0)
			{
				visColorBlocker.SetActive(false);
				// Swatches are rebuilt on every refresh from the enemy's colour list, then the
				// stored swatch index is marked selected; that index must be inside the list.
				visColor.PopulateSwatchColours( EnemyMarker.current.possibleColours.ToArray() );

				//Set type
				visColorType.text = string.Format("{0}", (data.colorOverride == 0)? "RANDOM" : "CREATOR SELECTED");

				//Set current swatch
				visColor.swatches[data.colorSwatch].SetSelected(true);
			}
			else
			{
				visColorBlocker.SetActive(true);
				visColor.ClearSwatchColours();
			}

			if(EnemyMarker.current.possibleSizes.Count > 0)
			{
				visScaleBlocker.SetActive(false);

				// sizeOverride -1 means no override, so the default size is shown; a size of 1.25
				// is formatted as 125%.
				if(data.sizeOverride > -1)
				{
					visScale.text = string.Format("{0:0}%", EnemyMarker.current.possibleSizes[data.sizeOverride] * 100f);
				}
				else
				{
					visScale.text = string.Format("{0:0}%", EnemyMarker.current.defaultSize * 100f);
				}
			}
			else
			{
				visScaleBlocker.SetActive(true);
			}
		}
		else
		{
			// With no current enemy or no look-at point the panel is simply closed.
			Show(false);
		}
	}

	
	//Callback for selecting a swatch
	public void GrabSwatchID(int id)
	{
		// Picking a swatch also switches colour type to creator selected.
		data.colorSwatch = id;
		data.colorOverride = 1;
		RefreshEnemy();
	}

	public void OnCycleSizeLeft()
	{
		// Leaving the default state starts cycling from the default size's position in the list.
		// For three sizes with the default at index 1, one step left gives index 0 and a second
		// step wraps to 2.
		if(EnemyMarker.current.enemyData.sizeOverride == -1)
		{
			EnemyMarker.current.enemyData.sizeOverride = EnemyMarker.current.possibleSizes.IndexOf( EnemyMarker.current.defaultSize );
		}

		EnemyMarker.current.enemyData.sizeOverride--;
		if(EnemyMarker.current.enemyData.sizeOverride < 0)
		{
			EnemyMarker.current.enemyData.sizeOverride = EnemyMarker.current.possibleSizes.Count - 1;
		}

		RefreshEnemy();
	}

	/// <summary>
	/// Same start as the left cycle, but stepping up; from the last index, for example 2 of 3, it
	/// wraps to 0.
	/// </summary>
	public void OnCycleSizeRight()
	{
		if(EnemyMarker.current.enemyData.sizeOverride == -1)
		{
			EnemyMarker.current.enemyData.sizeOverride = EnemyMarker.current.possibleSizes.IndexOf( EnemyMarker.current.defaultSize );
		}

		EnemyMarker.current.enemyData.sizeOverride++;
		if(EnemyMarker.current.enemyData.sizeOverride > EnemyMarker.current.possibleSizes.Count - 1)
		{
			EnemyMarker.current.enemyData.sizeOverride = 0;
		}

		RefreshEnemy();
	}

	/// <summary>
	/// colorOverride only takes 0 or 1, so both directions just toggle between random and creator
	/// selected.
	/// </summary>
	public void OnCycleColorTypeLeft()
	{
		EnemyMarker.current.enemyData.colorOverride--;
		if(EnemyMarker.current.enemyData.colorOverride < 0)
		{
			EnemyMarker.current.enemyData.colorOverride = 1;
		}

		RefreshEnemy();
	}

	public void OnCycleColorTypeRight()
	{
		EnemyMarker.current.enemyData.colorOverride++;
		if(EnemyMarker.current.enemyData.colorOverride > 1)
		{
			EnemyMarker.current.enemyData.colorOverride = 0;
		}

		RefreshEnemy();
	}

	//Catch editing events call
	public void EditOnKilled()
	{
		blockLostContainerFocus = true;
		UIEventActionPicker.inst.Toggle(true, EnemyMarker.current.enemyData.onKilled, new Action(FinishedEditingEvents), EnemyMarker.current._transform, "ON KILLED", false);
		root.SetActive(false);
		// uiOpen stays true while the picker is showing, because the panel root is hidden.
		LevelManager.inst.uiOpen = true;
	}

	public void EditOnHalfHP()
	{
		blockLostContainerFocus = true;
		UIEventActionPicker.inst.Toggle(true, EnemyMarker.current.enemyData.onHalfHP, new Action(FinishedEditingEvents), EnemyMarker.current._transform, "ON BELOW 50% HP", false);
		root.SetActive(false);
		LevelManager.inst.uiOpen = true;
	}

	public void FinishedEditingEvents()
	{
		// Reopens the panel, returns gamepad focus to this container for the player's controller,
		// then lifts the lost-focus block before the redraw.
		root.SetActive(true);
		GamepadManager.inst.SetUIContainer( GM.theCharacter.controllerID, container);
		blockLostContainerFocus = false;
		RefreshEnemy();
	}


	//Callbacks for behaviour cycling
	public void OnCycleBehaviourLeft()
	{
		// Left order is Attack, Wander, Patrol, Defend, then back to Attack; any other value also
		// becomes Attack.
		if(data.behaviourType == BehaviourType.Attack)
		{
			data.behaviourType = BehaviourType.Wander;
		}
		else if(data.behaviourType == BehaviourType.Wander)
		{
			data.behaviourType = BehaviourType.Patrol;
		}
		else if(data.behaviourType == BehaviourType.Patrol)
		{
			data.behaviourType = BehaviourType.Defend;
		}
		else
		{
			data.behaviourType = BehaviourType.Attack;
		}

		// Leaving Patrol clears the drawn path; entering it builds the patrol paths for this
		// enemy.
		if(data.behaviourType != BehaviourType.Patrol)
		{
			EnemyManager.inst.ClearVectrocityPath();
		}
		else
		{
			EnemyMarker.current.BuildPatrolPaths();
		}

		EnemyMarker.current.UpdateIcons();
		RefreshEnemy();
	}

	public void OnCycleBehaviourRight()
	{
		// Right order is the reverse of the left cycle: Attack, Defend, Patrol, Wander, then
		// Attack.
		if(data.behaviourType == BehaviourType.Attack)
		{
			data.behaviourType = BehaviourType.Defend;
		}
		else if(data.behaviourType == BehaviourType.Defend)
		{
			data.behaviourType = BehaviourType.Patrol;
		}
		else if(data.behaviourType == BehaviourType.Patrol)
		{
			data.behaviourType = BehaviourType.Wander;
		}
		else
		{
			data.behaviourType = BehaviourType.Attack;
		}

		if(data.behaviourType != BehaviourType.Patrol)
		{
			EnemyManager.inst.ClearVectrocityPath();
		}
		else
		{
			EnemyMarker.current.BuildPatrolPaths();
		}

		EnemyMarker.current.UpdateIcons();
		RefreshEnemy();
	}

	public void OnCycleKeyLeft()
	{
		// Key index wraps over 0 to 5, so from 0 one step left gives 5.
		data.dropsKey--;
		if(data.dropsKey < 0)
		{
			data.dropsKey = 5;
		}
		EnemyMarker.current.UpdateIcons();

		RefreshEnemy();
	}

	public void OnCycleKeyRight()
	{
		data.dropsKey++;
		if(data.dropsKey > 5)
		{
			data.dropsKey = 0;
		}
		EnemyMarker.current.UpdateIcons();

		RefreshEnemy();
	}

	public void OnCycleDiffLeft()
	{
		// The old difficulty is kept so the marker can swap its difficulty icon from that value.
		int oldDiff = data.difficulty;
		data.difficulty--;
		// Difficulty wraps over -1, 0 and 1; from -1 one step left gives 1.
		if(data.difficulty < -1)
		{
			data.difficulty = 1;
		}
		EnemyMarker.current.SetDifficultyIcon(oldDiff, true);

		RefreshEnemy();
	}

	public void OnCycleDiffRight()
	{
		int oldDiff = data.difficulty;
		data.difficulty++;
		if(data.difficulty > 1)
		{
			data.difficulty = -1;
		}
		EnemyMarker.current.SetDifficultyIcon(oldDiff, true);

		RefreshEnemy();
	}

	public void OnCyclePathingTypeLeft()
	{
		// Only two patrol types are used, so both directions toggle between Loop and PingPong and
		// rebuild the paths.
		if(EnemyMarker.current.enemyData.patrolType == PatrolType.Loop)
		{
			EnemyMarker.current.enemyData.patrolType = PatrolType.PingPong;
		}
		else
		{
			EnemyMarker.current.enemyData.patrolType = PatrolType.Loop;
		}

		EnemyMarker.current.BuildPatrolPaths();
		RefreshEnemy();
	}

	public void OnCyclePathingTypeRight()
	{
		if(EnemyMarker.current.enemyData.patrolType == PatrolType.Loop)
		{
			EnemyMarker.current.enemyData.patrolType = PatrolType.PingPong;
		}
		else
		{
			EnemyMarker.current.enemyData.patrolType = PatrolType.Loop;
		}

		EnemyMarker.current.BuildPatrolPaths();
		RefreshEnemy();
	}

	//Container callbacks
	public void OnLostContainerFocus()
	{
		// Ignored while the event picker is open, so hiding the panel for it does not leave enemy
		// editing.
		if(blockLostContainerFocus)
		{
			return;
		}
		if(EnemyMarker.current != null)
		{
			EnemyMarker.current.ShowNameDisplay();
		}
		// Returns the editor to the enemy sub-mode, shows the toolbar and view items again, hides
		// the description and movement blocker, and redraws the controller hints.
		LevelManager.inst.uiOpen = false;
		LevelManager.inst.currentEditSubMode = EditSubModes.Enemies;
		open = false;
		SetDisabledViewItems(true);
		if(behaviourDescT != null)
		{
			behaviourDescT.gameObject.SetActive(false);
		}

		UIToolbar.current.ToggleRootDisplay(true);
		NGUITools.SetActive(movementBlocker, false);
		LevelManager.inst.UpdateEditorControllerDisplay(true);
	}

	public void OnSetContainerFocus()
	{
		UIToolbar.current.ToggleRootDisplay(false);
	}

	public void OnClickedCloseButton()
	{
		// Clears gamepad focus from every container and hides the mouse-and-keyboard root.
		GamepadManager.inst.SetUIContainer(null);
		mkbRoot.SetActive(false);
	}

	//Toggle enemy mutate state
	public void OnClickedMutateButton()
	{
		data.mutate = !data.mutate;
		RefreshEnemy();
		EnemyMarker.current.UpdateIcons();
	}

	//Mutate type button
	public void OnCycledMutateLeft()
	{
		// Mutate types are stored as 0, 1 and 2 and wrap in both directions.
		int val = (int)data.mutateType;
		
		val --;
		
		if(val < 0)
		{
			val = 2;
		}
		
		data.mutateType = (MutateType)val;

		//Overflow detection
		if(data.mutateType == MutateType.Priority && EnemyManager.inst.GetNumberOfEnemiesMarkedForMutate() > MAX_ENEMIES_MARKED_FOR_MUTATE)
		{
			OnCycledMutateLeft();
			return;
		}
		else if(data.mutateType == MutateType.Suppress && EnemyManager.inst.GetNumberOfEnemiesMarkedForSuppress() > MAX_ENEMIES_MARKED_FOR_MUTATE)
		{
			OnCycledMutateLeft();
			return;
		}

		RefreshEnemy();
		EnemyMarker.current.UpdateIcons();
	}

	public void OnCycledMutateRight()
	{
		int val = (int)data.mutateType;
		
		val ++;
		
		if(val > 2)
		{
			val = 0;
		}
		
		// Mirrors the left cycle, stepping up and wrapping from 2 to 0.
		data.mutateType = (MutateType)val;

		//Overflow detection
		if(data.mutateType == MutateType.Priority && EnemyManager.inst.GetNumberOfEnemiesMarkedForMutate() > MAX_ENEMIES_MARKED_FOR_MUTATE)
		{
			// Re-entering is safe only while some value stays under the cap: with Priority and
			// Suppress both over it, the recursion runs until the value comes back to the other
			// type and stops there.
			OnCycledMutateRight();
			return;
		}
		else if(data.mutateType == MutateType.Suppress && EnemyManager.inst.GetNumberOfEnemiesMarkedForSuppress() > MAX_ENEMIES_MARKED_FOR_MUTATE)
		{
			OnCycledMutateRight();
			return;
		}

		RefreshEnemy();
		EnemyMarker.current.UpdateIcons();
	}

	public void EnterPathingMode()
	{
		// Closes the panel and consumes the click so it does not also act in the scene before the
		// pathing sub-mode takes over.
		Show(false);
		LevelManager.inst.uiOpen = false;
		IC.inst.ConsumeClick();
		LevelManager.inst.currentEditSubMode = EditSubModes.EnemyPathing;
		LevelManager.inst.UpdateEditorControllerDisplay(true);
	}

	public void ReversePath()
	{
		if(EnemyMarker.current != null)
		{
			// After reversing the points the patrol paths are rebuilt so the drawn path follows
			// the new order.
			EnemyMarker.current.ReversePath();
			EnemyMarker.current.BuildPatrolPaths();
		}
	}

	public void SetDisabledViewItems(bool state)
	{
		// true shows each listed object and false hides them; OnPanelSelected hides them and lost
		// focus shows them again.
		foreach(GameObject item in disableViewItems)
		{
			NGUITools.SetActive(item, state);
		}
	}

	/// <summary>
	/// Returns the description shown for the chosen behaviour; an unknown type gives an empty
	/// string.
	/// </summary>
	private string GetBehaviourDescription(BehaviourType type)
	{
		switch(type)
		{
			case BehaviourType.Attack:
				return "ENEMY WILL STAY IN POSITION UNTIL WOKEN UP BY PLAYER, THEN WILL CHASE PLAYER UNTIL EITHER IS KILLED";
			case BehaviourType.Defend:
				return "ENEMY WILL STAY IN DEFENSE RADIUS NO MATTER WHAT PLAYER DOES.\nIF THE PLAYER EXITS ENEMY DEFENSE RADIUS, ENEMY WILL RESET BACK TO SPAWN POSITION";
			case BehaviourType.Patrol:
				return "ENEMY WILL FOLLOW PATROL PATH UNTIL WOKEN UP BY PLAYER.\nIF PLAYER GETS AWAY FROM ENEMY, ENEMY WILL GO BACK TO FOLLWING PATROL PATH";
			case BehaviourType.Wander:
				return "ENEMY WILL WANDER THROUGH THE LAVEL UNTIL WOKEN UP BY PLAYER.\nIF PLAYER GETS AWAY FROM ENEMY, ENEMY WILL GO BACK TO WANDERING";
			default:
				return string.Empty;
		}
	}

	public void ChangedSide(float dir)
	{
		if(behaviourDescT != null)
		{
			// A positive direction moves the description to one fixed offset and any other value
			// moves it back to x of zero, at the same height in both cases.
			if(dir > 0f)
			{
				behaviourDescT.localPosition = new Vector3(-530f, 53f, 0f);
			}
			else
			{
				behaviourDescT.localPosition = new Vector3(0f, 53f, 0f);	
			}
		}
	}

	public void CycleDefenseRadiusLeft()
	{
		// Wake radius wraps within 3 to the enemy's maximum wake-up range; stepping below 3 jumps
		// to the maximum. This handler calls SetSelected instead of RefreshEnemy.
		EnemyMarker.current.enemyData.wakeRadius--;
		if(EnemyMarker.current.enemyData.wakeRadius < 3f)
		{
			EnemyMarker.current.enemyData.wakeRadius = EnemyMarker.current.MaxWakeupRange;
		}

		EnemyMarker.current.SetSelected(true);
	}

	public void CycleDefenseRadiusRight()
	{
		EnemyMarker.current.enemyData.wakeRadius++;
		// Stepping past the maximum wraps back to 3.
		if(EnemyMarker.current.enemyData.wakeRadius > EnemyMarker.current.MaxWakeupRange)
		{
			EnemyMarker.current.enemyData.wakeRadius = 3f;
		}

		EnemyMarker.current.SetSelected(true);
	}

	public void CycleDropTypeRight()
	{
		// Drop type wraps over 0 to 3, the same range the descriptions array covers.
		int type = (int)EnemyMarker.current.enemyData.dropType;
		type++;
		if(type > 3)
		{
			type = 0;
		}
		EnemyMarker.current.enemyData.dropType = (DropType)type;

		RefreshEnemy();
	}

	public void CycleDropTypeLeft()
	{
		int type = (int)EnemyMarker.current.enemyData.dropType;
		type--;
		if(type < 0)
		{
			type = 3;
		}
		EnemyMarker.current.enemyData.dropType = (DropType)type;

		RefreshEnemy();		
	}

	/// <summary>
	/// Parameterless wrappers so each tab button can call SetState with a fixed value.
	/// </summary>
	public void SetState_General(){ SetState(EnemyControlState.General);}
	public void SetState_Beahviour(){ SetState(EnemyControlState.Behaviour);}
	public void SetState_Death(){ SetState(EnemyControlState.Death);}
	public void SetState_Visual(){ SetState(EnemyControlState.Visual);}

	public void SetState(EnemyControlState s)
	{
		// Exactly one of the four tab roots stays active, the one that matches the chosen state.
		generalRoot.SetActive(s == EnemyControlState.General);
		behaviourRoot.SetActive(s == EnemyControlState.Behaviour);
		deathRoot.SetActive(s == EnemyControlState.Death);
		visualRoot.SetActive(s == EnemyControlState.Visual);
	}
}
