/*
 * Extends the base hand view with a second card row for the hand's queens, added to the same
 * content stack. Refresh rebuilds that row from the logic hand's queens and shows a placeholder
 * image when there are none, while clicks on the row are raised again as QueenClicked with the
 * clicked position.
 */
using BoardGames.UI;
using Queens.Logic;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;


namespace Queens.UI
{
    public class HandView : BoardGames.UI.HandView
    {
        public CardsList QueensList { get; } = new CardsList { Mode = CardsList.SelectionMode.Single };



        public event System.EventHandler<int> QueenClicked;



        public HandView()
        {
            QueensList.HorizontalOptions = LayoutOptions.CenterAndExpand;
            QueensList.VerticalOptions   = LayoutOptions.EndAndExpand;

            // Raising with this view rather than the inner list as sender lets handlers cast the
            // sender to HandView and read its ID.
            QueensList.CardClicked += (sender, i) => { QueenClicked?.Invoke(this, i); };

            HandContent.Children.Add(QueensList);
        }



        public override void SetOrientation(StackOrientation orientation)
        {
            base.SetOrientation(orientation);

            // The content stack runs across the given orientation, while the queens row itself
            // follows it.
            HandContent.Orientation = orientation == StackOrientation.Horizontal ? StackOrientation.Vertical : StackOrientation.Horizontal;

            QueensList.SetOrientation(orientation);
        }



        public override void Refresh(BoardGames.IHand _hand)
        {
            base.Refresh(_hand);

            var hand = _hand as Hand;

            var list = new List<string>();

            for (int i = 0; i < hand.QueensCount; i++)
            {
                list.Add(hand.GetQueen(i).ToString());
            }

            if (list.Count == 0)
                list.Add("queens-empty");

            QueensList.SetCards(list);
        }



        public CardView FindQueen(CardValue queen)
        {
            return QueensList.Cards.Children.First(view => (view as CardView).Card.Equals(queen.ToString())) as CardView;
        }



        public CardView GetQueen(int pos) { return QueensList.GetCard(pos); }
    }
}
