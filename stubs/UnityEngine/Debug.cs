// Stand-in for Unity's engine: Debug, printed through a sink the host sets (the console by default).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static Action<string> Sink = Console.WriteLine;

		public static void Log(object message) { Sink("[log] " + message); }
		/// <summary>
		/// Context is ignored here; Unity uses it to highlight that object in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Sink("[warning] " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Sink("[error] " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Sink("[exception] " + exception); }
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }
	}
}
