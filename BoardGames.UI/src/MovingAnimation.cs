/*
 * Animates a played turn travelling across a card table inside an absolute layout. CreateTasks
 * places a hidden turn view of the cards at the source element, then queues steps through AddTask:
 * optionally hide those cards in the hand, appear, slide to centre on the destination, and be
 * removed. Nothing is queued when there are no cards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;


namespace BoardGames.UI
{
    // animation of played turn moving across a card game table
    public class MovingAnimation : IAnimation
    {
        private AbsoluteLayout parent;
        private VisualElement srcElement;
        private VisualElement dstElement;
        protected TurnView turnView;
        private CardsList cardsList;

        public MovingAnimation (
            AbsoluteLayout parent, CardsList cardsList,
            VisualElement src, VisualElement dst, IEnumerable<string> cards)
        {
            this.parent = parent;
            this.cardsList = cardsList;
            srcElement = src;
            dstElement = dst;

            turnView = new TurnView();
            turnView.SetTurn(cards);
        }

        public override void CreateTasks()
        {
            if (turnView.TurnCards == null || turnView.TurnCards.Count() == 0) return;

            var src = parent.GetChildCoords(srcElement);
            var dest = parent.GetChildCoords(dstElement);

            // Each card after the first adds half a card width, so three cards span Images.Width *
            // 2.
            var turnWidth = Images.Width * (1 + 0.5 * Math.Max(0, turnView.TurnCards.Count() - 1));
            // move positions into view
            src.X = Math.Max(0, Math.Min(src.X, parent.Width - turnWidth));
            // Both ends are clamped so the whole turn stays within the parent's width, or at 0 if
            // it is wider.
            dest.X = Math.Max(0, Math.Min(dest.X, parent.Width - turnWidth));

            turnView.IsVisible = false;
            parent.Children.Add(turnView, src);

            if (cardsList != null)
            {
                AddTask(hideSelectedCards);
            }

            AddTask(() => {
                    turnView.IsVisible = true;
                    // The translation is still zero, so this holds the view still for 100 ms after
                    // it appears.
                    return turnView.TranslateTo(0, 0, 100);
            });
            // This centres the view on the destination over 1.5 ms per unit of distance; for
            // example, a 300 by 400 move takes 750 ms.
            AddTask(() => turnView.TranslateTo(dest.X - src.X + (dstElement.Width - turnView.Width)/2, dest.Y - src.Y + (dstElement.Height - turnView.Height)/2, (uint)(1.5* Math.Sqrt(Math.Pow(dest.Y - src.Y, 2) + Math.Pow(dest.X - src.X, 2))), Easing.Linear));
            AddTask(() => {
                parent.Children.Remove(turnView);
                return Task.CompletedTask;
            });
        }



        private Task hideSelectedCards()
        { 
            var firstTurnCard = turnView.TurnCards.FirstOrDefault();
            // Only the first card is passed on to pick which selected cards to hide.
            if (!string.IsNullOrEmpty(firstTurnCard))
            {
                this.cardsList.HideSelectedCards(firstTurnCard);
            }
            return Task.CompletedTask;
        }
    }   
}
