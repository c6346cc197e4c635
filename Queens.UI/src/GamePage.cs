using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using BoardGames;
using BoardGames.UI;
using Queens.Logic;


namespace Queens.UI
{
    public class GamePage : GamePageImpl<Logic.Logic, HandView>
    {
        private QueensTable   table;


        public GamePage()
        {
            // Set before any card view is built, so every face-down card takes the back image
            // registered under this name in the Images static constructor.
            BoardGames.UI.Images.BackResourceName = "queens-back-normal";
        }


        /// <summary>
        /// Runs after the base has created one hand view per player, so HandViewByID can resolve
        /// every player's view here.
        /// </summary>
        public override void OnStartingGame(Engine gameEngine)
        {
            base.OnStartingGame(gameEngine);
            // The page was left before its game started.
            if (Settings == null)
                return;

            foreach (var player in Settings.Players)
            {
                var hand = HandViewByID(player.ID);

                // Hand queen clicks are routed back here, because only the page knows the selected
                // card and whether the last turn is partial.
                hand.QueenClicked += Hand_QueenClicked;
            }

            MainLayout.RowDefinitions[0].Height   = new GridLength(3 , GridUnitType.Star);
            MainLayout.RowDefinitions[1].Height   = new GridLength(4 , GridUnitType.Star);
            MainLayout.RowDefinitions[2].Height   = new GridLength(3 , GridUnitType.Star);
            // Side columns are fixed at two and a half card widths so a vertical hand fits; only
            // the centre column stretches.
            MainLayout.ColumnDefinitions[0].Width = new GridLength(2.5 * BoardGames.UI.Images.Width , GridUnitType.Absolute);
            MainLayout.ColumnDefinitions[1].Width = new GridLength(1                                , GridUnitType.Star);
            MainLayout.ColumnDefinitions[2].Width = new GridLength(2.5 * BoardGames.UI.Images.Width , GridUnitType.Absolute);
        }


        /// <summary>
        /// Queues the base move first, then any follow-up effect, in the order they should play.
        /// </summary>
        protected override void AddTurnAnimation(ITurn _turn, ICollection<IAnimation> animations)
        {
            var turn = (Turn)_turn;
    
            var hand = HandViewByID(turn.UserID);
    
            var moveAnimation = new MovingAnimation
                (
                    MainContent,
                    hand.CardsList,
                    getAnimationSrc(turn),
                    getAnimationDest(turn),
                    turn.GetCards()
                );
    
            animations.Add(moveAnimation);
    
            // A king played onto the table grid (index not negative) takes the queen at that grid
            // position into the player's hand, so a second move runs grid to hand.
            if (turn.IsSingleCard && Deck.CardSuits[turn.Card] == CardSuit.King && turn.Index >= 0)
            {
                var queen = Logic.Deck.QueenAt(turn.Index);
    
                var t = new Turn(turn.UserID , queen);
                
                var anim = new MovingAnimation(MainContent , null , getAnimationSrc(t) , getAnimationDest(t) , t.GetCards());

                animations.Add(anim);
    
                // A non-negative index means the newly taken queen clashes with one already held,
                // and that held queen is flashed.
                var index = Logic.GetHand(turn.UserID).FindIncompatibleQueenIndex(Logic.Deck.QueenAt(turn.Index));
    
                if (index >= 0)
                    animations.Add(new FlashingAnimation(MainContent , hand.QueensList.Cards.Children[index] , queen.ToString()));
            }
            else if (turn.IsSingleCard && Deck.CardSuits[turn.Card] == CardSuit.Jester)
            {
                // The last-turn slot first shows the played card, then flashes to the deck's top
                // card.
                animations.Add(new ImageUpdateAnimation(table.LastTurn.Cards , turn.Card.ToString()));
                animations.Add(new FlashingAnimation(MainContent , table.LastTurn , Logic.Deck.TopCard.ToString()));
            }
            else if (turn.IsSingleCard && Deck.CardSuits[turn.Card] == CardSuit.Queen && turn.Index == -1)
            {
                var userID = turn.HandID >= 0 ? turn.HandID : turn.UserID;
    
                var index = Logic.GetHand(userID).FindIncompatibleQueenIndex(turn.Card);
    
                if (index >= 0)
                    animations.Add(new FlashingAnimation(MainContent , HandViewByID(userID).QueensList.Cards.Children[index] , turn.Card.ToString()));
            }
        }


        /// <summary>
        /// Only a queen move starts from somewhere other than the player's selected
        /// cards.
        /// </summary>
        private VisualElement getAnimationSrc(ITurn _turn)
        {
            var turn = _turn as Turn;

            if (!turn.IsSingleCard || Deck.CardSuits[turn.Card] != CardSuit.Queen)
                return HandViewByID(turn.UserID).CardsList.FindSelectedViewForCard(_turn.GetCards().First());

            if (turn.Index >= 0 || turn.HandID >= 0)
                return HandViewByID(turn.UserID).FindQueen(turn.Card);

            // With no index and no target hand, the queen is taken from the table grid.
            return table.GetQueenButton(Logic.Deck.FindQueenIndex(turn.Card));
        }


        /// <summary>
        /// Any move that is not a single card lands on the last-turn slot.
        /// </summary>
        private VisualElement getAnimationDest(ITurn _turn)
        {
            var turn = _turn as Turn;

            if (!turn.IsSingleCard)
                return table.LastTurn;

            switch (Deck.CardSuits[turn.Card])
            {
                case CardSuit.King: return turn.Index >= 0 ? table.GetQueenButton(turn.Index) : table.LastTurn  ;
                case CardSuit.SleepingPotion:
                // With a non-negative index, a potion or knight lands on that queen in the target
                // hand.
                case CardSuit.Knight:   return turn.Index >= 0 ? HandViewByID(turn.HandID).GetQueen(turn.Index) : table.LastTurn;
                    
                case CardSuit.Queen:
                    if (turn.Index >= 0)   return table.GetQueenButton(turn.Index);
                    if (turn.HandID >= 0)  return HandViewByID(turn.HandID).QueensList.FindNewCardDest();

                    return HandViewByID(turn.UserID).QueensList.FindNewCardDest();

                default:                return table.LastTurn;
            }
        }


        /// <summary>
        /// The table is refreshed on every update, but the flashing hint runs only while a human
        /// still has to finish a partial turn.
        /// </summary>
        protected override void updateTable()
        {
            base.updateTable();

            if (Logic == null)
                return;

            table.Update(Logic.Deck , Logic.LastTurn);

            // For an attack, the queen under attack is flashed; for a rose queen or take-a-chance,
            // the whole grid is flashed so that a queen gets picked.
            if (IsHumanTurn() && Logic.IsLastTurnPartial)
            {
                if (Logic.LastTurn.IsAttack)
                {
                    flashAttackingCard();
                }
                else if (Logic.LastTurn.IsRoseQueen || Logic.LastTurn.IsTakeAChance)
                {
                    flashQueensGrid();
                }
            }
        }


        private void flashAttackingCard()
        {
            var card = new CardView(Logic.LastTurn.Card.ToString() , CardsList.SelectionMode.None , true);

            var view = HandViewByID(Logic.LastTurn.HandID).GetQueen(Logic.LastTurn.Index);

            startFlashing(card , view);
        }


        private void flashQueensGrid()
        {
            var box = new BoxView{ Color = (Color)Application.Current.Resources["BackgroundColor"] };

            startFlashing(box , table);
        }


        /// <summary>
        /// The base calls this to build the centre view; the table field is null until then.
        /// </summary>
        protected override View CreateTable()
        {
            table = new QueensTable();

            table.QueenClicked += Table_QueenClicked;

            return table;
        }


        /// <summary>
        /// Returns null when it is not the human's turn; callers test for null before counting.
        /// </summary>
        private IEnumerable<CardValue> getSelectedCards()
        {
            if (!IsHumanTurn())
                return null;

            return HumanPlayerHandView.CardsList.GetSelectedCards().Select(s => s.ParseEnum<CardValue>());
        }


        /// <summary>
        /// Returns CardValue.Null unless exactly one card is selected, so Null stands for "no usable
        /// selection".
        /// </summary>
        private CardValue getSingleSelectedCard()
        {
            var cards = getSelectedCards();

            if (cards == null || cards.Count() != 1)
                return CardValue.Null;

            return cards.First();
        }


        protected override void MakeHumanTurn()
        {
            var cards = getSelectedCards();

            // A first value of Null, or no selection at all, means there is nothing to play.
            if (cards.FirstOrDefault() == CardValue.Null)
                return;

            var turn = new Turn(Logic.CurrentHandID , cards);

            tryMakeTurn(turn);
        }


        /// <summary>
        /// A king with no grid index is rejected here, before the rules are checked, because it
        /// has to go through a grid click.
        /// </summary>
        private void tryMakeTurn(Turn turn)
        {
            if (turn.IsSingleCard && Deck.CardSuits[turn.Card] == CardSuit.King && turn.Index < 0)
            {
                showInvalidTurnAlert();

                return;
            }

            if (Logic.CanMakeTurn(turn))
            {
                MakeTurn(turn);
            }
            else
            { 
                showInvalidTurnAlert(); 
            }
        }


        private void Table_QueenClicked(object sender, int pos)
        {
            if (!IsHumanTurn())
                return;

            // After a rose queen or take-a-chance, a grid click picks that queen straight away,
            // whatever is selected.
            if (Logic.LastTurn != null && (Logic.LastTurn.IsRoseQueen || Logic.LastTurn.IsTakeAChance))
            {
                tryMakeTurn(new Turn(Logic.CurrentHandID , Logic.Deck.QueenAt(pos)));
            }
            else if (!Logic.IsLastTurnPartial)
            {
                var card = getSingleSelectedCard();

                if (card != CardValue.Null && Deck.CardSuits[card] == CardSuit.King)
                {
                    tryMakeTurn(new Turn(Logic.CurrentHandID , card , pos , -1));
                }
            }
        }


        private void Hand_QueenClicked(object sender, int pos)
        {
            if (!IsHumanTurn())
                return;

            var view = (HandView)sender;

            var card = getSingleSelectedCard();

            // A click on one's own queens during an attack answers it: the selected card if there
            // is one, otherwise fleeing. A rose queen or take-a-chance pick is made on the table.
            if (view.ID == Logic.CurrentHandID && Logic.IsLastTurnPartial && Logic.LastTurn.IsAttack)
            {
                if (card == CardValue.Null)
                {
                    tryMakeTurn(Logic.GetFleeTurn());
                }
                else
                {
                    tryMakeTurn(new Turn(Logic.CurrentHandID , card));
                }
            }
            else
            {
                // In every other case only a knight or potion may target a queen, in any hand,
                // including the player's own.
                if (card != CardValue.Null && (Deck.CardSuits[card] == CardSuit.Knight || Deck.CardSuits[card] == CardSuit.SleepingPotion))
                {
                    tryMakeTurn(new Turn(Logic.CurrentHandID , card , pos , view.ID));
                }
            }
        }
    }
}
