/*
 * A serializable snapshot of a LogicVFX. Enums are stored as ints and cast back on load, so a
 * saved record round-trips the name, intensity, effect type, time of day and move mode. tID is not
 * written back onto the marker.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LogicVFXData
{
	public int tID;
	public string n;
	public float effectAmount;
	public int effectType;
	public float tod;
	public int todChange;

	public LogicVFXData()
	{
		n = string.Empty;
		this.tID = -1;
		this.effectAmount = 0.5f;
		this.effectType = 0;
		this.tod = 0.7f;
		this.todChange = 0;

	}

	public LogicVFXData (LogicVFX logicVFX)
	{
		n = logicVFX.customName;
		this.tID = logicVFX._tile._ID;
		this.effectAmount = logicVFX.effectIntensity;
		this.effectType = (int)logicVFX.envEffectType;
		this.tod = logicVFX.timeOfDay;
		this.todChange = (int)logicVFX.timeOfDayMove;
	}

	public void GetLogicVFXFromData(ref LogicVFX vfx)
	{
		vfx.customName = n;
		vfx.effectIntensity = effectAmount;
		vfx.envEffectType = (EnvEffectType)effectType;
		vfx.timeOfDay = tod;
		vfx.timeOfDayMove = (TimeOfDayMoveType)todChange;
	}
}
