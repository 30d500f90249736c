/*
 * Edits the enemy spawner on the level editor's selected tile through a panel of cycling and
 * toggle buttons. Each handler changes a field on the cached spawner, wraps it within its range,
 * and redraws the labels through UpdateText. The cycling handlers also refresh editor stats via
 * UIEditorStats.inst.UpdateRatio. Gaining focus hides the blocker objects and the toolbar, while
 * losing focus restores them and returns the editor to spawner mode. That restore is suppressed
 * while the on-killed action picker is open, until FinishedEditingEvents runs.
 */
using UnityEngine;

public class UIEnemySpawnManager : MonoBehaviour {

  [InspectorNote("Cached Controls", "")]
  public bool noteControls;
  public GameObject root;
  public UIControlPosition positionControl;
  public UIContainer container;
  public GameObject mkbRoot;
  public UIWidget topBack;
  public GameObject[] disableViewItems;

  [InspectorNote("Labels", "")]
  public bool noteLabels;
  public UILabel spawnRateLabel;
  public UILabel maxEnemiesLabel;
  public UILabel chosenEnemy1Label;
  public UILabel chosenEnemy2Label;

  public UISprite easyToggle;
  public UISprite normalToggle;
  public UISprite hardToggle;

  public UILabel onKilledLabel;

  EnemySpawner attachedSpawner;

  /// <summary>
  /// True while the on-killed picker is open, so the focus loss it causes does not close the editor
  /// state.
  /// </summary>
  bool blockLostFocus = false;

  /// <summary>
  /// Assigned in Awake, so the most recently awakened instance is the one other code reaches.
  /// </summary>
  public static UIEnemySpawnManager inst = null;

  void Awake() {
    inst = this;
  }

  public void Show(bool state) {
    if(state) {
      UpdateText();
    }

    // The position control follows the spawner's lookAtPos only while shown with a known spawner;
    // otherwise it gets null.
    positionControl.SetTarget(state && attachedSpawner != null ? attachedSpawner.lookAtPos : null);

    if(state) {
      ToggleBlockers(true);
    }
    root.SetActive(state);
  }

  public void OnSetContainerFocus() {
    ToggleBlockers(false);

    UpdateText();

    UIToolbar.current.ToggleRootDisplay(false);
    // The mouse-and-keyboard root appears only when the first character is not using a controller.
    mkbRoot.SetActive(GM.theCharacter.inputMode != InputMode.Controller);
  }

  public void OnLostContainerFocus() {
    if(blockLostFocus) {
      return;
    }

    ToggleBlockers(true);

    LevelManager.inst.uiOpen = false;
    LevelManager.inst.currentEditSubMode = EditSubModes.Spawners;
    UIToolbar.current.ToggleRootDisplay(true);
  }

  void ToggleBlockers(bool state) {
    for (int i = 0; i < disableViewItems.Length; i++) {
      disableViewItems[i].SetActive(state);
    }
  }

  public void OnClickedCloseButton() {
    GamepadManager.inst.SetUIContainer(null, false);
    mkbRoot.SetActive(false);
  }

  void UpdateText() {

    // Takes the spawner from the prop blocking LevelManager's OldTile; when there is none, the
    // previously cached spawner stays in use.
    if(LevelManager.inst.OldTile != null && LevelManager.inst.OldTile._blockedByProp != null && LevelManager.inst.OldTile._blockedByProp.attachedEnemySpawner != null) {
      attachedSpawner = LevelManager.inst.OldTile._blockedByProp.attachedEnemySpawner;
    }

    if(attachedSpawner == null) {
      return;
    }

    // The 0.0 format shows one decimal, so 3.5 reads as EVERY 3.5 SECONDS.
    spawnRateLabel.text = string.Format("EVERY {0:0.0} SECONDS", attachedSpawner.spawnFrequency);
    maxEnemiesLabel.text = string.Format("{0} ENEMIES", attachedSpawner.spawnCap);
    // Null entries in availableEnemies display as NONE.
    chosenEnemy1Label.text = attachedSpawner.availableEnemies[attachedSpawner.chosenEnemy1] != null ? attachedSpawner.availableEnemies[attachedSpawner.chosenEnemy1].enemyName.ToUpper() : "NONE";
    chosenEnemy2Label.text = attachedSpawner.availableEnemies[attachedSpawner.chosenEnemy2] != null ? attachedSpawner.availableEnemies[attachedSpawner.chosenEnemy2].enemyName.ToUpper() : "NONE";

    easyToggle.enabled = attachedSpawner.allowEasy;
    normalToggle.enabled = attachedSpawner.allowNormal;
    hardToggle.enabled = attachedSpawner.allowHard;

    if(onKilledLabel != null) {
      onKilledLabel.text = string.Format("[996699]ON KILLED [ffffff]{0} [999999]ACTIONS", attachedSpawner.onKilled.Count);
    }
  }

  /// <summary>
  /// These constants match the enemy argument expected by the cycling handlers.
  /// </summary>
  public int EnemyTypeIndex0 {
    get { 
      return 0;
    }
  }

  public int EnemyTypeIndex1 {
    get { 
      return 1;
    }
  }

  /// <summary>
  /// The first choice wraps below 1 to the last index, so it ranges over 1..Count-1, while the
  /// second ranges over 0..Count-1. With Count 5, the first cycles 4..1 and the second 4..0.
  /// </summary>
  public void OnCycledEnemyTypeLeft(int enemy) {

    if(enemy == 0) {
      attachedSpawner.chosenEnemy1--;
      if (attachedSpawner.chosenEnemy1 < 1) {
        attachedSpawner.chosenEnemy1 = attachedSpawner.availableEnemies.Count - 1;
      }
    }
    else if(enemy == 1) {
      attachedSpawner.chosenEnemy2--;
      if (attachedSpawner.chosenEnemy2 < 0) {
        attachedSpawner.chosenEnemy2 = attachedSpawner.availableEnemies.Count - 1;
      }
    }

    UIEditorStats.inst.UpdateRatio();

    UpdateText();
  }

  /// <summary>
  /// Moving right past the end wraps the first choice to 1 and the second to 0; with Count 5, the
  /// first goes from 4 to 5 and wraps to 1.
  /// </summary>
  public void OnCycledEnemyTypeRight(int enemy) {
    if (enemy == 0) {
      attachedSpawner.chosenEnemy1++;
      if (attachedSpawner.chosenEnemy1 >= attachedSpawner.availableEnemies.Count) {
        attachedSpawner.chosenEnemy1 = 1;
      }
    }
    else if (enemy == 1) {
      attachedSpawner.chosenEnemy2++;
      if (attachedSpawner.chosenEnemy2 >= attachedSpawner.availableEnemies.Count) {
        attachedSpawner.chosenEnemy2 = 0;
      }
    }

    UIEditorStats.inst.UpdateRatio();

    UpdateText();
  }

  /// <summary>
  /// The cap cycles through 1..6, so 1 minus one gives 0, which wraps to 6.
  /// </summary>
  public void OnCycledMaxEnemiesLeft() {
    attachedSpawner.spawnCap--;
    if(attachedSpawner.spawnCap < 1) {
      attachedSpawner.spawnCap = 6;
    }

    UIEditorStats.inst.UpdateRatio();

    UpdateText();
  }

  public void OnCycledMaxEnemiesRight() {
    attachedSpawner.spawnCap++;
    if(attachedSpawner.spawnCap > 6) {
      attachedSpawner.spawnCap = 1;
    }

    UIEditorStats.inst.UpdateRatio();

    UpdateText();
  }

  /// <summary>
  /// Steps of 0.5 between 3 and 10 seconds: 3 minus 0.5 gives 2.5, which wraps to 10, and 10 plus
  /// 0.5 wraps to 3.
  /// </summary>
  public void OnCycledSpawnRateLeft() {
    attachedSpawner.spawnFrequency -= 0.5f;
    if(attachedSpawner.spawnFrequency < 3f) {
      attachedSpawner.spawnFrequency = 10f;
    }

    UIEditorStats.inst.UpdateRatio();

    UpdateText();
  }

  public void OnCycledSpawnRateRight() {
    attachedSpawner.spawnFrequency += 0.5f;
    if(attachedSpawner.spawnFrequency > 10f) {
      attachedSpawner.spawnFrequency = 3f;
    }

    UIEditorStats.inst.UpdateRatio();

    UpdateText();
  }

  public void OnToggledEasy() {
    attachedSpawner.allowEasy = !attachedSpawner.allowEasy;

    // Turning off the last allowed difficulty switches this one back on, so at least one stays
    // enabled.
    if(attachedSpawner.GetNumberOfDIfficulties == 0) {
      Debug.LogWarning("Can't have 0 difficulties!");
      attachedSpawner.allowEasy = true;
    }

    UpdateText();
  }

  public void OnToggledNormal() {
    attachedSpawner.allowNormal = !attachedSpawner.allowNormal;

    if (attachedSpawner.GetNumberOfDIfficulties == 0) {
      Debug.LogWarning("Can't have 0 difficulties!");
      attachedSpawner.allowNormal = true;
    }

    UpdateText();
  }

  public void OnToggledHard() {
    attachedSpawner.allowHard = !attachedSpawner.allowHard;

    if (attachedSpawner.GetNumberOfDIfficulties == 0) {
      Debug.LogWarning("Can't have 0 difficulties!");
      attachedSpawner.allowHard = true;
    }

    UpdateText();
  }

  public void OnClickedEditOnKilled() {
    // Set before the picker opens so the focus loss it triggers returns early; the picker edits
    // onKilled and calls FinishedEditingEvents when done.
    blockLostFocus = true;
    UIEventActionPicker.inst.Toggle(true, attachedSpawner.onKilled, FinishedEditingEvents, Prop.currentProp._transform, "ON KILLED", false);
    root.SetActive(false);
    LevelManager.inst.uiOpen = true;
  }

  public void FinishedEditingEvents() {
    blockLostFocus = false;
    root.SetActive(true);
    // Gives gamepad focus back to this panel's container for the first character.
    GamepadManager.inst.SetUIContainer(GM.theCharacter.controllerID, container, false, false, false);
    UpdateText();
  }

}
