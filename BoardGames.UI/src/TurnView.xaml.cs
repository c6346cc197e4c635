/*
 * Shows one turn's cards as a horizontal row of non-selectable card views that overlap by half a
 * card when there are two or more, or a single "empty" placeholder card when the turn has no
 * cards. Both the view and every card view it creates report size changes to one handler. That
 * handler recomputes the overlap spacing once real card widths are known and the view's own width
 * has changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BoardGames.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TurnView : ContentView
    {
        public IEnumerable<string> TurnCards { get; private set; }
        /// <summary>
        /// The -100 sentinel is far from any real width, so the first usable size change always
        /// recomputes spacing.
        /// </summary>
        double lastWidth = -100;

        public TurnView()
        {
            InitializeComponent();
            setEmpty();
            SizeChanged += TurnView_SizeChanged;
        }

        private void setEmpty()
        {
            TurnCards = null;
            Cards.Children.Clear();
            var cv = new CardView("empty", CardsList.SelectionMode.None, true);
            cv.SizeChanged += TurnView_SizeChanged;
            Cards.Children.Add(cv);
            Cards.Spacing = 0;
            ForceLayout();
        }

        public virtual void SetTurn(IEnumerable<string> cards)
        {
            TurnCards = cards;
            // An empty sequence falls back to the placeholder card and leaves InputTransparent
            // untouched.
            if (TurnCards.Count() == 0)
            {
                setEmpty();
                return;
            }
            Cards.Children.Clear();
            foreach (var card in TurnCards)
            {
                // Null entries are shown as the card back.
                var cv = new CardView(card ?? Images.BackResourceName, CardsList.SelectionMode.None, true);
                cv.SizeChanged += TurnView_SizeChanged;
                Cards.Children.Add(cv);
            }
            // Resetting the sentinel makes the new set of cards get fresh spacing even if the
            // view's width is unchanged.
            lastWidth = -100;
            ForceLayout();
            InputTransparent = false;
        }

        void TurnView_SizeChanged(object sender, EventArgs e)
        {
            var cardWidth = Cards.Children.Count > 0 ? Cards.Children[0].Width : 0;
            // Skips recalculation until the first card has been laid out, since its width stays
            // near 0 before that, and skips it when the width has not moved.
            if (Math.Abs(lastWidth - Width) > 0.01 && cardWidth > 0.5)
            {
                // For example, three cards 80 wide get spacing -40, so each card covers half of
                // the one before it.
                Cards.Spacing = (Cards.Children.Count > 1 ? -cardWidth / 2 : 0);
                lastWidth = Width;
            }
        }
    }
}
