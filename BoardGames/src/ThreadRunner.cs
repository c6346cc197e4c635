using System;
using System.Threading;

namespace BoardGames
{
	public class ThreadRunner
	{
		public event EventHandler<Exception> ErrorOccurred;

		SynchronizationContext callerContext;

		protected ThreadRunner()
		{
			// Captured on the constructing thread, and null if that thread has no context;
			// RunOnMainThread then throws. Build instances on the UI thread.
			callerContext = SynchronizationContext.Current;
		}

		protected Thread RunOnSeparateThread(Action action)
		{
			var thread = new Thread(() =>
			{
				try
				{
					action();
				}
				catch (ThreadAbortException)
				{
					TraceExt.WriteLine("Thread aborted");	// thread has been aborted, maybe because app is being closed
				}
				catch (Exception ex)
				{
					TraceExt.WriteLine($"Exception - {ex}");
					// Stops in an attached debugger; with none attached this may be ignored or may
					// bring up a prompt, depending on the platform.
					System.Diagnostics.Debugger.Break();
					RunOnMainThread(() => {
 						ErrorOccurred?.Invoke(this, ex);
					});
				}
			});

			thread.Start();

			return thread;
		}

		/// <summary>
		/// Runs on main thread.
		/// </summary>
		/// <param name="act">Act.</param>
		protected void RunOnMainThread(Action act)
		{
			RunOnMainThread<int>(() =>
			{
				act();
				return 0;
			});
		}

		/// <summary>
		/// Blocks until the posted delegate has run. Calling it from the main thread itself
		/// deadlocks. If func throws, the exception is raised on the main thread and the caller
		/// gets the default value.
		/// </summary>
		protected T RunOnMainThread<T>(Func<T> func)
		{
			var completed = new ManualResetEventSlim();
			T result = default(T);
			callerContext.Post(obj =>
			{
				try
				{
					result = func();
				}
				finally
				{
					completed.Set();
				}
			}, null);
			completed.Wait();
			return result;
		}
	}
}
