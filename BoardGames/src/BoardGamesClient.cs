/*
 * Wraps a Refit proxy for IBoardGamesServer in a Polly retry policy and makes every call
 * synchronous. getServer builds the proxy lazily. Each retry and each final failure drops the
 * proxy, so the next attempt reconnects. Both Execute overloads block the calling thread until the
 * call and its retries finish.
 */
using Newtonsoft.Json;
using Polly;
using Refit;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Diagnostics;

namespace BoardGames
{
	public class BoardGamesClient
	{
		AsyncPolicy policy;
		IBoardGamesServer server = null;

		string url;

		public string GameName { get; }

		public BoardGamesClient(string gameName, string url)
		{
			Trace.Assert(!string.IsNullOrEmpty(gameName));
			GameName = gameName;
			this.url = url;

			// Web, cancellation and Refit API errors are retried 3 times, 2 seconds apart. A
			// failing call therefore gives up after 4 attempts, each allowed up to the 10 second
			// HttpClient timeout.
			policy = Policy.Handle<WebException>().Or<OperationCanceledException>().Or<ApiException>()
				.WaitAndRetryAsync(3, retryAttempt => TimeSpan.FromSeconds(2),
				(exc, span) =>
				{
					TraceExt.WriteLine($"Retrying because of exception - {exc.Message}");
					lock (this)
						server = null;
				});
		}

		IBoardGamesServer getServer()
		{
			// Locked on this because the retry callback and processException clear the field from
			// whichever thread is running a call.
			lock (this)
			{
				if (server == null)
				{
					TraceExt.WriteLine($"connecting to {url}");
					server = RestService.For<IBoardGamesServer>(
						new HttpClient { BaseAddress = new Uri(url), Timeout = TimeSpan.FromSeconds(10) },
						new RefitSettings(new NewtonsoftJsonContentSerializer()));
				}
				return server;
			}
		}

		public void Execute(Func<IBoardGamesServer, Task> func)
		{
			try
			{
				TurnJsonConverter.GameName = GameName;
				using (new PerformanceCounterFunc("NetworkCall"))
				{
					policy.ExecuteAsync(async () =>
					{
						await func(getServer());
					}).Wait();
				}
			}
			catch (Exception ex)
			{
				processException(ex);
			}
		}

		public TResult Execute<TResult>(Func<IBoardGamesServer, Task<TResult>> func)
		{
			TResult result;
			try
			{
				TurnJsonConverter.GameName = GameName;
				Task<TResult> task;
				using (new PerformanceCounterFunc("NetworkCall"))
				{
					task = policy.ExecuteAsync(async () =>
					{
						return await func(getServer());
					});

					task.Wait();
				}

				result = task.Result;
			}
			catch (Exception ex)
			{
				processException(ex);
				result = default(TResult);
			}
			return result;
		}

		void processException(Exception ex)
		{
			lock (this)
				server = null;
			throw ex;
		}
	}
}
