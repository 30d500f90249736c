// Stand-in for Photon PUN classic's RPC attribute (UnityEngine.RPC): marks the methods PhotonView.RPC may call.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Method)]
	public sealed class RPCAttribute : System.Attribute
	{
	}
}
