using UnityEngine;

/// <summary>
/// A signed-in PS4 user as PS4Manager and UserManager.CreateUser_PS4 keep it: the pad they use.
/// </summary>
public class PS4User
{
	public int controllerID;
}
