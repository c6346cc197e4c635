/*
 * Fetches game records from the server without blocking the caller. Each Get runs the request
 * through RunOnSeparateThread for the client's GameName. It then hands the result to the callback
 * through RunOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BoardGames
{
	public class ATRRequest : ThreadRunner
	{
		BoardGamesClient client;

		public ATRRequest(BoardGamesClient client)
		{
			Trace.Assert(client != null);
			this.client = client;
		}

		public void Get(Action<Dictionary<string, GameRecord>> recordsObtained)
		{
			RunOnSeparateThread(() =>
			{
				retrieveRecords(recordsObtained);
			});
		}

		public void Get(string recordName, Action<IEnumerable<GameRecord>> recordsObtained)
		{
			RunOnSeparateThread(() =>
			{
				retrieveRecords(recordName, recordsObtained);
			});
		}

		//=============================
		void retrieveRecords(Action<Dictionary<string, GameRecord>> recordsObtained)
		{
			TraceExt.WriteLine("getting all-time records");
			var records = client.Execute((server) =>
			{
				return server.GetRecords(client.GameName);
			});
			RunOnMainThread(() =>
			{
				recordsObtained(records);
			});
		}

		/// <summary>
		/// Same flow as the overload above, narrowed to one record name. If Execute throws, the
		/// callback is never called.
		/// </summary>
		void retrieveRecords(string recordName, Action<IEnumerable<GameRecord>> recordsObtained)
		{
			TraceExt.WriteLine($"getting '{recordName}' records");
			var records = client.Execute((server) =>
			{
				return server.GetRecords(client.GameName, recordName);
			});
			RunOnMainThread(() =>
			{
				recordsObtained(records);
			});
		}
	}
}
