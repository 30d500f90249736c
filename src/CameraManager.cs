using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
///  Camera Manager, include zooming and rotation functions of camera
/// for both mouse and controller
/// </summary>
public class CameraManager : MonoBehaviour
{
    #region Camera Collection References Set-up

    public CameraConnector cameraPrefab;

    [InspectorNote("Camera Connections", "")]
    public bool noteLOSTS;

    // One camera per player
    public List<Character> playerTargets = new List<Character>();
    // The player.. since its _transform {the camera target}
    // Get the _transform.localPosition to know the player's position in-game
    // Why use _transform instead of playerTargets? Coz the 'split screen' uses the _transform for cam position
    public List<Transform> targetTransform = new List<Transform>();
    public List<Transform> localCoopTarget = new List<Transform>();

    // Camera targets (found within Camera object)
    public List<Transform> _transform = new List<Transform>();

    [Tooltip("Rotates between various angles or snaps")]
    // cameraRotate is the camera's angle and z-axis (distance from target)
    public List<Transform> cameraRotate = new List<Transform>();

    [Tooltip("Tilt of the camera up and down")]
    // cameraPitch is the camera up and down .. not currently used
    public List<Transform> cameraPitch = new List<Transform>();
    public List<Transform> cameraPosition = new List<Transform>();

    [Tooltip("Used for zooming into larger goals and the camera shake")]
    // Camera pivot is the center point of the camera which the camera follows and rotates around
    public List<Transform> cameraPivot = new List<Transform>();

    [Tooltip("X-axis of the camera and pivot tilting down/up")]
    public List<float> cameraPivotXdelta = new List<float>();
    public List<Transform> actualCamera = new List<Transform>();

    // Two cameras; player 1 and player 2
    public List<Camera> theCameras = new List<Camera>();

    // AA, Vignette, ambient occlusion etc. for post-processing
    public List<Antialiasing> cameraAA = new List<Antialiasing>();
    public List<VignetteAndChromaticAberration> cameraV = new List<VignetteAndChromaticAberration>();
    public List<SSAOHL> ao = new List<SSAOHL>();
    public List<Light> inventoryLight = new List<Light>();

    // temporary objects to hold the rotations, positions and local pivot rotations of the camera
    // delta = values that determine rotation, position, pivot rotations or zoom and pitch speeds
    public List<Vector3> rotationDelta = new List<Vector3>();
    public List<Vector3> positionDelta = new List<Vector3>();
    public List<Vector3> positionDeltaMenu = new List<Vector3>();
    public List<Vector3> zoomPositionDelta = new List<Vector3>();
    public List<Vector3> zoomRotationDelta = new List<Vector3>();
    public List<Camera> maskCameras = new List<Camera>();

    [InspectorNote("Camera Deltas", "")]
    public bool noteDELTAS;
    public float rotationMultiplier = 1.5f;
    public float zoomMultiplier = 1.5f;
    public float maxZoomLevel = -40f;
    public bool canRotate = true, canMove = true, canZoom = true;

    [InspectorNote("General Bits", "")]
    public bool noteBITS;
    public float setZoomLevel;
    private float tweenTimer;
    public bool isSplitscreen;
    private bool splittingScreen;
    // Divider that marks the screen splitted by 2
    public Transform splitDivider;
    public float lastSplit = 0f;
    public bool camerasFlipped = false;

    // A zooming curve to manually and smoothly zoom player
    public AnimationCurve focusCurve = new AnimationCurve(new Keyframe(0.3f, 3), new Keyframe(1, 0));
    public List<float> lastFocusTime = new List<float>();
    #endregion

    #region Camera Mouse Control

    [InspectorNote("Mouse Control Stuff", "")]
    public bool noteMOUSE;

    // CRITICAL: groundPlane for mouse camera (in all dimensions) control, overhead mode of camera and screen-screen calculations
    private Plane groundPlane;
    // Data points for checking for raycast hits and intersections between plane (grounds)
    private Vector3 initalScreenTouch = Vector3.zero, mmbLastDragPos = Vector3.zero, rmbLastDragPos = Vector3.zero;
    public Vector3 rmbStartPos = Vector3.zero;
    private Vector3 rmbDelta = Vector3.zero, mmbDelta = Vector3.zero;
    // holding data for right mouse button - timer, distance and velocity of camera when dragging to/away from player
    private Vector3 touchDownPosition;
    public float rmbStartTime;
    private float dragDistance, maxMenuCamHeight = 45f;

    public bool isMiddleMouseDragging = false, isRightMouseDragging = false;
    public LayerMask overheadEventMask = -1;
    public bool overHeadMode = false;
    private Quaternion overHeadRotation;
    public Vector3 positionMapDelta = Vector3.zero;
    private float oldAmount = -1f;
    #endregion

    #region Environment Effects
    [InspectorNote("Environment FX", "")]
    public bool noteFX;
    public List<ParticleSystem> fx_Rain = new List<ParticleSystem>();
    public List<ParticleSystem> fx_Snow_High = new List<ParticleSystem>();
    public List<ParticleSystem> fx_Snow_Low = new List<ParticleSystem>();
    public List<LeavesController> fx_Leaves = new List<LeavesController>();
    public List<ParticleSystem> fx_Rays = new List<ParticleSystem>();
    public List<ParticleEmitter> fx_Dust = new List<ParticleEmitter>();
    #endregion

    // CameraManager static has access to camera-related functionalities
    public static CameraManager inst;

    // Vignette for inventory and map, camera tween movement touch-screen/screen camera-related animations 
    bool movingCameraTo;

    bool[] inventoryZoom = new bool[2];
    public float[] vignetteTarget = new float[2];
    bool didZoomMap = false;
    float evalAmount;
    //Temporary holder of distance of where to aim the camera
    Vector3 tempZ;
    // Controller Stick-related data
    float lastZoom = 0f;

    // Split-screen Delegate Handler (event system)
    public delegate void SplitscreenSwitchHandler();
    public static event SplitscreenSwitchHandler onSplitScreenSwitch;

    /// <summary>
    /// Gets a value indicating whether this CameraManager is currently tweening lerp or not.
    /// </summary>
    /// <value><c>true</c> if this <see cref="CameraManager"/> is tweening; otherwise, <c>false</c>.</value>
    public bool IsTweening { get { return tweenTimer > 0f; } }
    bool[] isShaking = new bool[2];

    /// <summary>
    /// Set singular static instance of camera confirmed
    /// Set zoom level to a negative value of how far away from player camera needs to be
    /// Setting up deltas.. things like auto-tilt and auto-zoom
    /// Instantiate sound manager
    /// </summary>
    void Awake()
    {
        CameraManager.inst = this;

        // Slot 0 is reserved before any player joins so that index 0 in the per-camera lists
        // always refers to the first camera; AddCamera later appends the second player at index 1.
        playerTargets.Add(null);

        // Each camera gets its own co-op target object, named by its index, for example
        // coopCameraTarget00 here and coopCameraTarget01 for the second player. JoinCameras slides
        // the camera targets toward these objects when the screens merge.
        GameObject coopCameraTarget = new GameObject();
        coopCameraTarget.name = "coopCameraTarget00";
        coopCameraTarget.transform.position = Vector3.zero;
        localCoopTarget.Add(coopCameraTarget.transform);

        if (splitDivider != null) splitDivider.gameObject.SetActive(false);
        // NOTICE: can set 'default' zoom position delta and zoom rotation delta values here for ...position in general and rotation
        zoomPositionDelta.Add(new Vector3(0, 0.5f, 7.5f));
        zoomRotationDelta.Add(new Vector3(12, 0, 0));

        vignetteTarget = new float[2];
        vignetteTarget[0] = 0f; vignetteTarget[1] = 0f;

        inventoryZoom[0] = false;

        // The sound manager is parented to the first camera target, so it follows the camera.
        // actualCamera and _transform must already hold a first entry when Awake runs.
        Transform t = (Instantiate(Resources.Load("_SoundManager", typeof(Transform)) as Transform, actualCamera[0].position, Quaternion.identity) as Transform);
        t.parent = this._transform[0];
        t.localPosition = Vector3.zero;

        // The Low quality level renders with the forward path and every other level uses
        // deferred lighting. AddCamera applies the same rule to the second camera.
        if (UserManager.master != null && UserManager.master.s.quality == GameQuality.Low)
            theCameras[0].renderingPath = RenderingPath.Forward;
        else
            theCameras[0].renderingPath = RenderingPath.DeferredLighting;
    }

    void Start()
    {
        if (GM.inst.state == GameState.Menu)
        {
            SetZoom(2);
            if (!GM.inst.firstMenuSpawn)
            {
                _transform[0].position = GM.inst.cachedPlayerSpawnPos;
            }
        }

        // CRITICAL: creating plane of ground
        //Ground area when the mouse detects where the camera is suppose to go
        Vector3 groundNormal = new Vector3(0f, _transform[0].localPosition.y, 0f);
        Vector3 groundPoint = new Vector3(0, 0, 0);
        groundPlane = new Plane(groundNormal, groundPoint);
        touchDownPosition = new Vector3(0, 0, -1);

        //Load graphics
        SetGamma();
        SwitchAA();
        // Start dereferences UserManager.master directly, even though Awake checks it for null.
        // The master user must exist by the time Start runs.
        SetQuality((int)UserManager.master.s.quality);
    }

    // Delegate for split-screen functionality
    public void OnEnable()
    {
        onSplitScreenSwitch += OnSplitScreenSwitched;
    }

    // Delegate for split-screen functionality
    public void OnDisable()
    {
        onSplitScreenSwitch -= OnSplitScreenSwitched;
    }

    /// <summary>
    /// Adds a camera. Called when new player joins a local coop
    /// </summary>
    /// <param name="target">The player who is the camera's new target</param>
    /// <param name="player">Character Player Reference</param>
    public void AddCamera(Transform target, Character player)
    {
        CameraConnector connector = Instantiate(cameraPrefab, Vector3.zero, Quaternion.identity) as CameraConnector;

        if (connector != null)
        {
            // Connect is called before targetTransform.Add, which suggests the connector is the
            // part that appends the new camera's entries to the per-camera lists. SetQuality and
            // the ao[1] access below rely on those entries existing.
            connector.Connect();

            targetTransform.Add(target);
            playerTargets.Add(player);

            zoomPositionDelta.Add(new Vector3(0.25f, 0.5f, 7f));
            zoomRotationDelta.Add(new Vector3(17, 0, 0));

            // Once a second player joins, the two inventory zoom positions are offset in opposite
            // directions, -0.25 for the first camera and +0.25 for the second.
            zoomPositionDelta[0] = new Vector3(-0.25f, 0.5f, 7f);

            GameObject coopCameraTarget = new GameObject();
            coopCameraTarget.name = string.Format("coopCameraTarget{0:00}", localCoopTarget.Count);
            coopCameraTarget.transform.position = Vector3.zero;
            localCoopTarget.Add(coopCameraTarget.transform);

            if (Application.loadedLevelName.Contains("DragonLair") || Application.loadedLevelName.Contains("_Menu")) { SwitchFOW(false, 1); }
            else { SwitchFOW(true, 1); }

            // Split screen only turns on automatically when the second target arrives. A third
            // AddCamera call would not split again.
            if (targetTransform.Count == 2) SplitScreen(true);
            SetGamma();
            SwitchAA();
            if (GM.inst.state == GameState.Menu)
            {
                theCameras[0].farClipPlane = 60;
                theCameras[1].farClipPlane = 60;
            }
            else
            {
                theCameras[0].farClipPlane = 45;
                theCameras[1].farClipPlane = 45;
            }
            if (UserManager.master.s.quality == GameQuality.Low) theCameras[1].renderingPath = RenderingPath.Forward;
            else theCameras[1].renderingPath = RenderingPath.DeferredLighting;
            SetQuality((int)UserManager.master.s.quality);

            // Clearing setup on both effects makes them initialise again after the camera change.
            ao[0].setup = false;
            ao[1].setup = false;
        }
    }

    /// <summary>
    /// Switches the fog of war of the given camera's ambient occlusion effect
    /// </summary>
    /// <param name="state">State of the effect for 1 of 2 cameras</param>
    /// <param name="cam">Camera Index</param>
    public void SwitchFOW(bool state, int cam = 0)
    {
        ao[cam].SetFOW(state);
    }

    /// <summary>
    /// Gets the options and uses the anti aliasing setting in Options Menu, for all cameras
    /// </summary>
    public void SwitchAA()
    {
        for (int i = 0; i < cameraAA.Count; i++)
        {
            cameraAA[i].enabled = UserManager.master.s.useAA;
        }
    }

    /// <summary>
    /// Sets the player's level of gamma
    /// </summary>
    public void SetGamma()
    {
        // Gamma is mapped linearly around a setting of 0.6, which gives exactly 1. For example, a
        // setting of 1.0 gives 1 + 0.4 * 0.5 = 1.2, and a setting of 0.2 gives 0.8.
        ao[0].gamma = 1 + (UserManager.master.s.gamma - 0.6f) * 0.5f;

        // The second camera's effect may not exist outside co-op, so it is checked before the same
        // value is written to it.
        if ((ao.Count > 1) && (ao[1] != null)) { ao[1].gamma = 1 + (UserManager.master.s.gamma - 0.6f) * 0.5f; }
    }

    /// <summary>
    /// Sets the quality setting for the dimension's camera
    /// </summary>
    /// <param name="quality">The Quality's setting index identifier</param>
    public void SetQuality(int quality)
    {
        for (int i = 0; i < ao.Count; i++)
        {
            ao[i].SetQuality(quality);
        }
    }
    
    /// <summary>
    /// A good nifty addition to the camera to make smooth cut snapping to 90 degree axis for combat
    /// </summary>
    /// <param name="cam">Camera Index</param>
    /// <param name="use45">If set to <c>true</c> use 45 degree camera snaps for combat mode plus the regular 90 degree angle snaps</param>
    public void SnapCamera(int cam, bool use45)
    {
        // Only the yaw is snapped. Pitch and roll keep their current local values.
        Quaternion newRotation = Quaternion.Euler(new Vector3(cameraRotate[cam].localEulerAngles.x, use45 ? GetRotation45(cam) : GetRotation(cam), cameraRotate[cam].localEulerAngles.z));
        StartCoroutine(SnappingCamera(newRotation, cam));
    }

    /// <summary>
    /// Coroutine to smoothly interpolate the camera snapping motion, eh?
    /// </summary>
    /// <returns>The current camera rotation</returns>
    /// <param name="target">The new rotation to snap to</param>
    /// <param name="cam">Camera Index</param>
    IEnumerator SnappingCamera(Quaternion target, int cam)
    {
        // The snap is capped at 0.3 s and turns at 360°/s, so it covers at most about 108°. A
        // larger gap stops short of the target when the timer runs out.
        float timer = 0.3f;
        while (timer > 0 && Quaternion.Angle(cameraRotate[cam].localRotation, target) != 0)
        {
            cameraRotate[cam].localRotation = Quaternion.RotateTowards(cameraRotate[cam].localRotation, target, Time.deltaTime * 360);
            timer -= Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Redistributes the ambient occlusion intensity over the cameras when the split screen type changes
    /// </summary>
    public void OnSplitScreenSwitched()
    {
        for (int i = 0; i < ao.Count; i++)
        {
            // The fixed total of 0.62 is shared evenly between the effects, giving 0.62 with one
            // camera and 0.31 each with two.
            ao[i].intensityObscurance = 0.62f / ao.Count;
            ao[i].setup = false;
        }
    }

    /// <summary>
    /// Switches the screen rendering for co op (Splitscreen).
    /// </summary>
    public void SplitScreen()
    {
        SplitScreen(!isSplitscreen);
    }

    /// <summary>
    /// Set the camera to split screen or Full-screen if not (such as when inventory is pulled up)
    /// </summary>
    /// <param name="state">If set to <c>true</c> state.</param>
    public void SplitScreen(bool state)
    {
        // The splittingScreen flag blocks a second toggle while a split or join coroutine is still
        // animating. It is cleared only at the end of those coroutines or in SetSingleScreen.
        if (targetTransform.Count == 2 && !splittingScreen)
        {
            splittingScreen = true;
            if (state) StartCoroutine(SplitCameras());
            else StartCoroutine(JoinCameras());
            isSplitscreen = state;

            // This invoke has no null check. It relies on OnEnable having subscribed at least one
            // handler.
            onSplitScreenSwitch.Invoke();

            // Joining the screens resets the camera swap made by CheckSwitchTargets, so player 0
            // drives camera 0 again.
            if (!state)
            {
                camerasFlipped = false;
                playerTargets[0].cameraID = 0;
                playerTargets[1].cameraID = 1;
            }
        }
    }

    /// <summary>
    /// Switch between full width (1 camera) and half width camera mode
    /// </summary>
    /// <param name="state">1-camera vs 2-camera mode</param>
    public void SetCameraFull(bool state)
    {
        if (state)
        {
            Rect r = theCameras[0].rect;
            r.width = 1f;
            theCameras[0].rect = r;
            // The far clip distance depends on the viewport width: 35 for a full-width view and 55
            // for a half-width view.
            theCameras[0].farClipPlane = 35;
        }
        else
        {
            Rect r = theCameras[0].rect;
            r.width = 0.5f;
            theCameras[0].rect = r;
            theCameras[0].farClipPlane = 55;
        }

        if (splitDivider != null) splitDivider.gameObject.SetActive(!state);
        ao[0].setup = false;
        if (onSplitScreenSwitch != null) onSplitScreenSwitch.Invoke();
    }

    /// <summary>
    /// Smoothly changes the camera rect width to 0.5f the current width
    /// </summary>
    /// <returns>The timer</returns>
    IEnumerator SplitCameras()
    {
        Rect r0 = theCameras[0].rect;
        Rect r1 = theCameras[1].rect;

        theCameras[1].enabled = true;

        splitDivider.gameObject.SetActive(true);

        float speed = 10f;
        // The loop ends when the width, rounded to whole percent, reaches 50, so any width from
        // 0.495 to 0.505 stops it. Exact 0.5 values are set after the loop because Lerp only
        // approaches the target.
        while (!Mathf.Approximately(Mathf.Round(r0.width * 100), 50))
        {
            r0.width = Mathf.Lerp(r0.width, 0.5f, Time.deltaTime * speed);
            r1.width = Mathf.Lerp(r1.width, 0.5f, Time.deltaTime * speed);
            r1.x = Mathf.Lerp(r1.x, 0.5f, Time.deltaTime * speed);

            theCameras[0].rect = r0;
            theCameras[1].rect = r1;

            // The mask cameras follow the same rects while splitting, so the masks stay aligned
            // with the views.
            maskCameras[0].rect = r0;
            maskCameras[1].rect = r1;
            yield return null;
        }

        float an = 0.5f;
        r1.width = an;
        an = 0.5f;
        r1.x = an;
        r0.width = an;
        theCameras[0].rect = r0;
        theCameras[1].rect = r1;

        maskCameras[0].rect = r0;
        maskCameras[1].rect = r1;

        // The menu keeps the far clip of 60 that AddCamera set.
        if (GM.inst.state != GameState.Menu)
        {
            theCameras[0].farClipPlane = 45;
            theCameras[1].farClipPlane = 45;
        }

        SetQuality((int)UserManager.master.s.quality);

        ao[0].setup = false;
        ao[1].setup = false;
        splittingScreen = false;
    }

    /// <summary>
    /// Resumes original camera rect before it was halved in SplitCameras IEnumerator
    /// </summary>
    /// <returns>The timer</returns>
    IEnumerator JoinCameras()
    {
        Rect r0 = theCameras[0].rect;
        Rect r1 = theCameras[1].rect;

        float speed = 10f;
        // The exit test mirrors SplitCameras, using 100 for full width. Unlike the split, the mask
        // camera rects are not updated here.
        while (!Mathf.Approximately(Mathf.Round(r0.width * 100), 100))
        {
            r0.width = Mathf.Lerp(r0.width, 1, Time.deltaTime * speed);

            r1.width = Mathf.Lerp(r1.width, 1, Time.deltaTime * speed);
            r1.x = Mathf.Lerp(r1.x, 0, Time.deltaTime * speed);

            theCameras[0].rect = r0;
            theCameras[1].rect = r1;

            for (int i = 0; i < 2; i++)
            {
                // Each camera target is indexed by the camera its player currently owns, so if the
                // cameras are flipped a player's own camera still slides to that player's co-op
                // target.
                _transform[playerTargets[i].cameraID].position = Vector3.Lerp(_transform[playerTargets[i].cameraID].position, localCoopTarget[i].position, Time.deltaTime * speed);
            }

            yield return null;
        }

        // Snap to exact full-screen values once the lerp ends, then turn off the second camera,
        // which now covers the same area.
        r0.width = r1.width = 1;
        r1.x = 0;

        theCameras[0].rect = r0;
        theCameras[1].rect = r1;

        theCameras[1].enabled = false;
        if (GM.inst.state != GameState.Menu) theCameras[0].farClipPlane = 35;
        splitDivider.gameObject.SetActive(false);

        SwitchFOW(false, 1);

        SetQuality((int)UserManager.master.s.quality);
        ao[0].setup = false;
        splittingScreen = false;
    }

    /// <summary>
    /// Sets the screen camera rect to be singular (single player; not co op) -- rect is all 'True'
    /// </summary>
    public void SetSingleScreen()
    {
        if (isSplitscreen)
        {
            // Stopping every coroutine also ends any split/join, snap or MoveCameraTo in progress,
            // so the flags are reset here by hand.
            StopAllCoroutines();
            isShaking[0] = false;
            isShaking[1] = false;
            theCameras[0].rect = new Rect(0f, 0f, 1f, 1f);
            splitDivider.gameObject.SetActive(false);
            isSplitscreen = false;
            splittingScreen = false;

            if (_transform.Count > 1)
            {
                CameraConnector cSplit = _transform[1].GetComponent<CameraConnector>();
                if (cSplit != null)
                {
                    cSplit.Disconnect();
                }
            }

            // This assumes slot 1 exists. The zoom lists only gain that slot in AddCamera.
            zoomPositionDelta.RemoveAt(1);
            zoomRotationDelta.RemoveAt(1);

            zoomPositionDelta[0] = new Vector3(0, 0.5f, 7.5f);
            zoomRotationDelta[0] = new Vector3(12, 0, 0);

            // The event fires before the index-1 targets are removed, so handlers still see both
            // entries.
            onSplitScreenSwitch.Invoke();

            if (targetTransform.Count > 1) targetTransform.RemoveAt(1);
            if (localCoopTarget.Count > 1) localCoopTarget.RemoveAt(1);
            if (playerTargets.Count > 1) playerTargets.RemoveAt(1);
        }
    }

    /// <summary>
    /// Switches the camera between overhead and game view. also manages mouse-pointer/mouse control state.
    /// </summary>
    /// <param name="state">If set to <c>true</c> set the overhead-camera to full-screen</param>
    public void SwitchToOverhead(bool state)
    {
        tweenTimer = 1f;
        if (state)
        {
            // The overhead view looks down at 70° pitch with yaw 0. OverheadCamera eases toward
            // this rotation every frame.
            overHeadRotation = Quaternion.Euler(70, 0, 0);
            RenderSettings.ambientLight = Color.white;
        }
        else
        {
            // Ambient light is forced to white while the map is open. Leaving the map hands
            // control back to the day/night manager.
            DayNightManager.inst.RestoreFromOverheadMap();
        }

        overHeadMode = state;
        // Modify the Layer Mask of overhead event
        UICamera uICam = theCameras[0].GetComponent<UICamera>();
        if (uICam != null) { uICam.eventReceiverMask = overheadEventMask; }

        // In split screen the overhead map takes the full width. Otherwise only the effect needs
        // to be set up again.
        if (isSplitscreen)
        {
            SetCameraFull(state);
        }
        else
        {
            ao[0].setup = false;
        }
    }

    /// <summary>
    /// Sets the environment fx for adventure (clouds atmosphere etc)
    /// </summary>
    /// <param name="state">If set to <c>true</c> create the cloud effects.. fx., rain drops and all that</param>
    /// <param name="cam">Camera Index</param>
    public void SetEvnEffects(bool state, int cam = 0)
    {
        // Cameras without an effects slot are ignored. fx_Snow_High.Count is used as the bound for
        // all the effect lists.
        if (cam >= fx_Snow_High.Count) return;

        if (state)
        {
            switch (AdventureManager.inst.currentAdventure.cachedEffectType[cam])
            {
                case 1: // Rain
                    // Intensity is clamped to 0.1 to 1 before scaling, so rain emits between 95
                    // and 950 particles per second. The other effects scale their base rate the
                    // same way.
                    fx_Rain[cam].emissionRate = 950 * Mathf.Clamp(AdventureManager.inst.currentAdventure.cachedEffectIntensity[cam], 0.1f, 1);
                    fx_Rain[cam].Play();
                    // Each effect case starts its own effect and stops all the others, so only one
                    // weather effect runs at a time. The null checks allow missing slots.
                    if (fx_Snow_High[cam]) fx_Snow_High[cam].Stop();
                    if (fx_Snow_Low[cam]) fx_Snow_Low[cam].Stop();
                    if (fx_Leaves[cam]) fx_Leaves[cam].SetState(20f, false);
                    if (fx_Rays[cam]) fx_Rays[cam].Stop();
                    if (fx_Dust[cam]) fx_Dust[cam].emit = false;
                    break;
                case 2: // Snow
                    fx_Snow_Low[cam].emissionRate = 350 * Mathf.Clamp(AdventureManager.inst.currentAdventure.cachedEffectIntensity[cam], 0.1f, 1);
                    fx_Snow_Low[cam].Play();
                    if (fx_Snow_High[cam]) fx_Snow_High[cam].Stop();
                    if (fx_Rain[cam]) fx_Rain[cam].Stop();
                    if (fx_Leaves[cam]) fx_Leaves[cam].SetState(20f, false);
                    if (fx_Rays[cam]) fx_Rays[cam].Stop();
                    if (fx_Dust[cam]) fx_Dust[cam].emit = false;
                    break;
                case 3: // Leaves
                    fx_Leaves[cam].SetState(15 * Mathf.Clamp(AdventureManager.inst.currentAdventure.cachedEffectIntensity[cam], 0.1f, 1), true);
                    if (fx_Rain[cam]) fx_Rain[cam].Stop();
                    if (fx_Snow_High[cam]) fx_Snow_High[cam].Stop();
                    if (fx_Snow_Low[cam]) fx_Snow_Low[cam].Stop();
                    if (fx_Rays[cam]) fx_Rays[cam].Stop();
                    if (fx_Dust[cam]) fx_Dust[cam].emit = false;
                    break;
                case 4: // Rays
                    fx_Rays[cam].emissionRate = 10 * Mathf.Clamp(AdventureManager.inst.currentAdventure.cachedEffectIntensity[cam], 0.1f, 1);
                    fx_Rays[cam].Play();
                    if (fx_Rain[cam]) fx_Rain[cam].Stop();
                    if (fx_Snow_High[cam]) fx_Snow_High[cam].Stop();
                    if (fx_Snow_Low[cam]) fx_Snow_Low[cam].Stop();
                    if (fx_Leaves[cam]) fx_Leaves[cam].SetState(20f, false);
                    if (fx_Dust[cam]) fx_Dust[cam].emit = false;
                    break;
                case 5: // Dust
                    fx_Dust[cam].maxEmission = 40 * Mathf.Clamp(AdventureManager.inst.currentAdventure.cachedEffectIntensity[cam], 0.1f, 1);
                    // Dust minimum emission is kept at 75% of the maximum. For example, an
                    // intensity of 0.5 gives a maximum of 20 and a minimum of 15.
                    fx_Dust[cam].minEmission = fx_Dust[cam].maxEmission * 0.75f;
                    fx_Dust[cam].emit = true;
                    if (fx_Rain[cam]) fx_Rain[cam].Stop();
                    if (fx_Snow_High[cam]) fx_Snow_High[cam].Stop();
                    if (fx_Snow_Low[cam]) fx_Snow_Low[cam].Stop();
                    if (fx_Leaves[cam]) fx_Leaves[cam].SetState(20f, false);
                    if (fx_Rays[cam]) fx_Rays[cam].Stop();
                    break;
                default:
                    if (fx_Rain[cam]) fx_Rain[cam].Stop();
                    if (fx_Snow_High[cam]) fx_Snow_High[cam].Stop();
                    if (fx_Snow_Low[cam]) fx_Snow_Low[cam].Stop();
                    if (fx_Leaves[cam]) fx_Leaves[cam].SetState(20f, false);
                    if (fx_Rays[cam]) fx_Rays[cam].Stop();
                    if (fx_Dust[cam]) fx_Dust[cam].emit = false;
                    break;
            }
        }
        else
        {
            if (fx_Rain[cam]) fx_Rain[cam].Stop();
            if (fx_Snow_High[cam]) fx_Snow_High[cam].Stop();
            if (fx_Snow_Low[cam]) fx_Snow_Low[cam].Stop();
            if (fx_Leaves[cam]) fx_Leaves[cam].SetState(20f, false);
            if (fx_Rays[cam]) fx_Rays[cam].Stop();
            if (fx_Dust[cam]) fx_Dust[cam].emit = false;
        }
    }

    #region Camera Adjustments

    /// <summary>
    /// Late Update acts as a manager script that instructs the camera relative to what state(s) the game is in.
    /// Runs after all scripts have updated, so the cameras follow the final positions of their targets.
    /// </summary>
    void LateUpdate()
    {
        // These guards leave the camera untouched until input, the master user and a character
        // exist.
        if (GM.isQuitting) return;
        if (IC.inst.masterID < 0) return;

        if (UserManager.master == null || UserManager.master.characters == null || UserManager.master.characters.Count == 0) return;

        if (GM.theCharacter == null) return;

        // With mouse input during play, the camera does not move while the pointer is over the UI.
        if (GM.theCharacter.inputMode == InputMode.Mouse && !GM.inst.state.Equals(GameState.Menu) && LevelManager.inst != null && LevelManager.inst._characters.Count > 0 && CheckUICollision()) return;

        // tweenTimer only counts down here. IsTweening reports true until it reaches 0, for
        // example for 1 s after SwitchToOverhead.
        if (tweenTimer > 0f) { tweenTimer -= Time.deltaTime; }

        if (GM.inst.state == GameState.Menu)
        {
            //Check for over head mode first before manually moving cameras
            if (overHeadMode)
            {
                OverheadCamera();
            }
            else
            {
                GameplayCamera();
            }
        }
        else if (GM.inst.state == GameState.Test || GM.inst.state == GameState.Game)
        {
            GameplayCamera();
        }
        else if (GM.inst.state == GameState.Editor && localCoopTarget[0] != null)
        {
            EditorCamera();
        }
    }

    /// <summary>
    /// Checks whether the pointer is over the UI (never while test-playing a level)
    /// </summary>
    /// <returns><c>true</c>, if UI collision was checked, <c>false</c> otherwise.</returns>
    public bool CheckUICollision()
    {
        if (LevelManager.inst != null)
        {
            // In the editor's test mode, UI hover never blocks camera input.
            if (LevelManager.inst.currentEditMode == EditModes.Test)
            {
                return false;
            }
            else
            {
                //This is for Arcade Gameplay Mode
                //This disables Use Item Buttons and Player Movement when over UI
                //Only allow interactions to go through if is NOT over UI or is on inventory screen
                return UICamera.isOverUI;
            }
        }
        else
        {
            return UICamera.isOverUI;
        }
    }

    /// <summary>
    /// Overhead camera. refer to OverheadCamera
    /// </summary>
    void OverheadCamera()
    {
        if (UIGalleryAdventure.inst.open) { return; }
        if (GM.theCharacter.inputMode == InputMode.Mouse)
        {
            //Detect if right mouse button is down, if so, also enable overhead movement panning
            ProcessMouseDragDetection();

            // Each wheel notch steps the map height between 45, 80 and 125, at most once every 0.5
            // s. Scrolling up from 125 goes to 80, and from 80 or below goes to 45.
            if (GM.GetMouseWheel() > 0.01f && lastZoom < Time.time)
            {
                if (maxMenuCamHeight > 80)
                {
                    maxMenuCamHeight = 80;
                }
                else
                {
                    maxMenuCamHeight = 45;
                }
                lastZoom = Time.time + 0.5f;
            }
            else if (GM.GetMouseWheel() < -0.01f && lastZoom < Time.time)
            {
                if (maxMenuCamHeight < 80)
                {
                    maxMenuCamHeight = 80;
                }
                else
                {
                    maxMenuCamHeight = 125;
                }
                lastZoom = Time.time + 0.5f;
            }

            float distance = 0;
            Vector3 touchPosition = Vector3.zero;
            if (Input.GetMouseButton(1))
            {
                Ray ray = theCameras[0].ScreenPointToRay(Input.mousePosition);
                groundPlane.Raycast(ray, out distance);
                touchPosition += ray.GetPoint(distance);
                // Panning moves the target by the difference between the ground point grabbed at
                // mouse-down and the point now under the cursor, so the grabbed spot stays under
                // the mouse. The result is clamped to the map bounds.
                Vector3 position = _transform[0].position + (touchDownPosition - touchPosition);
                position.x = Mathf.Clamp(position.x, MapManager.inst.mapBounds.min.x, MapManager.inst.mapBounds.max.x);
                position.z = Mathf.Clamp(position.z, MapManager.inst.mapBounds.min.z, MapManager.inst.mapBounds.max.z);
                _transform[0].position = position;
                dragDistance = Mathf.Max(dragDistance, Vector3.Magnitude(initalScreenTouch - theCameras[0].ScreenToViewportPoint(Input.mousePosition)));
            }
            else
            {
                dragDistance = 0f;
            }
            cameraRotate[0].rotation = Quaternion.Slerp(cameraRotate[0].rotation, overHeadRotation, Time.deltaTime * 5);
            // The camera arm's local z is the negative height, for example -45 at the closest
            // step.
            cameraPosition[0].localPosition = Vector3.Lerp(cameraPosition[0].localPosition, new Vector3(0, 0, -maxMenuCamHeight), Time.deltaTime * 7);
        }
        else if (GM.theCharacter.inputMode == InputMode.Controller)
        {
            //Stick clicks step the overhead camera height
            if (IC.inst.GetInput(GamePadInput.LEFTSTICK) && lastZoom < Time.time)
            {
                if (maxMenuCamHeight > 80)
                {
                    maxMenuCamHeight = 80;
                }
                else
                {
                    maxMenuCamHeight = 45;
                }
                lastZoom = Time.time + 0.5f;
            }
            else if (IC.inst.GetInput(GamePadInput.RIGHTSTICK) && lastZoom < Time.time)
            {
                if (maxMenuCamHeight < 80)
                {
                    maxMenuCamHeight = 80;
                }
                else
                {
                    maxMenuCamHeight = 125;
                }
                lastZoom = Time.time + 0.5f;
            }

            //Track position with a map marker indicator
            if (MapManager.inst != null && MapManager.inst.currentMarker != null)
            {
                positionMapDelta.x = MapManager.inst.currentMarker._transform.position.x;
                positionMapDelta.z = MapManager.inst.currentMarker._transform.position.z;
            }

            //Controller Only
            _transform[0].position = Vector3.Lerp(_transform[0].position, positionMapDelta, Time.deltaTime * IC.inst.GetTileNavigationTurbo());
            cameraRotate[0].rotation = Quaternion.Slerp(cameraRotate[0].rotation, overHeadRotation, Time.deltaTime * IC.inst.GetTileNavigationTurbo());
            cameraPosition[0].localPosition = Vector3.Lerp(cameraPosition[0].localPosition, new Vector3(0, 0, -maxMenuCamHeight), Time.deltaTime * IC.inst.GetTileNavigationTurbo() * 2f);
        }
    }

    /// <summary>
    /// Drives the camera in the level editor
    /// </summary>
    void EditorCamera()
    {
        //Since not using Cameraconnector, deal with this variable manually, it moves the camera around editor mode
        if (targetTransform.Count == 1 && targetTransform[0] != null)
        {
            // With exactly one target its position is followed. Otherwise the level's placement
            // indicator is followed.
            localCoopTarget[0].position = targetTransform[0].position;
        }
        else if (LevelManager.inst != null)
        {
            localCoopTarget[0].position = LevelManager.inst.indicator.position;
        }

        if (_transform[0] != null)
        {
            // The ground plane is rebuilt every frame from the current target height, as in Start.
            Vector3 groundNormal = new Vector3(0f, _transform[0].position.y, 0f);
            Vector3 groundPoint = new Vector3(0, 0, 0);
            groundPlane = new Plane(groundNormal, groundPoint);

            //This input mode is Mouse (or Keyboard) controled
            if (GM.theCharacter.inputMode == InputMode.Mouse)
            {
                // With mouse input the editor target is held at a fixed height.
                _transform[0].position = new Vector3(_transform[0].position.x, 1.203722f, _transform[0].position.z);

                ProcessMouseDragDetection();
                if (canRotate)
                {
                    Vector3 euler = rotationDelta[0];

                    // Holding Left Shift switches rotation from middle-button drags to
                    // right-button drags. Pitch is clamped to 20–85°.
                    euler.y += ((Input.GetKey(KeyCode.LeftShift) == true) ? rmbDelta.x : mmbDelta.x) * Time.deltaTime * -rotationMultiplier * 0.3f * UserManager.master.s.cameraRotSpeed[0];
                    euler.x = Mathf.Clamp(euler.x + ((Input.GetKey(KeyCode.LeftShift) == true) ? rmbDelta.y : mmbDelta.y) * Time.deltaTime * rotationMultiplier * 0.3f * UserManager.master.s.cameraRotSpeed[0], 20f, 85f);

                    rotationDelta[0] = euler;
                    cameraRotate[0].eulerAngles = rotationDelta[0];
                }

                // This temporarily zeroes the pitch to read a flat forward direction, then
                // restores it. The zoom below overwrites zoomPosition or leaves it unused.
                float tempPitch = cameraRotate[0].localEulerAngles.x;
                cameraRotate[0].localEulerAngles = new Vector3(0, cameraRotate[0].localEulerAngles.y, cameraRotate[0].localEulerAngles.z);
                Vector3 zoomPosition = cameraRotate[0].forward;
                cameraRotate[0].localEulerAngles = new Vector3(tempPitch, cameraRotate[0].localEulerAngles.y, cameraRotate[0].localEulerAngles.z);
                zoomPosition.y = cameraRotate[0].localEulerAngles.y;

                if (CheckUICollision() == false && canZoom)
                {
                    zoomPosition = cameraPosition[0].localPosition;

                    //Scroll zoom control
                    float scroll = 0;

                    scroll = GM.GetMouseWheel();

                    //Allow the ']' or '[' key being pressed for zooming in and out
                    if (scroll == 0)
                    {
                        if (Input.GetKey(KeyCode.RightBracket))
                        {
                            scroll = 0.1f;
                        }
                        else if (Input.GetKey(KeyCode.LeftBracket))
                        {
                            scroll = -0.1f;
                        }
                    }

                    // Zoom moves the arm's local z within maxZoomLevel to 2 (by default -40 to 2).
                    // The bracket keys stand in for a wheel value of ±0.1 when the wheel is idle.
                    zoomPosition.z = Mathf.Clamp(zoomPosition.z + (scroll * Time.deltaTime * 10) * zoomMultiplier * UserManager.master.s.cameraZoomSpeed[0], maxZoomLevel, 2f);
                    cameraPosition[0].localPosition = zoomPosition;
                }

                //Calculate drag translations
                float distance = 0;

                Vector3 touchPosition = Vector3.zero;
                // Right-drag pans only without Left Shift, because Shift+right-drag rotates. The
                // pan is clamped to the ground grid bounds.
                if (Input.GetMouseButton(1) && !Input.GetKey(KeyCode.LeftShift))
                {
                    Ray ray = theCameras[0].ScreenPointToRay(Input.mousePosition);

                    groundPlane.Raycast(ray, out distance);

                    touchPosition += ray.GetPoint(distance);
                    Vector3 position = _transform[0].position;

                    position += (touchDownPosition - touchPosition);

                    position.y = _transform[0].position.y;
                    position.x = Mathf.Clamp(position.x, LevelManager.inst._groundGrid.bounds.min.x, LevelManager.inst._groundGrid.bounds.max.x);
                    position.z = Mathf.Clamp(position.z, LevelManager.inst._groundGrid.bounds.min.z, LevelManager.inst._groundGrid.bounds.max.z);

                    _transform[0].position = position;
                    dragDistance = Mathf.Max(dragDistance, Vector3.Magnitude(initalScreenTouch - theCameras[0].ScreenToViewportPoint(Input.mousePosition)));
                }
                else
                {
                    dragDistance = 0f;
                }
            }
            else if (GM.theCharacter.inputMode == InputMode.Controller)
            {
                //Calculate Right stick translations
                Vector3 euler = rotationDelta[0];

                euler.y += IC.inst.GetAxisX(Sticks.Right) * Time.deltaTime * -rotationMultiplier * UserManager.master.s.cameraRotSpeed[0];
                euler.x = Mathf.Clamp(euler.x + IC.inst.GetAxisY(Sticks.Right) * Time.deltaTime * rotationMultiplier * UserManager.master.s.cameraRotSpeed[0], 20f, 85f);

                rotationDelta[0] = euler;
                cameraRotate[0].eulerAngles = rotationDelta[0];

                //Zoom for Controller
                Vector3 zoomVector = positionDelta[0];
                if (IC.inst.GetInput(GamePadInput.LEFTSTICK))
                {
                    // Clicking the left stick moves the zoom toward +2 and the right stick toward
                    // maxZoomLevel. The camera then eases to the new value.
                    zoomVector.z = Mathf.Clamp(zoomVector.z + Time.deltaTime * zoomMultiplier * UserManager.master.s.cameraZoomSpeed[0], maxZoomLevel, 2f);
                }
                else if (IC.inst.GetInput(GamePadInput.RIGHTSTICK))
                {
                    zoomVector.z = Mathf.Clamp(zoomVector.z - Time.deltaTime * zoomMultiplier * UserManager.master.s.cameraZoomSpeed[0], maxZoomLevel, 2f);
                }
                positionDelta[0] = zoomVector;

                cameraPosition[0].localPosition = Vector3.Lerp(cameraPosition[0].localPosition, positionDelta[0], Time.deltaTime * 5f);

                _transform[0].position = Vector3.Lerp(_transform[0].position, localCoopTarget[0].position, Time.deltaTime * IC.inst.GetTileNavigationTurbo());
            }
        }
    }

    /// <summary>
    /// Reads controller and mouse input to drive the player cameras in gameplay mode
    /// </summary>
    void GameplayCamera()
    {
        if (playerTargets.Count == 0)
        {
            if (GM.inst.state == GameState.Menu && !GM.inst.firstMenuSpawn)
            {
                _transform[0].position = GM.inst.cachedPlayerSpawnPos;
            }
            return;
        }

        for (int i = 0; i < actualCamera.Count; i++)
        {
            int controllerID = 0;

            // Camera slots without a player, target or inventory flag are skipped, so the loop
            // tolerates lists of different lengths.
            if (i >= playerTargets.Count || playerTargets[i] == null || i >= targetTransform.Count || targetTransform[i] == null || i >= inventoryZoom.Length) continue;
            controllerID = playerTargets[i].controllerID;

            if (!inventoryZoom[i])
            {
                if (GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)
                {
                    // In play the pivot sits further back in split screen (-11) than in full
                    // screen (-8).
                    if (isSplitscreen) cameraPivot[i].localPosition = Vector3.Lerp(cameraPivot[i].localPosition, new Vector3(0, 0, -11), Time.deltaTime * 5f);
                    else cameraPivot[i].localPosition = Vector3.Lerp(cameraPivot[i].localPosition, new Vector3(0, 0, -8), Time.deltaTime * 5f);
                }

                // Calculate Right stick translations
                Vector3 euler;

                if (canRotate)
                {
                    euler = rotationDelta[i];
                    euler.y += IC.inst.GetAxisX(controllerID,Sticks.Right) * Time.deltaTime * -rotationMultiplier;
                    // Pitch from the right stick is clamped to 20–85°. Yaw is unbounded.
                    euler.x = Mathf.Clamp(euler.x + IC.inst.GetAxisY(controllerID, Sticks.Right) * Time.deltaTime * rotationMultiplier, 20f, 85f);
                    rotationDelta[i] = euler;
                    cameraRotate[i].eulerAngles = rotationDelta[i];
                }
                else
                {
                    if (GM.inst.state != GameState.Menu)
                    {
                        // When rotation is locked during play, the pitch is raised to at least
                        // 50°. In the menu it eases toward 20°.
                        if (cameraRotate[i].eulerAngles.x < 50f)
                        {
                            Vector3 euler2 = new Vector3(50, cameraRotate[i].eulerAngles.y, cameraRotate[i].eulerAngles.z);
                            cameraRotate[i].eulerAngles = Vector3.Lerp(cameraRotate[i].eulerAngles, euler2, Time.deltaTime * 5);
                        }
                    }
                    else
                    {
                        cameraRotate[i].eulerAngles = Vector3.Lerp(cameraRotate[i].eulerAngles, new Vector3(20, cameraRotate[i].eulerAngles.y, cameraRotate[i].eulerAngles.z), Time.deltaTime * 5);
                    }
                }

                // After the inventory closes, the vignette and inventory light fade out. Both are
                // switched off below 0.11, and the effect is skipped once the value falls to 0.05.
                if (i < cameraV.Count && cameraV[i] != null && cameraV[i].enabled && vignetteTarget[i] > 0.05f)
                {
                    vignetteTarget[i] = Mathf.Lerp(vignetteTarget[i], 0f, Time.deltaTime * 10f);
                    cameraV[i].intensity = vignetteTarget[i];
                    if (UserManager.master.s.quality != GameQuality.Low) cameraV[i].blur = Mathf.Lerp(cameraV[i].blur, 0f, Time.deltaTime * 10f);

                    inventoryLight[i].intensity = Mathf.Lerp(inventoryLight[i].intensity, 0f, Time.deltaTime * 10f);
                    if (vignetteTarget[i] < 0.11f)
                    {
                        cameraV[i].enabled = false;
                        inventoryLight[i].enabled = false;
                    }
                }
                else
                {
                    vignetteTarget[i] = 0f;
                }

                if (canZoom)
                {
                    if (playerTargets[i] != null)
                    {
                        if (GM.theCharacter.inputMode == InputMode.Controller)
                        {
                            //Stick clicks zoom the camera in and out
                            if (IC.inst.GetInput(controllerID, GamePadInput.LEFTSTICK))
                            {
                                // Zoom during play is clamped to -20 to 2, independent of
                                // maxZoomLevel.
                                positionDelta[i] = new Vector3(positionDelta[i].x, positionDelta[i].y, Mathf.Clamp(positionDelta[i].z + Time.deltaTime * zoomMultiplier, -20f, 2f));
                            }
                            else if (IC.inst.GetInput(controllerID, GamePadInput.RIGHTSTICK))
                            {
                                positionDelta[i] = new Vector3(positionDelta[i].x, positionDelta[i].y, Mathf.Clamp(positionDelta[i].z - Time.deltaTime * zoomMultiplier, -20f, 2f));
                            }
                        }
                        else if (GM.theCharacter.inputMode == InputMode.Mouse)
                        {
                            positionDelta[i] = new Vector3(positionDelta[i].x, positionDelta[i].y, Mathf.Clamp((positionDelta[i].z + GM.GetMouseWheel() * 10 * zoomMultiplier), -20f, 2f));
                        }
                    }
                }
                else if (lastFocusTime[i] < RealTime.time)
                {
                    positionDelta[i] = new Vector3(positionDelta[i].x, positionDelta[i].y, Mathf.Lerp(positionDelta[i].z, CameraManager.inst.setZoomLevel, Time.deltaTime * 2f));
                }
                cameraPosition[i].localPosition = Vector3.Lerp(cameraPosition[i].localPosition, positionDelta[i], Time.deltaTime * 5f);
           }
            else
            {
                // Zoom and rotate into the inventory view
                cameraPivot[i].localPosition = Vector3.Lerp(cameraPivot[i].localPosition, new Vector3(0, 0, -10), Time.deltaTime * 5);

                cameraPosition[i].localPosition = Vector3.Lerp(cameraPosition[i].localPosition, zoomPositionDelta[i], Time.deltaTime * 5);
                cameraRotate[i].eulerAngles = Vector3.Lerp(cameraRotate[i].eulerAngles, zoomRotationDelta[i], Time.deltaTime * 5);

                // Opening the inventory fades the vignette toward 7 and stops once it passes 6.9.
                // It also raises the inventory light to 0.4.
                if (vignetteTarget[i] < 6.9f)
                {
                    vignetteTarget[i] = Mathf.Lerp(vignetteTarget[i], 7f, Time.deltaTime * 10);

                    cameraV[i].intensity = vignetteTarget[i];
                    if (UserManager.master.s.quality != GameQuality.Low) cameraV[i].blur = Mathf.Lerp(cameraV[i].blur, 2f, Time.deltaTime * 10);

                    inventoryLight[i].intensity = Mathf.Lerp(inventoryLight[i].intensity, 0.4f, Time.deltaTime * 10);
                }
                cameraPivotXdelta[i] = Mathf.LerpAngle(cameraPivotXdelta[i], 0f, Time.deltaTime * 5f);
            }
            Vector3 adjustedPos = targetTransform[i].position;

            // The followed height is clamped to -2 to 50, so a falling or launched target cannot
            // drag the camera away.
            adjustedPos.y = Mathf.Clamp(adjustedPos.y, -2f, 50);

            _transform[i].position = Vector3.Lerp(_transform[i].position, adjustedPos, Time.deltaTime * IC.inst.GetTileNavigationTurbo());

            //Setting the pivot to the local tilt for shaking and other particular movements
            if (GM.inst.state != GameState.Menu) cameraPivot[i].localEulerAngles = new Vector3(cameraPivotXdelta[i], 0f, 0f);
        }
    }


    /// <summary>
    /// Locks the camera (orientation properties (move, rotate, zoom))
    /// </summary>
    /// <param name="move">If set to <c>true</c> move.</param>
    /// <param name="rotate">If set to <c>true</c> rotate.</param>
    /// <param name="zoom">If set to <c>true</c> zoom.</param>
    public void SetLocks(bool move, bool rotate, bool zoom)
    {
        canMove = move;
        canRotate = rotate;
        canZoom = zoom;
    }

    public void SetInventoryZoom(bool state, int cam = 0)
    {
        if (state)
        {
            // The inventory view keeps the current yaw and roll and sets the pitch to 20°. The
            // vignette and light start from 0 so GameplayCamera can fade them in.
            zoomRotationDelta[cam] = new Vector3(20, cameraRotate[cam].eulerAngles.y, cameraRotate[cam].eulerAngles.z);

            cameraV[cam].intensity = 0f;
            cameraV[cam].blur = 0f;
            cameraV[cam].enabled = true;

            inventoryLight[cam].intensity = 0f;
            inventoryLight[cam].enabled = true;
        }

        inventoryZoom[cam] = state;
    }

    /// <summary>
    /// Gets the state of the inventory zoom of the camera  (inventory or map)
    /// </summary>
    /// <returns><c>true</c>, if inventory zoom was gotten, <c>false</c> otherwise.</returns>
    /// <param name="cam">Camera Index</param>
    public bool GetInventoryZoom(int cam = 0)
    {
        return inventoryZoom[cam];
    }

    /// <summary>
    /// Sets the zoom ... level~
    /// </summary>
    /// <param name="zoom">Zoom level variable used in the update</param>
    /// <param name="cam">Camera Index</param>
    public void SetZoom(float zoom, int cam = 0)
    {
        // A single zoom level is shared by all cameras. The cam argument is not used.
        setZoomLevel = zoom;
    }

    /// <summary>
    /// Mouse drag detection for the middle and right mouse buttons
    /// </summary>
    void ProcessMouseDragDetection()
    {

        if (isMiddleMouseDragging)
        {
            if (Input.GetMouseButton(2))
            {
                // The delta is the last position minus the current one, so dragging right gives a
                // negative x. Both deltas are reset to zero when the button is released.
                mmbDelta = mmbLastDragPos - Input.mousePosition;
                mmbLastDragPos = Input.mousePosition;
            }
            else
            {
                isMiddleMouseDragging = false;
                mmbLastDragPos = Vector3.zero;
                mmbDelta = Vector3.zero;
                if (LevelManager.inst != null)
                {
                    LevelManager.inst.OnMouseDrag(false);
                }
            }
        }
        else
        {
            if (Input.GetMouseButton(2))
            {
                isMiddleMouseDragging = true;
                mmbLastDragPos = Input.mousePosition;

                if (LevelManager.inst != null)
                {
                    LevelManager.inst.OnMouseDrag(true);
                }
            }
        }

        if (isRightMouseDragging)
        {
            if (Input.GetMouseButton(1))
            {
                rmbDelta = rmbLastDragPos - Input.mousePosition;
                rmbLastDragPos = Input.mousePosition;
            }
            else
            {
                isRightMouseDragging = false;
                rmbLastDragPos = Vector3.zero;
                rmbDelta = Vector3.zero;
                if (LevelManager.inst != null)
                {
                    LevelManager.inst.OnMouseDrag(false);
                }
            }
        }
        else
        {
            if (Input.GetMouseButton(1))
            {
                isRightMouseDragging = true;
                rmbLastDragPos = Input.mousePosition;
                rmbStartPos = rmbLastDragPos;
                rmbStartTime = Time.time;
                float distance;
                Ray ray = theCameras[0].ScreenPointToRay(Input.mousePosition);
                // The ground point under the cursor at mouse-down becomes the anchor for panning.
                // This must run before OverheadCamera and EditorCamera read touchDownPosition in
                // the same frame.
                groundPlane.Raycast(ray, out distance);
                touchDownPosition = ray.GetPoint(distance);
                initalScreenTouch = theCameras[0].ScreenToViewportPoint(Input.mousePosition);
                if (LevelManager.inst != null)
                {
                    LevelManager.inst.OnMouseDrag(true);
                }
            }
        }
    }

    /// <summary>
    /// Swaps the cameras of the two players depending on their positions relative to the camera angle
    /// </summary>
    void CheckSwitchTargets()
    {
        //Camera positioning to go behind p2 in split screen
        switch ((int)GetRotation())
        {
            case 0:
                if (targetTransform[0].position.x > targetTransform[1].position.x && !camerasFlipped)
                {
                    camerasFlipped = true;
                    playerTargets[0].cameraID = 1;
                    playerTargets[1].cameraID = 0;
                }
                else if (camerasFlipped)
                {
                    camerasFlipped = false;
                    playerTargets[0].cameraID = 0;
                    playerTargets[1].cameraID = 1;
                }
                break;
            case 90:
                if (targetTransform[0].position.z < targetTransform[1].position.z && !camerasFlipped)
                {
                    camerasFlipped = true;
                    playerTargets[0].cameraID = 1;
                    playerTargets[1].cameraID = 0;
                }
                else if (camerasFlipped)
                {
                    camerasFlipped = false;
                    playerTargets[0].cameraID = 0;
                    playerTargets[1].cameraID = 1;
                }
                break;
            case 180:
                if (targetTransform[0].position.x < targetTransform[1].position.x && !camerasFlipped)
                {
                    camerasFlipped = true;
                    playerTargets[0].cameraID = 1;
                    playerTargets[1].cameraID = 0;
                }
                else if (camerasFlipped)
                {
                    camerasFlipped = false;
                    playerTargets[0].cameraID = 0;
                    playerTargets[1].cameraID = 1;
                }
                break;
            case 270:
                if (targetTransform[0].position.z > targetTransform[1].position.z && !camerasFlipped)
                {
                    camerasFlipped = true;
                    playerTargets[0].cameraID = 1;
                    playerTargets[1].cameraID = 0;
                }
                else if (camerasFlipped)
                {
                    camerasFlipped = false;
                    playerTargets[0].cameraID = 0;
                    playerTargets[1].cameraID = 1;
                }
                break;
        }
    }
    #endregion

    /// <summary>
    /// Sets initial camera time
    /// </summary>
    public void SetCameraStart() { }

    /// <summary>
    /// Smoothly zooms the camera towards a focus distance taken from the focus curve
    /// </summary>
    /// <param name="amount">Amount of closeness to zoom in to</param>
    /// <param name="cam">Camera Index</param>
    public void SetFocusZoom(float amount, int cam = 0)
    {
        if (positionDelta.Count <= cam || lastFocusTime.Count <= cam)
        {
            return;
        }

        tempZ = positionDelta[cam];
        if (oldAmount != amount)
        {
            evalAmount = focusCurve.Evaluate(amount);
            oldAmount = amount;
        }

        //Main camera is pushed back more in the menu to have a broader view compared to during levels
        if (GM.inst.state == GameState.Menu)
        {
            tempZ.z = Mathf.Lerp(tempZ.z, evalAmount + 2f, Time.deltaTime * 2);
        }
        else
        {
            tempZ.z = Mathf.Lerp(tempZ.z, evalAmount, Time.deltaTime * 2);
        }

        positionDelta[cam] = tempZ;
        lastFocusTime[cam] = RealTime.time + 0.1f;
    }

    #region Camera Shake

    /// <summary>
    /// Shakes the camera affect once when dragon brat is beaten
    /// </summary>
    /// <param name="player">The player's camera</param>
    /// <param name="delay">Delay time before shake occurs</param>
    public void ShakeCameraDragon(int player, float delay)
    {
        if (UserManager.master.s.camShake)
        {
            StartCoroutine(ShakeCameraNow(player, delay, 0.5f, 1f));
        }
    }

    /// <summary>
    /// General camera shaking function (shakes at castle basement, during enemy charge etc)
    /// </summary>
    /// <param name="player">Player Index</param>
    /// <param name="delay">Time delay before execution of camera shake</param>
    /// <param name="mag">Magnitude of the camera shake -- how much does it rattle</param>
    /// <param name="dur">Duration of the camera during the shake</param>
    public void ShakeCamera(int player, float delay = 0f, float mag = 0.2f, float dur = 0.6f)
    {
        if (!UserManager.master.s.camShake)
        {
            return;
        }
        // Player indices are clamped to 0 or 1 to match the two-entry isShaking array.
        player = Mathf.Clamp(player, 0, 1);
        // A new shake is ignored while one is already running for that player. ShakeCameraDragon
        // bypasses this check.
        if (!isShaking[player])
        {
            StartCoroutine(ShakeCameraNow(player, delay, mag, dur));
        }
    }

    /// <summary>
    /// Shakes single player only
    /// </summary>
    /// <param name="player">Player Index</param>
    /// <param name="delay">Time delay before execution of camera shake</param>
    /// <param name="mag">Magnitude of the camera shake -- how much does it rattle</param>
    /// <param name="dur">Duration of the camera during the shake</param>
    public void ShakeSingleCamera(int player, float delay, float mag = 0.2f, float dur = 0.6f)
    {
        if (!UserManager.master.s.camShake)
        {
            return;
        }
        player = Mathf.Clamp(player, 0, 1);
        if (!isShaking[player])
        {
            StartCoroutine(ShakeSingleCameraNow(player, delay, mag, dur));
        }
    }

    /// <summary>
    /// IEnumerator function definition
    /// </summary>
    /// <returns>The camera now.</returns>
    /// <param name="player">Player Index</param>
    /// <param name="delay">Time delay before execution of camera shake</param>
    /// <param name="mag">Magnitude of the camera shake -- how much does it rattle</param>
    /// <param name="dur">Duration of the camera during the shake</param>
    IEnumerator ShakeCameraNow(int player, float delay, float mag = 0.2f, float dur = 0.6f)
    {
        isShaking[player] = true;
        yield return new WaitForSeconds(delay);

        if (isSplitscreen)
        {
            if (targetTransform[0] != null && targetTransform[1] != null)
            {
                // In split screen, players closer than 5 units both feel the shake. Otherwise only
                // the given player's camera shakes.
                if (Vector3.Distance(targetTransform[0].position, targetTransform[1].position) < 5f)
                {
                    if(actualCamera[0] != null) actualCamera[0].shake(dur, new Vector3(mag, mag, 0), GoShakeType.Position, 1, true);
                    if(actualCamera[1] != null)actualCamera[1].shake(dur, new Vector3(mag, mag, 0), GoShakeType.Position, 1, true);
                }
                else
                {
                    if(actualCamera[player] != null)actualCamera[player].shake(dur, new Vector3(mag, mag, 0), GoShakeType.Position, 1, true);
                }
            }
        }
        else
        {
            if(actualCamera[0] != null)actualCamera[0].shake(dur, new Vector3(mag, mag, 0), GoShakeType.Position, 1, true);
        }

        // The flag is cleared only after the delay plus the duration. For example, a delay of 0.2
        // s and the default duration of 0.6 s block further shakes for 0.8 s.
        yield return new WaitForSeconds(dur);
        isShaking[player] = false;
    }

    /// <summary>
    /// IEnumerator function definition for single camera shake
    /// </summary>
    /// <returns>The single camera now.</returns>
    /// <param name="player">Player Index</param>
    /// <param name="delay">Time delay before execution of camera shake</param>
    /// <param name="mag">Magnitude of the camera shake -- how much does it rattle</param>
    /// <param name="dur">Duration of the camera during the shake</param>
    IEnumerator ShakeSingleCameraNow(int player, float delay, float mag = 0.2f, float dur = 0.6f)
    {
        isShaking[player] = true;
        yield return new WaitForSeconds(delay);

        // The single-camera shake moves on the y axis only.
        actualCamera[player].shake(dur, new Vector3(0, mag, 0), GoShakeType.Position, 1, true);

        yield return new WaitForSeconds(dur);
        isShaking[player] = false;
    }
    #endregion

    #region Camera Rotation Calcs
    /// <summary>
    /// Gets the final rotation of the camera... also does the camera snapping pose ..90 degrees, 180, 270 and 0 degrees
    /// </summary>
    /// <param name="cam">Camera Index</param>
    /// <returns>The rotation</returns>
    public float GetRotation(int cam = 0)
    {
        // The yaw is rounded and sorted into four 90° sectors. Angles from 0 to 44 and above 325
        // give 0, while 325 itself falls into 270.
        float camAngle = Mathf.Round(cameraRotate[cam].localEulerAngles.y);

        if ((camAngle < 45) || (camAngle > 325)) { return 0; }
        else if (camAngle >= 45 && camAngle < 135) { return 90; }
        else if (camAngle >= 135 && camAngle < 225) { return 180; }
        else { return 270; }
    }

    /// <summary>
    /// The camera's core rotation. this is where 45 degree movement happens. Sets the cameras to be at their relative 45 degree snap values in which they assosciate with the direct degree-angles
    /// </summary>
    /// <param name="cam">Camera Index</param>
    /// <returns>The rotation</returns>
    public float GetRotation45(int cam = 0)
    {
        float camAngle = Mathf.Round(cameraRotate[cam].localEulerAngles.y);

        // Eight 45° sectors centered on multiples of 45, for example a yaw of 30 snaps to 45 and
        // 340 snaps to 0.
        if (camAngle < 22.5f || camAngle >= 337.5f) { return 0f; }
        else if (camAngle >= 22.5f && camAngle < 67.5f) { return 45f; }
        else if (camAngle >= 67.5f && camAngle < 112.5f) { return 90f; }
        else if (camAngle >= 112.5f && camAngle < 157.5f) { return 135; }
        else if (camAngle >= 157.5f && camAngle < 202.5f) { return 180f; }
        else if (camAngle >= 202.5f && camAngle < 247.5f) { return 225f; }
        else if (camAngle >= 247.5f && camAngle < 292.5f) { return 270f; }
        else if (camAngle >= 292.5f && camAngle < 337.5f) { return 315f; }
        else { return 270f; }
    }
    #endregion

    #region Dungeon Camera Manipulations

    /// <summary>
    /// Sets the camera for crafting mode
    /// </summary>
    /// <param name="cam">Camera Index</param>
    public void SetCraftCamera(int cam = 0)
    {
        canRotate = true;
        canZoom = true;

        Vector3 pos;

        //when exiting the initial game state and setting the level camera
        pos = positionDelta[cam];
        pos.z = 0;
        positionDelta[cam] = pos;
        cameraPosition[cam].localPositionTo(0.5f, positionDelta[cam], false);
        // Crafting resets the arm's z to 0 and opens the far clip to 100.
        theCameras[0].farClipPlane = 100;

    }

    /// <summary>
    /// Sets the camera for the game
    /// </summary>
    /// <param name="cam">Camera Index</param>
    public void SetGameCamera(int cam = 0)
    {
        movingCameraTo = false;
        // Clearing movingCameraTo ends the MoveCameraTo loop even if the coroutine keeps running.
        // StopCoroutine by name only stops coroutines started by name.
        StopCoroutine("MoveCameraTo");
        canRotate = false;
        canZoom = false;
        
        if (MarkerPlayerSpawn.inst != null && MarkerPlayerSpawn.inst.arrows.Length > 1)
        {
            Vector3 rot = rotationDelta[cam];
            // With spawn arrows present, the camera turns to a 50° pitch and takes its yaw from
            // the second arrow. This needs at least two arrows.
            rot.x = 50;
            rot.y = MarkerPlayerSpawn.inst.arrows[1].localEulerAngles.y;
            rotationDelta[cam] = rot;
            RotateTo(cameraRotate[cam], 0.5f, rotationDelta[cam], true);
            
            Vector3 pos = positionDelta[cam];
            pos.z = 0;
            positionDelta[cam] = pos;
        }

        cameraPosition[cam].localPositionTo(0.5f, positionDelta[cam], false);
        cameraRotate[cam].localPositionTo(0.5f, Vector3.zero, false);
        theCameras[0].farClipPlane = 35;
    }

    /// <summary>
    /// Moves the editor camera to the given position
    /// </summary>
    /// <param name="pos">Target position</param>
    public void PositionEditorCamera(Vector3 pos)
    {
        // With no adventure queued to load, the camera glides to the position. Otherwise it jumps
        // there immediately.
        if (string.IsNullOrEmpty(GM.inst.adventureToLoad))
        {
            StartCoroutine(MoveCameraTo(pos));
        }
        else
        {
            _transform[0].position = pos;
        }
    }

    /// <summary>
    /// Rotations the given Transform. Normalizes the destination angle based on local or global manipulation.
    /// </summary>
    /// <param name="t">Camera's transform/position</param>
    /// <param name="d">Duration to change rotation /s</param>
    /// <param name="r">Destination to rotate to</param>
    /// <param name="isLocal">If set to <c>true</c> is local.</param>
    void RotateTo(Transform t, float d, Vector3 r, bool isLocal = true)
    {
        GoTweenConfig Config = new GoTweenConfig();

        if (isLocal) { Config.localRotation(r); }
        else { Config.rotation(r); }

        Go.to(t, d, Config);
    }

    /// <summary>
    /// Moves the camera to the new position speciified (callable coroutine)
    /// </summary>
    /// <returns>The camera to.</returns>
    /// <param name="pos">Destination Vec3</param>
    IEnumerator MoveCameraTo(Vector3 pos)
    {
        movingCameraTo = true;
        if (GM.theCharacter.inputMode == InputMode.Mouse)
        {
            pos.y = 1.203722f;
        }
        // The glide stops within 0.3 units or when SetGameCamera clears movingCameraTo. With mouse
        // input the target height matches the editor's fixed height.
        while (Vector3.Distance(_transform[0].position, pos) > 0.3f && movingCameraTo)
        {
            _transform[0].position = Vector3.Lerp(_transform[0].position, pos, Time.deltaTime * 3f);
            yield return null;
        }
    }

    /// <summary>
    /// Destroys all targettable positions (for camera)
    /// </summary>
    public void DestroyTargets()
    {
        Debug.Log("DESTROY extra cameras");
        // Removing items shifts later entries down while i keeps increasing, so entries after a
        // removed one can be skipped.
        for (int i = 1; i < _transform.Count; i++)
        {
            if (_transform[i] != null)
            {
                targetTransform.RemoveAt(i);
                playerTargets.RemoveAt(i);
                _transform[i].SendMessage("Disconnect");
            }
        }
    }
    #endregion
}
