// Stand-in for the Unity engine (UnityEngine.WWW): the game's servers are not rebuilt; every request ends at once as on a machine without internet. No network traffic.
using System;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		public WWW(string url) { }
		public WWW(string url, WWWForm form) { }

		public bool isDone { get { return true; } }
		public string error { get { return "Cannot resolve destination host"; } }
		public string text { get { return ""; } }
		public byte[] bytes { get { return new byte[0]; } }

		public void Dispose() { }
	}
}
