using BoardGames;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UNO.Logic
{
	public class Logic : LogicImpl<Deck>
	{
		/// <summary>
		/// Current turn direction.
		/// </summary>
		private int direction;

		/// <summary>
		/// Was a card taken this turn?
		/// </summary>
		private bool cardTaken;

		/// <summary>
		/// The card on top of the discard pile.
		/// </summary>
		public Deck.Card CurrentCard { get; private set; }

		/// <summary>
		/// The turn being made.
		/// </summary>
		public Turn CurrentTurn { get; private set; }

		/// <summary>
		/// UNO Rule violated?
		/// </summary>
		public bool UnoRuleViolated { get; private set; }

		/// <summary>
		/// The first discard is never an action or wild card; drawn special cards go straight back
		/// to the used pile.
		/// </summary>
		public Logic(GameSettings settings, Round round)
			: base(settings, round, 6/*cardsInHand*/)
		{
			CurrentCard = Deck.DrawCard();

			// Draw cards till get non-special card
			while (CurrentCard.IsSpecial)
			{
				Deck.UsedCard(CurrentCard);
				CurrentCard = Deck.DrawCard();
			}

			direction = 1;
			cardTaken = false;
			UnoRuleViolated = false;
			AttackingCardsCount = 0;
			MinReshuffleCards = maxCardsTurnCanDraw;
		}

		/// <summary>
		/// The most cards the current player's turn can draw: the pending attack, two for a missed
		/// or false UNO call, and the attack of +2 or +4 cards that empty the hand, which the next
		/// player takes in the same turn. GetNewState reshuffles before the turn when the deck
		/// holds fewer.
		/// </summary>
		private int maxCardsTurnCanDraw
		{
			get
			{
				return AttackingCardsCount + 2 + CurrentHand.Sum((card) =>
					card.Value == CardValue.PlusTwo ? 2 : card.Value == CardValue.ChooseColorPlusFour ? 4 : 0);
			}
		}

		public new Hand<Deck.Card> CurrentHand
		{
			get
			{
				return (Hand<Deck.Card>)base.CurrentHand;
			}
		}

		public new Hand<Deck.Card> GetHand(int id)
		{
			return (Hand<Deck.Card>)base.GetHand(id);
		}

		public int CardsInDeck
		{
			get
			{
				return Deck.Length;
			}
		}

		/// <summary>
		/// Can the player take only 1 more card this turn?
		/// </summary>
		public bool CanTakeOneMoreCard
		{
			get
			{
				return !cardTaken;
			}
		}

		/// <summary>
		/// The current card under attack (+2 or color +4).
		/// </summary>
		public bool IsUnderAttack
		{
			get
			{
				return AttackingCardsCount > 0;
			}
		}

		/// <summary>
		/// The number of attacking cards in the attack.
		/// </summary>
		public int AttackingCardsCount { get; private set; }

		/// <summary>
		/// The score dictionary for scoring player(s).
		/// </summary>
		private static Dictionary<CardValue, int> valueScore =
			new Dictionary<CardValue, int>
		{
			{ CardValue.V0,					0 },
			{ CardValue.V1,					1 },
			{ CardValue.V2,					2 },
			{ CardValue.V3,					3 },
			{ CardValue.V4,					4 },
			{ CardValue.V5,					5 },
			{ CardValue.V6,					6 },
			{ CardValue.V7,					7 },
			{ CardValue.V8,					8 },
			{ CardValue.V9,					9 },
			{ CardValue.PlusTwo,			20 },
			{ CardValue.SkipTurn,			20 },
			{ CardValue.ChangeDirection,	20 },
			{ CardValue.ChooseColorPlusFour,50 },
			{ CardValue.ChooseColor,		50 },
		};

		public override int GetPlayerScore(int id)
		{
			return handScore(GetHand(id));
		}

		private bool canPlayCard(Deck.Card card)
		{
			return AllowAnyCardPlay ||
				card.Suit == CurrentCard.Suit ||
				card.Value == CurrentCard.Value ||
				card.IsNewColor;
		}

		/// <summary>
		/// The score is negative, so a hand of a 5 and a wild (5 + 50) scores -55 and the winner
		/// scores 0.
		/// </summary>
		private static int handScore(Hand<Deck.Card> hand)
		{
			return hand.Sum((card) => -valueScore[card.Value]);
		}

		/// <summary>
		/// Under attack only a card of the same value may be played, so +2 answers only +2 and +4
		/// answers only +4.
		/// </summary>
		public bool CanMakeTurn(Turn turn)
		{
			if (turn.Card == null)
			{
				return true; // skip a turn or take a card or flee
			}

			if (IsUnderAttack) // attack case
				return canCounterattack(turn.Card);

			return canPlayCard(turn.Card);
		}

		public override void MakeTurn(ITurn turn)
		{
			makeTurn(turn);
			MinReshuffleCards = maxCardsTurnCanDraw;
		}

		private void makeTurn(ITurn turn)
		{
			CurrentTurn = turn as Turn;
			TraceExt.WriteLine($"Turn={CurrentTurn}. Player {currentHandIndex}. Attacking cards - {AttackingCardsCount}");

			UnoRuleViolated = false;

			Deck.Card card = CurrentTurn.Card;

			if (card == null) // skip a turn or take a card or flee
			{
				if (IsUnderAttack) // flee
					flee();
				else
					skipTurn();

				return;
			}

			// Each extra copy is played with the UNO check off, and the turn is moved back to the
			// same player; only the last copy checks the call and passes the turn.
			int tempHandIndex = currentHandIndex;
			for (int i = 1; i < CurrentTurn.CardsCount; ++i)
			{
				playCard(card, false);
				currentHandIndex = tempHandIndex;
				// nextHand cleared the turn; the loop and the last copy's UNO check still need it.
				CurrentTurn = turn as Turn;
			}

			playCard(card, true);
		}

		/// <summary>
		/// Checks if the next player can counterattack.
		/// </summary>
		private bool canCounterattack(Deck.Card card)
		{
			return CurrentCard.Value == card.Value;
		}

		/// <summary>
		/// Gets object representing take card action.
		/// </summary>
		public Turn GetSkipTurn()
		{
			// Accepting an attack takes the whole penalty, for example two stacked +2 cards take 4
			// cards.
			if (IsUnderAttack) // player has flee
				return new Turn(AttackingCardsCount);

			if (CanTakeOneMoreCard)
				return new Turn(1);

			return new Turn();
		}

		public override ITurn GetAITurn()
		{
			for (int i = 0; i < CurrentHand.Length; ++i)
			{
				if (IsUnderAttack && canCounterattack(CurrentHand[i]) || !IsUnderAttack && canPlayCard(CurrentHand[i]))
				{
					return getAITurn(CurrentHand[i]);
				}
			}

			return GetSkipTurn();
		}

		/// <summary>
		/// Gets Turn object for AI. Should be called for valid card only.
		/// </summary>
		private Turn getAITurn(Deck.Card cardToPlay)
		{
			// The AI plays every matching copy at once and calls UNO exactly when one card will be
			// left.
			int cardsToPlay = numberOfCardsInCurrentHand(cardToPlay);

			// A wild is sent with a chosen suit; playCard maps it back to Special to find it in
			// the hand.
			Deck.Card card = cardToPlay.IsNewColor ?
				new Deck.Card
				{
					Suit = findNewAISuit(),
					Value = cardToPlay.Value
				} :
				cardToPlay;

			return new Turn(CurrentHand.Length == cardsToPlay + 1, card, cardsToPlay);
		}

		private int numberOfCardsInCurrentHand(Deck.Card card)
		{
			int result = 0;
			for (int i = 0; i < CurrentHand.Length; ++i)
			{
				if (CurrentHand[i].Equals(card))
					result++;
			}
			return result;
		}

		/// <summary>
		/// Finds new suit based on AI hand.
		/// </summary>
		private CardSuit findNewAISuit()
		{
			for (int i = 0; i < CurrentHand.Length; ++i)
			{
				Deck.Card card = CurrentHand[i];
				if (card.Suit == CardSuit.Special)
					continue;
				return card.Suit;
			}
			// Used when the hand holds only wild cards.
			return CardSuit.Blue; // fallback
		}

		/// <summary>
		/// Moves the current turn to the next player and tries to take on more card.
		/// </summary>
		private void skipTurn()
		{
			TraceExt.WriteLine($"CurrentHandIndex={currentHandIndex}");

			AttackingCardsCount = 0;

			// A first pass draws one card and keeps the turn; a second pass moves to the next
			// player.
			if (CanTakeOneMoreCard)
			{
				drawCard();
				cardTaken = true;
			}
			else
			{
				nextHand(false);
			}
		}

		/// <summary>
		/// Flees from an attack.
		/// </summary>
		private void flee()
		{
			TraceExt.WriteLine($"CurrentHandIndex={currentHandIndex}. Attacking cards {AttackingCardsCount}");

			// The player stays current after drawing and must still pass to end the turn; the
			// cards taken count as the turn's draw, so that pass moves on.
			for (int i = 0; i < AttackingCardsCount; ++i)
			{
				drawCard();
			}

			AttackingCardsCount = 0;
			cardTaken = true;
		}

		/// <summary>
		/// Common method for making regular turn and surrender.
		/// </summary>
		private void playCard(Deck.Card card, bool checkUNORule)
		{
			TraceExt.WriteLine($"card={card}, CurrentHandIndex={currentHandIndex}");

			var cardToRemove = card.IsNewColor ?
				new Deck.Card
				{
					Suit = CardSuit.Special,
					Value = card.Value
				} :
				card;          

			CurrentHand.RemoveCard(cardToRemove);

			CurrentCard = card;
			// The discard pile gets the Special form, so wild cards re-enter the deck without a
			// chosen suit.
			Deck.UsedCard(cardToRemove);

			switch (card.Value)
			{
				case CardValue.ChangeDirection:
					// With two players, reverse acts as a skip and the same player moves again.
					if (hands.Count == 2) // Skip turn for 2 players
					{
						nextHand(checkUNORule);
						nextHand(false);
					}
					else
					{
						switchDirection();
						nextHand(checkUNORule);
					}

					break;

				// Penalties add up, so +2 answered by +2 leaves 4 cards to take.
				case CardValue.ChooseColorPlusFour:
					AttackingCardsCount += 4;
					nextHand(checkUNORule);
					break;

				case CardValue.ChooseColor:
					nextHand(checkUNORule);
					break;

				case CardValue.PlusTwo:
					AttackingCardsCount += 2;
					nextHand(checkUNORule);
					break;

				// The second move skips the next player; the UNO check is run only on the first.
				case CardValue.SkipTurn:
					nextHand(checkUNORule);
					nextHand(false);
					break;

				default:
					nextHand(checkUNORule);
					break;
			}
		}

		/// <summary>
		/// Changes the current turn direction.
		/// </summary>
		private void switchDirection()
		{
			direction = -direction;
		}

		/// <summary>
		/// Moves the turn to the next player. Takes extra cards if UNO rule was violated.
		/// </summary>
		private void nextHand(bool checkUNORule)
		{
			TraceExt.WriteLine($"CurrentHandIndex={currentHandIndex}. Current hand length={CurrentHand.Length}, CurrentTurn={CurrentTurn}");

			if (CurrentHand.Length == 0)
			{
				// An empty hand wins, but play goes on so a pending attack can still be given out
				// below.
				WinnerID = players[currentHandIndex].ID;
			}

			if (CurrentTurn != null && CurrentTurn.Card != null && checkUNORule)
			{
				// current player has put 1 card and sais UNO
				if (CurrentHand.Length == 1 && !CurrentTurn.UNO || CurrentHand.Length != 1 && CurrentTurn.UNO)
				{
					drawCard();
					drawCard();
					TraceExt.WriteLine("UNO rule violated");
					UnoRuleViolated = true;
				}
			}

			// Adding hands.Count keeps the index non-negative when direction is -1, for example (3
			// + 0 - 1) % 3 = 2.
			currentHandIndex = (hands.Count + currentHandIndex + direction) % hands.Count;
			cardTaken = false;

			CurrentTurn = null;

			// turn if there is a winner and there was an attack
			if (WinnerID.HasValue && IsUnderAttack)
			{
				CurrentTurn = new Turn(AttackingCardsCount);
				flee();
			}
		}

		/// <summary>
		/// Gives the current player one card from the deck.
		/// </summary>
		private void drawCard()
		{
			Deck.Card card = Deck.DrawCard();
			CurrentHand.AddCard(card);
		}
	} // class Logic
} // namespace UNO.Logic
