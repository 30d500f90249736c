// Stand-in for Steamworks.NET SteamAPI: Init succeeds for one local user; RunCallbacks delivers the call results queued since the last run.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamAPI
	{
		static ulong lastCall;
		static readonly Dictionary<ulong, object> results = new Dictionary<ulong, object>();
		static readonly List<Action> queue = new List<Action>();

		public static bool Init()
		{
			return true;
		}

		public static void Shutdown()
		{
		}

		public static void RunCallbacks()
		{
			Action[] run = queue.ToArray();
			queue.Clear();
			foreach (Action a in run)
				a();
		}

		// A call whose result is ready at the next RunCallbacks.
		internal static SteamAPICall_t NewCall(object result)
		{
			results[++lastCall] = result;
			return new SteamAPICall_t(lastCall);
		}

		internal static void Deliver(SteamAPICall_t call, Action<object> handler)
		{
			queue.Add(() =>
			{
				results.Remove(call.m_SteamAPICall, out object r);
				handler(r);
			});
		}
	}
}
