// Plain in-memory stand-in for the games server: API v10 as BoardGames/src/IBoardGamesServer.cs
// declares it, in the wire form the app's Refit client sends (values in the query, complex values
// and lists as the JSON body, all through Newtonsoft.Json). No game rules and nothing kept on disk:
// turns are stored as their JSON fields, and everything is lost when the process stops.
// Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace BoardGames.Server
{
	public class GamesServer
	{
		class Game
		{
			public string Name;
			public GameSettings Settings;
			// A cloned round's turns follow its players' order, so a clone keeps it at start.
			public bool Cloned;
		}

		class StoredTurn
		{
			public int Id;
			public int UserID;
			public string Turn;
		}

		class StoredRound
		{
			public int GameID;
			public Round Round;
			public List<StoredTurn> Turns = new List<StoredTurn>();
			public List<Score> Scores;
		}

		class StoredRecord
		{
			public string GameName;
			public GameRecord Record;
		}

		static readonly object Ok = new object();

		readonly object sync = new object();
		// One counter for users, computer players, games, rounds and turns, so turn IDs keep
		// growing across rounds (the engine asks for turns from its last turn ID + 1).
		int lastID;
		readonly Dictionary<int, GameSettings.Player> users = new Dictionary<int, GameSettings.Player>();
		readonly Dictionary<int, Game> games = new Dictionary<int, Game>();
		readonly Dictionary<int, StoredRound> rounds = new Dictionary<int, StoredRound>();
		readonly List<StoredRecord> records = new List<StoredRecord>();

		public static void Main(string[] args)
		{
			Create(args).Run();
		}

		/// <summary>
		/// Takes the usual ASP.NET Core arguments, e.g. --urls http://127.0.0.1:5080.
		/// </summary>
		public static WebApplication Create(string[] args)
		{
			var builder = WebApplication.CreateBuilder(args);
			builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
			var app = builder.Build();
			new GamesServer().mapRoutes(app);
			return app;
		}

		void mapRoutes(WebApplication app)
		{
			map(app, "GET", "check", (query, body) => Ok);
			map(app, "GET", "full_version", (query, body) => new ServerVersionInfo { Major = 10, Minor = 0, Build = 1 });
			map(app, "POST", "user", (query, body) =>
			{
				var user = read<GameSettings.Player>(body);
				user.ID = ++lastID;
				users[user.ID] = user;
				return user.ID;
			});

			map(app, "GET", "game/ping", (query, body) => Ok);
			map(app, "GET", "game/list", (query, body) => games.Values
				.Where(game => game.Name == query["Name"] && !game.Settings.IsFinished())
				.Select(game => game.Settings).ToList());
			map(app, "POST", "game", (query, body) =>
			{
				if (!users.TryGetValue(arg(query, "UserID"), out var user))
					return null;
				var game = new Game { Name = query["Name"], Settings = new GameSettings(++lastID) };
				game.Settings.Players.Add(user);
				games[game.Settings.ID] = game;
				return game.Settings;
			});
			map(app, "GET", "game", (query, body) => findGame(arg(query, "GameID"))?.Settings);
			map(app, "PUT", "game", (query, body) =>
			{
				var info = read<GameSettings>(body);
				var game = findGame(info.ID)?.Settings;
				if (game == null)
					return null;
				// Only a player changes the game (a watcher, sent without UserID, leaving does not
				// cancel it), and a finished game stays as its first finisher left it.
				var player = string.IsNullOrEmpty(query["UserID"]) ? null : game.PlayerWithId(arg(query, "UserID"));
				if (player != null && !game.IsFinished())
				{
					game.Status = info.Status;
					game.FinishUserName = player.Name;
				}
				return Ok;
			});
			map(app, "GET", "game/clear", (query, body) =>
			{
				// A reconnecting app gets a new user ID: its older users of the same name leave
				// the waiting games.
				if (!users.TryGetValue(arg(query, "UserID"), out var user))
					return null;
				foreach (var game in games.Values)
					removePlayers(game.Settings, player => !player.AI && player.ID != user.ID && string.Equals(player.Name, user.Name, StringComparison.OrdinalIgnoreCase));
				return Ok;
			});
			map(app, "POST", "game/join", (query, body) =>
			{
				var game = findGame(arg(query, "GameID"))?.Settings;
				var player = read<GameSettings.Player>(body);
				if (game != null && game.Status == GameStatus.Waiting && (player.AI || game.PlayerWithId(player.ID) == null))
				{
					// A computer player comes with an ID its device picked; it gets one of its own.
					if (player.AI)
						player.ID = ++lastID;
					game.Players.Add(player);
				}
				return game;
			});
			map(app, "GET", "game/leave", (query, body) =>
			{
				var game = findGame(arg(query, "GameID"))?.Settings;
				if (game != null)
					removePlayers(game, player => player.ID == arg(query, "UserID"));
				return game;
			});
			map(app, "POST", "game/start", (query, body) =>
			{
				var game = findGame(arg(query, "GameID"));
				var order = read<List<int>>(body);
				// A second device of the game also calls start when it sees the game start: the
				// game stays as the first start left it.
				if (game != null && game.Settings.Status == GameStatus.Waiting)
				{
					var settings = game.Settings;
					if (!game.Cloned)
						settings.Players = settings.Players.OrderBy(player => order.IndexOf(player.ID) < 0 ? int.MaxValue : order.IndexOf(player.ID)).ToList();
					// The starting device runs the computer players. In a cloned game it plays the
					// player of its own name.
					var userID = arg(query, "UserID");
					var starter = settings.PlayerWithId(userID) ?? (users.ContainsKey(userID) ? settings.PlayerWithName(users[userID].Name) : null);
					settings.AIControllerID = starter?.ID ?? userID;
					// The clone's other human players have no device: they become computer players.
					if (game.Cloned)
						settings.Players.ForEach(player => player.AI |= player.ID != settings.AIControllerID);
					settings.Status = GameStatus.Starting;
					settings.StartDate = DateTime.Now;
				}
				return game?.Settings;
			});
			map(app, "GET", "game/score", (query, body) =>
			{
				var score = new GameScore();
				score.ScoreResults(rounds.Values
					.Where(round => round.GameID == arg(query, "GameID") && round.Scores != null)
					.OrderBy(round => round.Round.Id)
					.Select(round => new RoundScore { RoundID = round.Round.Id, UserScore = round.Scores }));
				return score;
			});

			map(app, "GET", "round", (query, body) => findRound(arg(query, "RoundID"))?.Round);
			map(app, "POST", "round/start", (query, body) =>
			{
				var game = findGame(arg(query, "GameID"))?.Settings;
				if (game == null)
					return null;
				var round = new StoredRound
				{
					GameID = game.ID,
					Round = new Round { Id = ++lastID, StartingUserID = arg(query, "StartUserID"), InitialCards = read<List<string>>(body) }
				};
				rounds[round.Round.Id] = round;
				game.CurrentRoundID = round.Round.Id;
				if (!game.IsFinished())
					game.Status = GameStatus.RoundInProgress;
				return round.Round;
			});
			map(app, "POST", "round/score", (query, body) =>
			{
				var round = findRound(arg(query, "RoundID"));
				if (round == null)
					return null;
				var firstScore = round.Scores == null;
				round.Scores = read<List<Score>>(body);
				if (firstScore)
					addRecords(round, arg(query, "WinnerUserID"));
				return Ok;
			});
			map(app, "GET", "round/clone", (query, body) =>
			{
				var source = findRound(arg(query, "RoundID"));
				if (source == null)
					return null;
				var sourceGame = games[source.GameID];
				var game = new Game { Name = sourceGame.Name, Cloned = true, Settings = new GameSettings(++lastID) };
				game.Settings.Players.AddRange(sourceGame.Settings.Players.Select(player => new GameSettings.Player { ID = player.ID, Name = player.Name, AI = player.AI }));
				games[game.Settings.ID] = game;
				var round = new StoredRound
				{
					GameID = game.Settings.ID,
					Round = new Round { Id = ++lastID, StartingUserID = source.Round.StartingUserID, InitialCards = source.Round.InitialCards }
				};
				foreach (var turn in source.Turns.Take(arg(query, "TurnsCount")))
					round.Turns.Add(new StoredTurn { Id = ++lastID, UserID = turn.UserID, Turn = turn.Turn });
				rounds[round.Round.Id] = round;
				// The starting device finds the round already current and plays it on from its turns.
				game.Settings.CurrentRoundID = round.Round.Id;
				return game.Settings;
			});

			map(app, "GET", "round/turn/list", (query, body) => findRound(arg(query, "RoundID"))?.Turns
				.Where(turn => turn.Id >= arg(query, "From")).ToList());
			map(app, "POST", "round/turn/new", (query, body) =>
			{
				var round = findRound(arg(query, "RoundID"));
				if (round == null)
					return null;
				var turn = read<StoredTurn>(body);
				turn.Id = ++lastID;
				round.Turns.Add(turn);
				return turn.Id;
			});

			map(app, "GET", "record/list", (query, body) => gameRecords(query["Name"])
				.GroupBy(record => record.RecordName)
				.ToDictionary(group => group.Key, group => group.First()));
			map(app, "GET", "record", (query, body) => gameRecords(query["Name"])
				.Where(record => record.RecordName == query["ATRName"]).ToList());
		}

		/// <summary>
		/// Runs the handler under the one lock and answers its result as JSON, or 404 for null.
		/// </summary>
		void map(WebApplication app, string method, string route, Func<IQueryCollection, string, object> handler)
		{
			app.MapMethods("/api/v10/" + route, new[] { method }, async (HttpRequest request) =>
			{
				var body = await new StreamReader(request.Body).ReadToEndAsync();
				lock (sync)
				{
					var result = handler(request.Query, body);
					return result == null ? (IResult)Results.NotFound() : Results.Content(JsonConvert.SerializeObject(result), "application/json");
				}
			});
		}

		static int arg(IQueryCollection query, string name) => int.Parse(query[name]);

		static T read<T>(string body) => JsonConvert.DeserializeObject<T>(body);

		Game findGame(int id) => games.TryGetValue(id, out var game) ? game : null;

		StoredRound findRound(int id) => rounds.TryGetValue(id, out var round) ? round : null;

		/// <summary>
		/// Only a waiting game loses players; one with no human player left is cancelled, which
		/// takes it off the list.
		/// </summary>
		static void removePlayers(GameSettings game, Predicate<GameSettings.Player> match)
		{
			if (game.Status != GameStatus.Waiting)
				return;
			game.Players.RemoveAll(match);
			if (game.HumanPlayers().Count == 0)
				game.Status = GameStatus.Canceled;
		}

		/// <summary>
		/// A game's records, best first (the earlier of equal values first).
		/// </summary>
		IEnumerable<GameRecord> gameRecords(string gameName) => records
			.Where(record => record.GameName == gameName)
			.Select(record => record.Record)
			.OrderByDescending(record => record.Value);

		/// <summary>
		/// A human round winner holds "round.bestdifference": the winner's score less the best
		/// other score. After 3 and 10 scored rounds the game's leader by total holds
		/// "game.bestdifference" and "game.bestdifference.ten" the same way. ".ai" is appended
		/// when every opponent was a computer player.
		/// </summary>
		void addRecords(StoredRound round, int winnerID)
		{
			var game = games[round.GameID];
			addRecord(game, "round.bestdifference", "Round score difference", winnerID, round.Scores);

			var scored = rounds.Values.Where(item => item.GameID == round.GameID && item.Scores != null).ToList();
			if (scored.Count != 3 && scored.Count != 10)
				return;
			var totals = game.Settings.Players
				.Select(player => new Score { UserID = player.ID, Value = scored.Sum(item => item.Scores.First(score => score.UserID == player.ID).Value) })
				.OrderByDescending(score => score.Value).ToList();
			addRecord(game, scored.Count == 3 ? "game.bestdifference" : "game.bestdifference.ten",
				$"Game score difference after {scored.Count} rounds", totals[0].UserID, totals);
		}

		void addRecord(Game game, string name, string description, int winnerID, List<Score> scores)
		{
			// A tie (-1) or a computer player's win holds no record.
			var winner = game.Settings.PlayerWithId(winnerID);
			if (winner == null || winner.AI)
				return;
			var opponents = game.Settings.Players.Where(player => player.ID != winnerID).ToList();
			records.Add(new StoredRecord
			{
				GameName = game.Name,
				Record = new GameRecord
				{
					RecordName = name + (opponents.All(player => player.AI) ? ".ai" : ""),
					Value = scores.First(score => score.UserID == winnerID).Value - scores.Where(score => score.UserID != winnerID).Max(score => score.Value),
					UserName = winner.Name,
					GameID = game.Settings.ID,
					Opponents = string.Join(", ", opponents.Select(player => player.Name)),
					Date = DateTime.Now,
					Description = description
				}
			});
		}
	}
}
