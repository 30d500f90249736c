/*
 * Places an enemy in the level editor and spawns the real enemy from it when play starts. While
 * enabled it counts itself in a static total and hooks its two event lists, on killed and on half
 * HP, into LevelManager's initialise, reset, check and lookup callbacks. Selecting a marker,
 * tracked through the static current, shows its wake-up circle, patrol route and event links, and
 * routes are built by pathfinding from the marker through each waypoint. OnEnterGameplay caches
 * the behaviour type and spawns, OnEnterCraft restores it and resets events, and a killed enemy
 * can respawn after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

public class EnemyMarker : Marker
{
    /// <summary>
    /// The marker currently selected in the editor, or null; SetSelected deselects the previous one
    /// before replacing it.
    /// </summary>
    public static EnemyMarker current;
    public EnemyType enemyType;
    public float difficultyPoints = 1;
    public int displayOrder = -1;
    public string enemyName = string.Empty;
    public string enemyDescription = string.Empty;
    public string enemyMeleeDescription = string.Empty;
    public string enemyRangedDescription = string.Empty;
    public int requiredPoints = 15;
    public float uiScaleFactor = 1;
    public float cardScaleFactor = 1;
    public float spawnRotationRange = 360;
    public bool canMove = true;
    public string enemyGameName = string.Empty;

    /// <summary>
    /// Replaced by a new default instance in Awake and by saved data in
    /// EnemyMarkerData.GetMarkerFromData.
    /// </summary>
    public EnemyBehaviourData enemyData = new EnemyBehaviourData();

    public bool isRandom;
    public Transform _transform;
    public Renderer cardTexture;
    public Transform card;
    public Transform lookAtPos;
	public GameObject directionArrow;
	public Renderer selectedVisual;
    public Seeker seeker;
	public EnemyController enemyPrefab;
    /// <summary>
    /// When non-empty, Spawn picks one entry at random and overwrites enemyPrefab with it on every
    /// spawn.
    /// </summary>
    public EnemyController[] enemyPrefabList;	//For enemies where the difficulty level picks the prefab
    public EnemyController spawnedEnemy;
    public bool respawning;
    public bool suspendSpawn;	//Multiples enemy spawns, so don't automatically spawn
    public VectorLine wakeupRadius;

    [InspectorNote("Enemy Icons", "")]
    public bool noteDiffLevels;
    public GameObject[] stackedIcons;
    public float stackHeightDiff = 0.5f;
    public GameObject[] diffLevels;
    public GameObject mutatorIcon;
	public Renderer keyIcon;
	public GameObject keyIconGo;
    UIEditorNameDisplay editorNameDisplay;

    [InspectorNote("Enemy Visual Options", "")]
    public bool noteVisuals;
    public List<Color> possibleColours = new List<Color>();
    public List<float> possibleSizes = new List<float>();
    public float defaultSize = 0.9f;
    public int defaultColourID;

    /// <summary>
    /// Only its y is ever written, so x and z stay zero; Update uses it to keep the card upright.
    /// </summary>
    Vector3 temp = Vector3.zero;

    /// <summary>
    /// Every subscription made here is removed in OnDisable, so only enabled markers answer
    /// LevelManager's event passes.
    /// </summary>
    void OnEnable()
    {
        numberEnemies++;
        if (UIEditorStats.inst != null)
        {
            UIEditorStats.inst.UpdateRatio(false);
        }
        UpdateIcons();

        LevelManager.onInitialiseEvents += InitialiseEvents;
        LevelManager.onResetEvents += ResetEvents;
        LevelManager.onCheckEvents += CheckEvents;
        LevelManager.getEventsWithTarget += GetEventsWithTarget;
        LevelManager.onPostInitialiseEvents += PostInitialiseEvents;
    }
    void OnDisable()
    {
        numberEnemies--;
        if (UIEditorStats.inst != null)
        {
            UIEditorStats.inst.UpdateRatio(false);
        }
        LevelManager.onInitialiseEvents -= InitialiseEvents;
        LevelManager.onResetEvents -= ResetEvents;
        LevelManager.onCheckEvents -= CheckEvents;
        LevelManager.getEventsWithTarget -= GetEventsWithTarget;
        LevelManager.onPostInitialiseEvents -= PostInitialiseEvents;
    }
    /// <summary>
    /// Falls back to 6 when there is no prefab or it has no awake collider, the same default
    /// SetSelected uses for the drawn circle.
    /// </summary>
    public float MaxWakeupRange
    {
        get
        {
            if (enemyPrefab != null && enemyPrefab.awakeCollider != null)
            {
                return enemyPrefab.awakeCollider.radius;
            }
            return 6;
        }
    }
    /// <summary>
    /// Passes both event lists, with this marker's object, into the shared result and sources
    /// lists.
    /// </summary>
    void GetEventsWithTarget(EventReceiver er, ref List<EventReference> result, ref List<GameObject> sources)
    {
        EventReceiver.GetReferencesWithTarget(enemyData.onKilled, gameObject, er, ref result, ref sources);
        EventReceiver.GetReferencesWithTarget(enemyData.onHalfHP, gameObject, er, ref result, ref sources);
    }

	void InitialiseEvents ()
	{
		EventReceiver.InitialiseEvents(enemyData.onKilled, gameObject);
		EventReceiver.InitialiseEvents(enemyData.onHalfHP, gameObject);
	}

    void PostInitialiseEvents()
    {
        EventReceiver.PostInitialiseEvents(enemyData.onKilled, gameObject);
        EventReceiver.PostInitialiseEvents(enemyData.onHalfHP, gameObject);
    }
    void ResetEvents()
    {
        EventReceiver.ResetEvents(enemyData.onKilled);
        EventReceiver.ResetEvents(enemyData.onHalfHP);
    }
    /// <summary>
    /// The lists are passed by ref, so the helper may assign new lists to these fields while
    /// clearing entries with the given id.
    /// </summary>
    void CheckEvents(int id)
    {
        EventReceiver.ClearEventsWithID(ref enemyData.onKilled, id);
        EventReceiver.ClearEventsWithID(ref enemyData.onHalfHP, id);
    }

    /// <summary>
    /// Discards the inspector-serialized behaviour data for a new default instance, so saved
    /// settings have to be applied afterwards. It also needs MarkerManager.inst and card to be set,
    /// and reparents the marker under the manager.
    /// </summary>
    void Awake()
    {
        if (selectedVisual != null)
            selectedVisual.enabled = false;

        enemyData = new EnemyBehaviourData();

		_transform = transform;
		_transform.parent = MarkerManager.inst.transform;
        cardTexture = card.GetComponent<Renderer>();
    }
    public override EnemyMarker _EnemyMarker
    {
        get { return this; }
    }
    /// <summary>
    /// Detaches from the old tile before attaching to the new one, then snaps to the new tile's top
    /// centre; newTile must not be null.
    /// </summary>
    public override void MoveMarker(Tile newTile)
    {
        //if the tile this marker is on exists
        if (tile != null)
        {
            //Remove the marker from the previous tile
            tile.RemoveEnemyMarker();
        }
        //Attach the marker to the new tile
        newTile.AttachMarker(this, true);
        tile = newTile;
        transform.position = tile._centerTop;
    }
    /// <summary>
    /// Caching the behaviour type lets OnEnterCraft put it back, so changes made to it during play
    /// do not carry into the editor.
    /// </summary>
    public override void OnEnterGameplay()
    {
        ToggleVisual(false);
		if (selectedVisual != null)
			selectedVisual.enabled = false;
        cachedBehaviourType = enemyData.behaviourType;
        hasCachedBehaviour = true;
        Spawn();
        HideNameDisplay();
    }
    bool hasCachedBehaviour;
    BehaviourType cachedBehaviourType;

	/// <summary>
	/// Acts only when this marker drops a key and is not a MINIBOSS. If another marker in
	/// EnemyManager drops the same key, this marker's key is cleared; otherwise each door prop
	/// requiring that key has its requirement set to 0 and this marker's key is cleared as well.
	/// The other branches only log why nothing was done.
	/// </summary>
	public void CheckKeyIsValid ()
	{
		if (enemyData != null && enemyData.dropsKey != 0 && enemyType != EnemyType.MINIBOSS)
		{
			//We have a key and type shouldn't have one! Revert
			bool hasMatch = false;
			Debug.LogWarning(string.Format("{0} has a key, but is type {1}. Attempting to strip...", enemyPrefab.name, enemyType));
			EnemyMarker match = null;
			for (int i = 0; i < EnemyManager.inst.enemyMarkers.Count; i++)
			{
				match = EnemyManager.inst.enemyMarkers[i];
				if (match != null && match != this && match.enemyData != null && match.enemyData.dropsKey == enemyData.dropsKey)
				{
					Debug.LogWarning(string.Format("{0} has a key of type {1}, which is the same as mine! Stripping my key", match.enemyPrefab.name, enemyData.dropsKey));
					enemyData.dropsKey = 0;
					hasMatch = true;
					break;
				}
			}
			if (!hasMatch)
			{
				Debug.LogWarning(string.Format("{0} has a key, but couldn't find any other enemies with that key. Attempting to look for doors...", enemyPrefab.name));
				//So we couldn't find other valid enemies, look for doors
				Prop p = null;
				bool hasKeyDoor = true;
				for (int i = 0; i < PropManager.inst._props.Count; i++)
				{
					p = PropManager.inst._props[i];
					if (p != null && p.type == PropType.DOOR && p._door != null && p._door.requiresKey == enemyData.dropsKey)
					{
						Debug.LogWarning(string.Format("Even though {0} is type {1} and shouldn't have the key, door {2} still requires it. Removing the key from {2} ...", enemyPrefab.name, enemyType, p._door.gameObject.name));
                        p._door.requiresKey = 0;
					}
				}
				if (hasKeyDoor)
				{
					Debug.LogWarning(string.Format("{0} is stripping key {1} since there are no doors that require it", enemyPrefab.name, enemyData.dropsKey));
					enemyData.dropsKey = 0;
				}
			}
		}
        else if (enemyData == null)
        {
            Debug.LogWarning(string.Format("Couldn't check {0}, it's data was null", enemyPrefab.name));
        }
        else if (enemyData.dropsKey == 0)
        {
            Debug.LogWarning(string.Format("Couldn't check {0}, it's key was 0", enemyPrefab.name));
        }
        else if (enemyType == EnemyType.MINIBOSS)
        {
            Debug.LogWarning(string.Format("Couldn't check {0}, it's type was Miniboss", enemyPrefab.name));
        }
        else
        {
            Debug.LogWarning(string.Format("Couldn't check {0}, no idea why", enemyPrefab.name));
        }
	}

    /// <summary>
    /// Destroys the name label object deployed in ShowNameDisplay.
    /// </summary>
    void OnDestroy()
    {
        enemyData = null;
        if (editorNameDisplay != null)
            Destroy(editorNameDisplay._gameObject);
    }
    /// <summary>
    /// Undoes OnEnterGameplay: shows the visual, restores the cached behaviour type once, resets
    /// both event lists and shows the name label again.
    /// </summary>
    public override void OnEnterCraft()
    {
        if (visual != null)
            visual.SetActive(true);
        if (hasCachedBehaviour)
        {
            enemyData.behaviourType = cachedBehaviourType;
            hasCachedBehaviour = false;
        }
        EventReceiver.ResetEvents(enemyData.onKilled);
        EventReceiver.ResetEvents(enemyData.onHalfHP);
        ShowNameDisplay();
    }
    /// <summary>
    /// Position of this marker in EnemyManager's list, or -1 when absent; Spawn sends it as the
    /// first spawn data item.
    /// </summary>
    public int arrayIndex
    {
        get
        {
            if (EnemyManager.inst.enemyMarkers.Contains(this))
                return EnemyManager.inst.enemyMarkers.IndexOf(this);
            else
                return -1;
        }
    }

    public void AssignTile(Tile theTile)
    {
        tile = theTile;
    }

    /// <summary>
    /// Summoned enemies return before both respawn and events. A respawn is scheduled 4 seconds
    /// later only when respawning is set and this client is master; onKilled fires only when
    /// fireEvents is true, and tile must be set for its _ID.
    /// </summary>
    public void OnEnemyKilled(EnemyController enemy, bool fireEvents)
    {
        //Summoned enemies shouldn't respawn and shouldn't trigger.
        if (enemy.isSummoned)
            return;
        if (respawning && PhotonNetwork.isMasterClient)	//enemy killed on this marker, respawn
		{
            StartCoroutine(DelaySpawn(4));
        }

        if (fireEvents)
        {
            EventReceiver.FireEvents(enemyData.onKilled, gameObject, tile._ID, false);
        }
    }

    /// <summary>
    /// The edit mode is checked after the wait, so a respawn scheduled in Test mode is skipped if
    /// the editor has left Test mode by then.
    /// </summary>
    IEnumerator DelaySpawn(float time)
    {
        yield return new WaitForSeconds(time);
        if (LevelManager.inst.currentEditMode == EditModes.Test)
        {
            Spawn();
        }
    }

    /// <summary>
    /// Does nothing while suspendSpawn is set. Because &amp;&amp; binds tighter than ||, the
    /// network check passes when offline, when online and inside the lobby, or on the master
    /// client. Spawn data starts with arrayIndex and a random int from -2 to 1, since the int
    /// Random.Range excludes its maximum, forced to 0 in tutorial stage 1; Defend enemies face
    /// startRot, others a random yaw below spawnRotationRange.
    /// </summary>
    public void Spawn()
    {
        if (suspendSpawn)
            return;

        if (enemyPrefabList.Length > 0)
        {
            enemyPrefab = enemyPrefabList[UnityEngine.Random.Range(0, enemyPrefabList.Length)];
        }
        if (PhotonNetwork.offlineMode || (NM.inst.isOnline && PhotonNetwork.insideLobby || PhotonNetwork.isMasterClient))	//if offline or in lobby we'll need to do stuff here
        {
            if (enemyPrefab != null)
            {
                object[] data = new object[] { arrayIndex, Random.Range(-2, 2), false, false, 999 };
                if (LevelManager.inst != null && LevelManager.inst.tutorialStage1)
                {
                    data[1] = 0;
                }
                NM.inst.Instantiate(enemyPrefab.gameObject.name,
                    transform.position,
                    Quaternion.Euler(0, enemyData.behaviourType == BehaviourType.Defend ? enemyData.startRot : Random.Range(0, spawnRotationRange), 0),
                    data);
            }
            else if (enemyName == "RANDOM")
            {
                // A RANDOM marker has no prefab of its own: it copies the markers registered under
                // its enemy type's name, drops other RANDOM markers and spawns a random one's
                // prefab. The tutorial override of the second data item is not applied on this
                // path.
                List<EnemyMarker> possibleEnemies = new List<EnemyMarker>(EnemyManager.inst._allEnemies[enemyType.ToString()]);
                possibleEnemies.RemoveAll(p => p.enemyName == "RANDOM");
                int randomInt = Random.Range(0, possibleEnemies.Count);
                EnemyMarker randomEnemy = possibleEnemies[randomInt];
                if (randomEnemy != null)
                {
                    if (randomEnemy.enemyPrefab != null)
                    {
                        string name = randomEnemy.enemyPrefab.gameObject.name;
                        object[] data = new object[] { arrayIndex, Random.Range(-2, 2), false, false, 999 };
                        NM.inst.Instantiate(name,
                            transform.position,
                            Quaternion.Euler(0, enemyData.behaviourType == BehaviourType.Defend ? enemyData.startRot : Random.Range(0, spawnRotationRange), 0),
                            data);
                    }
                    else
                    {
                        Debug.LogError("BAD PREFAB ON MARKER " + randomEnemy.name);
                        Debug.Break();
                    }
                }
                else
                {
                    Debug.LogError("BAD MARKER");
                    Debug.Break();
                }
            }
            else
            {
                Debug.LogError(name + " :: Enemy marker with no enemy prefab!");
            }
        }
    }
    /// <summary>
    /// Refreshes icons only when asked, but always updates the editor stats ratio, which needs
    /// UIEditorStats.inst to exist.
    /// </summary>
    public void SetDifficultyIcon(int oldDiff, bool updateIcons = true)
    {
        if (updateIcons)
        {
            UpdateIcons();
        }
        UIEditorStats.inst.UpdateRatio(false);
    }
    /// <summary>
    /// Difficulty below 0 shows diffLevels[0], above 0 shows diffLevels[1], and 0 hides both, so a
    /// non-empty array needs at least two entries. The mutator icon shows for Default in
    /// translucent white and for Suppress in translucent red. Key k is tinted with keyColors[k -
    /// 1], so key 1 uses the first colour.
    /// </summary>
    public void UpdateIcons()
    {
        if (enemyData != null)
        {
            if (diffLevels.Length > 0)
            {
                diffLevels[0].SetActive(enemyData.difficulty < 0);
                diffLevels[1].SetActive(enemyData.difficulty > 0);
            }
        }

        if (enemyData != null)
        {
            mutatorIcon.SetActive(enemyData.mutateType == MutateType.Default || enemyData.mutateType == MutateType.Suppress);
            if (mutatorIcon.activeInHierarchy)
            {
                Renderer mr = mutatorIcon.GetComponentInChildren<Renderer>();
                if (mr != null)
                {
                    mr.material.color = enemyData.mutateType == MutateType.Default ? new Color(1, 1, 1, 0.1f) : new Color(1, 0, 0, 0.1f);
                }
            }
        }
        else
        {
            mutatorIcon.SetActive(false);
        }
		if (enemyData.dropsKey > 0)
		{
			if (keyIcon != null)
			{
				keyIconGo.SetActive(true);
				keyIcon.material.SetColor("_Color", GM.inst.keyColors[enemyData.dropsKey - 1]);
			}
		}
		else
		{
			if (keyIcon != null)
			{
				keyIconGo.SetActive(false);
			}
		}

        // Active stacked icons are placed upward in array order, skipping hidden ones: with
        // stackHeightDiff 0.5 and the second of three hidden, the first sits at 0 and the third at
        // 0.5.
        float heightDiff = 0;
        for (int i = 0; i < stackedIcons.Length; i++)
        {
            if (stackedIcons[i].activeSelf)
            {
                stackedIcons[i].transform.localPosition = new Vector3(0, heightDiff, 0);
                heightDiff += stackHeightDiff;
            }
        }

		// The arrow shows only for Defend enemies and points along startRot, the same yaw Spawn
		// uses for them.
		if (directionArrow != null)
		{
			directionArrow.SetActive(enemyData.behaviourType == BehaviourType.Defend);
			if (directionArrow.activeInHierarchy)
			{
				directionArrow.transform.localEulerAngles = new Vector3(0, enemyData.startRot, 0);
			}
		}
    }
    void Start()
    {
        if (GM.inst.state == GameState.Editor)
        {
            ShowNameDisplay();
        }
    }

    List<GameObject> pathMarkers = new List<GameObject>();
    List<Vector3> path = new List<Vector3>();
    List<Vector3> positions = new List<Vector3>();
    /// <summary>
    /// If this marker is already current, it toggles its highlight and, when selecting, builds the
    /// patrol route on first use or redraws an existing one. Otherwise the previous current marker
    /// is deselected first, so its highlight and drawings are cleared before this one takes over.
    /// Deselecting hides the enemy control panel and clears the drawn path.
    /// </summary>
    public void SetSelected(bool state)
    {
        if (current == this)
        {
            if (selectedVisual != null)
                selectedVisual.enabled = state;
            current = state ? this : null;
            if (state)
            {
                if (path.Count == 0 && enemyData.pathLength > 0)
                {
                    BuildPatrolPaths();
                }
                else if (path.Count > 0)
                {
                    if (enemyData != null)
                    {
                        if (enemyData.behaviourType == BehaviourType.Patrol)
                        {
                            SendPatrolPath();
                        }
                    }
                }
            }
        }
        else
        {
            if (current != null)
                current.SetSelected(false);
            if (selectedVisual != null)
                selectedVisual.enabled = state;
            current = state ? this : null;
        }
        if (!state)
        {
            UIEnemyControlManager.inst.Show(false);
            EnemyManager.inst.ClearVectrocityPath();
        }
		if (state)
		{
			UIEnemyControlManager.inst.RefreshEnemy();
		}

        if (state)
        {
            if (wakeupRadius != null)
            {
                wakeupRadius.StopDrawing3DAuto();
            }
            // A wakeRadius of -1 means unset, so the circle uses the prefab's awake collider
            // radius, or 6 without one. The previous line stops drawing before a new one replaces
            // it.
            float wr = 6;
            if (enemyData.wakeRadius != -1)
            {
                wr = enemyData.wakeRadius;
            }
            else
            {
                if (enemyPrefab != null && enemyPrefab.awakeCollider != null)
                {
                    wr = enemyPrefab.awakeCollider.radius;
                }
            }

            // Sized for the 25 segments passed to MakeCircle below, with one point more than the
            // segment count.
            Vector3[] points = new Vector3[26];
            wakeupRadius = new VectorLine("Radius", points, Color.red, null, 2f, LineType.Continuous);
            wakeupRadius.MakeCircle(transform.position, Vector3.up, wr, 25, 0);
            wakeupRadius.Draw3DAuto();
        }
        else
        {
            if (wakeupRadius != null)
            {
                wakeupRadius.StopDrawing3DAuto();
            }
            wakeupRadius = null;
        }
        // Event links are drawn from current's transform, which is this marker whenever state is
        // true.
        if (state)
        {
            UIEventActionPicker.inst.EnableLines(current._transform, new List<EventReference>[] { enemyData.onKilled, enemyData.onHalfHP });
            EventReceiver.DisplayConnections(new List<EventReference>[] { enemyData.onKilled, enemyData.onHalfHP });
        }
        else
        {
            UIEventActionPicker.inst.DisableLines();
            EventReceiver.DisableAllConnections();
        }
    }
    /// <summary>
    /// Runs only outside Game and Test states; every third frame the card turns toward the first
    /// camera, then keeps only its yaw so it stays upright.
    /// </summary>
    void Update()
    {
        if (GM.isQuitting || GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)
        {
            return;
        }
        if (Time.frameCount % 3 == 0 && visual.activeSelf)
        {
            if (card != null)
            {
                card.LookAt(CameraManager.inst.actualCamera[0].position);
                temp.y = card.localEulerAngles.y;
                card.localEulerAngles = temp;
            }
        }
    }
    /// <summary>
    /// Steps startRot by 90 degrees and wraps: 270 + 90 becomes 0, while 90 - 90 becomes 360.
    /// </summary>
    public void RotateDirection(int direction)
    {
        //Used for defend enemies, rotate the enemy by 90 degree increments
        if (direction > 0)
        {
            enemyData.startRot += 90;
            if (enemyData.startRot >= 360)
            {
                enemyData.startRot = 0;
            }
        }
        else if (direction < 0)
        {
            enemyData.startRot -= 90;
            if (enemyData.startRot <= 0)
            {
                enemyData.startRot = 360;
            }
        }
        UpdateIcons();
    }
    /// <summary>
    /// The route is rebuilt even when the point was a repeat and nothing was added.
    /// </summary>
    public void AddPathPosition(Vector3 pos)
    {
        enemyData.AddPathPosition(pos);
        BuildPatrolPaths();
    }
    public void RemovePathPosition(Vector3 pos)
    {
        if (enemyData.RemovePath(pos))
        {
            BuildPatrolPaths();
        }
    }
    /// <summary>
    /// For non-patrol behaviour it empties the stored waypoints and the built route, then
    /// SendPatrolPath logs that there is none. Otherwise the route runs from the marker through
    /// each waypoint in order, back to the marker for Loop, while PingPong adds nothing. Each
    /// consecutive pair is pathfound and the pieces joined: two waypoints on a Loop give four
    /// positions and three legs, and a leg that returns null is skipped.
    /// </summary>
    public void BuildPatrolPaths()
    {
        if (enemyData.behaviourType != BehaviourType.Patrol)
        {
            enemyData.pathPositions.Clear();
            path.Clear();

            SendPatrolPath();

            return;
        }
        if (enemyData.pathLength > 0)
        {
            positions = new List<Vector3>();
            positions.Add(transform.position);
            for (int i = 0; i < enemyData.pathLength; i++)
            {
                positions.Add(enemyData.pathPositions[i]);
            }

            if (enemyData.patrolType == PatrolType.Loop)
            {
                //if loop, connect final pos to the first one
                positions.Add(transform.position);
            }
            else if (enemyData.patrolType == PatrolType.PingPong)
            {
            }
            path = new List<Vector3>();
            for (int i = 0; i < positions.Count - 1; i++)
            {
                List<Vector3> newPath = FeatherPath.inst.FindPath(positions[i], positions[i + 1], false);
                if (newPath != null)
                {
                    for (int i2 = 0; i2 < newPath.Count; i2++)
                    {
                        path.Add(newPath[i2]);
                    }
                }
            }

            if (enemyData != null)
            {
                if (enemyData.behaviourType == BehaviourType.Patrol)
                {
                    SendPatrolPath();
                }
            }
        }
    }
    /// <summary>
    /// Interior route points are written twice so the list holds each segment's two ends in turn:
    /// route A, B, C becomes A, B, B, C. Every point is raised 0.25 units, and the unpathed
    /// waypoint positions are passed alongside.
    /// </summary>
    void SendPatrolPath()
    {
        if (path.Count > 0)
        {
            List<Vector3> drawPath = new List<Vector3>();
            drawPath.Add(path[0]);
            for (int i = 1; i < path.Count - 1; i++)
            {
                drawPath.Add(path[i]);
                drawPath.Add(path[i]);
            }
            drawPath.Add(path[path.Count - 1]);
            Vector3 offset = new Vector3(0, 0.25f, 0);
            for (int i = 0; i < drawPath.Count; i++)
            {
                drawPath[i] += offset;
            }
            EnemyManager.inst.DrawVectrocityPath(drawPath.ToArray(), positions.ToArray());
        }
        else
        {
            uTools.Log("no patrol path", Color.red);
        }
    }
    /// <summary>
    /// Reverses only the stored waypoints; the built route is left as it was until BuildPatrolPaths
    /// runs again.
    /// </summary>
    public bool ReversePath()
    {
        if (enemyData != null)
        {
            return enemyData.ReversePath();
        }
        return false;
    }
    /// <summary>
    /// Deploys the label once and reuses it after that; an empty enemyGameName keeps it hidden.
    /// </summary>
    public void ShowNameDisplay()
    {
        if (editorNameDisplay == null)
        {
            editorNameDisplay = UIManager.inst.DeployEditorNameDisplay(_transform);
            editorNameDisplay.nameLabel.text = enemyGameName;
        }
        if (editorNameDisplay != null)
        {
            if (string.IsNullOrEmpty(enemyGameName))
            {
                editorNameDisplay.Toggle(false);
            }
            else
            {
                editorNameDisplay.nameLabel.text = enemyGameName;
                editorNameDisplay.Toggle(true);
            }
        }
    }
    void HideNameDisplay()
    {
        if (editorNameDisplay != null)
        {
            editorNameDisplay.Toggle(false);
        }
    }
    /// <summary>
    /// Raised in OnEnable and lowered in OnDisable, so it follows how many markers are enabled.
    /// </summary>
    public static int numberEnemies = 0;
}
