/*
 * Trace helpers that prefix each message with the calling method's type and name, taken from stack
 * frame 1, and the managed thread id, for example Engine.Cancel(#5).
 */
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace BoardGames
{
	public static class TraceExt
	{
		public static void WriteSignature()
		{
			StackTrace st = new StackTrace(true);
			StackFrame frame = st.GetFrame(1);
			MethodBase method = frame.GetMethod();
			Trace.WriteLine($"{method.DeclaringType.Name}.{method.Name}(#{Thread.CurrentThread.ManagedThreadId})");
		}

		public static void WriteLine(string msg)
		{
			StackTrace st = new StackTrace(true);
			StackFrame frame = st.GetFrame(1);
			MethodBase method = frame.GetMethod();

			Trace.WriteLine($"{method.DeclaringType.Name}.{method.Name}(#{Thread.CurrentThread.ManagedThreadId}): {msg}");
		}
	}
}
