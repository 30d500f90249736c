/*
 * Places random-choice blocks on tiles, each holding five lists of event references, one per
 * option, and fires one non-empty option each time FireRandom runs. Like the logic block, it keeps
 * a static registry, follows the mode changes and, while enabled, hooks all five lists into the
 * level manager's event phases. Entering gameplay builds the pool of options that have at least
 * one reference. With RandomType.NoRepeats each pick leaves the pool until all have fired, then
 * the pool refills. A positive fireDelay or a logic-block target makes a pick fire later through a
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LogicRandom : MonoBehaviour
{
    public static LogicRandom currentRandom = null;
    public static List<LogicRandom> randoms = new List<LogicRandom>();
    
    public Tile _tile;
    public Transform _transform;
    
    public GameObject visualRoot;
    public EventReceiver_LogicRandom receiver;
    
    public string customName = string.Empty;
    public RandomType randomType;
	public float fireDelay = default(float);
	
    /// <summary>
    /// Option lists, numbered 1 to 5 by GetEvent and in the availableOptions pool.
    /// </summary>
    public List<EventReference> onFiredOptionOne = new List<EventReference>();
    public List<EventReference> onFiredOptionTwo = new List<EventReference>();
    public List<EventReference> onFiredOptionThree = new List<EventReference>();
    public List<EventReference> onFiredOptionFour = new List<EventReference>();
    public List<EventReference> onFiredOptionFive = new List<EventReference>();
    
    public Transform card = null;
    private float nextUpdate = 0.0f;
    
    private UIEditorNameDisplay editorNameDisplay;
    
    /// <summary>
    /// Prefab clone at the tile's top centre, linked both ways with the tile and registered; a
    /// missing tile or level manager logs an error and returns null.
    /// </summary>
    public static LogicRandom AddLogicRandom(Tile t)
    {
        if(t == null || LevelManager.inst == null)
        {
            Debug.LogError("ERROR PLACING LOGIC RANDOM");
            return null;
        }
        
        LogicRandom newRandom = Instantiate(LevelManager.inst._logicRandom, t._centerTop, Quaternion.identity) as LogicRandom;
        if(newRandom != null)
        {
			newRandom._tile = t;
			t._logicRandom = newRandom;
			randoms.Add(newRandom);
			
		}
		
		return newRandom;
	}		
		
	/// <summary>
	/// Unlinks, unregisters and destroys; null does nothing.
	/// </summary>
	public static void RemoveLogicRandom(LogicRandom lb)
	{
        if(lb != null)
        {
            if(lb._tile != null)
            {
                lb._tile._logicRandom = null;
            }
            
            if(randoms.Contains(lb))
            {
                randoms.Remove(lb);
            }
            
            Destroy(lb.gameObject);
        }
	}
    
    public static void NotifyBlocksCraftModeStart()
    {
        for(int i = 0; i < randoms.Count; i++)
        {
            if(randoms[i] != null)
            {
                randoms[i].OnEnterCraft();
            }
        }
    }
    
    public static void NotifyBlocksGameModeStart()
    {
        for(int i = 0; i < randoms.Count; i++)
        {
            if(randoms[i] != null)
            {
                randoms[i].OnEnterGameplay();
            }
        }
    }
    
    public static void DestroyAllLogicRandoms()
    {
        for(int i = 0; i < randoms.Count; i++)
        {
            if(randoms[i] != null)
            {
                Destroy(randoms[i].gameObject);
            }
        }
        
        randoms.Clear();
    }
    
    /// <summary>
    /// While enabled, each event phase covers all five option lists in order one to five; OnDisable
    /// removes the same handlers.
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
        EventReceiver.GetReferencesWithTarget(onFiredOptionOne, gameObject, er, ref result, ref sources);
        EventReceiver.GetReferencesWithTarget(onFiredOptionTwo, gameObject, er, ref result, ref sources);
        EventReceiver.GetReferencesWithTarget(onFiredOptionThree, gameObject, er, ref result, ref sources);
        EventReceiver.GetReferencesWithTarget(onFiredOptionFour, gameObject, er, ref result, ref sources);
        EventReceiver.GetReferencesWithTarget(onFiredOptionFive, gameObject, er, ref result, ref sources);
    }
    
    void InitialiseEvents()
    {
        EventReceiver.InitialiseEvents(onFiredOptionOne, gameObject);
        EventReceiver.InitialiseEvents(onFiredOptionTwo, gameObject);
        EventReceiver.InitialiseEvents(onFiredOptionThree, gameObject);
        EventReceiver.InitialiseEvents(onFiredOptionFour, gameObject);
        EventReceiver.InitialiseEvents(onFiredOptionFive, gameObject);
    }
    
    void PostInitialiseEvents()
    {
        EventReceiver.PostInitialiseEvents(onFiredOptionOne, gameObject);
        EventReceiver.PostInitialiseEvents(onFiredOptionTwo, gameObject);
        EventReceiver.PostInitialiseEvents(onFiredOptionThree, gameObject);
        EventReceiver.PostInitialiseEvents(onFiredOptionFour, gameObject);
        EventReceiver.PostInitialiseEvents(onFiredOptionFive, gameObject);
    }

    void ResetEvents()
	{
		EventReceiver.ResetEvents(onFiredOptionOne);
		EventReceiver.ResetEvents(onFiredOptionTwo);
		EventReceiver.ResetEvents(onFiredOptionThree);
		EventReceiver.ResetEvents(onFiredOptionFour);
		EventReceiver.ResetEvents(onFiredOptionFive);
	}
	
	/// <summary>
	/// Each list goes by ref, so the helper may replace it and not only its contents.
	/// </summary>
	void CheckEvents(int id)
    {
		EventReceiver.ClearEventsWithID(ref onFiredOptionOne, id);
		EventReceiver.ClearEventsWithID(ref onFiredOptionTwo, id);
		EventReceiver.ClearEventsWithID(ref onFiredOptionThree, id);
		EventReceiver.ClearEventsWithID(ref onFiredOptionFour, id);
		EventReceiver.ClearEventsWithID(ref onFiredOptionFive, id);
	}
    
    /// <summary>
    /// The !connected tests skip the remaining lists once one is found to reach a logic block.
    /// </summary>
    public bool IsConnectedToAnotherLogicBlock
    {
        get
        {
            bool connected = false;
            
            if(!connected && CheckEventForLogicBlock(onFiredOptionOne))
            {
                connected = true;
            }
            if(!connected && CheckEventForLogicBlock(onFiredOptionTwo))
            {
                connected = true;
            }
            if(!connected && CheckEventForLogicBlock(onFiredOptionThree))
            {
                connected = true;
            }
            if(!connected && CheckEventForLogicBlock(onFiredOptionFour))
            {
                connected = true;
            }
            if(!connected && CheckEventForLogicBlock(onFiredOptionFive))
            {
                connected = true;
            }

            return connected;
        }
    }
    
    /// <summary>
    /// True at the first reference whose receiver is a logic block; null entries, references
    /// without a receiver and an empty list give false.
    /// </summary>
    bool CheckEventForLogicBlock(List<EventReference> e)
    {
        for(int i = 0; i < e.Count; i++)
        {
            if(e[i] != null)
            {
                EventReceiver er = EventReceiver.GetReceiverForReference(e[i]);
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
			// Yaw-only billboard in editor state: temp keeps x and z at zero.
			card.LookAt(CameraManager.inst.actualCamera[0].position);
			temp.y = card.localEulerAngles.y;
			card.localEulerAngles = temp;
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
        
        // The pool is rebuilt each time gameplay starts, so picks used up in an earlier run do not
        // carry over.
        GenerateAvailableOptions();
    }
    
    /// <summary>
    /// Option numbers still open to FireRandom; only non-empty lists are added. For example, lists
    /// one, three and four being non-empty give {1, 3, 4}.
    /// </summary>
    List<int> availableOptions = new List<int>();
    void GenerateAvailableOptions()
    {
        availableOptions.Clear();
        
        if(onFiredOptionOne.Count > 0)
        {
            availableOptions.Add(1);
        }
        if(onFiredOptionTwo.Count > 0)
        {
            availableOptions.Add(2);
        }
        if(onFiredOptionThree.Count > 0)
        {
            availableOptions.Add(3);
        }
        if(onFiredOptionFour.Count > 0)
        {
            availableOptions.Add(4);
        }
        if(onFiredOptionFive.Count > 0)
        {
            availableOptions.Add(5);
        }
    }
    
    Vector3 temp = Vector3.zero;
    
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
    /// Only updates an existing label, and shows it even for an empty name.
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
    /// The label lives outside this object, so it is destroyed along with it.
    /// </summary>
    void OnDestroy()
    {
        if(editorNameDisplay != null)
		{
			Destroy(editorNameDisplay._gameObject);
		}
    }
    
    int lastFired = -1;
    public void FireRandom()
    {
        int id = -1;
        // Uniform pick from the pool. Under NoRepeats the pick is removed: from {1, 3, 4},
        // choosing 3 leaves {1, 4}, and after the third pick the empty pool is rebuilt below.
        // Other types leave the pool alone, so options may repeat.
        if(availableOptions.Count > 0)
        {
            int wp = UnityEngine.Random.Range(0, availableOptions.Count);
            id = availableOptions[wp];

            if(randomType == RandomType.NoRepeats)
            {
                availableOptions.RemoveAt(wp);
            }
        }
        
        lastFired = id;
        
        // An empty pool leaves id at -1 and nothing fires.
        if(id != -1)
        {
            List<EventReference> e = GetEvent(id);
            
            // A positive fireDelay always wins; otherwise an option reaching a logic block waits
            // one second, and anything else fires at once.
            if(fireDelay > 0)
            {
                StartCoroutine(DelayEvent(e, fireDelay));
            }
            else if(CheckEventForLogicBlock(e))
            {
                StartCoroutine(DelayEvent(e, 1));
            }
            else
            {
                EventReceiver.FireEvents(e, gameObject, _tile._ID, false);
            }
        }
        
        // Refills once the pool is empty. This includes a call before OnEnterGameplay has built
        // the pool: that first call fires nothing, and later calls can pick.
        if(availableOptions.Count <= 0)
        {
            GenerateAvailableOptions();
        }
    }
    
    /// <summary>
    /// WaitForSeconds uses scaled time; after the wait the events fire only if the game is still in
    /// Game or Test state.
    /// </summary>
    IEnumerator DelayEvent(List<EventReference> er, float time)
	{
		yield return new WaitForSeconds(time);
		if(GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)
        {
		    EventReceiver.FireEvents(er, gameObject, _tile._ID, false);
        }
	}
    
    /// <summary>
    /// Maps option numbers 1 to 5 to their lists; any other number gives null.
    /// </summary>
    public List<EventReference> GetEvent(int id)
    {
        switch(id)
        {
            case 1: return onFiredOptionOne;
            case 2: return onFiredOptionTwo;
            case 3: return onFiredOptionThree;
            case 4: return onFiredOptionFour;
            case 5: return onFiredOptionFive;
        }
        
        return null;
    }
}
