using UnityEngine;

/// <summary>
/// The editor's level list panel; one instance, reached through inst so leaving the editor can
/// close it.
/// </summary>
public class UIPanelLoadLevelMenu : MonoBehaviour
{
	public static UIPanelLoadLevelMenu inst;

	void Awake()
	{
		inst = this;
	}
}
