/*
 * Shows one player's hand: a caption with the player's name, a card list that re-spaces itself on
 * resize, and an info panel that a tap anywhere on the view hides.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BoardGames.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HandView : ContentView
    {
        public int ID;

        public HandView()
        {
            InitializeComponent();

            SizeChanged += (sender, args) =>
            {
                CardsList.UpdateCardSpacing();
            };

            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, args) => { InfoPanel.IsVisible = false; };
            GestureRecognizers.Add(tap);
        }

        public virtual void SetOrientation(StackOrientation orientation)
        {
            CaptionStack.Orientation = orientation;
            CardsList.Cards.Orientation = orientation;
            // The scroll direction follows the stack orientation so cards scroll along the axis
            // they are laid out on.
            CardsList.HandScroll.Orientation = orientation == StackOrientation.Horizontal ?
                ScrollOrientation.Horizontal : ScrollOrientation.Vertical;
        }

        public void SetHighlighted(bool highlight)
        {
            // The highlight color comes from the application resource "CurrentPlayerColor";
            // unhighlighting clears it to transparent.
            PlayerName.BackgroundColor = highlight ? (Color)Application.Current.Resources["CurrentPlayerColor"] : Color.Transparent;
        }

        public virtual void Refresh(IHand hand)
        {
            CardsList.SetCards(hand.GetCards());
        }

        public void ShowInfo(string message)
        {
            InfoLbl.Text = message;
            InfoPanel.IsVisible = true;
        }
    }
}
