/*
 * Runs one game on a worker thread and reports to an IEngineState through RunOnMainThread.
 * gameLoop waits on continueGameLoop before each round, so Start and later ContinueGame must
 * signal it for play to go on. ensureRoundStarted builds the Round and its IRoundLogic, and
 * roundLoop drives turns until there is a winner or the status is finished. In network games,
 * turns, control states, round starts, status and scores all pass through Client. statusLock
 * serializes the worker's turn handling with status changes and the replacement of Settings.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System;

namespace BoardGames
{
	public class Engine : ThreadRunner
	{
		public int? HumanPlayerID = null;
		public bool AutoPlay = false;
		public bool AllowAnyCardPlay = false;
		public bool DebugEnabled = false;

		/// <summary>
		/// Id of the last round this device started or joined. A CurrentRoundID equal to it means
		/// no new round exists yet.
		/// </summary>
		int prevRoundID = -1;
		/// <summary>
		/// Id of the last turn read or stored; the next GetTurns call asks for the turns after it.
		/// </summary>
		int lastTurnID = -1;

		EventWaitHandle continueGameLoop = new AutoResetEvent(false);
		object statusLock = new object();
		Round round;								// shared

		public GameSettings Settings { get; private set; }
		public List<GameSettings.Player> Players { get { return Settings.Players; } }

		public IRoundLogic Logic { get; private set; }

		public bool IsAIController
		{
			get { return HumanPlayerID.HasValue && HumanPlayerID == Settings.AIControllerID; }
		}

		public int StartHandID
		{
			get { return round.StartingUserID; }
		}

		public readonly string GameName;

		public bool IsNetworkGame
		{
			get { return Client != null; }
		}

		public GameSettings.Player CurrentPlayer
		{
			get { return Players.First(player => player.ID == Logic.CurrentHandID); }
		}

		public BoardGamesClient Client { get; private set; }
		public IGameRules Rules { get; private set; }
		public int RoundID
		{
			get { return round.Id; }
		}

		public GameScore Score { get; private set; } = new GameScore();

		IEngineState state;
		ITurn turnToProcess;

		public Engine(GameSettings settings, BoardGamesClient client, IEngineState state, string gameName)
		{
			Trace.Assert(settings != null);
			Trace.Assert(state != null);
			// A null client is allowed only for local games, whose settings ID is negative.
			Trace.Assert(client != null || settings.ID < 0);
			Client = client;
			Settings = settings;
			this.state = state;
			GameName = gameName;

			// The first listed player starts the first round; finishRound chooses who starts each
			// later round.
			round = new Round { StartingUserID = Players[0].ID };
			Rules = RulesFactory.GetRules(GameName);
		}

		public void Start()
		{
			RunOnSeparateThread(gameLoop);
			ContinueGame();
		}

		public void Cancel()
		{
			TraceExt.WriteSignature();
			Settings.Status = GameStatus.Canceled;
			// The status is pushed to the server on a worker thread. The signal then wakes a
			// gameLoop that is waiting between rounds.
			RunOnSeparateThread(() =>
			{
				setGameStatus(GameStatus.Canceled);
			});
			ContinueGame();
		}

		public void Finish()
		{
			TraceExt.WriteSignature();
			// Set without statusLock, as Cancel does: this runs on the main thread, and the worker
			// holds statusLock while it waits for the main thread.
			Settings.Status = GameStatus.Completed;
			RunOnSeparateThread(() =>
			{
				setGameStatus(GameStatus.Completed);
			});
			ContinueGame();
		}

		void setGameStatus(GameStatus status)
		{
			TraceExt.WriteLine($"status={status}");
			lock (statusLock)
				Settings.Status = status;
			Client?.Execute(server =>
			{
				return server.SetGameInfo(HumanPlayerID, Settings);
			});
		}

		public void MakeTurn(ITurn turn)
		{
			// Only one turn can be queued at a time. A call made before the queued turn is
			// processed, or while the state refuses turns, is dropped silently.
			if (!state.CanMakeNewTurn || turnToProcess != null)
				return;
			TraceExt.WriteLine($"Turn='{turn}'");
			turnToProcess = turn;
		}

		public void ContinueGame()
		{
			TraceExt.WriteSignature();
			continueGameLoop.Set();
		}

		public void gameLoop()
		{
			if (IsNetworkGame)
				requestScore();
			RunOnMainThread(() => { state.OnStartingGame(this); });
			// Each wait consumes the AutoResetEvent signal, so after a round ends the loop stays
			// here until ContinueGame is called again.
			for (; continueGameLoop.WaitOne() && !Settings.IsFinished();)
			{
				ensureRoundStarted();
				roundLoop();
				if (Settings.IsFinished())
					break;
			}
			RunOnMainThread(() => { state.OnFinishGame(); });
		}

		void ensureRoundStarted()
		{
			TraceExt.WriteSignature();

			if (Logic != null)
				return;

			// Local rounds need no server and get ids -1, -2 and so on from a static counter
			// shared by all engines.
			if (!IsNetworkGame)
			{
				TraceExt.WriteLine("local game");
				round = new Round
				{
					StartingUserID = StartHandID,
					InitialCards = Rules.GetInitialDeck(Players.Count).ToStringList(),
					Id = lastLocalRoundId--
				};

				Thread.Sleep(100);	// let user make a turn               
				createLogic();
				return;
			}

			// The AI controller starts a round when none exists yet or when the current one is the
			// round already played. Every other device polls the game info until the round id
			// differs from prevRoundID, then loads that round.
			if (IsAIController && (!Settings.CurrentRoundID.HasValue || prevRoundID == Settings.CurrentRoundID))
			{
				TraceExt.WriteLine("starting new round");
				round = Client.Execute((server) =>
				{
					return server.StartRound(Settings.ID, StartHandID, Rules.GetInitialDeck(Players.Count).ToStringList());
				});
			}
			else
			{
				TraceExt.WriteLine("waiting new round");
				for (; ; )
				{
					if (Settings.CurrentRoundID.HasValue && prevRoundID != Settings.CurrentRoundID)
						break;

					updateGame();
					// A game that finishes while waiting leaves Logic null, so roundLoop exits at
					// once.
					if (Settings.IsFinished())
						return;
				}
				round = Client.Execute((server) =>
				{
					return server.GetRoundInfo(Settings.CurrentRoundID.Value);
				});
				TraceExt.WriteLine($"connecting to round #{Settings.CurrentRoundID}");
			}
			prevRoundID = round.Id;
			createLogic();
		}

		void createLogic()
		{
			Logic = Rules.CreateRoundLogic(Settings, round);
			Logic.AllowAnyCardPlay = AllowAnyCardPlay;
			RunOnMainThread(() => { state.OnNewRound(); });
		}

		public void roundLoop()
		{
			PerformanceCounters.Instance.Start();
			// A game finished while waiting for a new round has no round to read turns of.
			if (IsNetworkGame && Logic != null)
				lock (statusLock)
					processNetworkTurns();

			while (true)
			{
				lock (statusLock)
				{
					if (Logic == null || Logic.WinnerID != null || Settings.IsFinished())
						break;

					// here we read all turns from server but execute only CurrentPlayer or AI
					if (CurrentPlayer.AI && (!IsNetworkGame || IsAIController || CurrentPlayer.ID==HumanPlayerID))
					{
						processAITurn();
					}
					else 
						if (CurrentPlayer.ID==HumanPlayerID && AutoPlay)
						{
							processAITurn();
						}
						else
						if (IsNetworkGame && CurrentPlayer.ID!=HumanPlayerID)
						{
							processNetworkTurns();  // check current game status
						}
					else
					if (turnToProcess != null)
						processNewTurnIfExists();   // send human player's turn  to Client
					else
						Thread.Sleep(10);

					// Settings are refreshed from the server after every step; this is how a
					// remote cancel or completion ends the loop.
					updateGame();
				}
			}
			PerformanceCounters.Instance.Stop();
			// A round left because the status is finished is not scored. Logic is cleared in both
			// cases, so the next round builds new logic.
			if (Logic != null && Logic.WinnerID != null)
				finishRound();
			Logic = null;
		}

		void processAITurn()
		{
			// CanMakeNewTurn is read on the main thread. While it is false, the AI turn is retried
			// on a later pass of the loop.
			if (!RunOnMainThread(() => { return state.CanMakeNewTurn; }))
				return;

			var aiTurn = Logic.GetAITurn();

			if (aiTurn != null)
			{
				MakeTurn(aiTurn);
				processNewTurnIfExists();
			}
		}

		void processNetworkTurns()
		{
			IEnumerable<ITurn> turns;
			using (new PerformanceCounterFunc("ReadTurns"))
				turns = Client.Execute((server) => { return server.GetTurns(round.Id, lastTurnID + 1); });
			TraceExt.WriteLine($"round #{round.Id}. Found {turns.Count()} new turns");

			// Control turns restore a comma-joined logic state, and ordinary turns are replayed.
			// lastTurnID advances with each turn, so a later call resumes after the last one
			// handled.
			foreach (var turn in turns)
			{
				if (turn.IsControl)
					Logic.SetNewState(turn.ValueImpl.Split(','));
				else
					processTurn(turn);
				lastTurnID = turn.Id;
			}
		}

		void processNewTurnIfExists()
		{
			if (turnToProcess == null)
				return;

			var state = Logic.GetNewState();
			// When the logic reports a new state, it is stored as a control turn ahead of the
			// player's turn, so other devices restore that state first.
			if (state != null && IsNetworkGame)
			{
				var stateTurn = new TurnJsonConverter().Create(typeof(ITurn));
				stateTurn.UserID = Logic.CurrentHandID;
				stateTurn.IsControl = true;
				stateTurn.ValueImpl = string.Join(",", state);
				TraceExt.WriteLine($"round #{round.Id}. Storing control turn");
				using (new PerformanceCounterFunc("StoreTurns"))
					lastTurnID = Client.Execute((server) => { return server.MakeTurn(round.Id, stateTurn); });
			}

			TraceExt.WriteLine($"round #{round.Id}. Turn {turnToProcess}");

			processTurn(turnToProcess);
			if (IsNetworkGame)
			{
				using (new PerformanceCounterFunc("StoreTurns"))
					lastTurnID = Client.Execute((server) => { return server.MakeTurn(round.Id, turnToProcess); });
				TraceExt.WriteLine($"round #{round.Id}. Stored turn {lastTurnID}");
			}
			else
				Thread.Sleep(10);   // to let finish animations

			turnToProcess = null;
		}

		void processTurn(ITurn turn)
		{
			// Polls every 100 ms until the state accepts a turn, and gives up if the game finishes
			// in the meantime.
			while (!RunOnMainThread(() => { return state.CanMakeNewTurn; }) && !Settings.IsFinished())
				Thread.Sleep(100);
			if (Settings.IsFinished())
				return;
			// The turn is attributed to the hand whose move it is, overriding any UserID read from
			// the server.
			turn.UserID = Logic.CurrentHandID;
			RunOnMainThread(() => { state.BeforeTurn(turn); });
			Logic.MakeTurn(turn);
			RunOnMainThread(() => { state.AfterTurn(turn); });
		}

		void finishRound()
		{
			TraceExt.WriteLine($"Current round #{round.Id}. WinnerID={Logic.WinnerID}");

			scoreRound();
			RunOnMainThread(() => { state.OnFinishRound(); });
			lock (statusLock)
			{
				// With a negative WinnerID the current hand starts the next round; otherwise the
				// winner does.
				round = new Round { StartingUserID = Logic.WinnerID.Value < 0 ? Logic.CurrentHandID : Logic.WinnerID.Value };
				Logic = null;
			}
		}

		void scoreRound()
		{
			TraceExt.WriteSignature();

			Trace.Assert(Logic != null && Logic.WinnerID != null);

			// A round already in Score, for example one loaded by requestScore, is not scored
			// twice.
			if (Score.Exists(item => item.RoundID == round.Id))
				return;

			var userScore = new List<Score>();
			foreach (var player in Players)
				userScore.Add(new Score { UserID = player.ID, Value = Logic.GetPlayerScore(player.ID) });

			Score.Add(new RoundScore
			{
				RoundID = round.Id,
				UserScore = userScore
			});

			// send for only one device
			if (IsAIController)
				Client?.Execute(server =>
				{
					return server.ScoreRound(round.Id, Logic.WinnerID.Value, userScore);
				});
		}

		void requestScore()
		{
			TraceExt.WriteSignature();

			Score = Client.Execute(server =>
			{
				return server.GetGameScore(Settings.ID);
			});
		}

		void updateGame()
		{
			if (Client == null)
				return;
			GameSettings settings;
			using (new PerformanceCounterFunc("UpdateGame"))
				settings = Client.Execute((server) => { return server.GetGameInfo(Settings.ID); });
			// Replaced wholesale, so references to the old Settings taken earlier go stale. A
			// status that Cancel or Finish set here stays until the server has it too, so the loop
			// still ends.
			lock (statusLock)
			{
				if (Settings.IsFinished() && !settings.IsFinished())
					settings.Status = Settings.Status;
				Settings = settings;
			}
		}

		static int lastLocalRoundId = -1;
	}
}
