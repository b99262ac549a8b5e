// Stand-in for UnityEngine.Debug (Unity 4 API): log calls become "[Log] msg"/"[Warning] msg"/"[Error] msg"/"[Exception] msg" lines handed to the engine host; nothing is printed here.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		static readonly object s_Lock = new object();

		// Every log line, already prefixed; the engine host collects them.
		internal static event Action<string> Written;

		public static bool isDebugBuild { get; internal set; }

		public static void Log(object message) { Write("[Log] ", message); }
		public static void Log(object message, Object context) { Write("[Log] ", message); }
		public static void LogWarning(object message) { Write("[Warning] ", message); }
		public static void LogWarning(object message, Object context) { Write("[Warning] ", message); }
		public static void LogError(object message) { Write("[Error] ", message); }
		public static void LogError(object message, Object context) { Write("[Error] ", message); }

		// Written as Unity's console shows it: "TypeName: message" followed by the stack trace.
		public static void LogException(Exception exception)
		{
			if (exception is System.Reflection.TargetInvocationException && exception.InnerException != null)
				exception = exception.InnerException;
			if (exception == null)
			{
				Write("[Exception] ", null);
				return;
			}
			string text = exception.GetType().Name + ": " + exception.Message;
			if (!string.IsNullOrEmpty(exception.StackTrace))
				text += "\n" + exception.StackTrace;
			Write("[Exception] ", text);
		}

		public static void LogException(Exception exception, Object context) { LogException(exception); }

		// Lines and rays are drawn only in the editor's scene view: nothing to do here.
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

		// Pauses the editor; no editor here.
		public static void Break() { }

		static void Write(string prefix, object message)
		{
			string line = prefix + (message == null ? "Null" : message.ToString());
			Action<string> handler;
			lock (s_Lock)
				handler = Written;
			if (handler != null)
				handler(line);
		}
	}
}
