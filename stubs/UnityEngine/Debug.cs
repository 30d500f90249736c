// Stand-in for the Unity engine (UnityEngine.Debug): log lines go to standard output, one line each; drawing does nothing.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(System.Exception exception)
		{
			// Where it happened: the first frame outside the runtime's own code.
			string at = exception.StackTrace == null ? "" : " " + System.Array.Find(exception.StackTrace.Split('\n'), l => !l.Trim().StartsWith("at System.")) ?.Trim();
			Write("Exception: ", exception.GetType().Name + ": " + exception.Message + at);
		}
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }

		static void Write(string kind, object message)
		{
			System.Console.WriteLine(kind + (message == null ? "Null" : message.ToString()).Replace("\r", "").Replace('\n', ' '));
		}
	}
}
