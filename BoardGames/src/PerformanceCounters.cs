/*
 * Collects timing for named code sections. Start resets all counters and marks the start of a
 * measured span. Each PerformanceCounterFunc, used in a using block, adds one call and its elapsed
 * time to its key. Stop adds the span to TotalMs and writes calls, totals, share and average per
 * key to the trace. Keys must be added before use, and the static constructor does this for four
 * of them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BoardGames
{
	class PerformanceCounters
	{
		class Counter
		{
			public int Calls;
			public double TotalMs;
			public DateTime StartTime;
		}

		public static readonly PerformanceCounters Instance = new PerformanceCounters();

		public double TotalMs { get; private set; }
		DateTime startTime;

		Dictionary<string, Counter> counters = new Dictionary<string, Counter>();

		public PerformanceCounters()
		{
		}

		public void Add(string key)
		{
			if (!counters.ContainsKey(key))
			{
				counters.Add(key, new Counter());
			}
		}

		public void Start()
		{
			foreach (var counter in counters.Values)
			{
				counter.TotalMs = counter.Calls = 0;
			}
			TotalMs = 0;
			startTime = DateTime.Now;
		}

		public void Stop()
		{
			TotalMs += (DateTime.Now - startTime).TotalMilliseconds;
			Trace.WriteLine($"Collected performance measurement:\nTotal time: {TotalMs}ms");
			foreach (var key in counters.Keys)
			{
				Trace.WriteLine($"{key}: Calls: {Calls(key)}, Total time: {Milliseconds(key)}ms {Percentage(key):F2}%, Average one call time: {AverageMilliseconds(key):F2}ms");
			}
		}

		public void Enter(string key)
		{
			// A second Enter on the same key before Exit resets the start time, so nested use of
			// one key times only the inner span.
			counters[key].StartTime = DateTime.Now;
			counters[key].Calls++;
		}

		public void Exit(string key)
		{
			counters[key].TotalMs += (DateTime.Now - counters[key].StartTime).TotalMilliseconds;
		}

		public int Calls(string key)
		{
			return counters[key].Calls;
		}

		public double Milliseconds(string key)
		{
			return counters[key].TotalMs;
		}

		public double AverageMilliseconds(string key)
		{
			// Example: 40 ms over 4 calls averages 10 ms, and against a TotalMs of 200 that is
			// 20%. Zero calls give NaN.
			return Milliseconds(key) / Calls(key);
		}

		public double Percentage(string key)
		{
			return 100 * Milliseconds(key) / TotalMs;
		}
	}

	class PerformanceCounterFunc : IDisposable
	{
		static PerformanceCounterFunc()
		{
			PerformanceCounters.Instance.Add("NetworkCall");
			PerformanceCounters.Instance.Add("StoreTurns");
			PerformanceCounters.Instance.Add("ReadTurns");
			PerformanceCounters.Instance.Add("UpdateGame");
		}

		string key;
		public PerformanceCounterFunc(string key)
		{
			this.key = key;
			PerformanceCounters.Instance.Enter(key);
		}

		public void Dispose()
		{
			PerformanceCounters.Instance.Exit(key);	
		}
	}
}
