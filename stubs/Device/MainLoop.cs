// Stand-in for a phone's main (UI) thread loop: a SynchronizationContext whose posts and timers
// run one at a time on the thread that calls Run.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace TextDevice
{
	public class MainLoop : SynchronizationContext
	{
		readonly object sync = new object();
		readonly Queue<Action> queue = new Queue<Action>();
		readonly List<(long due, TimeSpan interval, Func<bool> callback)> timers = new List<(long, TimeSpan, Func<bool>)>();
		readonly Stopwatch clock = Stopwatch.StartNew();
		bool quit;

		public Thread Thread { get; private set; }

		/// <summary>Called on the loop once it has been idle for IdleDelay after some work ran.</summary>
		public event Action Idle;
		public TimeSpan IdleDelay = TimeSpan.FromMilliseconds(150);

		public bool IsLoopThread => Thread.CurrentThread == Thread;

		public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

		public void Post(Action action)
		{
			lock (sync)
			{
				queue.Enqueue(action);
				Monitor.PulseAll(sync);
			}
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			if (IsLoopThread)
			{
				d(state);
				return;
			}
			var done = new ManualResetEventSlim();
			Exception error = null;
			Post(() =>
			{
				try { d(state); }
				catch (Exception ex) { error = ex; }
				finally { done.Set(); }
			});
			done.Wait();
			if (error != null)
				throw error;
		}

		public override SynchronizationContext CreateCopy() => this;

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			lock (sync)
			{
				timers.Add((clock.ElapsedMilliseconds + (long)interval.TotalMilliseconds, interval, callback));
				Monitor.PulseAll(sync);
			}
		}

		public void Quit()
		{
			lock (sync)
			{
				quit = true;
				Monitor.PulseAll(sync);
			}
		}

		/// <summary>Runs the loop on the calling thread until Quit; an exception from the work ends it.</summary>
		public void Run()
		{
			Thread = Thread.CurrentThread;
			SetSynchronizationContext(this);
			long lastWork = 0, lastIdle = 0;
			bool dirty = false;
			while (true)
			{
				Action work = null;
				bool idleWork = false;
				lock (sync)
				{
					while (work == null && !quit)
					{
						long now = clock.ElapsedMilliseconds;
						if (queue.Count > 0)
						{
							work = queue.Dequeue();
							break;
						}
						int next = timers.FindIndex(t => t.due <= now);
						if (next >= 0)
						{
							var timer = timers[next];
							timers.RemoveAt(next);
							work = () =>
							{
								if (timer.callback())
									StartTimer(timer.interval, timer.callback);
							};
							break;
						}
						// Idle once nothing ran for IdleDelay, or at least once a second while busy.
						if (dirty && (now - lastWork >= IdleDelay.TotalMilliseconds || now - lastIdle >= 1000))
						{
							work = () => Idle?.Invoke();
							idleWork = true;
							dirty = false;
							lastIdle = now;
							break;
						}
						long wait = dirty ? Math.Max(1, lastWork + (long)IdleDelay.TotalMilliseconds - now) : 1000;
						foreach (var t in timers)
							wait = Math.Min(wait, Math.Max(1, t.due - now));
						Monitor.Wait(sync, (int)wait);
					}
					if (quit)
						return;
				}
				work();
				if (!idleWork)
				{
					dirty = true;
					lastWork = clock.ElapsedMilliseconds;
				}
			}
		}
	}
}
