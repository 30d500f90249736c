using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The logic input of a prop (door, gate, trapdoor...) or of a logic switch: up to three switches
/// are wired into it. Each switch change sends Pulse; the gate then tells its own object through
/// OnLogicGateChanged whether its rule (all on, all off, any on) holds.
/// </summary>
public class LogicGate : MonoBehaviour
{
	public static List<LogicGate> activeGates = new List<LogicGate>();

	public List<Switch> inputs = new List<Switch>();
	public ComboState logicRules = ComboState.AllOn;
	/// <summary>Per input, the state a logic switch asks for: 1 on, 0 off.</summary>
	public List<int> logicCombo = new List<int>();
	/// <summary>The prop this gate drives; null on a logic switch.</summary>
	public Prop linkedProp;

	void Awake()
	{
		linkedProp = GetComponent<Prop>();
	}

	void OnEnable()
	{
		if (!activeGates.Contains(this))
			activeGates.Add(this);
	}

	void OnDestroy()
	{
		activeGates.Remove(this);
	}

	public bool GetRequirement(int index)
	{
		return index < logicCombo.Count && logicCombo[index] == 1;
	}

	/// <summary>
	/// Makes sure every input switch lists this gate as a target, so its changes reach the gate.
	/// state is whether the editor shows the wiring; the wiring itself holds either way.
	/// </summary>
	public void SetConnections(bool state)
	{
		for (int i = 0; i < inputs.Count; i++)
		{
			if (inputs[i] != null && !inputs[i].targets.Contains(gameObject))
				inputs[i].targets.Add(gameObject);
		}
	}

	/// <summary>Drops destroyed inputs and wires the rest again.</summary>
	public void RebuildConnections()
	{
		inputs.RemoveAll(s => s == null);
		SetConnections(true);
	}

	public void Pulse()
	{
		if (inputs.Count == 0)
			return;
		int on = 0;
		for (int i = 0; i < inputs.Count; i++)
		{
			if (inputs[i] != null && inputs[i].state)
				on++;
		}
		bool result = logicRules == ComboState.AllOn ? on == inputs.Count : (logicRules == ComboState.AllOff ? on == 0 : on > 0);
		SendMessage("OnLogicGateChanged", result, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Play starts with every live input wired to the gate.</summary>
	public void OnEnterGameplay()
	{
		RebuildConnections();
	}

	/// <summary>The removed prop's switches stop targeting it.</summary>
	public void OnRemoveProp()
	{
		for (int i = 0; i < inputs.Count; i++)
		{
			if (inputs[i] != null)
				inputs[i].targets.Remove(gameObject);
		}
		inputs.Clear();
		activeGates.Remove(this);
	}
}
