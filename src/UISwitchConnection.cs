using UnityEngine;

/// <summary>
/// One input row of the logic switch inspector: the connected switch and whether the gate needs it
/// on or off. A null gate hides the row.
/// </summary>
public class UISwitchConnection : MonoBehaviour
{
	public GameObject root;
	public UILabel nameLabel;
	public GameObject onCheck;
	public GameObject offCheck;

	public void Populate(LogicGate gate, Switch input, bool requirement)
	{
		NGUITools.SetActive(root, gate != null && input != null);
		if (gate == null || input == null)
			return;

		nameLabel.text = string.Format("[999999]{0} [ffffff]{1}", input.type.ToString().ToUpper(), input.runtimeID);
		onCheck.SetActive(requirement);
		offCheck.SetActive(!requirement);
	}
}
