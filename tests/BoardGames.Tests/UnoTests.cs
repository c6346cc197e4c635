using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using BoardGames;
using TextDevice;
using UNO.Logic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace BoardGames.Tests
{
	public class UnoTests
	{
		const string Deck8 = "Yellow-V3 Yellow-V4 Yellow-V6 Yellow-V7 Yellow-V8 Yellow-V9 Green-V1 Green-V2";

		/// <summary>
		/// The logic deals six cards to each seat in order, then turns up the table card; the first
		/// seat (ID 1) starts.
		/// </summary>
		static Logic deal(int players, string cards)
		{
			var settings = new GameSettings(-1);
			for (int id = 1; id <= players; id++)
				settings.Players.Add(new GameSettings.Player { ID = id, Name = "P" + id, AI = true });
			return new Logic(settings, new Round { StartingUserID = 1, InitialCards = cards.Split(' ', StringSplitOptions.RemoveEmptyEntries) });
		}

		static Deck.Card card(string name)
		{
			var card = new Deck.Card();
			card.Parse(name);
			return card;
		}

		static Turn play(string name, int count = 1, bool uno = false) => new Turn(uno, card(name), count);

		static string hand(Logic logic, int id) => string.Join(" ", ((IHand)logic.GetHand(id)).GetCards());

		[Fact]
		public void MatchingCardsArePlayedSeveralAtOnceWildWithItsSuitOrACardIsTakenThenPassed()
		{
			var logic = deal(2, "Red-V9 Red-V9 Blue-V5 Green-V7 Special-ChooseColor Red-V2 " +
				"Blue-V9 Blue-V1 Green-V3 Blue-V2 Yellow-V1 Yellow-V2 Red-V5 " + Deck8);

			Assert.Equal("Red-V5", logic.CurrentCard.ToString());
			Assert.True(logic.CanMakeTurn(play("Red-V2")));
			Assert.True(logic.CanMakeTurn(play("Blue-V5")));
			Assert.True(logic.CanMakeTurn(play("Special-ChooseColor")));
			Assert.False(logic.CanMakeTurn(play("Green-V7")));
			logic.AllowAnyCardPlay = true;
			Assert.True(logic.CanMakeTurn(play("Green-V7")));
			logic.AllowAnyCardPlay = false;

			logic.MakeTurn(play("Red-V9", 2));
			Assert.Equal(("Blue-V5 Green-V7 Special-ChooseColor Red-V2", "Red-V9", 2), (hand(logic, 1), logic.CurrentCard.ToString(), logic.CurrentHandID));

			logic.MakeTurn(play("Blue-V9"));
			// The wild card leaves the hand as Special and lies on the table with its chosen suit.
			logic.MakeTurn(play("Green-ChooseColor"));
			Assert.Equal(("Blue-V5 Green-V7 Red-V2", "Green-ChooseColor", 2), (hand(logic, 1), logic.CurrentCard.ToString(), logic.CurrentHandID));
			Assert.True(logic.CanMakeTurn(play("Green-V3")));
			Assert.False(logic.CanMakeTurn(play("Blue-V1")));

			// The deck first gives one card and keeps the turn, then passes it.
			Assert.Equal(1, logic.GetSkipTurn().CardsCount);
			logic.MakeTurn(logic.GetSkipTurn());
			Assert.Equal(("Blue-V1 Green-V3 Blue-V2 Yellow-V1 Yellow-V2 Yellow-V3", 2, false), (hand(logic, 2), logic.CurrentHandID, logic.CanTakeOneMoreCard));
			Assert.Equal((true, 0), (logic.GetSkipTurn().Card == null, logic.GetSkipTurn().CardsCount));
			logic.MakeTurn(logic.GetSkipTurn());
			Assert.Equal((6, 1, true), (logic.GetHand(2).Length, logic.CurrentHandID, logic.CanTakeOneMoreCard));
		}

		[Fact]
		public void AttacksAreAnsweredOnlyInKindAddUpAndAreTakenWhole()
		{
			var logic = deal(3, "Red-PlusTwo Special-ChooseColorPlusFour Red-V1 Red-V2 Red-V3 Red-V4 " +
				"Blue-V7 Blue-PlusTwo Special-ChooseColorPlusFour Red-V7 Green-V1 Green-V2 " +
				"Special-ChooseColorPlusFour Green-V3 Green-V4 Green-V5 Green-V6 Green-V7 Red-V5 " + Deck8 + " " + Deck8);

			logic.MakeTurn(play("Red-PlusTwo"));
			Assert.Equal((2, true, 2), (logic.CurrentHandID, logic.IsUnderAttack, logic.AttackingCardsCount));
			Assert.False(logic.CanMakeTurn(play("Red-V7")));
			Assert.False(logic.CanMakeTurn(play("Blue-ChooseColorPlusFour")));
			Assert.True(logic.CanMakeTurn(play("Blue-PlusTwo")));
			Assert.Equal("Blue-PlusTwo", logic.GetAITurn().GetCards().Single());
			Assert.Equal(2, logic.GetSkipTurn().CardsCount);

			logic.MakeTurn(play("Blue-PlusTwo"));
			Assert.Equal((3, 4), (logic.CurrentHandID, logic.AttackingCardsCount));

			// Taking the attack's cards leaves the player to move on, or to pass with no card more.
			logic.MakeTurn(logic.GetSkipTurn());
			Assert.Equal((3, false, 10, 0), (logic.CurrentHandID, logic.IsUnderAttack, logic.GetHand(3).Length, logic.GetSkipTurn().CardsCount));

			logic.MakeTurn(play("Yellow-ChooseColorPlusFour"));
			Assert.Equal((1, 4), (logic.CurrentHandID, logic.AttackingCardsCount));
			Assert.False(logic.CanMakeTurn(play("Yellow-V3")));
			logic.MakeTurn(play("Red-ChooseColorPlusFour"));
			Assert.Equal((2, 8), (logic.CurrentHandID, logic.GetSkipTurn().CardsCount));
		}

		[Fact]
		public void UnoMustBeCalledExactlyWhenOneCardIsLeftOrTwoCardsAreTaken()
		{
			const string cards = "Red-V1 Red-V1 Red-V1 Red-V1 Red-V1 Red-V2 Red-V4 Blue-V1 Blue-V2 Blue-V3 Blue-V4 Blue-V5 Red-V9 " + Deck8;

			foreach (var (uno, name, count, left) in new[] { (true, "Red-V1", 5, 1), (false, "Red-V1", 5, 3), (true, "Red-V1", 4, 4), (false, "Red-V1", 4, 2), (true, "Red-V2", 1, 7) })
			{
				var logic = deal(2, cards);
				logic.MakeTurn(play(name, count, uno));
				Assert.Equal((uno, count, left, left != 6 - count, 2), (uno, count, logic.GetHand(1).Length, logic.UnoRuleViolated, logic.CurrentHandID));
			}

			var game = deal(2, cards);
			game.MakeTurn(play("Red-V1", 4));
			game.MakeTurn(play("Red-V4"));
			game.MakeTurn(play("Red-V2"));
			Assert.Equal(("Red-V1 Yellow-V3 Yellow-V4", true), (hand(game, 1), game.UnoRuleViolated));
		}

		[Fact]
		public void ReverseSkipsWithTwoPlayersAndTurnsTheOrderWithMore()
		{
			var two = deal(2, "Red-ChangeDirection Red-V1 Red-V2 Red-V3 Red-V4 Red-V6 Blue-V1 Blue-V2 Blue-V3 Blue-V4 Blue-V5 Blue-V6 Red-V5 " + Deck8);
			two.MakeTurn(play("Red-ChangeDirection"));
			Assert.Equal(1, two.CurrentHandID);

			var three = deal(3, "Red-ChangeDirection Red-V1 Red-V2 Red-V3 Red-V4 Red-V6 " +
				"Red-SkipTurn Blue-V1 Blue-V2 Blue-V3 Blue-V4 Blue-V5 Red-V3 Green-V1 Green-V2 Green-V3 Green-V4 Green-V5 Red-V5 " + Deck8);
			three.MakeTurn(play("Red-ChangeDirection"));
			Assert.Equal(3, three.CurrentHandID);
			three.MakeTurn(play("Red-V3"));
			Assert.Equal(2, three.CurrentHandID);
			three.MakeTurn(play("Red-SkipTurn"));
			Assert.Equal(3, three.CurrentHandID);
		}

		[Fact]
		public void LastCardWinsGivesAPendingAttackAndHandsScoreMinusTheirCards()
		{
			var logic = deal(2, "Red-V1 Red-V1 Red-V1 Red-V1 Red-V1 Red-PlusTwo " +
				"Red-V4 Special-ChooseColor Blue-SkipTurn Green-V9 Yellow-V0 Blue-V5 Red-V9 " + Deck8);

			logic.MakeTurn(play("Red-V1", 5, true));
			logic.MakeTurn(play("Red-V4"));
			Assert.Null(logic.WinnerID);
			logic.MakeTurn(play("Red-PlusTwo"));

			Assert.Equal((1, false, 7), (logic.WinnerID, logic.UnoRuleViolated, logic.GetHand(2).Length));
			Assert.Equal((0, -(50 + 20 + 9 + 0 + 5 + 3 + 4)), (logic.GetPlayerScore(1), logic.GetPlayerScore(2)));
		}

		/// <summary>
		/// The engine asks for the new state before every turn; a deck nearly used up is reshuffled
		/// then if the turn can draw more than it holds: a +2 taken, two cards for a missed UNO
		/// call, a winning hand of +2 cards that the next player takes at once.
		/// </summary>
		[Fact]
		public void DeckIsReshuffledBeforeATurnThatCanDrawMoreThanItHolds()
		{
			const string first = "Red-V1 Red-V2 Red-V3 Red-V4 Red-V6 Red-V7 ";
			foreach (var (cards, turn1, turn2, count, drawn) in new[]
			{
				("Red-PlusTwo Red-V2 Red-V3 Red-V4 Red-V6 Red-V7 Blue-V1 Blue-V2 Blue-V3 Blue-V4 Blue-V6 Blue-V7 Red-V5 Green-V1", "Red-PlusTwo", null, 0, 2),
				(first + "Red-V3 Red-V3 Red-V3 Red-V3 Red-V3 Blue-V6 Red-V5 Green-V1", "Red-V1", "Red-V3", 5, 2),
				(first + "Red-PlusTwo Red-PlusTwo Red-PlusTwo Red-PlusTwo Red-PlusTwo Red-PlusTwo Red-V5 " + Deck8 + " Green-V3 Green-V4 Green-V5", "Red-V1", "Red-PlusTwo", 6, 12),
			})
			{
				var logic = deal(2, cards);
				logic.MakeTurn(play(turn1));
				Assert.NotNull(logic.GetNewState());
				var deck = logic.CardsInDeck;
				logic.MakeTurn(turn2 == null ? logic.GetSkipTurn() : play(turn2, count));
				// The turn drew the whole reshuffled deck.
				Assert.Equal((drawn, 0), (deck, logic.CardsInDeck));
			}
		}

		[Fact]
		public void DeckAndTurnsSurviveTheirStringForm()
		{
			var cards = new Rules().GetInitialDeck(4).ToStringList().ToList();
			Assert.Equal((108, 8, 1, 2), (cards.Count, cards.Count(c => c.StartsWith("Special-")), cards.Count(c => c == "Blue-V0"), cards.Count(c => c == "Blue-PlusTwo")));
			var deck = new Deck();
			deck.Parse(cards);
			Assert.Equal(cards, deck.ToStringList());

			var turn = new Turn();
			turn.Value = new Turn(true, card("Yellow-ChooseColorPlusFour"), 2).Value;
			Assert.Equal((true, CardSuit.Yellow, CardValue.ChooseColorPlusFour, 2), (turn.UNO, turn.Card.Suit, turn.Card.Value, turn.CardsCount));

			turn.Value = new Turn(4).Value;
			Assert.Equal(("False;;4", true, 4), (turn.Value, turn.Card == null, turn.GetCards().Count(c => c == null)));
		}
	
		/// <summary>Sends a command to the phone and waits until the screen changed.</summary>
		static string act(Phone phone, string command)
		{
			var before = phone.Screen;
			phone.Send(command);
			for (var deadline = DateTime.UtcNow.AddSeconds(10); phone.Screen == before; Thread.Sleep(10))
				Assert.True(DateTime.UtcNow < deadline, $"nothing changed after '{command}':\n{before}");
			return phone.Screen;
		}

		/// <summary>
		/// The screen once it stayed for 100 ms: the engine takes a new turn only a moment after
		/// it showed the last one (a person is never quicker).
		/// </summary>
		static string stable(Phone phone)
		{
			for (var screen = phone.Screen; ; screen = phone.Screen)
			{
				Thread.Sleep(100);
				if (screen == phone.Screen)
					return screen;
			}
		}

		/// <summary>The human's cards on the screen: number, suit, value.</summary>
		static List<(string n, string suit, string value)> annHand(string screen) =>
			Regex.Matches(Regex.Match(screen, @"\n  Ann[^\n]*\n  CardsList\n([^\n]*)").Groups[1].Value, @"\[(\d+) CardView Card=(\w+)-(\w+)")
				.Select(m => (m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value)).ToList();

		/// <summary>
		/// A local round of two through App on the device stand-in, in debug mode (no animations):
		/// the human takes a card and passes, is refused a card that does not match with the
		/// message, plays matching cards (all equal copies at once, a wild card with the suit chosen
		/// on the action sheet, UNO called with the last but one card) or takes cards until the
		/// round ends with a winner and the scores; Next game starts round #2.
		/// </summary>
		[Fact]
		public void LocalRoundIsPlayedThroughThePage()
		{
			var phone = TestApp.StartLocalGame("\"player_name\":\"Ann\",\"game_name\":\"uno\",\"debug\":\"True\"", 8);
			try
			{
				var screen = phone.WaitFor("UnoTable");
				bool took = false, refused = false;
				var played = 0;
				for (var deadline = DateTime.UtcNow.AddSeconds(60); !(screen = stable(phone)).Contains("Next game");)
				{
					Assert.True(DateTime.UtcNow < deadline, screen);
					if (!screen.Contains("Ann (bg"))
						continue;
					var hand = annHand(screen);
					var table = Regex.Match(screen, @"\[(\d+) table UnoTable\]\n  \[(\d+) DeckBtn\]\n  CurrentCard CardsList\n    \[\d+ CardView Card=(\w+)-(\w+)[^\n]*\n  \[(\d+) UnoSw ImageSwitch IsToggled=False[ \w-]*\]");
					string tableNo = table.Groups[1].Value, deck = table.Groups[2].Value, suit = table.Groups[3].Value, value = table.Groups[4].Value;
					// Under attack only a card of the same value is taken; the screen does not say
					// whether the +2 or +4 on the table still attacks, so such a card is tried first.
					var attackCard = value == "PlusTwo" || value.EndsWith("PlusFour");
					var playable = hand.Where(c => c.suit == suit || c.value == value || c.suit == "Special").OrderByDescending(c => c.value == value).ToList();
					var other = hand.FirstOrDefault(c => c.suit != suit && c.value != value && c.suit != "Special");
					if (!took && !attackCard)
					{
						act(phone, $"tap {deck}");
						Assert.Contains("Ann (bg", screen = stable(phone));
						Assert.Equal(hand.Count + 1, annHand(screen).Count);
						act(phone, $"tap {phone.Number("DeckBtn")}");
						took = true;
					}
					else if (!refused && other.n != null)
					{
						act(phone, $"tap {other.n}");
						Assert.Contains("It is not your turn.", act(phone, $"tap {tableNo}"));
						act(phone, $"tap {phone.Number("MainLayout")}");
						refused = true;
					}
					else if (playable.Count == 0)
						act(phone, $"tap {deck}");
					else
					{
						var copies = hand.Where(c => c.suit == playable[0].suit && c.value == playable[0].value).ToList();
						var uno = hand.Count - copies.Count == 1;
						if (uno)
							act(phone, $"tap {table.Groups[5].Value}");
						foreach (var copy in copies)
							act(phone, $"tap {copy.n}");
						screen = act(phone, $"tap {tableNo}");
						if (screen.Contains("It is not your turn."))
						{
							// An attack: the deck gives its cards.
							Assert.True(attackCard, screen);
							act(phone, $"tap {phone.Number("MainLayout")}");
							if (uno)
								act(phone, $"tap {table.Groups[5].Value}");
							act(phone, $"tap {deck}");
							continue;
						}
						if (playable[0].suit == "Special")
						{
							Assert.Contains("SHEET Choose a colour: Green, Yellow, Blue, Red", screen);
							screen = act(phone, "choose Red");
						}
						// The cards left the hand (unless the round ended and its winner's last +2 or +4
						// came back), and no penalty: UNO was called exactly when due.
						Assert.DoesNotContain("UNO! +2", screen);
						if (!screen.Contains("Next game"))
							Assert.Equal(hand.Count - copies.Count, annHand(screen).Count);
						played++;
					}
				}
				Assert.True(took && refused && played > 0, screen);
				var winner = Regex.Match(screen, @"(\w+) won round #1").Groups[1].Value;
				Assert.Contains($"\n{winner}  0  0\n", screen);
				Assert.Matches($@"\n{(winner == "Ann" ? "Ziggy" : "Ann")}  (-\d+)  \1\n", screen);

				phone.Send($"tap {phone.Number("Next game")}");
				phone.WaitFor("Round #2");
			}
			finally
			{
				phone.Quit();
			}
		}
	}
}
