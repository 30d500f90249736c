/*
 * Saves a LogicSwitch's name, tile ID, passed and failed event lists and gate, and writes them
 * back onto an existing switch. The event lists are shared by reference, not copied.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LogicSwitchData
{

	public int tID;

	public string n;
	public List<EventReference> passed = new List<EventReference>();
	public List<EventReference> failed = new List<EventReference>();

	public LogicGateData gate;

	public LogicSwitchData()
	{
		this.tID = -1;
		this.gate = new LogicGateData();
		this.n = string.Empty;
	}

	public LogicSwitchData (LogicSwitch logicSwitch)
	{
		this.tID = logicSwitch._tile._ID;
		for(int i = 0; i < logicSwitch.onPassedConditions.Count;i++){
			logicSwitch.onPassedConditions[i].PrepareForSave();
		}
		for(int i = 0; i < logicSwitch.onFailedConditions.Count;i++){
			logicSwitch.onFailedConditions[i].PrepareForSave();
		}
		this.n = logicSwitch.customName;
		this.passed = logicSwitch.onPassedConditions;
		this.failed = logicSwitch.onFailedConditions;
		this.gate = new LogicGateData (logicSwitch.gate);
	}

	public void GetLogicSwitchFromData(ref LogicSwitch lb)
	{
		lb.customName = this.n;
		lb.onPassedConditions = this.passed;
		lb.onFailedConditions = this.failed;
		for(int i = 0 ; i < lb.onPassedConditions.Count;i++){
			lb.onPassedConditions[i].OnLoaded();
		}
		for(int i = 0 ; i < lb.onFailedConditions.Count;i++){
			lb.onFailedConditions[i].OnLoaded();
		}
		this.gate.RestoreGate (ref lb.gate);
		// This is the same padding as LogicSwitch.Start, so saves with fewer than three combo
		// entries expect the missing inputs to be on. Connections are set and the gate is pulsed
		// only after the gate is restored.
		while(lb.gate.logicCombo.Count < 3){
			lb.gate.logicCombo.Add (1);
		}
		lb.gate.SetConnections (true);
		lb.gate.Pulse ();
	}

}
