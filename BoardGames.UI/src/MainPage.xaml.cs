/*
 * Code-behind for the start page, which lists games, lets the player select, join, create or clone
 * one, and hands the chosen game to a game page. Connect builds a GamesList that raises
 * ListUpdated or ErrorOccurred; updates redraw the game views, while errors and the disconnect
 * buttons fall back to local mode. Settings pass between appSettings and the platform settings
 * store. Starting a game disposes gamesList and sets it to null, and NetGamesList_Updated ignores
 * events while it is null, until OnAppearing calls Connect again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Refit;

using Xamarin.Forms.Xaml;

namespace BoardGames.UI
{
	public partial class MainPage
    {
        #region public members 
        public bool IsFirstRun
        {
            // A first run means no player name is stored yet, and an empty stored name also
            // counts.
            get { return Plugin.Settings.CrossSettings.Current.GetValueOrDefault("player_name", "") == ""; }
        }
        #endregion

        #region private members
        private AppSettings appSettings = new AppSettings();

        #region Games List
        private GamesList gamesList;
        /// <summary>
        /// int.MinValue means nothing is selected; selectGame treats any ID not above zero as no
        /// selection.
        /// </summary>
        private int selectedGameID = int.MinValue;
        // TapGestureRecognizer reference to be reused for each GameInfoView 
        private Xamarin.Forms.TapGestureRecognizer gameTapGesture;
        /// <summary>
        /// Holds the selected game's status at the previous list update, so isAutoStartGame can
        /// detect the step out of Waiting.
        /// </summary>
        private GameStatus prevStatus = GameStatus.Completed;
        #endregion

        #region game page
        private GamePage gamePage;
        #endregion
        #endregion

        #region initialization
        public MainPage()
		{
			InitializeComponent ();

            AdvancedBtn.Source = Images.GetResource("settings");
            AdvancedBtn.Clicked += delegate (object sender, EventArgs args) { ShowSettings(); };

            RecordsBtn.Source = Images.GetResource("trophy");
            RecordsBtn.Clicked += RecordsBtn_Clicked;

            NewBtn.Source = Images.GetResource("new");
            NewBtn.IsVisible = false;
            NewBtn.Clicked += NewBtn_Clicked;

            CopyBtn.Clicked += CloneRoundBtn_Clicked;
            ConnectBtn.Clicked += delegate (object sender, EventArgs args) { Connect(); };
            DisconnectBtn.Clicked += DisconnectBtn_Clicked;
            // Cancelling while connecting also falls back to local mode.
            CancelBtn.Clicked += DisconnectBtn_Clicked;

            gameTapGesture = new Xamarin.Forms.TapGestureRecognizer();
            gameTapGesture.Tapped += GameTapGesture_Tapped;

            // Settings must load before updatePlayerName and DebugStack read them.
            loadAppSettings();
            updatePlayerName();
            DebugStack.IsVisible = appSettings.DebugEnabled;
        }

        private void loadAppSettings()
        {
            appSettings.GameName = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("game_name", "uno");
            appSettings.PlayerName = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("player_name", "Player");
            appSettings.PlayersCount = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("players_count", 2);
            appSettings.ConnectionAddress = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("net_address", "https://cards-server.example");
            appSettings.AutoPlay = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("auto_play", false);
            appSettings.AllowAnyCardPlay = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("allow_any_card", false);
            appSettings.DebugEnabled = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("debug", false);
            // Each AI name keeps its built-in value when no key is stored, for example
            // "player_name_0" for the first name.
            for (int i = 0; i < appSettings.AIPlayerNames.Length; i++)
            {
                appSettings.AIPlayerNames[i] = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("player_name_" + i, appSettings.AIPlayerNames[i]);
            }
        }

        private void saveAppSettings()
        {
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("game_name", appSettings.GameName);
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("player_name", appSettings.PlayerName);
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("auto_play", appSettings.AutoPlay);
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("allow_any_card", appSettings.AllowAnyCardPlay);
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("debug", appSettings.DebugEnabled);
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("players_count", appSettings.PlayersCount);
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("net_address", appSettings.ConnectionAddress);
            for (int i = 0; i < appSettings.AIPlayerNames.Length; i++)
            {
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("player_name_" + i, appSettings.AIPlayerNames[i]);
            }
        }

        private void fillGames()
        {
            var games = gamesList.GetGames();
            int i = 0;
            foreach (var game in games)
            {
                // Game views are matched to games by position and refreshed in place. A missing
                // view is inserted at the same index, so non-game children that follow keep their
                // place.
                if (i < GamesLayout.Children.Count &&
                    GamesLayout.Children[i] is GameInfoView)
                {
                    ((GamesLayout.Children[i]) as GameInfoView)
                        .Refresh(game);
                }
                else
                {
                    var gameInfo = new GameInfoView(game);
                    gameInfo.StartBtn.Clicked += StartBtn_Clicked;
                    gameInfo.GestureRecognizers.Add(gameTapGesture);
                    GamesLayout.Children.Insert(i, gameInfo);
                }
                i++;
            }
            // Game views left over past the new count are removed, stopping at the first child
            // that is not a game view.
            while (GamesLayout.Children.Count > i && GamesLayout.Children[i] is GameInfoView)
            {
                GamesLayout.Children.RemoveAt(i);
            }
            // A single game that already contains this player becomes the selection automatically.
            if (games.Count() == 1 && 
                games.First().PlayerWithName(appSettings.PlayerName) != null)
                selectedGameID = games.First().ID;
            showGameSelection();
        }
        #endregion

        #region games list
        private void gameModified(GameSettings updatedGame)
        {
            (GamesLayout.Children.FirstOrDefault(vw => vw is GameInfoView && (vw as GameInfoView).Game.ID == updatedGame.ID) as GameInfoView)
                ?.Refresh(updatedGame);
            // A game whose ID has no view is skipped, but icons and highlight are still redrawn.
            showGameSelection();
        }

        private void showGameSelection()
        {
            foreach (var vw in GamesLayout.Children)
                if (vw is GameInfoView)
                {
                    var gameVw = vw as GameInfoView;
                    if (gameVw.Game.PlayerWithName(appSettings.PlayerName) != null)
                        gameVw.SetStartIcon();
                    else
                        gameVw.SetViewIcon();
                    // The selected game gets the highlight, and members get a start icon while
                    // others get a view icon.
                    gameVw.IsSelected = selectedGameID == gameVw.Game.ID;
                }
        }

        private void selectGame(int gameID)
        {
            // Leaving happens only when moving to a different game, so reselecting the same ID
            // skips the leave.
            if (selectedGameID > 0 && gameID != selectedGameID)
            {
                gamesList.LeaveGame(selectedGameID, gameModified);
            }
            selectedGameID = gameID;
            // currentGame() is dereferenced here, so the ID is expected to be in the current list.
            // Only Waiting games are joined; others are just selected.
            if (selectedGameID > 0 && currentGame().Status == GameStatus.Waiting)
            { 
                gamesList.JoinGame(selectedGameID, gameModified);
            }
            showGameSelection();
        }

        private void updatePlayerName()
        {
            TitleLbl.Text = "Welcome, " + appSettings.PlayerName;
        }

        private GameSettings currentGame()
        {
            GameSettings result = null;
            if (gamesList != null)
            {
                result = gamesList.GetGames().FirstOrDefault(game => selectedGameID == game.ID);
            }
            return result;
        }

        private void NewBtn_Clicked(object sender, EventArgs e)
        {
            // The created game arrives through newGameCreated, and fillGames redraws the list
            // right away.
            gamesList.NewGame(newGameCreated);
            fillGames();
        }

        private void CloneRoundBtn_Clicked(object sender, EventArgs e)
        {
            // Without a number in both entries there is no round to clone, and the tap does nothing.
            if (int.TryParse(RoundIDEntry.Text, out var roundID) && int.TryParse(TurnsCountEntry.Text, out var turnsCount))
                gamesList.CloneRound(roundID, turnsCount, newGameCreated);
        }

        private void newGameCreated(GameSettings game)
        {
            // The new game is selected before gameModified redraws icons and highlight.
            selectedGameID = game.ID;
            gameModified(game);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Every appearance, including the return from a game page, builds a fresh list and
            // connection.
            Connect();
        }

        #endregion
        #region networking
        private void switchToLocalMode()
        {
            gamesList.SwitchToLocalMode();
            // First() expects local mode to supply at least one game.
            selectedGameID = gamesList.GetGames().First().ID;
            // Resetting to Completed keeps isAutoStartGame false until a Waiting status is seen
            // again.
            prevStatus = GameStatus.Completed;
            setConnectingUIState(false);
            fillGames();
        }

        public void Connect()
        {
            // Any previous list is disposed before it is replaced.
            gamesList?.Dispose();
            gamesList = new GamesList(appSettings);

            // A late error of a list since replaced, disposed or switched to local mode is dropped.
            gamesList.ErrorOccurred += delegate (object sender, Exception ex) { if (sender == gamesList && gamesList.Connected) NetGamesList_ErrorOccurred(ex); };
            gamesList.ListUpdated += delegate (object sender, EventArgs args) { NetGamesList_Updated(); };

            // Only the connecting panel shows, and games stay hidden until the first response.
            setConnectingUIState(true);

            // The UI stays in the connecting state until ListUpdated or ErrorOccurred arrives.
            prevStatus = GameStatus.Completed;
        }

        private void GameTapGesture_Tapped(object sender, EventArgs e)
        {
            var senderGameInfo = sender as GameInfoView;
            selectGame(senderGameInfo.Game.ID);
        }

        /// <summary>
        /// True only on the update where the selected game moves from Waiting to RoundInProgress
        /// or Starting, so the game page opens once per start.
        /// </summary>
        private bool isAutoStartGame()
        {
            return
                prevStatus == GameStatus.Waiting &&
                currentGame() != null && 
                (currentGame().Status == GameStatus.RoundInProgress || currentGame().Status == GameStatus.Starting);
        }

        private void NetGamesList_Updated()
        {
            TraceExt.WriteLine("getting list of network games");
            // gamesList is null once StartBtn_Clicked has handed the game off, so a late update is
            // dropped.
            if (gamesList == null)
            {
                TraceExt.WriteLine("ignore update event - gamesList already null");
                return;
            }
            setConnectingUIState(false);

            foreach (var game in gamesList.GetGames())
            {
                TraceExt.WriteLine($"Game #{game.ID} - {game.Players.Count} users");
            }

            fillGames();
            updateAppMainPage();

            // The game page opens when the selected game has just left Waiting; for example, a
            // previous status of Waiting and a current status of Starting.
            if (isAutoStartGame())
                StartBtn_Clicked(this, null);

            // If the page was just opened, gamesList is now null and currentGame() returns null,
            // so prevStatus resets to Completed.
            prevStatus = currentGame() == null ? GameStatus.Completed : currentGame().Status;
        }

        private void NetGamesList_ErrorOccurred(Exception e)
        {
            // Local mode sets the UI state first, and the message is written after it.
            switchToLocalMode();
            ConnectErrText.Text = "Network connection failed: " + e.Message;
            // In debug mode the response body of a Refit ApiException is appended to the error
            // text.
            if (appSettings.DebugEnabled && e.InnerException != null && e.InnerException is ApiException)
            {
                var ei = e.InnerException as ApiException;
                ConnectErrText.Text += "\n" + ei.Content;
            }
            updateAppMainPage();
        }

        private void updateAppMainPage()
        {
            // The page is wrapped in a NavigationPage only once, so the PushAsync calls for the
            // game, settings and records pages have a stack to push onto.
            if (!(Xamarin.Forms.Application.Current.MainPage is Xamarin.Forms.NavigationPage))
                Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(this);
        }

        private void setConnectingUIState(bool connecting)
        {
            ConnectingLayout.IsVisible = connecting;
            // Exactly one of the three panels shows: connecting, connected, or disconnected
            // (local).
            bool connected = gamesList != null && gamesList.Connected;
            ConnectedLayout.IsVisible = !connecting && connected;
            DisconnectedLayout.IsVisible = !connecting && !connected;

            GamesLayout.IsEnabled = GamesLayout.IsVisible = !connecting;

            // Creating games and viewing records both need a live connection, so these buttons
            // show only when connected.
            NewBtn.IsEnabled = NewBtn.IsVisible = !connecting && connected;

            RecordsBtn.IsEnabled = RecordsBtn.IsVisible = !connecting && connected;
        }


        #endregion
        #region switching to game page
        private void StartBtn_Clicked(object sender, EventArgs e)
        {
            // A new page for the configured game type is created on every start.
            gamePage = GamePageFactory.Instance.CreatePage(appSettings.GameName);
            Navigation.PushAsync(gamePage);
            // A member of the game starts it, and anyone else connects to it without being a
            // player.
            if (currentGame().PlayerWithName(appSettings.PlayerName) != null)
            {
                gamesList.StartGame(selectedGameID, gamePage);
            }
            else
            {
                gamesList.ConnectGame(selectedGameID, gamePage);
            }

            // transfer game object from parent list to child controller
            gamesList.Dispose();
            // Null marks that this page no longer owns a list until Connect runs on the next
            // appearance.
            gamesList = null;
        }
        #endregion
        #region settings display
        public void ShowSettings()
        {
            var settingsPage = new AdvancedSettings(appSettings);
            // Changes are saved and applied only when the settings page raises this event.
            settingsPage.AdvancedSettingsChanged += AdvancedSettings_Changed;

            Navigation.PushAsync(settingsPage);
        }

        private void AdvancedSettings_Changed(object sender, EventArgs e)
        {
            saveAppSettings();
            updatePlayerName();
            DebugStack.IsVisible = appSettings.DebugEnabled;
        }
        #endregion

        private void RecordsBtn_Clicked(object sender, EventArgs e)
        {
            // This uses the current list's client, which is why the button is shown only while
            // connected.
            new ATRRequest(gamesList.Client).Get(showRecordsPage);
        
        }

        private void showRecordsPage(Dictionary<string, GameRecord> records)
        {
            var recordsPage = new RecordsPage(records, gamesList.Client, 0);
            Navigation.PushAsync(recordsPage);
        }
        private void DisconnectBtn_Clicked(object sender, EventArgs e)
        {
            switchToLocalMode();
            ConnectErrText.Text = "Playing in local mode";
        }
    }
}
