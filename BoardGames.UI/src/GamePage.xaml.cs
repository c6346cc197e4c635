using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BoardGames.UI
{
    /// <summary>
    /// Base class for game pages (table and cards)
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class GamePage : ContentPage, IEngineState
    {
        private BoardGames.Engine engine;

        private HandView[] hands;
        private Label[] lastScore;
        private Label[] totalScore;

        private AnimationQueue turnsQueue;

        /// <summary>
        /// Currently flashing element
        /// </summary>
        protected View flashingElement { get; private set; }

        private bool hasFlashTimer;

        /// <summary>
        /// Create descendant hand view of appropriate card game type
        /// </summary>
        /// <returns></returns>
        protected abstract HandView CreateHandView();

        /// <summary>
        /// In derived classes create animation to play the specified turn
        /// </summary>
        /// <param name="turn"></param>
        /// <param name="animations"></param>
        protected abstract void AddTurnAnimation(ITurn turn, ICollection<IAnimation> animations);



        protected int? HumanPlayerID
        {
            get { return engine?.HumanPlayerID; }
        }

        protected IRoundLogic Logic
        {
            get { return engine?.Logic; }
        }

        protected GameSettings Settings
        {
            get { return engine?.Settings; }
        }

        protected HandView HumanPlayerHandView
        {
            // Throws when there is no human player, so call it only where HumanPlayerID has a
            // value.
            get { return HandViewByID(engine.HumanPlayerID.Value); }
        }

        /// <summary>
        /// Hand that is participating in a turn
        /// </summary>
        protected HandView CurrentHandView
        {
            get { return HandViewByID(engine.CurrentPlayer.ID); }
        }

        /// <summary>
        /// Return hand by player ID (assuming it is a unique index)
        /// </summary>
        /// <param name="playerID"></param>
        /// <returns></returns>
        protected HandView HandViewByID(int playerID)
        {
            // An ID not among the players gives index -1, and indexing with it throws.
            return hands[indexByID(playerID)];
        }

        private int indexByID(int playerID)
        {
            return engine.Players.FindIndex(player => player.ID == playerID);
        }

        /// <summary>
        /// During debug mode the game is paused before each turn and resumes if the table
        /// was tapped. Each time the table is tapped False is returned to allow more taps
        /// to be processed. But the final step should make the taps to be processed only once
        /// </summary>
        protected bool DebugEnabled
        {
            get
            {
                return engine.DebugEnabled;
            }
        }



        public GamePage()
        {
            InitializeComponent();

            // Size is zero until the page height is known in OnStartingGame.
            Images.SetItemSize(0, 0.6343283582089553);

            NextRoundBtn.Clicked += NextRoundBtn_Clicked;

            RecordsBtn.Clicked += RecordsBtn_Clicked;

            ScoreBtn.Source = Images.GetResource("trophy");
            ScoreBtn.Clicked += ScoreBtn_Clicked;

            AbsoluteLayout.SetLayoutBounds(StartingRoundPanel, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            showStartingRoundPanel(true);
        }

        private void addTableToGrid(View table)
        {
            switch (hands.Length)
            {
                // The table fills whatever cells the hands leave free. With 2 hands that is the
                // whole middle row. With 3 hands it is the middle column of the top two rows. With
                // 4 hands it is the centre cell.
                case 2:
                    MainLayout.Children.Add(table, 0, 1);
                    Grid.SetColumnSpan(table, 3);
                    break;

                case 3:
                    MainLayout.Children.Add(table, 1, 0);
                    Grid.SetRowSpan(table, 2);
                    break;

                case 4:
                    MainLayout.Children.Add(table, 1, 1);
                    break;
            }
        }

        /// <summary>
        /// Human player hand is at the bottom. The player to the right is on the left,
        /// the player to the left is on the right, the player across is on the top
        /// </summary>
        /// <param name="i"></param>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <param name="rowSpan"></param>
        /// <param name="columnSpan"></param>
        private void getHandPosition(int i, out int row, out int column, out int rowSpan, out int columnSpan)
        {
            // With no human player, the last hand takes the bottom place.
            int humanIndex = engine.HumanPlayerID != null ?
                engine.Players.FindIndex(player => player.ID == engine.HumanPlayerID.Value) :
                hands.Length - 1;

            if (i == humanIndex)
            {
                row = 2;
                column = 0;
                columnSpan = MainLayout.ColumnDefinitions.Count;
                rowSpan = 1;
                return;
            }

            switch (hands.Length)
            {
                case 2:
                    row = 0;
                    column = 0;
                    columnSpan = MainLayout.ColumnDefinitions.Count;
                    rowSpan = 1;
                    break;

                case 3:
                    row = 0;
                    // In a 3-handed game the next player after the human sits in the left column
                    // (0) and the other player in the right column (2). Both span the top two
                    // rows.
                    column = (i == (humanIndex + 1) % hands.Length) ? 0 : 2;
                    rowSpan = 2;
                    columnSpan = 1;
                    break;

                case 4:
                    // In a 4-handed game the player across (human+2) takes the top row across all
                    // columns. The other two share the middle row. Example: human 0 puts player 2
                    // on top, player 3 on the right and player 1 on the left.
                    row = (i == (humanIndex + 2) % hands.Length) ? 0 : 1;
                    // (humanIndex + Length - 1) % Length is the previous player, kept non-negative
                    // for humanIndex 0. Example: 4 hands, human 0 gives 3.
                    column = (i == (humanIndex + hands.Length - 1) % hands.Length) ? 2 : 0;
                    columnSpan = (i == (humanIndex + 2) % hands.Length) ? MainLayout.ColumnDefinitions.Count : 1;
                    rowSpan = 1;
                    break;

                default:
                    Trace.Assert(false);
                    row = column = 0;
                    rowSpan = columnSpan = 1;
                    break;
            }
        }

        protected virtual View CreateTable()
        {
            return null;
        }

        public void DisplayAlert(string message)
        {
            DisplayAlert(
                engine != null ? StringResources.ResourceManager.GetString("GameName." + engine.GameName) : StringResources.GameName_Default,
                message,
                StringResources.Alert_CloseButton);
        }

        public void showInvalidTurnAlert()
        {
            showInfo(StringResources.InvalidTurn);
            CurrentHandView?.CardsList?.ClearSelection();
        }

        public virtual void OnStartingGame(BoardGames.Engine gameEngine)
        {
            // A page serves one engine only, so this must be called once, with a non-null engine.
            Trace.Assert(engine == null && gameEngine != null);

            // The user left the page while its game was starting: the page takes no engine, and a
            // network game is cancelled, as leaving it later would.
            if (!Navigation.NavigationStack.Contains(this))
            {
                if (gameEngine.IsNetworkGame)
                    gameEngine.Cancel();
                return;
            }

            // Card size follows page height: one eighth of it, e.g. 100 for an 800-high page.
            Images.SetItemSize(Height / 8, 0.6343283582089553);

            engine = gameEngine;
            engine.ErrorOccurred += (object sender, Exception ex) => { Engine_OnError(ex); };

            int n = engine.Players.Count;
            hands = new HandView[n];
            lastScore = new Label[n];
            totalScore = new Label[n];

            // Put all hands into appropriate place of a table layout
            // depending on whether this is a 2-, 3- or 4 handed game
            TapGestureRecognizer tapForGame = new TapGestureRecognizer();
            tapForGame.Tapped += (object sender, EventArgs args) => { OnGameTapped(); };

            // All hands respond to tapping to start next game
            MainLayout.GestureRecognizers.Add(tapForGame);

            for (int i = 0; i < engine.Players.Count; i++)
            {
                hands[i] = CreateHandView();

                hands[i].PlayerName.Text = engine.Players[i].Name;
                hands[i].ID = engine.Players[i].ID;
                // The same recognizer instance is shared by the layout and every hand, so all taps
                // go to OnGameTapped.
                hands[i].GestureRecognizers.Add(tapForGame);

                int row, column, rowSpan, columnSpan;
                getHandPosition(i, out row, out column, out rowSpan, out columnSpan);

                // Side hands and the hand in the middle row have vertical orientation,
                // all other hands have horizontal orientation
                hands[i].SetOrientation(rowSpan > 1 || row == 1 ? StackOrientation.Vertical : StackOrientation.Horizontal);

                MainLayout.Children.Add(hands[i], column, row);

                if (columnSpan > 1)
                {
                    Grid.SetColumnSpan(hands[i], columnSpan);
                }

                if (rowSpan > 1)
                {
                    Grid.SetRowSpan(hands[i], rowSpan);
                }

                // Score view
                ScoreGrid.Children.Add(new Label { Text = engine.Players[i].Name }, 0, i + 1);

                // Placeholder until the first round result is shown.
                lastScore[i] = new Label { Text = "----" };
                ScoreGrid.Children.Add(lastScore[i], 1, i + 1);

                totalScore[i] = new Label { Text = "----" };
                ScoreGrid.Children.Add(totalScore[i], 2, i + 1);
            }

            // Add game-specific table
            View table = CreateTable();
            if (table != null)
            {
                addTableToGrid(table);
            }



            // Bring up panels to top
            MainLayout.Children.Remove(FinishRoundPanel);
            MainLayout.Children.Remove(InfoPanel);
            // Both panels share the middle row and span every column, so they overlay the playing
            // area.
            MainLayout.Children.Add(FinishRoundPanel, 0, 1);
            MainLayout.Children.Add(InfoPanel, 0, 1);
            Grid.SetColumnSpan(FinishRoundPanel, MainLayout.ColumnDefinitions.Count);
            Grid.SetColumnSpan(InfoPanel, MainLayout.ColumnDefinitions.Count);

            updateRoundNumberInUI();
        }

        public virtual void OnNewRound()
        {
            if (engine == null)
            {
                return;
            }

            // Wipe out all content of the row and column for all hands
            // Leaving table as delayed animation may need it
            clearHandViews();

            updateRoundNumberInUI();

            for (int i = 0; i < engine.Players.Count; i++)
            {
                TraceExt.WriteLine($"Player {i}: {engine.Players[i].Name}, AI - {engine.Players[i].AI}");
            }

            InfoPanel.IsVisible = false;
            showFinishRoundPanel(false);

            showStartingRoundPanel(false);

            // A new queue each round. Until it exists, CanMakeNewTurn stays false and the engine
            // waits.
            turnsQueue = new AnimationQueue();

            turnsQueue.AllTurnsProcessed += TurnsQueue_AllTurnsProcessed;

            for (int i = 0; i < engine.Players.Count; i++)
            {
                hands[i].IsVisible = true;
                // With no human every hand is shown face up. Otherwise only the human's own hand
                // is.
                hands[i].CardsList.ShowCardValue = !engine.HumanPlayerID.HasValue || engine.Players[i].ID == engine.HumanPlayerID;
                hands[i].Refresh(Logic.GetHand(engine.Players[i].ID));
                hands[i].SetHighlighted(false);
            }

            updateTable();
            // indexByID returns -1 for an unknown ID, and indexing with it throws.
            hands[indexByID(Logic.CurrentHandID)].SetHighlighted(true);
        }

        // Called by the Engine before going to the next state

        void IEngineState.BeforeTurn(ITurn turn)
        {
            if (engine == null)
            {
                return;
            }

            stopFlashing();

            // The human is about to act, so a leftover message would cover the table.
            if (Logic.CurrentHandID == HumanPlayerID)
            {
                InfoPanel.IsVisible = false;
            }

            // In debug mode no animations are queued. The queue stays empty and AfterTurn
            // refreshes at once.
            if (!DebugEnabled)
            {
                List<IAnimation> animations = new List<IAnimation>();

                AddTurnAnimation(turn, animations);

                foreach (var i in animations)
                {
                    turnsQueue.Add(i);
                }
            }
        }

        public virtual void AfterTurn(ITurn turn)
        {
            if (engine == null)
            {
                return;
            }

            // Update UI as turn is made, but if turns are animated
            // wait until all animations are over
            if (turnsQueue.IsEmpty())
            {
                RefreshHands();
                updateTable();
            }
        }

        /// <summary>
        /// Engine waits until its queue is empty AND turn sequence is over
        /// </summary>
        bool IEngineState.CanMakeNewTurn
        {
            get
            {
                // turnsQueue may be null on a new round before the queue is instantiated
                return turnsQueue != null && turnsQueue.IsAllTurnsProcessed;
            }
        }

        void IEngineState.OnFinishGame()
        {
            if (engine == null)
            {
                return;
            }

            string alertMessage = null;

            switch (engine.Settings.Status)
            {
                case GameStatus.Broken:
                    alertMessage = string.Format(StringResources.UserConnectionLost, engine.Settings.FinishUserName);
                    break;

                case GameStatus.Completed:
                    alertMessage = string.Format(StringResources.UserFinishGame, engine.Settings.FinishUserName);
                    break;

                case GameStatus.Canceled:
                    alertMessage = string.Format(StringResources.UserCancelGame, engine.Settings.FinishUserName);
                    break;

                default:
                    alertMessage = StringResources.InvalidStatus;
                    break;
            }

            DisplayAlert(alertMessage);

            Navigation.PopAsync();
        }

        void IEngineState.OnFinishRound()
        {
            if (engine == null)
            {
                return;
            }

            // Have to update one more time - Here is why. If the last player skips the
            // final turn the UI never refreshes as the code in AfterTurn() never gets called
            // because animation clocks don't start after a skipped turn
            RefreshHands();

            // Show cards for all players
            for (int i = 0; i < hands.Length; i++)
            {
                hands[i].CardsList.ShowAllCards();
            }

            showFinishRoundPanel(true);

            // Continue to auto-play the next game if the game is in the autoplay mode or if there
            // are no human players
            if (engine.AutoPlay || engine.HumanPlayerID == null)
            {
                // Dropping the queue blocks new turns until OnNewRound creates a new one. The next
                // round waits for the last turn's animations, which use the hands it refreshes.
                var lastTurnQueue = turnsQueue;
                turnsQueue = null;
                if (lastTurnQueue == null || lastTurnQueue.IsAllTurnsProcessed)
                    engine.ContinueGame();
                else
                    lastTurnQueue.AllTurnsProcessed += (sender, args) => engine?.ContinueGame();
            }
        }

        private void updateRoundNumberInUI()
        {
            if (engine == null)
            {
                return;
            }

            TitleLbl.Text = $"Round #{currentRoundNumber()}";
            StartingRoundLbl.Text = $"Starting Round #{currentRoundNumber()}";
        }

        private int currentRoundNumber()
        {
            // A score entry for the current round means the round is already counted, so its
            // number is the count. Otherwise the round is still in play and comes next. Example: 2
            // stored scores, none for this RoundID, gives round 3.
            return engine.Score.Exists(score => score.RoundID == engine.RoundID) ? engine.Score.Count : engine.Score.Count + 1;
        }

        // Display an alert box to the user to indicate a problem, then abort
        private void Engine_OnError(Exception e)
        {
            DisplayAlert("Network connection is broken.\n" + e.Message);
            Navigation.PopAsync();
        }

        private void ScoreBtn_Clicked(object sender, EventArgs e)
        {
            // There are no scores before the game has started.
            if (engine == null)
            {
                return;
            }

            // Lets the trophy button show or hide the score panel at any time.
            showFinishRoundPanel(!FinishRoundPanel.IsVisible);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            stopFlashing();

            // In a network game finish the network session if the round has a winner,
            // otherwise cancel it. Before the game has started there is no engine yet, and
            // OnStartingGame cancels it.
            if (engine != null && engine.IsNetworkGame && Navigation.NavigationStack.LastOrDefault() == this)
            {
                // The user tapped Back arrow. After a round's end the engine has dropped its
                // logic, and the round-end panel shows the winner with the Next button.
                if (HumanPlayerID != null && (Logic != null && Logic.WinnerID != null || FinishRoundPanel.IsVisible && NextRoundBtn.IsVisible))
                {
                    engine.Finish();
                }
                else
                {
                    // Cancelling game before it was over
                    engine.Cancel();
                }

                // With engine null, OnNewRound, BeforeTurn, AfterTurn, OnFinishGame, OnFinishRound,
                // updateRoundNumberInUI and hiliteRecordsBtn return early from now on, and so do
                // the game pages' OnNewRound and AfterTurn overrides.
                engine = null;
                turnsQueue = null;
            }
        }

        private void clearHandViews()
        {
            foreach (var hand in hands)
            {
                hand.CardsList.Cards.Children.Clear();
            }
        }

        /// <summary>
        /// If game over or if round over continue to the next round, if table tapped
        /// when Info Panel is visible hide it
        /// If on a human's turn it is to select cards
        /// it is safe to process game-wide tap. If animation queue is not empty ignore tap
        /// </summary>
        protected virtual bool OnGameTapped()
        {
            if (InfoPanel.IsVisible)
            {
                InfoPanel.IsVisible = false;
            }
            else if (FinishRoundPanel.IsVisible)
            {
                // No winner in the case the game was paused and the user called cancel while
                // round score was on - no one was declared the winner
                if (Logic == null || Logic.WinnerID != null)
                {
                    NextRoundBtn_Clicked(this, null);
                }
                else
                {
                    showFinishRoundPanel(false);
                }

                return true;
            }
            else if (IsHumanTurn() && HumanPlayerHandView.CardsList.GetSelectedCards().FirstOrDefault() != null)
            {
                // Returning true tells overrides the tap was consumed.
                MakeHumanTurn();
                return true;
            }

            return false;
        }

        /// <summary>
        /// True if the current player is human and the engine is not currently run in a autoplay mode
        /// </summary>
        /// <returns></returns>
        protected bool IsHumanTurn()
        {
            return Logic != null &&
                    engine.CurrentPlayer.ID == HumanPlayerID &&
                    !engine.CurrentPlayer.AI &&
                    !engine.AutoPlay &&
                    turnsQueue.IsEmpty();
        }

        protected void MakeTurn(ITurn turn)
        {
            stopFlashing();

            if (engine != null)
            {
                engine.MakeTurn(turn);
            }
        }

        protected virtual void stopFlashing()
        {
            if (flashingElement != null)
            {
                MainContent.Children.Remove(flashingElement);
            }

            flashingElement = null;
        }

        protected void startFlashing(View newFlash, View existingItem)
        {
            stopFlashing();

            flashingElement = newFlash;
            // Kept hidden while it is sized and placed, then shown once it is in position.
            flashingElement.IsVisible = false;
            flashingElement.WidthRequest = existingItem.Width;
            flashingElement.HeightRequest = existingItem.Height;
            // Lets taps pass through to the item underneath.
            flashingElement.InputTransparent = true;

            // The overlay is placed over existingItem using the item's coordinates within
            // MainContent.
            Point childPosition = MainContent.GetChildCoords(existingItem);
            MainContent.Children.Add(flashingElement, childPosition);

            flashingElement.IsVisible = true;

            // One timer is sufficient for all views - the clock is the same

            if (!hasFlashTimer)
            {
                // Only one timer runs at a time, also when a second flash starts before the first
                // tick. flashElement returns false once no element is flashing, which stops the
                // timer and clears hasFlashTimer, so a later flash starts a fresh timer.
                hasFlashTimer = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(250), flashElement);
            }
        }

        private bool flashElement()
        {
            if (flashingElement != null)
            {
                // Toggles opacity between 1 and 0 on each 250 ms tick. Starting from 1, the
                // element blinks twice per second.
                flashingElement.Opacity = 1 - flashingElement.Opacity;
            }

            // The timer goes on while an element is flashing.
            hasFlashTimer = (flashingElement != null);

            return hasFlashTimer;
        }

        protected virtual void MakeHumanTurn()
        {
        }

        private void TurnsQueue_AllTurnsProcessed(object sender, EventArgs args)
        {
            // The page may have been left, or the round state dropped, before the animations
            // finished.
            if (Logic == null)
            {
                return;
            }

            RefreshHands();
            updateTable();
        }

        protected void RefreshHands()
        {
            for (int i = 0; i < hands.Length; i++)
            {
                hands[i].Refresh(Logic.GetHand(engine.Players[i].ID));
                hands[i].SetHighlighted(false);
            }

            // Hands are unhighlighted first so only the current player stays marked.
            CurrentHandView?.SetHighlighted(true);
        }

        /// <summary>
        /// Enable human hand on human turn, disable it otherwise 
        /// This is called when a new round is starting and each time turns queue is empty
        /// </summary>
        protected virtual void updateTable()
        {
            for (int i = 0; i < hands.Length; i++)
            {
                // Only the human's hand, and only on the human's turn, accepts card input.
                hands[i].CardsList.Cards.IsEnabled = engine.Players[i].ID == Logic?.CurrentHandID && engine.Players[i].ID == HumanPlayerID;
            }
        }

        /// <summary>
        /// Show round results, additional human player input is needed to start the next round
        /// </summary>
        protected virtual void showFinishRoundPanel(bool show)
        {
            InfoPanel.IsVisible = false;

            foreach (var hand in hands)
            {
                // All hands ignore input while results are showing.
                hand.IsEnabled = !show;
            }

            if (show)
            {
                stopFlashing();
                updateTable();

                // Records exist only for network games.
                RecordsBtn.IsVisible = engine.IsNetworkGame;

                if (engine.IsNetworkGame)
                {
                    new ATRRequest(engine.Client).Get(hiliteRecordsBtn);
                }

                ScoreCaption.IsVisible = Logic != null && Logic.WinnerID != null;
                // WinnerID null means no winner was declared and -1 means a tie. Any other value
                // is a player ID.
                WinnerName.Text = Logic == null || Logic.WinnerID == null ?
                    $"Round #{currentRoundNumber()}" :
                    Logic.WinnerID == -1 ?
                    $"Round #{currentRoundNumber()} is tied" :
                    $"{Settings.PlayerWithId(engine.Logic.WinnerID.Value).Name} won round #{currentRoundNumber()}";

                for (int i = 0; i < engine.Players.Count; i++)
                {
                    // Without a winner there is no entry for this round, so the last-round column
                    // is left blank.
                    lastScore[i].Text = Logic == null || Logic.WinnerID == null ?
                        "" :
                        engine.Score.Last().GetUserScore(engine.Players[i].ID).ToString();

                    totalScore[i].Text = engine.Score.TotalScore(engine.Players[i].ID).ToString();
                }

                // Only a human can start the next round by button. Automatic play continues by
                // itself in OnFinishRound.
                NextRoundBtn.IsVisible = Logic != null && Logic.WinnerID != null && engine.HumanPlayerID != null;
            }

            FinishRoundPanel.IsVisible = show;
        }

        protected void showInfo(string text)
        {
            InfoLbl.Text = text;
            InfoPanel.IsVisible = true;
        }

        private void hiliteRecordsBtn(Dictionary<string, GameRecord> records)
        {
            if (engine == null)
            {
                return;
            }

            // Gold marks that this game's ID appears among the returned records.
            if (records.Values.Any(record => record.GameID == engine.Settings.ID))
            {
                RecordsBtn.BackgroundColor = Color.Gold;
            }
            else
            {
                RecordsBtn.BackgroundColor = Color.Default;
            }
        }

        private void showStartingRoundPanel(bool show)
        {
            StartingRoundPanel.IsVisible = show;
            // The starting banner and the game layout are never visible together.
            MainLayout.IsVisible = !show;

            updateRoundNumberInUI();
        }

        private void NextRoundBtn_Clicked(object sender, EventArgs e)
        {
            // Hiding the panel first re-enables the hands before the banner covers the layout.
            showFinishRoundPanel(false);

            showStartingRoundPanel(true);

            // Same as above: the engine cannot start turns until the next round builds its queue.
            var lastTurnQueue = turnsQueue;
            turnsQueue = null;

            clearHandViews();

            // The new round arrives through OnNewRound, which hides the starting banner again. As
            // in OnFinishRound, it waits for the last turn's animations, which use the hands it
            // refreshes.
            if (lastTurnQueue == null || lastTurnQueue.IsAllTurnsProcessed)
                engine.ContinueGame();
            else
                lastTurnQueue.AllTurnsProcessed += (s, args) => engine?.ContinueGame();
        }

        private void showRecordsPage(Dictionary<string, GameRecord> records)
        {
            RecordsPage recordsPage = new RecordsPage(records, engine.Client, engine.Settings.ID);
            Navigation.PushAsync(recordsPage);
        }

        private void RecordsBtn_Clicked(object sender, EventArgs e)
        {
            new ATRRequest(engine.Client).Get(showRecordsPage);
        }

        protected void enableHands(bool enable)
        {
            foreach (var hand in hands)
            {
                hand.CardsList.Cards.IsEnabled = enable;
            }
        }
    }
}
