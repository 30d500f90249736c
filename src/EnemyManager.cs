/*
 * Keeps a single, scene-surviving registry of enemy prefabs, placed enemy markers and live enemy
 * controllers, and moves them between editing and play. Start groups the inspector-supplied marker
 * prefabs by enemy type, so AddEnemyMarker can instantiate them onto tiles.
 * NotifyMarkersGameModeStart builds a random pool of mutator types and lets markers enter
 * gameplay. AssignMutators then hands that pool out through RequestMutator. During play, Update
 * throttles UpdateEnemyStates, which caps attackers using the per-character encounter lists kept
 * by RegisterEncounterTarget and DeregisterEnemy; the remaining methods spawn drops, draw paths
 * and share a repath timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Vectrosity;

public class EnemyManager : MonoBehaviour {

    /// <summary>
    /// Stays false until Start has built _allEnemies, so other code can tell when the prefab lookup
    /// is ready.
    /// </summary>
    public bool enemiesReady;
    public static EnemyManager inst = null;
	/// <summary>
	/// Inspector-filled prefab list that Start reads once and then sets to null.
	/// </summary>
	public List<EnemyMarker> _cachedMarkers = new List<EnemyMarker>();
	public List<EnemyController> enemyList = new List<EnemyController>();
	public List<EnemyMarker> enemyMarkers = new List<EnemyMarker>();
	/// <summary>
	/// Time.time at the last RegisterPathReceived call; CanRepath stays false until
	/// minimumRepathTime seconds have passed since then.
	/// </summary>
	private float lastRepathTime = 0.0f;
	private float minimumRepathTime = 0.5f;
	public Material mutatorGlowMaterial, mutatorGlowMaterialSkin;
	/// <summary>
	/// Catalogue of mutator definitions that RequestMutator looks types up in; a type in
	/// availableMutators with no entry here makes the CanApplyTo call fail.
	/// </summary>
	public List<Mutator> allMutators = new List<Mutator>();
	/// <summary>
	/// Pool of mutator types for the current play session; duplicates are allowed, and each
	/// successful RequestMutator removes one occurrence.
	/// </summary>
	public List<MutatorType> availableMutators = new List<MutatorType>();

	public MutatorType debugMutatorType;
	public int forceDebugNumber = 0;
	public int totalGameLevel = 1;
	public EnemyMarker spawnedEnemyPreview = null;
	/// <summary>
	/// Marker prefabs keyed by the enemyType name string, each list sorted by displayOrder;
	/// AddEnemyMarker finds prefabs here by category and name.
	/// </summary>
	public SortedDictionary<string, List<EnemyMarker>> _allEnemies = new SortedDictionary<string, List<EnemyMarker>>();

    private VectorLine vpath;
    public Material vpathMaterial;
    public Transform vpathMarker;
    public List<GameObject> vpathMarkerList = new List<GameObject>();
    public GameObject[] enemyDropList;
	public Coins[] enemyCoinDropList;
	/// <summary>
	/// Probability from 0 to 1 that an unforced potion or coin drop happens; 0.1 gives a 10%
	/// chance.
	/// </summary>
	public float enemyDropChance = 0.1f;

	public GameObject[] keyPrefabs;

    /// <summary>
    /// Maps each character to the enemies currently targeting it; UpdateEnemyStates limits how many
    /// in each list attack at once.
    /// </summary>
    private Dictionary<CharController, List<EnemyController>> enemyEncounters = new Dictionary<CharController, List<EnemyController>>();

    public LayerMask player1Mask;
	public LayerMask player2Mask;
	public LayerMask temporaryCollisionIgnoreMask;

	/// <summary>
	/// Scales coin values; each coin drop lowers it by 0.05, kept within 0..1.
	/// </summary>
	public float coinMultiplier = 1;

    void Awake() {
        // The static instance is set in Awake, so it exists before other objects' Start;
        // DontDestroyOnLoad keeps the manager and its caches across scene loads.
        inst = this;
        DontDestroyOnLoad(this);
        enemiesReady = false;
    }

    // Use this for initialization
    void Start () {
		EnemyMarker eProp = null;
		string cat = string.Empty;
		LoadingIcon.inst.ForceRotate();
        if (_cachedMarkers.Count > 0) {
			for (int i = 0; i < _cachedMarkers.Count; i++) {
				eProp = _cachedMarkers[i];
				// Caches each prefab card's renderer before grouping.
				eProp.cardTexture = eProp.card.GetComponent<Renderer>();
				// The category key is the enum name as a string, which matches the cat argument
				// AddEnemyMarker expects.
				cat = eProp.enemyType.ToString();
				if (!_allEnemies.ContainsKey(cat)) {
					_allEnemies.Add(cat, new List<EnemyMarker>());
				}
				_allEnemies[cat].Add(eProp);
			}

		}
		_cachedMarkers.Clear();
		// From here on _cachedMarkers is null, so nothing can read it after Start.
		_cachedMarkers = null;

		foreach (KeyValuePair<string, List<EnemyMarker>> kv in _allEnemies) {
			// Orders each category by displayOrder, ascending, through SortOrder.
			kv.Value.Sort(new Comparison<EnemyMarker>(SortOrder));
		}

        enemiesReady = true;
    }

	public int SortOrder(EnemyMarker x, EnemyMarker y) {
        return x.displayOrder.CompareTo(y.displayOrder);
    }

    public void SpawnEnemies() {
		foreach (EnemyMarker marker in enemyMarkers) {
			if (marker != null) {
				marker.Spawn();
			}
		}
		// Spawners come from a static list on EnemySpawner; null entries are skipped.
		foreach(EnemySpawner sp in EnemySpawner.spawners) {
			if (sp != null) {
				sp.Spawn();
			}
		}
    }

	/// <summary>
	/// KillFromManager may remove entries from enemyList while this loop runs, so the list is
	/// walked from the end; the list is cleared regardless.
	/// </summary>
	public void KillAllEnemies() {
        for (int i = enemyList.Count - 1; i >= 0; i--) {
			if (enemyList[i] != null) {
                enemyList[i].KillFromManager();
            }
        }
        enemyList.Clear();
    }

	/// <summary>
	/// Unlike KillAllEnemies, this destroys only the network objects this client owns, through
	/// PhotonNetwork.Destroy. Enemies owned by other clients are dropped from enemyList but not
	/// destroyed here.
	/// </summary>
	public void KillAllEnemiesNOW () {
		for (int i = 0; i < enemyList.Count; i++) {
			if (enemyList[i] != null && enemyList[i]._pview.isMine) {
				PhotonNetwork.Destroy(enemyList[i].gameObject);
            }
        }
		enemyList.Clear();
	}

	// Update is called once per frame
	void Update () {
		// Nothing runs while quitting, before GM exists, or outside the Game and Test states.
		if (GM.isQuitting || GM.inst == null) {
			return;
		}
		if (GM.inst.state != GameState.Game && GM.inst.state != GameState.Test) {
			return;
		}

		// Update Combat Slots every so often
		if (Time.frameCount %10 == 0) {
			// Runs on every tenth frame, so about six times a second at 60 fps.
			UpdateEnemyStates();
		}


	}

    /// <summary>
    /// Makes two passes over enemyEncounters in the same enumeration order, so numHited[index]
    /// refers to the same character both times. The first pass counts the attackers for each
    /// character. The second pass promotes Holding enemies while fewer than 3 attack and demotes
    /// attackers while more than 3 do, skipping any enemy with ignoreHoldingPattern set. Example: 1
    /// attacker and 4 holders end with 3 attackers, and 5 attackers are cut down to 3.
    /// </summary>
    public void UpdateEnemyStates() {
        int[] numHited = new int[enemyEncounters.Count];
        int index = 0;
		foreach (KeyValuePair<CharController, List<EnemyController>> item in enemyEncounters) {
            for (int i = 0; i < item.Value.Count; i++) {
                if (item.Value[i] != null && item.Value[i].combatState == CombatState.Attacking) {
                    numHited[index]++;
                }
            }
            index++;
        }
        index = 0;
        foreach (KeyValuePair<CharController, List<EnemyController>> item in enemyEncounters) {
            for (int i = 0; i < item.Value.Count; i++) {
                if (numHited[index] < 3 && item.Value[i] != null && item.Value[i].combatState == CombatState.Holding && !item.Value[i].ignoreHoldingPattern) {
                    item.Value[i].combatState = CombatState.Attacking;
                    numHited[index]++;
                } else if (numHited[index] > 3 && item.Value[i] != null && item.Value[i].combatState == CombatState.Attacking && !item.Value[i].ignoreHoldingPattern) {
                    item.Value[i].combatState = CombatState.Holding;
                    numHited[index]--;
                }
            }
            index++;
        }
    }

    /// <summary>
    /// Counts placed markers whose data asks for Priority mutation; null markers or null data are
    /// skipped.
    /// </summary>
    public int GetNumberOfEnemiesMarkedForMutate() {
        int counter = 0;
        for (int i = 0; i < enemyMarkers.Count; i++) {
            if (enemyMarkers[i] != null &&  enemyMarkers[i].enemyData != null && enemyMarkers[i].enemyData.mutateType == MutateType.Priority) {
                counter++;
            }
        }
        return counter;
    }

	/// <summary>
	/// Same count as above, but for markers whose data is marked Suppress.
	/// </summary>
	public int GetNumberOfEnemiesMarkedForSuppress() {
        int counter = 0;
        for (int i = 0; i < enemyMarkers.Count; i++) {
            if (enemyMarkers[i] != null && enemyMarkers[i].enemyData != null && enemyMarkers[i].enemyData.mutateType == MutateType.Suppress) {
                counter++;
            }
        }
        return counter;
    }

    public void NotifyMarkersGameModeStart() {

        // Apply mutators

        int numMutatees = (int)(enemyMarkers.Count * ItemProgressManager.inst.GetMutatorsForLevel(GM.theCharacter.level) * ItemProgressManager.inst.GetMutatorsPerEnemyFloat(GM.theCharacter.level));

        // numMutatees is the marker count times the two level factors, truncated: 10 markers with
        // factors 0.5 and 1.5 give (int)7.5 = 7. The pool is rebuilt from empty each time.
        availableMutators = new List<MutatorType>();
        // Each pass rolls 0 to 100 and scans allMutators once from a random start, wrapping
        // around. Every mutator whose deployChance is at most the roll is added until the pool is
        // full. With a roll of 60, a deployChance of 30 is added and 75 is not.
        while (availableMutators.Count < numMutatees) {
            float diceRoll = UnityEngine.Random.Range(0.0f, 100.0f);
            int rnd = UnityEngine.Random.Range(0, allMutators.Count);
            for (int i = 0; i < allMutators.Count; i++) {
                rnd++;
                if (rnd >= allMutators.Count) { rnd = 0; }
                if (allMutators[rnd].deployChance <= diceRoll && availableMutators.Count < numMutatees) {
                    availableMutators.Add(allMutators[rnd].type);
                }
            }
        }

        // Notify Markers

        for (int i = 0; i < enemyMarkers.Count; i++) {
			// Runs before AssignMutators and the spawners; AssignMutators reads enemyList and each
			// enemy's parentMarker data.
			enemyMarkers[i].OnEnterGameplay();
		} 

        if (availableMutators.Count > 0) {
            AssignMutators();
        }

		foreach (EnemySpawner sp in EnemySpawner.spawners) {
			if (sp != null) {
				sp.Spawn();
			}
		}

        // Encounter lists start empty for every play session.
        enemyEncounters = new Dictionary<CharController, List<EnemyController>>();

    }

    /// <summary>
    /// Mutators are assigned only when offline, online while in the lobby, or as master client.
    /// Priority enemies are served first. Then an enemy is picked at random from enemyList on each
    /// iteration, skipping Suppress ones, so one enemy can be picked repeatedly until it holds
    /// maxMutateAmt mutators. Finally SetupMutators runs on every enemy that received at least one.
    /// </summary>
    private void AssignMutators() {
        int maxMutateAmt = ItemProgressManager.inst.GetMutatorsPerEnemy(GM.theCharacter.level);

        if (PhotonNetwork.offlineMode || (NM.inst.isOnline && PhotonNetwork.insideLobby) || PhotonNetwork.isMasterClient) {
            #region Cascade
            // Enemies flagged Priority are served first with a roll biased up by 20, so they tend
            // toward 2 or 3 mutators.
            List<EnemyController> numCascaders = new List<EnemyController>();
            for (int i = 0; i < enemyList.Count; i++) {
                if (enemyList[i] != null &&  enemyList[i].behaviourData != null && enemyList[i].behaviourData.mutateType == MutateType.Priority) {
                    numCascaders.Add(enemyList[i]);
                }
            }
            if (numCascaders.Count > 0) {
                int rnd = UnityEngine.Random.Range(0, numCascaders.Count);
                for (int i = 0; i < numCascaders.Count; i++) {
                    rnd++;
                    if (rnd >= numCascaders.Count) { rnd = 0; }
                    // The roll is raised by 20, so a base roll of 65 becomes 85 and yields 3;
                    // Mathf.Clamp then caps the count at maxMutateAmt.
                    int mutateAmt = GetRandomMutatorTarget(UnityEngine.Random.Range(0.0f, 100.0f) + 20.0f);
                    mutateAmt = Mathf.Clamp(mutateAmt, 0, maxMutateAmt);
                    for (int m = 0; m < mutateAmt; m++) {
                        // Stops adding once this enemy already holds mutateAmt mutators or the
                        // pool is empty.
                        if (availableMutators.Count > 0 && numCascaders[rnd].mutators.Count < mutateAmt) {
                            Mutator mut = RequestMutator(numCascaders[rnd].mutators, numCascaders[rnd]);
                            // A Teleporter is refused for an enemy whose marker data has onKilled
                            // or onHalfHP entries or a nonzero dropsKey. The type goes back into
                            // the pool and the next slot is tried.
                            if (mut != null && numCascaders[rnd] != null && numCascaders[rnd].parentMarker != null && numCascaders[rnd].parentMarker.enemyData != null && numCascaders[rnd].parentMarker.enemyData != null && mut.type == MutatorType.Teleporter) {
                                if (numCascaders[rnd].parentMarker.enemyData.onKilled.Count > 0 || numCascaders[rnd].parentMarker.enemyData.dropsKey != 0 || numCascaders[rnd].parentMarker.enemyData.onHalfHP.Count > 0) {
                                    availableMutators.Add(mut.type);
                                    continue;
                                }  
                            }
                            numCascaders[rnd].AddMutator(mut);
                        }
                    }
                }
            }
            #endregion
            for (int i = 0; i < enemyList.Count; i++) {
                // The enemy is chosen at random, not by i.
                int rnd = UnityEngine.Random.Range(0, enemyList.Count);
                // The roll is lowered by 10, so a base roll of 55 becomes 45 and yields 1 mutator;
                // only base rolls of 90 or more reach 3.
                int mutateAmt = GetRandomMutatorTarget(UnityEngine.Random.Range(0.0f, 100.0f) - 10.0f);
                mutateAmt = Mathf.Clamp(mutateAmt, 0, maxMutateAmt);
                for (int m = 0; m < mutateAmt; m++) {
                    if (availableMutators.Count > 0 && enemyList[rnd].mutators.Count < maxMutateAmt && enemyList[rnd].behaviourData.mutateType != MutateType.Suppress) {
                        Mutator mut = RequestMutator(enemyList[rnd].mutators, enemyList[rnd]);
                        // Same Teleporter rule as in the Priority phase.
                        if (mut != null && enemyList[rnd] != null && enemyList[rnd].parentMarker != null && enemyList[rnd].parentMarker.enemyData != null && enemyList[rnd].parentMarker.enemyData != null && mut.type == MutatorType.Teleporter) {
                            if (enemyList[rnd].parentMarker.enemyData.onKilled.Count > 0 || enemyList[rnd].parentMarker.enemyData.dropsKey != 0 || enemyList[rnd].parentMarker.enemyData.onHalfHP.Count > 0) {
                                availableMutators.Add(mut.type);
                                continue;
                            }
                        }
                        enemyList[rnd].AddMutator(mut);
                    }
                }
            }

            for (int i = 0; i < enemyList.Count; i++) {
                if (enemyList[i].mutators.Count > 0) {
                    enemyList[i].SetupMutators();
                }
            }
        }
    }

    /// <summary>
    /// Maps a roll to a mutator count. A roll of 80 or more gives 3, 50 up to 80 gives 2, and
    /// anything lower, including negative rolls, gives 1.
    /// </summary>
    private int GetRandomMutatorTarget(float diceRoll) {
        if (diceRoll >= 80.0f) {
            return 3;
        } else  if (diceRoll >= 50.0f)  {
            return 2;
        } else {
            return 1;
        }
    }

    /// <summary>
    /// Scans availableMutators once from a random start, wrapping around. It takes the first type
    /// the enemy doesn't already carry (checked against avoidTypes) whose definition accepts the
    /// target. Remove drops only the first matching occurrence, so duplicate types stay for later
    /// requests. If nothing qualifies, rType stays None, and the result is allMutators' entry for
    /// None, or null if there is none.
    /// </summary>
    public Mutator RequestMutator(List<Mutator> avoidTypes, EnemyController target) {
        if (availableMutators.Count == 0) {
            // NO MORE MUTATORS
            return null;
        }
        MutatorType rType = MutatorType.None;
        
        int rnd = UnityEngine.Random.Range(0, availableMutators.Count);
        for (int i = 0; i < availableMutators.Count; i++) {
            rnd++;
            if (rnd >= availableMutators.Count) { rnd = 0; }

            rType = availableMutators[rnd];
            if (avoidTypes.Find(p => p.type == rType) == null && allMutators.Find(p => p.type == rType).CanApplyTo(target)) {
                availableMutators.Remove(rType);
                break;
            } else {
                rType = MutatorType.None;
            }
        }

        return allMutators.Find(p => p.type == rType);
    }

    /// <summary>
    /// Called when returning to editing; null markers are skipped.
    /// </summary>
    public void NotifyMarkersCraftModeStart() {
        for (int i = 0; i < enemyMarkers.Count; i++) {
			if (enemyMarkers[i] != null) {
				enemyMarkers[i].OnEnterCraft();
			}
        } 
    }

	/// <summary>
	/// With lastRepathTime at zero, CanRepath becomes true as soon as Time.time passes
	/// minimumRepathTime.
	/// </summary>
	public void ResetManager() {
		lastRepathTime = 0;
	}

	#region Repath token
	/// <summary>
	/// With the 0.5 default and a path received at 12.0, this turns true after 12.5.
	/// </summary>
	public bool CanRepath() {
		return lastRepathTime + minimumRepathTime < Time.time;
	}
	public void RegisterPathReceived() {
		lastRepathTime = Time.time;
	}
	#endregion

	/// <summary>
	/// Queues every marker object for destruction, then replaces the list rather than clearing it.
	/// </summary>
	public void DestroyAllMarkers() {
		for (int i = 0; i < enemyMarkers.Count; i++) {
			if (enemyMarkers[i] != null) {
                Destroy(enemyMarkers[i].gameObject);
            }
        } 
		enemyMarkers = new List<EnemyMarker>();
	}

	/// <summary>
	/// Places the prefab currently selected in the enemy sample UI; returns null unless toolbar 5
	/// has a cached sample.
	/// </summary>
	public EnemyMarker AddEnemyMarker(Tile theTile, EnemyBehaviourData data, bool isNew = true) {
        if (UIToolbar.toolbars[5].cachedEnemySample != null) {
            return AddEnemyMarker(UIEnemySample.selectedItemName, UIEnemySample.selectedItemCategory, theTile, data, isNew);
        }
        return null;  
	}

	/// <summary>
	/// Looks the prefab up by category, then by name, and for new placements refuses it when
	/// LevelManager reports too few building points. The instance is created at the tile's top
	/// centre, added to enemyMarkers and attached to the tile, and its requiredPoints are charged.
	/// isNew is passed on to the tile and here gates only the points check.
	/// </summary>
	public EnemyMarker AddEnemyMarker(string propname, string cat, Tile theTile, EnemyBehaviourData data, bool isNew = true) {
		if (_allEnemies.ContainsKey(cat)) {
			EnemyMarker ePropObj = _allEnemies[cat].Find(x => (x).name == propname);
			if (ePropObj != null) {
				if (isNew && LevelManager.inst != null && !LevelManager.inst.CanAdd(ePropObj.requiredPoints)) {
					UIEditorErrorPanel.inst.AddError("INSUFFICIENT BUILDING POINTS");
					return null;
				}

				EnemyMarker epMarker = Instantiate(ePropObj, theTile._centerTop, Quaternion.identity) as EnemyMarker;
				if (epMarker != null) {
					// Only set if this is the Active Palette
					if (LevelManager.inst != null && LevelManager.inst.currentEditSubMode == EditSubModes.Enemies) {
						SetCurrentProp(epMarker);
                    }
                    epMarker.AssignTile(theTile);
					epMarker.enemyType = ePropObj.enemyType;
					epMarker.name = ePropObj.name;
					EnemyManager.inst.enemyMarkers.Add(epMarker);
					theTile.AttachMarker(epMarker, isNew);
					if (LevelManager.inst != null) {
						LevelManager.inst.AddPoints(epMarker.requiredPoints);
                    }
					if (UIEditorStats.inst != null) {
						UIEditorStats.inst.UpdateRatio(false);
                    }
				}
                return epMarker;
			} else {
				Debug.LogError("Failed to fetch EnemyMarker of type: " + propname);
			}
		} else {
			Debug.LogError("EnemyMarker Category " + cat + " does not exist!");
		}
		return null;
    }

	/// <summary>
	/// Mirrors AddEnemyMarker: detaches the marker from its tile, unregisters it, refunds
	/// requiredPoints and destroys the object.
	/// </summary>
	public void RemoveEnemyMarker(EnemyMarker p) {
		if (p != null) {
			if (p.tile != null) {
				p.tile.RemoveEnemyMarker();
			}
			if (enemyMarkers.Contains(p)) {
				enemyMarkers.Remove(p);
            }
            LevelManager.inst.RemovePoints(p.requiredPoints);
            Destroy(p.gameObject);
        }
	}

	public void SetCurrentProp(EnemyMarker item) {
        item.SetSelected(true);
    }

	#region Vectrocity
	/// <summary>
	/// Replaces any previous path. It draws thePath as a 3D line of width 10 that Vectrosity keeps
	/// redrawing, then places a marker 0.25 units above each control point, parented to this
	/// manager.
	/// </summary>
	public void DrawVectrocityPath(Vector3[] thePath, Vector3[] controlPoints) {
		ClearVectrocityPath();

		vpath = new VectorLine("3DLine", thePath, vpathMaterial, 10.0f);
		vpath.Draw3DAuto();

		// ClearVectrocityPath destroys the old marker objects but leaves the list, so the list is
		// emptied here before refilling.
		vpathMarkerList.Clear();

		Vector3 offset = new Vector3(0, 0.25f, 0);
		foreach (Vector3 point in controlPoints) {
			Transform go = Instantiate(vpathMarker, point + offset, Quaternion.identity) as Transform;
			go.parent = transform;
			vpathMarkerList.Add(go.gameObject);
		}
	}

	public void ClearVectrocityPath() {
		if (vpath != null) {
			VectorLine.Destroy(ref vpath);
		}
		foreach (GameObject g in vpathMarkerList) {
			Destroy(g);
		}

		vpath = null;

	}
	#endregion

    /// <summary>
    /// Removes the enemy from enemyList and from every character's encounter list; an unregistered
    /// enemy leaves both unchanged.
    /// </summary>
    public void DeregisterEnemy(EnemyController enemy) {
        if (enemyList.Contains(enemy)) {
            enemyList.Remove(enemy);
        }
        foreach (KeyValuePair<CharController, List<EnemyController>> item in enemyEncounters) {
            if (item.Value.Contains(enemy)) {
                item.Value.Remove(enemy);
            }
        }
    }

    /// <summary>
    /// Moves an enemy from old's encounter list to newChar's, creating either list on demand.
    /// Either character may be null: a null old records a first target, and a null newChar only
    /// removes the enemy from old's list.
    /// </summary>
    public void RegisterEncounterTarget(CharController old, CharController newChar, EnemyController enemy) {
        if (old != null && !enemyEncounters.ContainsKey(old)) {
            enemyEncounters.Add(old, new List<EnemyController>());
        }
        if (old != null && enemyEncounters[old].Contains(enemy)) {
            enemyEncounters[old].Remove(enemy);
        }
        if (newChar != null && !enemyEncounters.ContainsKey(newChar)) {
            enemyEncounters.Add(newChar, new List<EnemyController>());
        }
        if (newChar != null && !enemyEncounters[newChar].Contains(enemy)) {
            enemyEncounters[newChar].Add(enemy);
        }
    }

    public void OnCharacterJoined(CharController controller) {
        if (LevelManager.inst == null) {
            return;
        }
		int avgLevel = 0;
		// In a room, the level comes from the "L0" custom property, and it stays 0 if that
		// property is missing; offline, the local character's level is used.
		if (PhotonNetwork.room != null) {
			if (PhotonNetwork.room.customProperties.ContainsKey("L0")) {
				avgLevel = (int)PhotonNetwork.room.customProperties[ "L0" ];
            } else {
                Debug.LogError("NO MASTER LEVEL IN ROOM PROPERTIES!!!");
            }
        } else {
            avgLevel = GM.theCharacter.level;
        }
        Debug.Log(string.Format("Rebalancing game. Characters: {0} Avg level {1}", LevelManager.inst._characters.Count, avgLevel));

        totalGameLevel = avgLevel;
        UpdateEnemyStats();
    }

    /// <summary>
    /// Each enemy's level is totalGameLevel plus its own levelOffset, clamped to 1..100: level 5
    /// with offset -7 gives 1, and level 98 with offset 4 gives 100.
    /// </summary>
    public void UpdateEnemyStats() {
        for (int i = 0; i < enemyList.Count; i++) {
			if (enemyList[i] != null) {
				enemyList[i].enemyLevel = Mathf.Clamp(totalGameLevel + enemyList[i].levelOffset, 1, 100);
				enemyList[i].UpdateStats();
			}
        }
    }

    public GameObject DropPotion(Vector3 pos, bool force = false, bool chest = false) {
        // Drops only when the roll is under enemyDropChance, or whenever force is set; the new
        // object is registered with LevelManager as play-only.
        if (UnityEngine.Random.Range(0.0f,1.0f) < enemyDropChance || force) {
            GameObject item = enemyDropList.GetRandom<GameObject>();
            if (item != null) {
                GameObject newItem = Instantiate(item, pos, item.transform.rotation) as GameObject;
                LevelManager.inst.AddPlayOnlyGameObject(newItem);
                return newItem;
            } else {
                Debug.LogError("Could not find an item to drop");
            }
        }
        return null;  
    }

	public GameObject DropPotion(Vector3 pos, int type) {
		// Out-of-range indices snap to the nearest end: with 4 prefabs, type 9 drops entry 3 and
		// -2 drops entry 0.
		type = Mathf.Clamp(type, 0, enemyDropList.Length - 1);
		GameObject item = enemyDropList[type];
		if (item != null) {
			GameObject newItem = Instantiate(item, pos, item.transform.rotation) as GameObject;
			LevelManager.inst.AddPlayOnlyGameObject(newItem);
			return newItem;
		} else {
			Debug.LogError("Could not find an item to drop");
		}
		return null;  
	}

	/// <summary>
	/// Each successful drop scales the coin's value by coinMultiplier and the level gold
	/// multiplier, truncates it and keeps at least 1, then lowers coinMultiplier by 0.05. Example:
	/// value 10, multiplier 1 and gold factor 1.5 give 15; the next coin uses 0.95 and gets 14.
	/// </summary>
	public Coins DropCoins(Vector3 pos, bool force = false) {
        if (UnityEngine.Random.Range(0.0f, 1.0f) < enemyDropChance || force) {
            Coins item = enemyCoinDropList.GetRandom<Coins>();
            if (item != null) {
                Coins newItem = Instantiate(item, pos, item._transform.rotation) as Coins;
                newItem.value = Mathf.Clamp((int)(newItem.value * coinMultiplier * ItemProgressManager.inst.GetGoldMultiplier(GM.theCharacter.level)), 1, int.MaxValue);
                coinMultiplier = Mathf.Clamp(coinMultiplier - 0.05f, 0.0f, 1.0f);
                LevelManager.inst.AddPlayOnlyGameObject(newItem.gameObject);
                return newItem;
            } else {
                Debug.LogError("Could not find an item to drop");
            }
        }
        return null;
    }

	public GameObject DropKey(Vector3 pos, int type) {
		// Only indices 1 through Length - 1 spawn a key; 0 and out-of-range values return null.
		if (type < keyPrefabs.Length && type > 0) {
			GameObject newItem = Instantiate(keyPrefabs[type], pos, keyPrefabs[type].transform.rotation) as GameObject;
            LevelManager.inst.AddPlayOnlyGameObject(newItem);
            return newItem;
		}
		return null;
	}

    public void NumberPopup(string val, Color textColor, Vector3 pos, float distanceMultiplier = 1.0f, float scale = 1.0f) {
		// Show on all Clients' screens
		for (int i = 0; i < LevelManager.inst._characters.Count; i++) {
			// Only characters controlled on this machine get a popup, and each popup moves
			// relative to that character's camera; a null from the pool means none is shown.
			if (LevelManager.inst._characters[i].rpgCharacter.isLocal) {
				Multiplier num = PoolManager.inst.GetNumber();
				if (num != null) {
					num.transform.position = pos;
					num.transform.localScale = Vector3.one * scale;
					num.textMesh.text = val;
					num.textMesh.color = textColor;
					num.InitialiseMove(LevelManager.inst._characters[i].rpgCharacter.cameraID, distanceMultiplier);
				}
			}
		}
    }

	/// <summary>
	/// Calls WalkTo toward the current target again for every pathfinding enemy whose path passes
	/// through point. Setting j to 100000 ends the scan at the first match, so each enemy repaths
	/// at most once.
	/// </summary>
	public void CheckPathsAreStillValid(Vector3 point) {
		if (enemyList == null) {
			return;
		}
		EnemyController e = null;
		for (int i = 0; i < enemyList.Count; i++) {
			e = enemyList[i];
			if (e != null && e.IsPathfinding && e.path != null && e.path.Count > 0) {
				for (int j = 0, count = e.path.Count; j < count; j++) {
                    if (e.path[j] == point) {
						j = 100000; // BreakOut
						e.WalkTo(e.currentTarget);
					}
				} 
			}
		}
	}
}
