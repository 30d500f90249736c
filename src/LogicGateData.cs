using System.Collections.Generic;

/// <summary>
/// Save form of a LogicGate: tID is the tile of the prop it drives, r its ComboState, c the switch
/// states it asks for and i the tiles of the switches wired into it, in input order.
/// </summary>
public class LogicGateData
{
	public int tID = -1;
	public int r;
	public List<int> c = new List<int>();
	public List<int> i = new List<int>();

	public LogicGateData()
	{
	}

	public LogicGateData(LogicGate from)
	{
		if (from == null)
		{
			return;
		}
		if (from.linkedProp != null && from.linkedProp.tile != null)
		{
			tID = from.linkedProp.tile._ID;
		}
		r = (int)from.logicRules;
		c = new List<int>(from.logicCombo);
		for (int k = 0; k < from.inputs.Count; k++)
		{
			Switch s = from.inputs[k] as Switch;
			if (s != null && s.linkedProp != null && s.linkedProp.tile != null)
			{
				i.Add(s.linkedProp.tile._ID);
			}
		}
	}

	/// <summary>
	/// Puts the saved rules, combo and wired switches back on a gate; a switch whose tile or prop is
	/// gone is skipped.
	/// </summary>
	public void RestoreGate(ref LogicGate to)
	{
		to.logicRules = (ComboState)r;
		to.logicCombo.Clear();
		to.logicCombo.AddRange(c);
		to.inputs.Clear();
		for (int k = 0; k < i.Count; k++)
		{
			int id = i[k];
			Tile t = MeshBuilder.inst._tiles.Find(x => x._ID == id);
			Switch s = t != null && t.AttachedProp != null ? t.AttachedProp.GetComponent<Switch>() : null;
			if (s != null)
			{
				to.inputs.Add(s);
			}
		}
	}
}
