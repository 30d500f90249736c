/*
 * Converts a LogicRandom to and from a saveable record. The constructor copies its name, tile ID,
 * random type (as an int) and fire delay, and calls PrepareForSave on every event in its five
 * option lists. GetLogicRandomFromData writes those values onto an existing LogicRandom and calls
 * OnLoaded on each event. Lists pass by reference in both directions, so the record and the
 * component share the same list objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogicRandomData
{

	public int tID;
	public string n;
	public int type;
	public float fireDelay;

	public List<EventReference> optionOne = new List<EventReference>();
	public List<EventReference> optionTwo = new List<EventReference>();
	public List<EventReference> optionThree = new List<EventReference>();
	public List<EventReference> optionFour = new List<EventReference>();
	public List<EventReference> optionFive = new List<EventReference>();

	/// <summary>
	/// Values for an empty record: tID stays -1 until the record is built from a placed
	/// LogicRandom, and fireDelay keeps its default of 0.
	/// </summary>
	public LogicRandomData()
	{
		this.n = string.Empty;
		this.tID = -1;
		this.type = 0;
	}

	public LogicRandomData(LogicRandom logicRandom)
	{
		this.n = logicRandom.customName;
		this.tID = logicRandom._tile._ID;
		this.type = (int)logicRandom.randomType;
		this.fireDelay = logicRandom.fireDelay;
		// PrepareForSave runs on each event before the list is stored. The stored list is the
		// component's own list, so those changes also show on the live component.
		for (int i = 0; i < logicRandom.onFiredOptionOne.Count; i++)
		{
			logicRandom.onFiredOptionOne[i].PrepareForSave();
		}
		this.optionOne = logicRandom.onFiredOptionOne;
		for (int j = 0; j < logicRandom.onFiredOptionTwo.Count; j++)
		{
			logicRandom.onFiredOptionTwo[j].PrepareForSave();
		}
		this.optionTwo = logicRandom.onFiredOptionTwo;
		for (int k = 0; k < logicRandom.onFiredOptionThree.Count; k++)
		{
			logicRandom.onFiredOptionThree[k].PrepareForSave();
		}
		this.optionThree = logicRandom.onFiredOptionThree;
		for (int l = 0; l < logicRandom.onFiredOptionFour.Count; l++)
		{
			logicRandom.onFiredOptionFour[l].PrepareForSave();
		}
		this.optionFour = logicRandom.onFiredOptionFour;
		for (int m = 0; m < logicRandom.onFiredOptionFive.Count; m++)
		{
			logicRandom.onFiredOptionFive[m].PrepareForSave();
		}
		this.optionFive = logicRandom.onFiredOptionFive;
	}

	public void GetLogicRandomFromData(ref LogicRandom lb)
	{
		lb.customName = this.n;
		lb.randomType = (RandomType)this.type;
		lb.fireDelay = this.fireDelay;
		lb.onFiredOptionOne = this.optionOne;

		for (int i = 0; i < lb.onFiredOptionOne.Count; i++)
		{
			lb.onFiredOptionOne[i].OnLoaded();
		}
		lb.onFiredOptionTwo = this.optionTwo;
		for (int j = 0; j < lb.onFiredOptionTwo.Count; j++)
		{
			lb.onFiredOptionTwo[j].OnLoaded();
		}
		lb.onFiredOptionThree = this.optionThree;
		for (int k = 0; k < lb.onFiredOptionThree.Count; k++)
		{
			lb.onFiredOptionThree[k].OnLoaded();
		}
		lb.onFiredOptionFour = this.optionFour;
		for (int l = 0; l < lb.onFiredOptionFour.Count; l++)
		{
			lb.onFiredOptionFour[l].OnLoaded();
		}
		lb.onFiredOptionFive = this.optionFive;
		for (int m = 0; m < lb.onFiredOptionFive.Count; m++)
		{
			lb.onFiredOptionFive[m].OnLoaded();
		}
	}
}
