// Stand-in for Steamworks.NET CallResult<T>: calls its handler from SteamAPI.RunCallbacks when the call it is set to completes.
namespace Steamworks
{
	public sealed class CallResult<T>
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		APIDispatchDelegate func;
		ulong handle;

		public static CallResult<T> Create(APIDispatchDelegate func = null)
		{
			return new CallResult<T> { func = func };
		}

		// Every call this stand-in makes fails to reach Steam, so the handler gets bIOFailure = true.
		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			if (func != null)
				this.func = func;
			handle = hAPICall.m_SteamAPICall;
			SteamAPI.Deliver(hAPICall, r =>
			{
				if (handle != hAPICall.m_SteamAPICall)
					return;
				handle = 0;
				this.func?.Invoke(r is T t ? t : default(T), true);
			});
		}

		public bool IsActive()
		{
			return handle != 0;
		}

		public void Cancel()
		{
			handle = 0;
		}
	}
}
