// Network jobs: the app in the device stand-in (as the start program runs it) against the games
// server stand-in (stubs/Server) on a free loopback port; other devices are the app's own
// GamesList and Engine with small fake pages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using BoardGames.Server;
using Microsoft.AspNetCore.Builder;
using TextDevice;
using TicTacToe.Logic;
using Xunit;

namespace BoardGames.Tests
{
	public class NetworkTests : IAsyncLifetime
	{
		WebApplication server;
		string url;
		Phone phone;
		/// <summary>Holds the requests of a path until its task completes.</summary>
		Func<string, Task> hold = path => Task.CompletedTask;

		public async Task InitializeAsync()
		{
			server = GamesServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
			server.Use(async (context, next) =>
			{
				await hold(context.Request.Path);
				await next();
			});
			await server.StartAsync();
			url = server.Urls.First();
		}

		public async Task DisposeAsync()
		{
			phone?.Quit();
			await server.StopAsync();
		}

		/// <summary>Runs posted work one at a time on pool threads.</summary>
		class MainContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback work, object state) => ThreadPool.QueueUserWorkItem(_ =>
			{
				lock (this)
				{
					SetSynchronizationContext(this);
					work(state);
				}
			});
		}

		/// <summary>Another device's game page: it goes on to the next round by itself.</summary>
		class Device : IEngineState
		{
			public Engine Engine;
			public GameStatus? Finished;
			public bool LeaveWhenAsked;
			public bool CanMakeNewTurn
			{
				get
				{
					// The user taps Back while the engine asks the page: the page finishes the game.
					if (LeaveWhenAsked)
					{
						LeaveWhenAsked = false;
						Engine.Finish();
					}
					return true;
				}
			}
			public void OnStartingGame(Engine engine) => Engine = engine;
			public void OnNewRound() { }
			public void BeforeTurn(ITurn turn) { }
			public void AfterTurn(ITurn turn) { }
			public void OnFinishRound() => Engine.ContinueGame();
			public void OnFinishGame() => Finished = Engine.Settings.Status;
		}

		/// <summary>Starts the app with its own settings file, pointed at the stand-in server.</summary>
		void startApp(string game, int players, string more = "")
		{
			var path = Path.Combine(Path.GetTempPath(), "boardgames-" + Guid.NewGuid() + ".json");
			File.WriteAllText(path, $"{{\"player_name\":\"Ann\",\"game_name\":\"{game}\",\"players_count\":\"{players}\",\"net_address\":\"{url}\"{more}}}");
			Environment.SetEnvironmentVariable("BOARDGAMES_SETTINGS", path);
			phone = new Phone();
			phone.Start(() => new BoardGames.App.App());
		}

		/// <summary>Ann's own waiting game, once her main page has settled: the app connects at its start
		/// and again when the main page appears, and the second games list replaces the first.</summary>
		string connected()
		{
			phone.WaitFor("  Ann\n  [");
			Thread.Sleep(1500);
			return phone.WaitFor("  Ann\n  [");
		}

		/// <summary>Another device's games list (its engines are built on the same thread).</summary>
		GamesList list(string name, string game, int players)
		{
			// That device's main thread: GamesList and Engine post to the context they are built on.
			SynchronizationContext.SetSynchronizationContext(new MainContext());
			return new GamesList(new AppSettings { PlayerName = name, GameName = game, PlayersCount = players, ConnectionAddress = url, AutoPlay = true, DebugEnabled = true });
		}

		/// <summary>As the main page does, a device starts its game when it sees the game start.</summary>
		static Device startWhenStarted(GamesList list, int gameID)
		{
			var device = new Device();
			wait(() => list.GetGames().FirstOrDefault(game => game.ID == gameID), game => game?.Status > GameStatus.Waiting);
			list.StartGame(gameID, device);
			list.Dispose();
			wait(() => device.Engine, engine => engine != null);
			return device;
		}

		static T wait<T>(Func<T> get, Func<T, bool> done)
		{
			var until = DateTime.Now.AddSeconds(30);
			for (var value = get(); !done(value); value = get())
			{
				Assert.True(DateTime.Now < until, "timed out");
				Thread.Sleep(20);
			}
			return get();
		}

		static GameSettings call(Action<Action<GameSettings>> start)
		{
			var result = new TaskCompletionSource<GameSettings>();
			start(game => result.SetResult(game));
			Assert.True(result.Task.Wait(30000));
			return result.Task.Result;
		}

		string tap(string target, string waitFor)
		{
			phone.Send($"tap {phone.Number(target)}");
			return phone.WaitFor(waitFor);
		}

		/// <summary>Taps a Tic-Tac-Toe cell, 0 to 8 row by row, once the board shows.</summary>
		void tapCell(int cell)
		{
			var screen = phone.Screen;
			var first = Regex.Match(screen.Substring(Math.Max(0, screen.IndexOf("TicTacToeTable"))), @"\[(\d+) CardView");
			if (first.Success)
				phone.Send($"tap {int.Parse(first.Groups[1].Value) + cell}");
		}

		/// <summary>The number of the main page's game view whose players are these.</summary>
		int gameView(string players) => int.Parse(Regex.Match(phone.WaitFor("  " + players + "\n"),
			@"\[(\d+) GameInfoView[^\]]*\]\n  Network game\n  " + players + "\n").Groups[1].Value);

		[Fact]
		public void GamesListCreatesJoinsAndLeavesGames()
		{
			startApp("TicTacToe", 2);
			// Version check, user, polling: the empty list got a game of Ann's, selected.
			var screen = connected();
			Assert.Contains("Connected", screen);
			using var bob = list("Bob", "TicTacToe", 2);
			wait(() => bob.GetGames(), games => games.Any());
			call(done => bob.NewGame(done));
			// Tapping Bob's game joins it and leaves Ann's own, which goes with no player left.
			phone.Send($"tap {gameView("Bob")}");
			phone.WaitFor("  Bob / Ann\n  [");
			wait(() => Regex.Matches(phone.Screen, "GameInfoView").Count, count => count == 1);
			// New: another game of Ann's; she stays in Bob's.
			screen = tap("NewBtn", "Network game\n  Ann\n");
			Assert.Contains("  Bob / Ann\n", screen);
		}

		[Fact]
		public void StartedGameGetsComputerPlayersAndPlaysRoundsWithStateTurnsUntilCancelled()
		{
			startApp("queens", 3, ",\"auto_play\":\"true\",\"debug\":\"true\"");
			connected();
			// Bob's device would seat four: it starts the game as Ann's device started it.
			using var bob = list("Bob", "queens", 4);
			var game = wait(() => bob.GetGames(), games => games.Any()).Single();
			call(done => bob.JoinGame(game.ID, done));
			phone.WaitFor("  Ann / Bob\n  [");
			tap("StartBtn", "=== GamePage ===");
			var bobDevice = startWhenStarted(bob, game.ID);

			// A computer player fills the third seat; Ann's device runs it and starts the rounds.
			var client = bobDevice.Engine.Client;
			var started = client.Execute(server => server.GetGameInfo(game.ID));
			Assert.Equal(new[] { "Ann", "Bob", "Lou" }, started.Players.Select(player => player.Name).OrderBy(name => name));
			Assert.Equal((started.Players.First(player => player.Name == "Ann").ID, true), (started.AIControllerID.Value, started.PlayerWithName("Lou").AI));
			Assert.Equal(started.Players.Select(player => player.ID), bobDevice.Engine.Players.Select(player => player.ID));
			phone.WaitFor("\n  Lou");

			// Rounds go on until a scored one holds a state turn (after a reshuffle).
			var seen = new HashSet<int>();
			wait(() => client.Execute(server => server.GetGameScore(game.ID)).Where(round => seen.Add(round.RoundID))
				.Any(round => client.Execute(server => server.GetTurns(round.RoundID, 0)).Any(turn => turn.IsControl)), found => found);

			// Bob leaves in a round: the game is cancelled and Ann's device is told.
			bobDevice.Engine.Cancel();
			phone.WaitFor("Game was cancelled by the user.");
			Assert.Equal(GameStatus.Canceled, client.Execute(server => server.GetGameInfo(game.ID)).Status);
			// Bob's device read every turn, state turns too: its scores are those Ann's device reported.
			var scored = client.Execute(server => server.GetGameScore(game.ID)).Where(round => bobDevice.Engine.Score.Exists(own => own.RoundID == round.RoundID)).ToList();
			Assert.True(scored.Count >= seen.Count - 1);
			foreach (var round in scored)
				foreach (var player in started.Players)
					Assert.Equal(round.GetUserScore(player.ID), bobDevice.Engine.Score.Find(own => own.RoundID == round.RoundID).GetUserScore(player.ID));
		}

		[Fact]
		public void TwoPlayersPlayRoundsToTheEndWhileAThirdWatches()
		{
			startApp("TicTacToe", 2, ",\"debug\":\"true\"");
			connected();
			using var bob = list("Bob", "TicTacToe", 2);
			var game = wait(() => bob.GetGames(), games => games.Any()).Single();
			call(done => bob.JoinGame(game.ID, done));
			phone.WaitFor("  Ann / Bob\n  [");
			tap("StartBtn", "=== GamePage ===");
			var bobDevice = startWhenStarted(bob, game.ID);
			using var cat = list("Cat", "TicTacToe", 2);
			wait(() => cat.GetGames(), games => games.Any(item => item.ID == game.ID));
			var catDevice = new Device();
			cat.ConnectGame(game.ID, catDevice);
			var ann = bobDevice.Engine.Settings.PlayerWithName("Ann").ID;

			// Ann takes the first free cell on her turns (the board as Bob's device has it), Bob's
			// device plays Bob's; after a tie, or after the first round, Ann goes on to the next round.
			string screen;
			for (var round = 1; ; round++)
			{
				screen = wait(() =>
				{
					var logic = bobDevice.Engine.Logic as TicTacToe.Logic.Logic;
					if (logic != null && logic.CurrentHandID == ann && logic.WinnerID == null)
						tapCell(Array.IndexOf(logic.Board, Mark.Empty));
					return phone.Screen;
				}, text => text.Contains($"won round #{round}") || text.Contains($"Round #{round} is tied"));
				if (round > 1 && screen.Contains("won round"))
					break;
				tap("Next game", $"Round #{round + 1}  [");
			}

			// A human won: the game holds a record, so the panel's records button is gold; it shows
			// the records, and a record's history.
			phone.WaitFor("Records (bg Gold)]");
			tap("Records", "Round score vs human (bg Gold)]");
			screen = tap("Round score vs human", "=== AllTimeRecordsPage ===");
			Assert.Matches(@"\n\(BoxView\)  1  (Ann  1  .*  Bob|Bob  1  .*  Ann)\n", screen);
			phone.Send("back");
			phone.WaitFor("=== RecordsPage ===");
			phone.Send("back");
			phone.WaitFor("=== GamePage ===");

			// Leaving after a winner finishes the game; the other player and the watcher are told.
			phone.Send("back");
			phone.WaitFor("=== MainPage ===");
			Assert.Equal((GameStatus.Completed, GameStatus.Completed), wait(() => (bobDevice.Finished, catDevice.Finished), done => done.Item1 != null && done.Item2 != null));
			Assert.Equal("Ann", bobDevice.Engine.Settings.FinishUserName);
		}

		[Fact]
		public void LeavingWhileTheEngineAsksThePageFinishesTheGame()
		{
			// The engine asks the page on the main thread while it holds its status lock.
			RulesFactory.Register("TicTacToe", new Rules(TicTacToe.Logic.Logic.Mode.Naughts));
			SynchronizationContext.SetSynchronizationContext(new MainContext());
			var settings = new GameSettings(-1);
			foreach (var (id, name) in new[] { (1, "Ann"), (2, "Lou") })
				settings.Players.Add(new GameSettings.Player { ID = id, Name = name, AI = true });
			var device = new Device { LeaveWhenAsked = true };
			new Engine(settings, null, device, "TicTacToe").Start();
			Assert.Equal(GameStatus.Completed, wait(() => device.Finished, finished => finished != null));
		}

		[Fact]
		public void LeavingAGameWhileItStartsCancelsIt()
		{
			startApp("queens", 2);
			connected();
			var client = new BoardGamesClient("queens", url);
			var game = client.Execute(server => server.GetGames("queens")).Single();
			// The server answers the start once the user has tapped the trophy and Back.
			var answer = new TaskCompletionSource();
			hold = path => path == "/api/v10/game/start" ? answer.Task : Task.CompletedTask;
			tap("StartBtn", "Starting round");
			phone.Send($"tap {phone.Number("ScoreBtn")}");
			phone.Send("back");
			phone.WaitFor("=== MainPage ===");
			answer.SetResult();
			wait(() => client.Execute(server => server.GetGameInfo(game.ID)).Status, status => status == GameStatus.Canceled);
		}

		[Theory]
		[InlineData("uno")]
		[InlineData("saboteur")]
		[InlineData("TicTacToe")]
		public void HooksPostedBeforeANetworkGamePageWasLeftDoNothing(string game)
		{
			startApp(game, 2);
			connected();
			tap("StartBtn", "Round #1");
			var page = (IEngineState)((Xamarin.Forms.NavigationPage)phone.App.MainPage).CurrentPage;
			phone.Send("back");
			phone.WaitFor("=== MainPage ===");
			// What the engine posted before the page left it runs after (the turn is not read then).
			phone.Loop.Send(_ =>
			{
				page.OnNewRound();
				page.AfterTurn(null);
			}, null);
		}

		[Fact]
		public void RecordsFromTheMainPageAndAPlayedCloneOfARound()
		{
			// Ann won a round against Bob, stored through the app's client.
			var client = new BoardGamesClient("TicTacToe", url);
			T run<T>(Func<IBoardGamesServer, Task<T>> func) => client.Execute(func);
			var ann = run(server => server.CreateUser(new GameSettings.Player { Name = "Ann" }));
			var bob = run(server => server.CreateUser(new GameSettings.Player { Name = "Bob" }));
			var game = run(server => server.NewGame("TicTacToe", ann, new GameSettings(0)));
			run(server => server.JoinGame(game.ID, new GameSettings.Player { Name = "Bob", ID = bob }));
			run(server => server.StartGame(game.ID, ann, new[] { ann, bob }));
			var round = run(server => server.StartRound(game.ID, ann, new Rules(TicTacToe.Logic.Logic.Mode.Naughts).GetInitialDeck(2).ToStringList()));
			foreach (var (user, cell) in new[] { (ann, 0), (bob, 4), (ann, 1) })
				run(server => server.MakeTurn(round.Id, new Turn(user, cell)));
			client.Execute(server => server.ScoreRound(round.Id, ann, new[] { new Score { UserID = ann, Value = 1 }, new Score { UserID = bob, Value = 0 } }));
			client.Execute(server => server.SetGameInfo(ann, new GameSettings(game.ID) { Status = GameStatus.Completed }));

			// The main page's records button, and the record's history.
			startApp("TicTacToe", 2, ",\"debug\":\"true\"");
			connected();
			tap("RecordsBtn", "Round score vs human");
			var screen = tap("Round score vs human", "=== AllTimeRecordsPage ===");
			Assert.Contains("\n1  Ann  1  ", screen);
			phone.Send("back");
			phone.WaitFor("=== RecordsPage ===");
			phone.Send("back");
			phone.WaitFor("  Ann\n  [");

			// Debug: the round cloned with its first two turns is a new game of the same players.
			// Ann starts it and plays on after them; Bob's seat, with no device, is played by hers.
			// Before both numbers are typed a tap on Clone round does nothing.
			phone.Send($"tap {phone.Number("Clone round")}");
			phone.Send($"type {phone.Number("Round ID")} {round.Id}");
			phone.Send($"tap {phone.Number("Clone round")}");
			phone.Send($"type {phone.Number("Turns")} 2");
			phone.WaitFor("Entry: 2]");
			tap("Clone round", "  Ann / Bob\n  [");
			tap("StartBtn", "=== GamePage ===");
			var clone = run(server => server.GetGames("TicTacToe")).Single(item => item.Players.Count == 2);
			var turns = wait(() =>
			{
				tapCell(8);
				return run(server => server.GetTurns(clone.CurrentRoundID.Value, 0));
			}, list => list.Count >= 4);
			Assert.Equal(new[] { 0, 4, 8 }, turns.Take(3).Select(turn => ((Turn)turn).Cell));
			Assert.True(run(server => server.GetGameInfo(clone.ID)).PlayerWithName("Bob").AI);
		}
	}
}
