/*
 * Runs one end of a linked pair of teleport pads. ConnectTo links the two ends and gives the
 * partner the same use and the opposite transit role. OnEnterCraft and OnEnterGameplay switch the
 * pair between editing, where the link is drawn as a line, and play, where SetState enables the
 * pads and enemy pathfinding gets a link. Teleport runs a timed coroutine: it disables both
 * triggers, flashes both ends, moves the rigidbody, syncs the move over the network, moves the
 * camera for instant transfers, then re-enables everything and fires onTeleported. The event hooks
 * are subscribed to LevelManager's static events while the component is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

public class Teleporter : MonoBehaviour {
    /// <summary>
    /// Its tile supplies the pathfinding node, the top-centre fallback destination, the walkability
    /// flag and the event ID.
    /// </summary>
    public Prop _prop;
    public TeleportUse use=TeleportUse.Everyone;
    public Teleporter connection;
    public new Collider trigger;
    public TeleportType teleportType;
    public TransitType transitType=TransitType.Bidirectional;
    /// <summary>
    /// Written only by SetState, and required by both canBeUsed properties.
    /// </summary>
    public bool isEnabled;
    /// <summary>
    /// Set by Teleport and cleared near the end of TeleportNow; checked on both ends so a pair runs
    /// one transfer at a time.
    /// </summary>
    public bool isTeleporting;
    public ParticleSystem flashParticles;
    public Light flashLight;
    public GameObject visualOn;
    public GameObject visualOff;
    /// <summary>
    /// Where an entity arriving at this end is placed; when null, the tile's top centre is used
    /// instead.
    /// </summary>
    public Transform teleportToLocation;
    public bool hideTopOfLocation;
    /// <summary>
    /// Cached from the last raycast hit in SetTopTile and kept when a later raycast misses.
    /// </summary>
    private Tile tileToHideTop;
    public GameObject innerGround;
    private Renderer innerRenderer;
    public InteractiveObject interactiveObject;

    [HideInInspector]
    public bool eventDriven;
    /// <summary>
    /// Fired once at the end of every transfer that starts at this end.
    /// </summary>
    public List<EventReference> onTeleported = new List<EventReference>();

	[InspectorNote("Connectors", "")] public bool noteConnectors;
    public GameObject triggerConnector;
    private VectorLine spawnedLine;

    public AudioClip[] useSFX;

    /// <summary>
    /// The connector starts hidden; only OnEnterCraft or ConnectTo shows it.
    /// </summary>
    void Awake() {
        ShowConnection(false);
        if (innerGround != null)
            innerRenderer = innerGround.GetComponent<Renderer>();
    }

	void OnEnable() {
		// OnDisable removes exactly these five handlers, so a disabled pad no longer receives
		// LevelManager event calls.
		LevelManager.onInitialiseEvents += InitialiseEvents;
        LevelManager.onPostInitialiseEvents += PostInitialiseEvents;
		LevelManager.onResetEvents += ResetEvents;
		LevelManager.onCheckEvents += CheckEvents;
		LevelManager.getEventsWithTarget += GetEventsWithTarget;
	}

	void OnDisable() {
		LevelManager.onInitialiseEvents -= InitialiseEvents;
        LevelManager.onPostInitialiseEvents -= PostInitialiseEvents;
		LevelManager.onResetEvents -= ResetEvents;
		LevelManager.onCheckEvents -= CheckEvents;
		LevelManager.getEventsWithTarget -= GetEventsWithTarget;
	}

	void GetEventsWithTarget(EventReceiver er, ref List<EventReference> result, ref List<GameObject> sources) {
		EventReceiver.GetReferencesWithTarget(onTeleported, gameObject, er, ref result, ref sources);
	}

	void InitialiseEvents() {
		EventReceiver.InitialiseEvents(onTeleported, gameObject);
	}

	void PostInitialiseEvents() {
		EventReceiver.PostInitialiseEvents(onTeleported, gameObject);
	}

	void ResetEvents() {
		EventReceiver.ResetEvents(onTeleported);
	}

	/// <summary>
	/// Drops entries in onTeleported that carry the given id.
	/// </summary>
	void CheckEvents(int id) {
		EventReceiver.ClearEventsWithID(ref onTeleported, id);
	}
    
    /// <summary>
    /// An OnlyReceive end can never send, so neither the player nor an enemy may start a teleport
    /// from it.
    /// </summary>
    public bool canBeUsedByPlayer {
        get {
            if (
                (use==TeleportUse.Player || use==TeleportUse.Everyone) && 
                (transitType==TransitType.Bidirectional || transitType==TransitType.OnlySend) &&
                isEnabled==true
                )
                    return true;

            return false;
        }
    }

    public bool canBeUsedByEnemy {
        get {
            if (
                (use==TeleportUse.Enemies || use==TeleportUse.Everyone) && 
                (transitType==TransitType.Bidirectional || transitType==TransitType.OnlySend) &&
                isEnabled==true
                )
                    return true;

            return false;
        }
    }

    /// <summary>
    /// SetState uses force true here, so the pad is enabled exactly when it has a partner, although
    /// an OnlyReceive end is still turned off in Test and Game. Event-driven pads keep the state
    /// their events set.
    /// </summary>
    public void OnEnterGameplay() {
        isTeleporting = false;
        if (!eventDriven)
            SetState(connection!=null,true,true);
        SetConnections();
        ShowConnection(false);
        SetTopTile(false);
    }

    /// <summary>
    /// Removes the pathfinding link that OnEnterGameplay added and restores the tile top that
    /// SetTopTile hid.
    /// </summary>
    public void OnEnterCraft() {
        isTeleporting = false;
        SetState(true,true,true);
        ClearConnections();
        SetTopTile(true);
        ShowConnection(true);
    }

    /// <summary>
    /// Casts a ray 2 units down from the destination against the craft selection mask. The target
    /// tile's top is toggled only when it sits at the same height as this pad's tile top; show
    /// false hides it and shows innerGround in this tile's material.
    /// </summary>
    void SetTopTile(bool show) {
        if (hideTopOfLocation) {
            if (teleportToLocation!=null) {
                RaycastHit hit;
                if (Physics.Raycast(teleportToLocation.position, -Vector3.up, out hit, 2f, LevelManager.inst.selectionMaskCraft)) {
                    tileToHideTop = hit.collider.gameObject.GetComponent<Tile>();
                }
                if (tileToHideTop!=null) {
                    if (tileToHideTop._centerTop.y==_prop.tile._centerTop.y) {
                        tileToHideTop._noTop = !show;
                        tileToHideTop._isDirty = true;
                        MeshBuilder.inst.rebuildNow = true;

                        if (innerRenderer!=null && (_prop.tile._meshMaterial.material != null)) {
                            innerRenderer.material = _prop.tile._meshMaterial.material;
                        }
                        innerGround.SetActive(!show);
                    }
                }
            }
        }
    }

    /// <summary>
    /// True draws a fresh line to the partner's connector; false hides the connector and stops
    /// drawing, but keeps the line object until the next show.
    /// </summary>
    void ShowConnection(bool state) {
        if (triggerConnector != null) {
            if (state) {
                if (connection == null) {
                    triggerConnector.SetActive(false);
                }
                else {
                    // Destroys the previous line first so repeated calls leave a single line.
                    if (spawnedLine != null) {
                        spawnedLine.StopDrawing3DAuto();
                        VectorLine.Destroy(ref spawnedLine);
                    }

                    triggerConnector.SetActive(true);

                    Vector3[] points = new Vector3[2];
                    points[0] = triggerConnector.transform.position;
                    points[1] = connection.triggerConnector.transform.position;
                    // Yellow (255, 204, 0) marks a sending end; SetLineColors then swaps it to
                    // brown on any end that is not Bidirectional.
                    spawnedLine = new VectorLine("TeleporterLine", points, new Color(255/255.0f, 204/255.0f, 0), null, 2.0f, LineType.Discrete);
                    SetLineColors();
                    spawnedLine.Draw3DAuto();
                }
            }
            else {
                triggerConnector.SetActive(false);
                if (spawnedLine != null)
                    spawnedLine.StopDrawing3DAuto();
            }
        }
    }

    /// <summary>
    /// Yellow marks a Bidirectional end; OnlySend and OnlyReceive ends are drawn brown (0.5, 0.3,
    /// 0).
    /// </summary>
    public void SetLineColors() {
        if (spawnedLine != null) {
            if (transitType == TransitType.Bidirectional)
                spawnedLine.SetColor(new Color(255/255.0f, 204/255.0f, 0));
            else
                spawnedLine.SetColor(new Color(0.5f, 0.3f, 0));
        }
    }

    /// <summary>
    /// Only enemies are tracked here; a usable pad becomes the enemy's currentTeleporter.
    /// </summary>
    public void OnTriggerEnter(Collider other) {
        if (other.gameObject.CompareTag("Enemy")) {
            EnemyController ec = other.gameObject.GetComponent<EnemyController>();
            if (ec!=null && canBeUsedByEnemy) {
                ec.currentTeleporter = this;
            }
        }
    }

    public void OnTriggerExit(Collider other) {
        if (other.gameObject.CompareTag("Enemy")) {
            EnemyController ec = other.gameObject.GetComponent<EnemyController>();
            // Cleared only if it still points here, so leaving this pad cannot undo an entry into
            // another one.
            if (ec!=null && ec.currentTeleporter==this) {
                ec.currentTeleporter=null;
            }
        }
    }

    /// <summary>
    /// A Player-only pad keeps its tile unwalkable even when enabled, which keeps enemy pathing off
    /// it; false always makes the tile unwalkable.
    /// </summary>
    public void SetNode(bool state) {
        if (!state)
            _prop.tile.SetWalkable(false);
        else
            _prop.tile.SetWalkable(!(use==TeleportUse.Player));
    }

    /// <summary>
    /// Adds a one-way node link from this end to the partner, only for sending ends that enemies
    /// may use. A Bidirectional pair gets a link each way because each end adds its own.
    /// </summary>
    void SetConnections() {
        if (connection!=null) {
            if (use!=TeleportUse.Player) {
                if (transitType==TransitType.Bidirectional || transitType==TransitType.OnlySend) {
                    if (_prop.tile._node!=null && connection._prop.tile._node!=null) {
                        _prop.tile._node.AddConnection(connection._prop.tile._node);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each reference is checked before RemoveConnection, so this also runs when the prop or its
    /// partner is only partly set up.
    /// </summary>
    void ClearConnections() {
        if (_prop!=null && _prop.tile!=null) {
            if (connection!=null && connection._prop!=null) {
                if (connection._prop.tile._node!=null && _prop.tile._node!=null) {
                    if (connection._prop.tile._node!=null) {
                        _prop.tile._node.RemoveConnection(connection._prop.tile._node);
                    }
                }
            }
        }
    }

    public void Flash() {
        if (flashParticles!=null) {
            StartCoroutine(FlashNow());
        }
    }

    /// <summary>
    /// Intensity starts at 4 and falls by 5 per second, so the light fades in about 0.8 s.
    /// </summary>
    IEnumerator FlashNow() {
        flashParticles.Play();
        flashLight.enabled = true;
        flashLight.intensity = 4f;
        while (flashLight.intensity>0) {
            yield return null;
            flashLight.intensity -= Time.deltaTime*5;
        }
        flashLight.intensity = 0f;
        flashLight.enabled = false;
        flashParticles.Stop();
    }

    /// <summary>
    /// Ignored while either end is busy, so the same pair never runs two transfers at once;
    /// returns whether the transfer started.
    /// </summary>
    public bool Teleport(Rigidbody entity) {
        if (!isTeleporting && connection!=null && !connection.isTeleporting) {
            isTeleporting = true;
            StartCoroutine(TeleportNow(entity));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Timeline: 0.4 s before the move, one frame, then 0.25 s before the triggers come back; an
    /// instant player transfer adds another 0.25 s, about 0.9 s in all.
    /// </summary>
    IEnumerator TeleportNow(Rigidbody entity) {
        // Audio
        if (useSFX.Length>0) {
            SoundManager.inst.PlayProximityClipAtPos(useSFX[Random.Range(0,useSFX.Length)],transform.position,1f);
        }

        CharController telCon = null;
        EnemyController telEn = null;

        if (entity.gameObject.CompareTag("Player")) {
            telCon = entity.GetComponent<CharController>();
            if (telCon !=null && interactiveObject!=null) {
                // Removes this pad's pickup prompt from the player before the move.
                telCon.DeregisterNearbyItemPickup(interactiveObject);
            }
        }
        else if (entity.gameObject.CompareTag("Enemy")) {
            telEn = entity.GetComponent<EnemyController>();
        }
        // Both triggers stay off until the transfer ends, so the arriving entity does not set off
        // the partner pad.
        trigger.enabled = false;
        connection.trigger.enabled = false;

        Flash();
        if (teleportType==TeleportType.Instant && telCon!=null)
            UITeleporterFader.inst.Fade(true, telCon.rpgCharacter.cameraID);

        yield return new WaitForSeconds(0.4f);

        connection.Flash();

        // Uses the partner's destination, falling back to the partner tile's top centre.
        if (connection.teleportToLocation != null)
            entity.transform.position = connection.teleportToLocation.position;
        else
            entity.transform.position = connection._prop.tile._centerTop;

        if (telEn!=null)
            telEn.ToggleCharacterCollisions(false,connection._prop._transform);

        if (telCon!=null) {
            // Only the owning client sends the RPC, which carries the final position to other
            // clients.
            if (NM.inst.isOnlineGame && telCon._pview.isMine) {
                telCon._pview.RPC("Network_Teleport",PhotonTargets.Others, telCon._transform.position.x, telCon._transform.position.y, telCon._transform.position.z);
            }
        }
        else if (telEn!=null) {
            if (NM.inst.isOnlineGame && telEn._pview.isMine) {
                telEn._pview.RPC("Network_Teleport",PhotonTargets.Others, telEn.transform.position.x, telEn.transform.position.y, telEn.transform.position.z);
            }
        }

        if (telCon!=null) {
            telCon.currentTile = connection._prop.tile;
        }

        yield return null;

        if (telCon !=null && interactiveObject!=null) {
            telCon.DeregisterNearbyItemPickup(interactiveObject);
        }

        if (teleportType==TeleportType.Instant && telCon!=null) {
            // For an instant transfer the camera jumps to the partner tile while the screen is
            // faded out.
            CameraManager.inst._transform[telCon.rpgCharacter.cameraID].position = connection._prop.tile._centerTop;
        }

        yield return new WaitForSeconds(0.25f);

        if (teleportType==TeleportType.Instant && telCon!=null) {
            UITeleporterFader.inst.Fade(false, telCon.rpgCharacter.cameraID);

            // Faces the camera opposite to the partner's forward, then sets the pitch to 50
            // degrees and keeps only the yaw.
            CameraManager.inst.cameraRotate[telCon.rpgCharacter.cameraID].localRotation = Quaternion.LookRotation(-connection.transform.forward);
            CameraManager.inst.cameraRotate[telCon.rpgCharacter.cameraID].localEulerAngles = new Vector3(50f,CameraManager.inst.cameraRotate[telCon.rpgCharacter.cameraID].localEulerAngles.y,0f);
            yield return new WaitForSeconds(0.25f);
        }

        trigger.enabled = true;
        connection.trigger.enabled = true;
        // The busy flag is cleared before the events fire, so a handler may start a new transfer.
        isTeleporting = false;

        //Fire events
        EventReceiver.FireEvents(onTeleported, gameObject, _prop.tile._ID);

        if (entity.gameObject.CompareTag("Player")) {
            if (telCon!=null) {
                telCon.blockInput = false;
                if (interactiveObject!=null) {
                    // The partner's pickup is registered only if the player could send from it.
                    if (connection.canBeUsedByPlayer) {
                        telCon.RegisterNearbyItemPickup(connection.interactiveObject);
                    }
                }
            }
        }  
        else {
            // Every entity not tagged Player is handled here, but only one with an EnemyController
            // is changed.
            EnemyController ec = entity.GetComponent<EnemyController>();
            if (ec!=null) {
                if (ec.currentTeleporter==this)
                    ec.currentTeleporter=null;
                ec.blockInput = false;
            }
        }
    }

    /// <summary>
    /// Unlinks the old partner of each end, links both ways, copies this end's use to t and redraws
    /// both lines. A null t clears only this end's reference; the old partner keeps pointing here.
    /// </summary>
    public void ConnectTo(Teleporter t, bool setTransitType) {
        if (t!=null) {
            if (connection!=null) {
                connection.connection = null;
                connection.ShowConnection(false);
            }
            ShowConnection(false);

            connection = t;
            if (t.connection!=null) {
                t.connection.ShowConnection(false);
                t.connection.connection = null;
                t.ShowConnection(false);
            }
            t.connection=this;
            t.use = use;

            // The partner gets the opposite role: Bidirectional stays Bidirectional and OnlySend and
            // OnlyReceive swap.
            if (setTransitType) {
                if (transitType==TransitType.Bidirectional)
                    t.transitType = TransitType.Bidirectional;
                else if (transitType == TransitType.OnlyReceive)
                    t.transitType = TransitType.OnlySend;
                else if (transitType == TransitType.OnlySend)
                    t.transitType = TransitType.OnlyReceive;
            }
            

            // Each end draws its own line, so a pair shows two overlapping lines, each coloured by
            // its own transit type.
            ShowConnection(true);
            t.ShowConnection(true);
        }
        else {
            connection=null;
        }
    }
    
    /// <summary>
    /// Without a partner and without force, the pad is disabled. The state is passed to the partner
    /// with setConnection false, so it does not echo back. Example: an OnlySend end enabled in Game
    /// makes its OnlyReceive partner disabled, yet that tile stays walkable because SetNode sees
    /// the enabled partner.
    /// </summary>
    public void SetState(bool enabled, bool setConnection = true, bool force = false) {
        if (connection==null && !force)
            enabled = false;

        if (enabled && transitType == TransitType.OnlyReceive) {
            if (GM.inst.state == GameState.Test || GM.inst.state == GameState.Game) {
                enabled = false;
            }
        }

        isEnabled = enabled;
        trigger.enabled = isEnabled;
        visualOn.SetActive(isEnabled);
        visualOff.SetActive(!isEnabled);
        SetNode(isEnabled || (transitType == TransitType.OnlyReceive && connection!=null && connection.isEnabled));

        if (connection!=null && setConnection) {
            // An OnlyReceive end never pushes its state to its sending partner.
            if (transitType!=TransitType.OnlyReceive)
                connection.SetState(isEnabled,false,false);
        }
    }

    /// <summary>
    /// Unlinks both ends and hides both lines but leaves pathfinding links in place.
    /// </summary>
    public void DeleteConnections() {
        if (connection!=null) {
            connection.ShowConnection(false);
            connection.connection = null;
        }

        ShowConnection(false);

        connection = null;
    }

    void OnDestroy() {
        DeleteConnections();
    }

    /// <summary>
    /// Redraws this end's line when linked and always redraws the partner's, using the connectors'
    /// current positions.
    /// </summary>
    public void OnTileChanged() {
        ShowConnection(connection!=null);
        if (connection!=null)
            connection.ShowConnection(true);
    }
}
