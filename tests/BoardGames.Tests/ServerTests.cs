// The games server stand-in (stubs/Server) on a free loopback port, used through the app's own
// client: GamesList, Engine, BoardGamesClient and ATRRequest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BoardGames.Server;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace BoardGames.Tests
{
	public class ServerTests : IAsyncLifetime
	{
		WebApplication server;
		string url;

		public async Task InitializeAsync()
		{
			RulesFactory.Register("uno", new UNO.Logic.Rules());
			RulesFactory.Register("queens", new Queens.Logic.Rules());
			server = GamesServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
			await server.StartAsync();
			url = server.Urls.First();
		}

		public Task DisposeAsync() => server.StopAsync();

		/// <summary>
		/// The app's main thread: GamesList, Engine and ATRRequest post to the context they are
		/// built on, and an engine is built in posted work. Runs posted work one at a time.
		/// </summary>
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

		/// <summary>
		/// A device that plays its own turns (AutoPlay) and goes on to the next round until it has
		/// seen two.
		/// </summary>
		class Device : IEngineState
		{
			public Engine Engine;
			public int Rounds;
			public bool CanMakeNewTurn => true;
			public void OnStartingGame(Engine engine) => Engine = engine;
			public void OnNewRound() { }
			public void BeforeTurn(ITurn turn) { }
			public void AfterTurn(ITurn turn) { }
			public void OnFinishGame() { }
			public void OnFinishRound()
			{
				if (++Rounds < 2)
					Engine.ContinueGame();
			}
		}

		AppSettings settings(string name) =>
			new AppSettings { PlayerName = name, GameName = "queens", PlayersCount = 3, ConnectionAddress = url, AutoPlay = true };

		static T wait<T>(Func<T> get, Func<T, bool> done)
		{
			var until = DateTime.Now.AddSeconds(30);
			for (var value = get(); !done(value); value = get())
			{
				Assert.True(DateTime.Now < until, "timed out");
				Thread.Sleep(10);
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

		static string[] names(GameSettings game) => game.Players.Select(player => player.Name).ToArray();

		[Fact]
		public void TwoDevicesJoinStartAndPlay()
		{
			SynchronizationContext.SetSynchronizationContext(new MainContext());
			var annBefore = new GamesList(settings("Ann"));
			// An empty list gets a game created: Ann's, waiting.
			var game = wait(() => annBefore.GetGames(), games => games.Count() == 1).Single();
			Assert.Equal((GameStatus.Waiting, "Ann"), (game.Status, game.Players.Single().Name));
			annBefore.Dispose();
			// Reconnecting, Ann is a new user: her old user leaves the waiting game, which goes.
			using var ann = new GamesList(settings("Ann"));
			game = wait(() => ann.GetGames(), games => games.Count() == 1 && games.Single().ID != game.ID).Single();

			using var bob = new GamesList(settings("Bob"));
			Assert.Equal(game.ID, wait(() => bob.GetGames(), games => games.Any()).Single().ID);
			Assert.Equal(new[] { "Ann", "Bob" }, names(call(done => bob.JoinGame(game.ID, done))));
			Assert.Equal(new[] { "Ann" }, names(call(done => bob.LeaveGame(game.ID, done))));
			// A waiting game whose last player leaves is cancelled and leaves the list.
			var bobsGame = call(done => bob.NewGame(done));
			Assert.Equal(GameStatus.Canceled, call(done => bob.LeaveGame(bobsGame.ID, done)).Status);
			wait(() => bob.GetGames(), games => games.Count() == 1);
			call(done => bob.JoinGame(game.ID, done));

			// Ann starts: a computer player fills the third seat, and Ann's device runs it. Bob's
			// device starts too when it sees the game start, and gets the game as Ann started it.
			// Both play two rounds; Bob's device reads every turn of both in order.
			var annDevice = new Device();
			var bobDevice = new Device();
			// As the main page does, each list stops polling once asked to start.
			ann.StartGame(game.ID, annDevice);
			ann.Dispose();
			wait(() => bob.GetGames().Single(), item => item.Status != GameStatus.Waiting);
			bob.StartGame(game.ID, bobDevice);
			bob.Dispose();
			wait(() => annDevice.Rounds + bobDevice.Rounds, rounds => rounds == 4);
			var annEngine = annDevice.Engine;
			var started = annEngine.Client.Execute(server => server.GetGameInfo(game.ID));
			Assert.Equal(annEngine.Players.Select(player => player.ID), started.Players.Select(player => player.ID));
			Assert.Equal(started.Players.Select(player => player.ID), bobDevice.Engine.Players.Select(player => player.ID));
			Assert.Equal(annEngine.HumanPlayerID, started.AIControllerID);
			Assert.True(annEngine.Players.Single(player => player.AI).ID > game.Players[0].ID);

			var score = annEngine.Client.Execute(server => server.GetGameScore(game.ID));
			Assert.Equal(2, score.Count);
			foreach (var player in annEngine.Players)
				Assert.Equal(score.TotalScore(player.ID), bobDevice.Engine.Score.TotalScore(player.ID));

			// A watcher leaving (sent without UserID) does not cancel the game; Ann finishing it does.
			annEngine.Client.Execute(server => server.SetGameInfo(null, new GameSettings(game.ID) { Status = GameStatus.Canceled }));
			annEngine.Finish();
			var finished = wait(() => annEngine.Client.Execute(server => server.GetGameInfo(game.ID)), item => item.IsFinished());
			Assert.Equal((GameStatus.Completed, "Ann"), (finished.Status, finished.FinishUserName));
			Assert.DoesNotContain(annEngine.Client.Execute(server => server.GetGames("queens")), item => item.ID == game.ID);
			bobDevice.Engine.Cancel();
		}

		[Fact]
		public void StartRoundsTurnsRecordsAndClone()
		{
			SynchronizationContext.SetSynchronizationContext(new MainContext());
			var client = new BoardGamesClient("uno", url);
			T run<T>(Func<IBoardGamesServer, Task<T>> func) => client.Execute(func);
			int user(string name) => run(server => server.CreateUser(new GameSettings.Player { Name = name }));
			var ann = user("Ann");
			var bob = user("Bob");
			Assert.Equal(10, run(server => server.GetVersionInfo()).Major);

			var game = run(server => server.NewGame("uno", ann, new GameSettings(0)));
			game = run(server => server.JoinGame(game.ID, new GameSettings.Player { Name = "Ziggy", AI = true, ID = 1 }));
			var ziggy = game.Players[1].ID;
			Assert.DoesNotContain(ziggy, new[] { 1, ann, bob });
			game = run(server => server.StartGame(game.ID, ann, new[] { ziggy, ann }));
			Assert.Equal((GameStatus.Starting, ann), (game.Status, game.AIControllerID.Value));
			Assert.Equal(new[] { ziggy, ann }, game.Players.Select(player => player.ID));
			// Another start leaves a started game as it is.
			game = run(server => server.StartGame(game.ID, bob, new[] { ann, ziggy }));
			Assert.Equal((ann, ziggy), (game.AIControllerID.Value, game.Players[0].ID));

			// Turns come back as the game's own turns; their IDs keep growing from round to round.
			var cards = new[] { "Red-V5", "Blue-V7" };
			var round1 = run(server => server.StartRound(game.ID, ziggy, cards));
			game = run(server => server.GetGameInfo(game.ID));
			Assert.Equal((GameStatus.RoundInProgress, round1.Id), (game.Status, game.CurrentRoundID.Value));
			var card = new UNO.Logic.Deck.Card();
			card.Parse("Red-V5");
			var turn = new UNO.Logic.Turn(true, card);
			var turnID = run(server => server.MakeTurn(round1.Id, turn));
			var control = new UNO.Logic.Turn { IsControl = true, ValueImpl = "a,b" };
			run(server => server.MakeTurn(round1.Id, control));
			var turns = run(server => server.GetTurns(round1.Id, turnID));
			Assert.Equal(new[] { turn.Value, "$$NewDeck a,b" }, turns.Select(item => item.Value));
			Assert.Equal("Red-V5", ((UNO.Logic.Turn)turns[0]).Card.ToString());
			Assert.True(turns[1].IsControl);
			Assert.Single(run(server => server.GetTurns(round1.Id, turns[1].Id)));
			var round2 = run(server => server.StartRound(game.ID, ann, cards));
			Assert.True(run(server => server.MakeTurn(round2.Id, turn)) > turns[1].Id);

			// Records: a human winner's score less the best other; ".ai" against computer players
			// only; the history best first; a computer player's win holds none.
			void score(Round round, int winner, int annScore, int ziggyScore) => client.Execute(server =>
				server.ScoreRound(round.Id, winner, new[] { new Score { UserID = ann, Value = annScore }, new Score { UserID = ziggy, Value = ziggyScore } }));
			score(round1, ann, 0, -30);
			score(round2, ann, 0, -50);
			score(run(server => server.StartRound(game.ID, ann, cards)), ziggy, -20, 0);
			Assert.Equal(new[] { round1.Id, round2.Id }, run(server => server.GetGameScore(game.ID)).Take(2).Select(item => item.RoundID));
			var humans = run(server => server.NewGame("uno", bob, new GameSettings(0)));
			run(server => server.JoinGame(humans.ID, new GameSettings.Player { Name = "Ann", ID = ann }));
			client.Execute(server => server.ScoreRound(run(s => s.StartRound(humans.ID, bob, cards)).Id, bob,
				new[] { new Score { UserID = bob, Value = 12 }, new Score { UserID = ann, Value = 5 } }));

			var records = new TaskCompletionSource<Dictionary<string, GameRecord>>();
			new ATRRequest(client).Get(result => records.SetResult(result));
			var best = records.Task.Result;
			Assert.Equal(new[] { "game.bestdifference.ai", "round.bestdifference", "round.bestdifference.ai" }, best.Keys.OrderBy(key => key));
			Assert.Equal((50, "Ann", "Ziggy", game.ID), (best["round.bestdifference.ai"].Value, best["round.bestdifference.ai"].UserName, best["round.bestdifference.ai"].Opponents, best["round.bestdifference.ai"].GameID));
			Assert.Equal((60, "Ann"), (best["game.bestdifference.ai"].Value, best["game.bestdifference.ai"].UserName));
			Assert.Equal((7, "Bob", "Ann"), (best["round.bestdifference"].Value, best["round.bestdifference"].UserName, best["round.bestdifference"].Opponents));
			var history = new TaskCompletionSource<IEnumerable<GameRecord>>();
			new ATRRequest(client).Get("round.bestdifference.ai", result => history.SetResult(result));
			Assert.Equal(new[] { 50, 30 }, history.Task.Result.Select(record => record.Value));

			// A clone: a new waiting game of the same players, its round current, with the source's
			// start, cards and first turn. Ann, reconnected under a new user ID, starts it and
			// runs its computer players; the seats keep their order.
			var clone = run(server => server.CloneRound(round1.Id, 1));
			Assert.Equal(GameStatus.Waiting, clone.Status);
			Assert.Equal(new[] { "Ziggy", "Ann" }, names(clone));
			var round = run(server => server.GetRoundInfo(clone.CurrentRoundID.Value));
			Assert.Equal(ziggy, round.StartingUserID);
			Assert.Equal(cards, round.InitialCards);
			Assert.Equal(new[] { turn.Value }, run(server => server.GetTurns(round.Id, 0)).Select(item => item.Value));
			clone = run(server => server.StartGame(clone.ID, user("Ann"), new[] { ann, ziggy }));
			Assert.Equal((ann, ziggy), (clone.AIControllerID.Value, clone.Players[0].ID));
			Assert.Contains(run(server => server.GetGames("uno")), item => item.ID == clone.ID);
		}
	}
}
