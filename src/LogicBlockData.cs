/*
 * Converts a LogicBlock to and from saved fields: tile id, name, delay, type as an integer, and
 * the onFired list, which is shared with the block by reference rather than copied.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogicBlockData
{
    public int tID;
    public string n;
    
    public float delay;
    
    public List<EventReference> fired = new List<EventReference>();
	
	public int type;
	
	
	public LogicBlockData()
	{
        n = string.Empty;
		tID = -1;
        delay = 0;
		type = 0;
	}
	
	public LogicBlockData(LogicBlock logicBlock)
	{
        n = logicBlock.customName;
		tID = logicBlock._tile._ID;
		
		for(int i = 0; i < logicBlock.onFired.Count; i++)
		{
		    // Each reference is prepared for saving before the list is taken.
		    logicBlock.onFired[i].PrepareForSave();
		}
		
		fired = logicBlock.onFired;
		delay = logicBlock.fireDelay;
		type = (int)logicBlock.logicType;
	}
	
	public void GetLogicBlockFromData(ref LogicBlock lb)
	{
        lb.fireDelay = delay;
        lb.customName = n;
        lb.onFired = fired;
        lb.logicType = (LogicBlockType)type;
    
        // References are told they were loaded only after the list is attached to the block.
        for(int i = 0; i < lb.onFired.Count; i++)
        {
            lb.onFired[i].OnLoaded();
        }
	}
}
