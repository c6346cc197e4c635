/*
 * Keeps a list of games in step with the game server and starts engines for them. The constructor
 * starts a background loop that registers the user, then keeps fetching the server's games and
 * raising ListUpdated on the main thread. The create, join, leave, clone and start calls each run
 * on a worker thread and pass the server's reply to updateGameInList. That method stores the game
 * by ID and invokes the caller's callback on the main thread. The list is shared by these threads
 * under lock on this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BoardGames
{
	/// <summary>
	/// Handles creation, joining and leaving games.
	/// </summary>
	public class GamesList : ThreadRunner, IDisposable
	{
		/// <summary>
		/// Occurs when list of the games is updated.
		/// </summary>
		public event EventHandler ListUpdated;

		/// <summary>
		/// Replaced whole by the update loop and by SwitchToLocalMode, and per game by
		/// updateGameInList, each under lock (this).
		/// </summary>
		List<GameSettings> games = new List<GameSettings>();

		GameSettings.Player user;
		AppSettings appSettings;
		bool terminated;

		/// <summary>
		/// Static, so local IDs stay unique per process: -1, then -2, and so on. This keeps them
		/// apart from the positive IDs this class treats as server games.
		/// </summary>
		static int lastLocalGameID = -1;

		public BoardGamesClient Client { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="GamesList"/> class.
		/// </summary>
		public GamesList(AppSettings appSettings)
		{
			System.Diagnostics.Trace.Assert(!string.IsNullOrEmpty(appSettings.GameName));

			this.appSettings = appSettings;
			user = new GameSettings.Player { Name = appSettings.PlayerName, AI = false };
			Client = new BoardGamesClient(appSettings.GameName, appSettings.ConnectionAddress);

			RunOnSeparateThread(updateListProc);
		}

		/// <summary>
		/// Creates new game.
		/// </summary>
		public void NewGame(Action<GameSettings> newGameCreated)
		{
			RunOnSeparateThread(() => newGame(newGameCreated));
		}

		/// <summary>
		/// Joins specific game.
		/// </summary>
		public void JoinGame(int gameID, Action<GameSettings> gameModified)
		{
			RunOnSeparateThread(() => joinGame(gameID, gameModified));
		}

		/// <summary>
		/// Leaves specific game.
		/// </summary>
		public void LeaveGame(int gameID, Action<GameSettings> gameModified)
		{
			RunOnSeparateThread(() => leaveGame(gameID, gameModified));
		}

		public void StartGame(int gameId, IEngineState state)
		{
			RunOnSeparateThread(() =>
			{
				startGame(gameId, (gm) =>
				{
					ConnectGame(gm.ID, state);
					});
			});
		}

		public void ConnectGame(int gameId, IEngineState state)
		{
			GameSettings settings;
			lock (this)
			{
				// gameId must already be in the list, because Find gives null otherwise.
				settings = games.Find(gm => gm.ID == gameId);
			}
			var humanPlayer = settings.PlayerWithName(appSettings.PlayerName);
			// Only positive IDs get the client, so local games run without the server.
			// HumanPlayerID stays null when nobody in the game has the configured player name.
			var engine = new Engine(settings, settings.ID > 0 ? Client : null, state, appSettings.GameName)
			{
				AutoPlay = appSettings.AutoPlay,
				AllowAnyCardPlay = appSettings.AllowAnyCardPlay,
				DebugEnabled = appSettings.DebugEnabled,
				HumanPlayerID = humanPlayer?.ID
			};
			engine.Start();
		}

		public void CloneRound(int roundId, int turnsCount, Action<GameSettings> newGameCreated)
		{
			RunOnSeparateThread(() => cloneRound(roundId, turnsCount, newGameCreated));
		}

		public void SwitchToLocalMode()
		{
			// Clearing subscribers and setting terminated makes the update loop stop and keeps it
			// from overwriting this local list.
			ListUpdated = null;
			terminated = true;
			var localGame = new GameSettings(lastLocalGameID--);
			localGame.Players.Add(new GameSettings.Player { Name = appSettings.PlayerName, AI = false });
			lock (this)
			{
				games = new List<GameSettings> { localGame };
			}
		}

		#region Private

		void updateListProc()
		{
			var info = Client.Execute(server => server.GetVersionInfo());
			TraceExt.WriteLine($"Server API version is {info.Major}.{info.Minor}.{info.Build}");
			// Any major version other than 10 is rejected; the exception ends this thread and is
			// reported through ErrorOccurred.
			if (info.Major != 10 || info.Minor < 0)
			{
				throw new Exception("Invalid server API version.");
			}

			TraceExt.WriteLine("creating user " + user.Name);
			user.ID = Client.Execute(server => server.CreateUser(user));
			TraceExt.WriteLine("clearing list of network games");
			Client.Execute(server => server.Clear(user.ID, true));
			TraceExt.WriteLine($"connected as user {user.Name}, ID: {user.ID}");

			while (!terminated)
			{
				TraceExt.WriteLine("updating list of network games");
				var newGamesList = Client.Execute(server => server.GetGames(Client.GameName));
				// An empty server list gets one new game from this user and is then fetched again,
				// so the list normally holds at least one game.
				if (newGamesList.Count == 0)
				{
					newGame(null);
					newGamesList = Client.Execute(server => server.GetGames(Client.GameName));
				}

				lock (this)
				{
					if (!terminated)
					{	// if terminated GamesList object might be not alive
						games = newGamesList;
					}
				}

				TraceExt.WriteLine("notifying about games list update");
				// RunOnMainThread waits for the handlers to finish before the loop fetches again.
				RunOnMainThread(() => { ListUpdated?.Invoke(this, null); });
			}
		}

		void newGame(Action<GameSettings> newGameCreated)
		{
			TraceExt.WriteLine($"User ID={user.ID}");
			var updatedGame = Client.Execute(server => server.NewGame(Client.GameName, user.ID, new GameSettings(0)));
			TraceExt.WriteLine($"New game ID={updatedGame.ID}");
			updateGameInList(updatedGame, newGameCreated);
		}

		void cloneRound(int roundId, int turnsCount, Action<GameSettings> newGameCreated)
		{
			TraceExt.WriteLine($"Source round ID={roundId}, Turns count {turnsCount}");
			var updatedGame = Client.Execute(server => server.CloneRound(roundId, turnsCount));
			TraceExt.WriteLine($"New game ID={updatedGame.ID}");
			updateGameInList(updatedGame, newGameCreated);
		}

		GameSettings joinGame(int gameID, Action<GameSettings> gameModified)
		{
			TraceExt.WriteLine($"gameId={gameID}");
			var updatedGame = Client.Execute(server => server.JoinGame(gameID, user));
			updateGameInList(updatedGame, gameModified);
			return updatedGame;
		}

		GameSettings leaveGame(int gameID, Action<GameSettings> gameModified)
		{
			TraceExt.WriteLine($"gameId={gameID}");
			var updatedGame = Client.Execute(server => server.LeaveGame(gameID, user.ID));
			updateGameInList(updatedGame, gameModified);
			return updatedGame;
		}

		GameSettings addAIPlayer(int gameId, string playerName, int id, Action<GameSettings> gameModified)
		{
			TraceExt.WriteLine($"gameId={gameId}, playerName={playerName}");
			var aiUser = new GameSettings.Player { Name = playerName, AI = true, ID = id };
			// Server games seat the AI through the same join call as a human. Local games have no
			// server, so the AI goes straight into the first list entry, which is the only game
			// after SwitchToLocalMode.
			if (gameId > 0)
			{
				var updatedGame = Client.Execute(server => server.JoinGame(gameId, aiUser));
				updateGameInList(updatedGame, gameModified);
				return updatedGame;
			}
			else
			{
				lock (this)
				{
					games.First().Players.Add(aiUser);
				}
			}
			return games.First();
		}

		void startGame(int gameId, Action<GameSettings> gameStarted)
		{
			TraceExt.WriteLine($"gameId={gameId}");
			GameSettings updatedGame;
			lock (this)
			{
				updatedGame = games.Find(gm => gm.ID == gameId);
			}
			System.Diagnostics.Trace.Assert(updatedGame != null);
			// Fills the empty seats up to PlayersCount. AI names are indexed by Count - 1, because
			// seat 0 is the human: with 1 player the first AI gets name[0] and ID 1. The names
			// array needs PlayersCount - 1 entries. A game another device already started, or a
			// clone holding its round's deal, keeps its seats.
			while (updatedGame.Status == GameStatus.Waiting && !updatedGame.CurrentRoundID.HasValue && updatedGame.Players.Count < appSettings.PlayersCount)
			{
				updatedGame = addAIPlayer(gameId, appSettings.AIPlayerNames[updatedGame.Players.Count - 1], updatedGame.Players.Count, null);
			}

			// Seats are shuffled before the start. A server game sends the shuffled ID order to
			// StartGame, and a local game keeps the list as shuffled.
			updatedGame.ShufflePlayers();
			var players = updatedGame.Players.Select(player => player.ID);

			if (gameId > 0)
			{
				updatedGame = Client.Execute(server => server.StartGame(gameId, user.ID, players));
			}

			// This call raises gameStarted on the main thread, for local and server games alike.
			updateGameInList(updatedGame, gameStarted);
		}

		/// <summary>
		/// Updates information about the game in the list of games.
		/// </summary>
		void updateGameInList(GameSettings updatedGame, Action<GameSettings> gameModified)
		{
			lock (this)
			{
				// A known ID replaces its entry and an unknown one is appended, so repeated
				// replies for one game add no second entry.
				var gameIndex = games.FindIndex(game => game.ID == updatedGame.ID);
				if (gameIndex == -1)
				{
					games.Add(updatedGame);
				}
				else
				{
					games[gameIndex] = updatedGame;
				}
			}
			if (gameModified != null)
			{
				// Runs after the lock is released; this worker waits until the callback finishes
				// on the main thread.
				RunOnMainThread(() => gameModified(updatedGame));
			}
		}

		#endregion

		/// <summary>
		/// Stops whole communication activity.
		/// </summary>
		public void Dispose()
		{
			ListUpdated = null;
			terminated = true;
		}

		public bool Connected => !terminated;

		public IEnumerable<GameSettings> GetGames()
		{
			lock (this)
			{
				// An array copy taken under the lock, so enumerating it is unaffected when the
				// loop replaces the list. The GameSettings objects inside are shared, not copied.
				var result = new GameSettings[games.Count];
				games.CopyTo(result);
				return result;
			}
		}
	}
}
