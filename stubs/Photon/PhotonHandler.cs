// Stand-in for Photon PUN (PhotonHandler): the DontDestroyOnLoad "PhotonMono" object whose Update delivers the client's callbacks one frame later.
using System.Collections.Generic;
using UnityEngine;

public class PhotonHandler : MonoBehaviour
{
	public static CloudRegionCode BestRegionCodeCurrently = CloudRegionCode.none;
	public static CloudRegionCode BestRegionCodeInPreferences = CloudRegionCode.none;
	public static bool AppQuits;
	static PhotonHandler inst;
	static readonly List<System.Action> pending = new List<System.Action>();

	internal static void Ensure()
	{
		if (inst != null) return;
		pending.Clear();
		GameObject go = new GameObject("PhotonMono");
		DontDestroyOnLoad(go);
		inst = go.AddComponent<PhotonHandler>();
	}

	internal static void Later(System.Action action)
	{
		Ensure();
		pending.Add(action);
	}

	/// <summary>
	/// Runs queued actions, where real PUN dispatches incoming and sends outgoing network commands.
	/// </summary>
	void Update()
	{
		System.Action[] now = pending.ToArray();
		pending.Clear();
		foreach (System.Action a in now) a();
	}

	void OnApplicationQuit()
	{
		AppQuits = true;
	}
}
