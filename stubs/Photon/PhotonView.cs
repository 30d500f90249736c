// Stand-in for Photon PUN (PhotonView): view id, owner and instantiation data; RPCs run on this GameObject's scripts.
using System.Collections;
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	public int ownerId;
	[SerializeField] int subId;
	internal int instantiationId;

	public object[] instantiationData { get; internal set; }

	public int viewID
	{
		get { return ownerId * 1000 + subId; }
		set { ownerId = value / 1000; subId = value % 1000; }
	}

	public bool isMine { get { return ownerId == PhotonNetwork.player.ID || PhotonNetwork.isMasterClient; } }

	public PhotonPlayer owner { get { return ownerId == PhotonNetwork.player.ID ? PhotonNetwork.player : null; } }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
		ExecuteRpc(methodName, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer == PhotonNetwork.player) ExecuteRpc(methodName, parameters);
	}

	// There are no other players: an RPC runs at once when its targets include the local player.
	void ExecuteRpc(string methodName, object[] args)
	{
		if (PhotonNetwork.room == null)
		{
			Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped. (" + methodName + ")");
			return;
		}
		if (args == null) args = new object[0];
		int receivers = 0;
		// This GameObject's own scripts (the engine stand-in offers GetComponentsInChildren, not GetComponents).
		foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>())
		{
			if (mb.gameObject != gameObject) continue;
			foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (m.Name != methodName || !m.IsDefined(typeof(RPCAttribute), true)) continue;
				object[] call = Arguments(m.GetParameters(), args);
				if (call == null) continue;
				receivers++;
				IEnumerator routine = m.Invoke(mb, call) as IEnumerator;
				if (routine != null) mb.StartCoroutine(routine);
			}
		}
		if (receivers == 0) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [RPC] attribute that takes " + args.Length + " argument(s).");
	}

	// The call's arguments for these parameters (PhotonMessageInfo appended if the method takes it), or null if they don't fit.
	object[] Arguments(ParameterInfo[] ps, object[] args)
	{
		object[] call = new object[ps.Length];
		if (ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo)) call[args.Length] = new PhotonMessageInfo(PhotonNetwork.player, this);
		else if (ps.Length != args.Length) return null;
		for (int i = 0; i < args.Length; i++)
		{
			System.Type t = ps[i].ParameterType;
			object a = args[i];
			if (a != null && t.IsEnum && System.Enum.GetUnderlyingType(t) == a.GetType()) a = System.Enum.ToObject(t, a);
			if (a == null ? t.IsValueType : !t.IsInstanceOfType(a)) return null;
			call[i] = a;
		}
		return call;
	}
}
