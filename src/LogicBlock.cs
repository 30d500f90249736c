/*
 * Creates one event-firing block per tile, keeps every live block in a static registry and
 * switches all of them together between crafting and play. While enabled, each block hooks its
 * onFired references into the level manager's initialise, reset, check and lookup phases. It fires
 * them when OnPassedConditions is called, either at once or after a countdown. In crafting it
 * shows its model and name label and draws magenta lines to the objects holding TRIGGER references
 * returned for its receiver; entering play hides all of these. Update only runs in editor state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LogicBlock : MonoBehaviour
{
    public const float MAX_FIRE_DELAY = 5.0f;
    
    public static LogicBlock currentLogicBlock = null;
    public static List<LogicBlock> logicBlocks = new List<LogicBlock>();
    
    /// <summary>
    /// Connection line built by UpdateConnections; entering gameplay stops it, and it is destroyed
    /// before each rebuild and in OnDestroy.
    /// </summary>
    Vectrosity.VectorLine spawnedLine;
    
    public Tile _tile;
    public Transform _transform;
    
    public GameObject visualRoot;
    public EventReceiver_LogicBlock receiver;
    
    /// <summary>
    /// Parallel lists filled by UpdateConnections: index i holds a reference aimed at this block's
    /// receiver and the object holding it, so entries are always removed from both together.
    /// </summary>
    public List<EventReference> currentReferences = new List<EventReference>();
    public List<GameObject> currentReferenceObjects = new List<GameObject>();
    
    public string customName = string.Empty;
    public float fireDelay = default(float);
    public List<EventReference> onFired = new List<EventReference>();
    public LogicBlockType logicType;
	
    public Transform card = null;
    private float nextUpdate = 0.0f;
    
    private UIEditorNameDisplay editorNameDisplay;
    
    
    /// <summary>
    /// Clones the level manager's logic block prefab at the tile's top centre, links tile and block
    /// both ways and registers the block. A missing tile or level manager logs an error and returns
    /// null without creating anything.
    /// </summary>
    public static LogicBlock AddLogicBlock(Tile t)
    {
        if(t == null || LevelManager.inst == null)
        {
            Debug.LogError("ERROR PLACING LOGIC BLOCK");
            return null;
        }
        
        LogicBlock newLogicBlock = Instantiate(LevelManager.inst._logicBlock, t._centerTop, Quaternion.identity) as LogicBlock;
        if(newLogicBlock != null)
        {
			newLogicBlock._tile = t;
			t._logicBlock = newLogicBlock;
			logicBlocks.Add(newLogicBlock);
			
		}
		
		return newLogicBlock;
	}		
		
	/// <summary>
	/// Undoes AddLogicBlock: unlinks the tile, drops the block from the registry, then destroys its
	/// object; null does nothing.
	/// </summary>
	public static void RemoveLogicBlock(LogicBlock lb)
	{
        if(lb != null)
        {
            if(lb._tile != null)
            {
                lb._tile._logicBlock = null;
            }
            
            if(logicBlocks.Contains(lb))
            {
                logicBlocks.Remove(lb);
            }
            
            Destroy(lb.gameObject);
        }
	}
    
    /// <summary>
    /// Shows every block's model and label first, then redraws every block's connection lines in a
    /// second pass; null entries are skipped.
    /// </summary>
    public static void NotifyBlocksCraftModeStart()
    {
        for(int i = 0; i < logicBlocks.Count; i++)
        {
            if(logicBlocks[i] != null)
            {
                logicBlocks[i].OnEnterCraft();
            }
        }
        
        UpdateLogicBlockConnections();
    }
    
    public static void NotifyBlocksGameModeStart()
    {
        for(int i = 0; i < logicBlocks.Count; i++)
        {
            if(logicBlocks[i] != null)
            {
                logicBlocks[i].OnEnterGameplay();
            }
        }
        
        HideAllConnections();
    }
    
    /// <summary>
    /// Unity runs Destroy later in the frame, but the registry is cleared at once, so dying blocks
    /// are no longer reachable through logicBlocks.
    /// </summary>
    public static void DestroyAllLogicBlocks()
    {
        for(int i = 0; i < logicBlocks.Count; i++)
        {
            if(logicBlocks[i] != null)
            {
                Destroy(logicBlocks[i].gameObject);
            }
        }
        
        logicBlocks.Clear();
    }
    
    public static void UpdateLogicBlockConnections()
    {
        for(int i = 0; i < logicBlocks.Count; i++)
        {
            if(logicBlocks[i] != null)
            {
                logicBlocks[i].UpdateConnections();
            }
        }
    }
    
    public static void HideAllConnections()
    {
        for(int i = 0; i < logicBlocks.Count; i++)
        {
            if(logicBlocks[i] != null)
            {
                logicBlocks[i].HideConnections();
            }
        }
    }
    
    /// <summary>
    /// Handlers are attached only while enabled; OnDisable removes the same ones so a disabled or
    /// destroyed block takes no part in the phases.
    /// </summary>
    void OnEnable()
    {
        LevelManager.onInitialiseEvents += InitialiseEvents;
        LevelManager.onPostInitialiseEvents += PostInitialiseEvents;
        LevelManager.onResetEvents += ResetEvents;
        LevelManager.onCheckEvents += CheckEvents;
        LevelManager.getEventsWithTarget += GetEventsWithTarget;
    }
    
    void OnDisable()
    {
        LevelManager.onInitialiseEvents -= InitialiseEvents;
        LevelManager.onPostInitialiseEvents -= PostInitialiseEvents;
        LevelManager.onResetEvents -= ResetEvents;
        LevelManager.onCheckEvents -= CheckEvents;
        LevelManager.getEventsWithTarget -= GetEventsWithTarget;
    }
    
    void GetEventsWithTarget(EventReceiver er, ref List<EventReference> result, ref List<GameObject> sources)
    {
        EventReceiver.GetReferencesWithTarget(onFired, gameObject, er, ref result, ref sources);
    }
    
    void InitialiseEvents()
    {
        EventReceiver.InitialiseEvents(onFired, gameObject);
    }
    
    void PostInitialiseEvents()
    {
		EventReceiver.PostInitialiseEvents(onFired, gameObject);
    }
    
    void ResetEvents()
	{
		EventReceiver.ResetEvents(onFired);
	}
	
	/// <summary>
	/// onFired goes by ref, so the helper may replace the list itself and not only its contents.
	/// </summary>
	void CheckEvents(int id)
    {
		EventReceiver.ClearEventsWithID(ref onFired, id);
	}
    
    /// <summary>
    /// True at the first onFired reference whose receiver is a logic block; null entries and
    /// references without a receiver are skipped, and an empty list gives false.
    /// </summary>
    public bool IsConnectedToAnotherLogicBlock
    {
        get
        {
            for(int i = 0; i < onFired.Count; i++)
            {
                if(onFired[i] != null)
                {
                    EventReceiver er = EventReceiver.GetReceiverForReference(onFired[i]);
                    if(er != null)
                    {
                        if(er.IsLogicBlock)
                        {
                            return true;
                        }
                    }
                }
            }
            
            return false;
        }
    }
    
    // Use this for initialization
    void Start()
    {
		if(GM.inst.state == GameState.Editor)
		{
			ShowNameDisplay();
		}
    }

    // Update is called once per frame
    void Update()
    {
        if(GM.inst.state != GameState.Editor) return;
		
		if(card != null)
		{
			// The card faces the first camera, then temp writes x and z back as zero, so it only
			// turns about its vertical axis.
			card.LookAt(CameraManager.inst.actualCamera[0].position);
			temp.y = card.localEulerAngles.y;
			card.localEulerAngles = temp;
		}
		
		// Runs at most twice a second: at Time.time 10.2 with nextUpdate 10.0 it checks and sets
		// the next check to 10.7. A destroyed object compares equal to null in Unity, and one such
		// linked object is enough to rebuild every block's connections.
		if(nextUpdate < Time.time)
        {
            nextUpdate = Time.time + 0.5f;
            
            if(currentReferenceObjects != null && currentReferenceObjects.Count > 0)
            {
                for(int i = 0; i < currentReferenceObjects.Count; i++)
                {
                    if(currentReferenceObjects[i] == null)
                    {
                        UpdateLogicBlockConnections();
                        break;
                    }
                }
            }
        }
    }
    
    public void OnEnterCraft()
    {
        if(visualRoot != null)
        {
            visualRoot.SetActive(true);
        }
        
        ShowNameDisplay();
    }
    
    public void OnEnterGameplay()
    {
        if(visualRoot != null)
        {
            visualRoot.SetActive(false);
        }
        
        HideNameDisplay();
    }
    
    /// <summary>
    /// Does nothing while this component is disabled. A fireDelay of exactly zero fires in this
    /// call; any other value, negative included, goes through DelayEvents.
    /// </summary>
    public void OnPassedConditions()
    {
        if(enabled)
        {
            if(fireDelay == 0)
            {
                EventReceiver.FireEvents(onFired, gameObject, _tile._ID, false);
            }
            else
            {
                StartCoroutine(DelayEvents());
            }
        }
    }
    
    /// <summary>
    /// Counts the delay down by frame time and stops early if the game leaves Game or Test state or
    /// the receiver is disabled. The same conditions are checked again afterwards, so an
    /// interrupted countdown fires nothing. With fireDelay 2 the events fire on the first frame
    /// after about two seconds.
    /// </summary>
    IEnumerator DelayEvents()
    {
        float delay = fireDelay;
        while(delay > 0 && (GM.inst.state == GameState.Game || GM.inst.state == GameState.Test) && receiver.isEnabled)
        {
            delay -= Time.deltaTime;
            yield return null;
        }
        
        if(GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)
        {
            if(receiver.isEnabled)
            {
                EventReceiver.FireEvents(onFired, gameObject, _tile._ID, false);
            }
        }
    }
    
    public void UpdateConnections()
    {
        LevelManager.inst.GetReferencesWithTarget(receiver, out currentReferences, out currentReferenceObjects);
        
        // Keeps only TRIGGER references, removing every other entry from both lists at the same
        // index so they stay aligned; i-- revisits the index the next entry has moved into.
        for(int i = 0; i < currentReferences.Count; i++)
        {
            if(currentReferences[i].action != "TRIGGER")
            {
                currentReferences.RemoveAt(i);
                currentReferenceObjects.RemoveAt(i);
                i--;
            }
        }
        
        // The old line goes before the early return, so a block that lost its last connection
        // shows no stale line.
        if(spawnedLine != null)
		{
		    spawnedLine.StopDrawing3DAuto();
		    Vectrosity.VectorLine.Destroy(ref spawnedLine);
		}
        if(currentReferences.Count == 0) return;
        
        if(UserManager.master.s.visualConnectionLines)
        {
            Vector3 v = Vector3.up * 0.25f;
            // A discrete line draws one segment per pair of points, block to source, each lifted
            // 0.25 up: three references give six points and three segments.
            Vector3[] points = new Vector3[currentReferences.Count * 2];

            int p = 0;
            for(int i = 0; i < currentReferences.Count; i++)
            {
                if(currentReferences[i] != null)
                {
                    points[p] = gameObject.transform.position + v;
                    p++;
                    points[p] = currentReferenceObjects[i].transform.position + v;
                    p++;
                }
            }

            spawnedLine = new Vectrosity.VectorLine("TeleporterLine",
                                                    points,
                                                    Color.magenta,
                                                    null,
                                                    2f,
                                                    Vectrosity.LineType.Discrete);

		    spawnedLine.Draw3DAuto();
        }
    }
    
    /// <summary>
    /// Stops drawing but keeps the line object; the next rebuild or OnDestroy destroys it.
    /// </summary>
    public void HideConnections()
    {
        if(spawnedLine != null)
		{
		    spawnedLine.StopDrawing3DAuto();
		}
    }
    
    Vector3 temp = Vector3.zero;
    
    /// <summary>
    /// Creates the label once, following _transform, then shows it only when customName is
    /// non-empty.
    /// </summary>
    void ShowNameDisplay()
	{
		if(editorNameDisplay == null)
		{
			editorNameDisplay = UIManager.inst.DeployEditorNameDisplay(_transform);
			editorNameDisplay.nameLabel.text = customName;
		}
		
		if(editorNameDisplay != null)
		{
			if(string.IsNullOrEmpty(customName))
			{
				editorNameDisplay.Toggle(false);
			}
			else
			{
				editorNameDisplay.Toggle(true);
			}
		}
	}
	
	void HideNameDisplay()
	{
		if(editorNameDisplay != null)
		{
			editorNameDisplay.Toggle(false);
		}
	}
    
    /// <summary>
    /// Only updates a label that already exists and shows it even for an empty name; with no label
    /// yet, the name appears when ShowNameDisplay next runs.
    /// </summary>
    public void SetCustomName(string n)
    {
		customName = n;
		if(editorNameDisplay != null)
		{
			editorNameDisplay.nameLabel.text = customName;
			editorNameDisplay.Toggle(true);
		}
    }
    
    /// <summary>
    /// Stops and destroys the line and destroys the name label, which lives outside this object and would
    /// otherwise stay in the scene.
    /// </summary>
    void OnDestroy()
    {
        HideConnections();
        if(spawnedLine != null)
        {
            Vectrosity.VectorLine.Destroy(ref spawnedLine);
        }
        
        if(editorNameDisplay != null)
		{
			Destroy(editorNameDisplay._gameObject);
		}
    }
}
