/*
 * Displays one game's settings with a network-or-local title, the player names, and a button whose
 * icon switches between play and view.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BoardGames.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GameInfoView : ContentView
    {

        /// <summary>
        /// This is false by default, so the constructor's call to SetStartIcon always loads the
        /// play image.
        /// </summary>
        bool startIcon;
        public GameSettings Game { get; private set; }
        public GameInfoView(GameSettings game)
        {
            InitializeComponent();
            SetStartIcon();
            Refresh(game);
        }

        public void SetStartIcon()
        {
            if (!startIcon)
            {
                StartBtn.Source = Images.GetResource("play");
            }

            startIcon = true;
        }

        public void SetViewIcon()
        {
            if (startIcon)
            {
                StartBtn.Source = Images.GetResource("eye");
            }

            startIcon = false;
        }
        public void Refresh(GameSettings newGame)
        {
            Game = newGame;
            // Any ID above zero counts as a network game, and zero or negative counts as local.
            GameTitle.Text = Game.ID > 0 ? "Network game" : "Local game";
            PlayersList.Text = string.Join("\n", Game.Players.Select(player => player.Name));
        }

        public bool IsSelected
        {
            // Selection state is kept only in the button's visibility.
            get => StartBtn.IsVisible;
            set => StartBtn.IsVisible = value;
        }
    }
}
