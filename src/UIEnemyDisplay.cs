/*
 * Draws a floating health bar for one enemy, with up to two copies kept in parallel arrays: index
 * 0 follows the first character's camera, and index 1 follows the second camera in split-screen.
 * Each LateUpdate first decides which copies are visible from the players' distance and menu
 * state. It then projects the enemy's uiTarget through each player camera into UI-camera space,
 * and in split-screen fades each copy as it nears the screen midline. Cameras are cached lazily
 * and cleared on split-screen switches or when the display is hidden, so the next positioning
 * looks them up again.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIEnemyDisplay : MonoBehaviour {

  public EnemyController attachedEnemy;

  /// <summary>
  /// The code below indexes these arrays with 0 and 1 directly, so most of them need two entries
  /// even when split-screen is off.
  /// </summary>
  public Transform[] moveRoot;
  public UISlider[] healthSlider;
  public UILabel[] label;
  public UILabel[] gameNames;
  public UIPanel[] panel;
  public GameObject[] enemyDiffLevelUp;
  public GameObject[] enemyDiffLevelDown;

  /// <summary>
  /// Each flag is set once the difficulty arrows for its view have been decided, so Populate does
  /// that only once per view.
  /// </summary>
  bool enemyDiffSet0;
  bool enemyDiffSet1;

  Color playerBaseColor;
  Color playerBackColor;
  public Color playerFlashColor;

  public UISprite playerForgroundSprite;
  public UISprite playerBackgroundSprite;

  /// <summary>
  /// Filled lazily by PositionEnemy; a null entry means the camera is looked up again on the next
  /// call.
  /// </summary>
  Camera[] enemyCamera = new Camera[2];

  Vector3[] pos = new Vector3[2] { Vector3.zero, Vector3.zero};
  Vector3[] local = new Vector3[2]{ Vector3.zero, Vector3.zero};

  /// <summary>
  /// Half the screen width, found by integer division (a width of 1921 gives 960), and compared in
  /// LateUpdate against each root's local x.
  /// </summary>
  float splitX;
  /// <summary>
  /// World-unit range from a player beyond which that player's bar is hidden; for example, 8 units
  /// away hides it.
  /// </summary>
  float minDistance = 7f;

  Camera uiCamera;

  public UIEnemyMutatorDisplay mutatorDisplayPrefab;
  /// <summary>
  /// Local y of the first mutator row; each further row sits mutatorYInterval above the one before.
  /// </summary>
  public float mutatorStartY = 24f;
  public float mutatorYInterval = 15f;

  List<UIEnemyMutatorDisplay> mutatorDisplays = new List<UIEnemyMutatorDisplay>();

	void OnEnable () {
    // Subscribing here and unsubscribing in OnDisable keeps a disabled display from having its
    // cameras reset.
    CameraManager.onSplitScreenSwitch += onSplitScreenSwitched;
	}

  void OnDisable() {
    CameraManager.onSplitScreenSwitch -= onSplitScreenSwitched;
  }

  void Start() {

    splitX = Screen.width / 2;
    uiCamera = UICamera.mainCamera;

    if(playerForgroundSprite != null) {
      playerBaseColor = playerForgroundSprite.color;
      playerBackColor = playerBackgroundSprite.color;
    }

    // Both roots start hidden until LateUpdate decides visibility; the length checks allow arrays
    // with fewer than two entries.
    if (moveRoot.Length > 0) {
      if (moveRoot[0] != null) {
        moveRoot[0].gameObject.SetActive(false);
      }
    }

    if (moveRoot.Length > 1) {
      if (moveRoot[1] != null) {
        moveRoot[1].gameObject.SetActive(false);
      }
    }
  }

	public void LateUpdate () {

    // Hides everything when quitting, when there is no enemy or player controller, or when the HUD
    // setting is off; root 1 is only touched in split-screen.
    if (GM.isQuitting || attachedEnemy == null || GM.theCharacter.controller == null || !UserManager.master.s.showEnemyHUD) {
      if (moveRoot[0].gameObject.activeSelf) {
        NGUITools.SetActive(moveRoot[0].gameObject , false);
      }

      if(CameraManager.inst.isSplitscreen) {
        if (moveRoot[1] != null) {
          if (moveRoot[1].gameObject.activeSelf) {
            NGUITools.SetActive(moveRoot[1].gameObject , false);
          }
        }
      }
      return;
    }

		if(!CameraManager.inst.isSplitscreen) {

      bool toggleOff0 = GM.theCharacter.controller.inMenu || Vector3.Distance(GM.theCharacter.controller._transform.position, attachedEnemy._transform.position) > minDistance;
      if (toggleOff0 && moveRoot[0].gameObject.activeSelf) {
        NGUITools.SetActive(moveRoot[0].gameObject, false);
      }
      else if (!toggleOff0 && !moveRoot[0].gameObject.activeSelf) {
        NGUITools.SetActive(moveRoot[0].gameObject, true);
      }

      // A hidden bar skips positioning and fading entirely.
      if(!moveRoot[0].gameObject.activeSelf) {
        return;
      }
    }
    else {

      bool toggleOff0 = GM.theCharacter.controller.inMenu || Vector3.Distance(GM.theCharacter.controller._transform.position, attachedEnemy._transform.position) > minDistance;
      if (toggleOff0 && moveRoot[0].gameObject.activeSelf) {
        NGUITools.SetActive(moveRoot[0].gameObject, false);
      }
      else if (!toggleOff0 && !moveRoot[0].gameObject.activeSelf) {
        NGUITools.SetActive(moveRoot[0].gameObject, true);
      }

      // Root 1 is only toggled here when a second character controller exists; otherwise
      // PositionEnemy turns it on.
      if (GM.theCharacters.Count > 1 && GM.theCharacters[1].controller != null) {
        bool toggleOff1 = GM.theCharacters[1].controller.inMenu || Vector3.Distance(GM.theCharacters[1].controller._transform.position, attachedEnemy._transform.position) > minDistance;
        if (toggleOff1 && moveRoot[1].gameObject.activeSelf) {
          NGUITools.SetActive(moveRoot[1].gameObject, false);
        }
        else if (!toggleOff1 && !moveRoot[1].gameObject.activeSelf) {
          NGUITools.SetActive(moveRoot[1].gameObject, true);
        }
      }

      if (!moveRoot[0].gameObject.activeSelf &&
         !moveRoot[1].gameObject.activeSelf) {
        return;
      }
    }

    // Positioning runs after visibility is decided, and in split-screen PositionEnemy also turns
    // the second root back on while no second character controller exists.
    PositionEnemy(attachedEnemy.uiTarget.position);

		// fade the bars if too close
    if (CameraManager.inst.isSplitscreen) {

      local[0] = moveRoot[0].localPosition;

      // Fades view 0 when its bar crosses within 50 units left of the midline: with splitX 960, a
      // bar at x 950 passes 910 and fades. Lerp by deltaTime*5 eases toward the target; at exactly
      // splitX-50 neither branch runs.
      if (local[0].x > splitX - 50f && panel[0].alpha > 0f) {
        panel[0].alpha = Mathf.Lerp(panel[0].alpha, 0f, Time.deltaTime * 5f);
      }
      else if (local[0].x < splitX - 50f && panel[0].alpha < 1f) {
        panel[0].alpha = Mathf.Lerp(panel[0].alpha, 1f, Time.deltaTime * 5f);
      }

      local[1] = moveRoot[1].localPosition;

      // Mirror of the view 0 rule: view 1 fades once its bar moves to the left of 50 units past
      // the midline.
      if (local[1].x < splitX + 50f && panel[1].alpha > 0f) {
        panel[1].alpha = Mathf.Lerp(panel[1].alpha, 0f, Time.deltaTime * 5f);
      }
      else if (local[1].x > splitX + 50f && panel[1].alpha < 1f) {
        panel[1].alpha = Mathf.Lerp(panel[1].alpha, 1f, Time.deltaTime * 5f);
      }

      return;
    }

    // In a single view, panel 0 eases back to fully visible and panel 1 fades out.
    if (!CameraManager.inst.isSplitscreen) {
      if(panel[0].alpha < 1f) {
        panel[0].alpha = Mathf.Lerp(panel[0].alpha, 1f, Time.deltaTime * 5f);
      }

      if (panel[1].alpha > 0f) {
        panel[1].alpha = Mathf.Lerp(panel[1].alpha, 0f, Time.deltaTime * 5f);
      }

      return;
    }
  }

  /// <summary>
  /// Destroys earlier rows, then stacks one row per mutator under each root. When the first name
  /// label has text, the first row rises by 1.5 intervals; with start 24 and interval 15, rows land
  /// at 46.5, 61.5 and so on.
  /// </summary>
  public void PopulateMutators() {
    for (int i = 0; i < mutatorDisplays.Count; i++) {
      Destroy(mutatorDisplays[i].gameObject);
    }
    mutatorDisplays.Clear();

    for (int i = 0; i < moveRoot.Length; i++) {
      float extraY = mutatorStartY;

      if (!string.IsNullOrEmpty(gameNames[0].text)) {
        extraY += mutatorYInterval * 1.5f;
      }

      for (int j = 0; j < attachedEnemy.mutators.Count; j++) {
        GameObject go = NGUITools.AddChild(moveRoot[i].gameObject, mutatorDisplayPrefab.gameObject);
        UIEnemyMutatorDisplay display = go.GetComponent<UIEnemyMutatorDisplay>();
        display.Populate(attachedEnemy.mutators[j]);
        go.transform.localPosition = new Vector3(0f, extraY, 0f);
        extraY += mutatorYInterval;
        mutatorDisplays.Add(display);
      }
    }
  }

  /// <summary>
  /// Converts to screen space through the player's camera, then back through the UI camera; z is
  /// zeroed so the root ends up at world z 0.
  /// </summary>
  private void PositionEnemy(Vector3 worldPos) {
    if(enemyCamera[0] == null) {
      enemyCamera[0] = CameraManager.inst.theCameras[GM.theCharacter.cameraID];
    }

    pos[0] = enemyCamera[0].WorldToScreenPoint(worldPos);
		pos[0] = uiCamera.ScreenToWorldPoint(pos[0]);
		pos[0].z = 0;
		moveRoot[0].position = pos[0];

    if (CameraManager.inst.isSplitscreen) {
      if (enemyCamera[1] == null) {
        enemyCamera[1] = CameraManager.inst.theCameras[1];
      }

      // In split-screen with no second controller, LateUpdate never toggles root 1, so it is
      // switched on here.
      if(!(GM.theCharacters.Count > 1 && GM.theCharacters[1].controller != null) && !moveRoot[1].gameObject.activeSelf) {
        NGUITools.SetActive(moveRoot[1].gameObject, true);
      }

      pos[1] = enemyCamera[1].WorldToScreenPoint(worldPos);
      pos[1] = uiCamera.ScreenToWorldPoint(pos[1]);
      pos[1].z = 0;
      moveRoot[1].position = pos[1];
    }
    else if(moveRoot[1].gameObject.activeSelf) {
      NGUITools.SetActive(moveRoot[1].gameObject , false);
    }
  }

  /// <summary>
  /// Passes current health over start health as the slider fraction.
  /// </summary>
  public void UpdateInfo() {

    if(attachedEnemy != null) {
      Populate(attachedEnemy.Health / attachedEnemy.startHealth);
    }
  }

  public void ForceFullHealth() {
    Populate(1f);
  }

  /// <summary>
  /// Writes the uppercased name to both labels and shows them, or clears and hides both; this
  /// assumes two labels whenever any exist.
  /// </summary>
  public void UpdateGameName(string txt) {

    if(gameNames.Length == 0) {
      return;
    }

    if(!string.IsNullOrEmpty(txt)) {
      gameNames[0].text = txt.ToUpper();
      gameNames[1].text = txt.ToUpper();

      NGUITools.SetActive(gameNames[0].cachedGameObject, true);
      NGUITools.SetActive(gameNames[1].cachedGameObject, true);
    }
    else {
      gameNames[0].text = string.Empty;
      gameNames[1].text = string.Empty;

      NGUITools.SetActive(gameNames[0].cachedGameObject, false);
      NGUITools.SetActive(gameNames[1].cachedGameObject, false);
    }
  }

  public void UpdateLabel(string text) {
    label[0].text = text;

    if(CameraManager.inst.isSplitscreen && attachedEnemy != null) {
      label[1].text = text;
    }
  }

  /// <summary>
  /// Writing the value and forcing the foreground widget to update makes the bar redraw immediately
  /// rather than on the slider's next refresh.
  /// </summary>
  void Populate(float sliderValue) {
    healthSlider[0].value = sliderValue;
    healthSlider[0].value = sliderValue;
    healthSlider[0].foregroundWidget.MarkAsChanged();
    healthSlider[0].ForceUpdate();

    // On the first call that has behaviourData, shows the down arrow for negative difficulty and
    // the up arrow for positive; for zero, neither is shown.
    if (enemyDiffSet0 == false && enemyDiffLevelDown.Length > 0 && attachedEnemy != null && attachedEnemy.behaviourData != null) {
      enemyDiffSet0 = true;
      NGUITools.SetActive(enemyDiffLevelDown[0] , attachedEnemy.difficulty < 0);
      NGUITools.SetActive(enemyDiffLevelUp[0] , attachedEnemy.difficulty > 0);
    }

    if (CameraManager.inst.isSplitscreen && attachedEnemy != null) {
      healthSlider[1].value = sliderValue;
      healthSlider[1].value = sliderValue;
      healthSlider[1].foregroundWidget.MarkAsChanged();
      healthSlider[1].ForceUpdate();

      if (enemyDiffSet1 == false && enemyDiffLevelDown.Length > 0 && attachedEnemy != null && attachedEnemy.behaviourData != null) {
        enemyDiffSet1 = true;
        NGUITools.SetActive(enemyDiffLevelDown[1] , attachedEnemy.difficulty < 0);
        NGUITools.SetActive(enemyDiffLevelUp[1] , attachedEnemy.difficulty > 0);
      }
    }
  }

  /// <summary>
  /// Destroys the parent object of the first root, together with everything beneath it.
  /// </summary>
  public void RemoveDisplay() {
    if(moveRoot[0] != null) {
      if (moveRoot[0].parent != null) {
        Destroy(moveRoot[0].parent.gameObject);
      }
    }
  }

  /// <summary>
  /// Hiding also clears the cached cameras so they are looked up again when shown; this component's
  /// own object follows the same state.
  /// </summary>
  public void ToggleDisplay(bool state) {

    if(moveRoot[1] != null) {
      NGUITools.SetActive(moveRoot[1].gameObject, state);

    }

    if (moveRoot[0] != null) {
      NGUITools.SetActive(moveRoot[0].gameObject, state);

      if(!state) {
        SwitchCamera();
      }
    }

    gameObject.SetActive(state);
    return;
  }

  public void SwitchCamera() {
    enemyCamera[0] = null;
    enemyCamera[1] = null;
  }

  void onSplitScreenSwitched() {
    enemyCamera[0] = null;
    enemyCamera[1] = null;
  }
}
