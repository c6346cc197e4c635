/*
 * Checks the Saboteur round logic without a screen. NewLogic seats computer players 1 to n, with
 * player 1 to move, and lays the deck out as hands, then role cards, then finish cards, so each
 * test picks every hand and the finish order. Play asserts a turn is allowed before making it.
 * Other tests drive Board and DistanceCalculator directly, ask for a computer player's turn, and
 * round-trip decks and turns through their string form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using BoardGames;
using Saboteur.Logic;
using Xamarin.Forms;
using Xunit;
using SaboteurLogic = Saboteur.Logic.Logic;
using SaboteurDeck = Saboteur.Logic.Deck;

namespace BoardGames.Tests
{
	public class SaboteurTests
	{
		/// <summary>
		/// A straight path through the centre: laid along row 6 from the entrance at column 0, it
		/// extends the route toward the gold.
		/// </summary>
		static readonly CardValue LRC = new CardValue(BoardPath.Left | BoardPath.Right | BoardPath.Center, null);
		static readonly CardValue TRC = new CardValue(BoardPath.Top | BoardPath.Right | BoardPath.Center, null);
		static readonly CardValue Gold = new CardValue(BoardPath.NoPath, BoardPathItem.Gold);
		static readonly CardValue Rocks = new CardValue(BoardPath.NoPath, BoardPathItem.Rocks);
		/// <summary>
		/// Lamp with the Sabotage flag breaks a lamp; Lamp alone is the matching repair card.
		/// </summary>
		static readonly CardValue BreakLamp = new CardValue(Instrument.Lamp | Instrument.Sabotage);
		static readonly CardValue Lamp = new CardValue(Instrument.Lamp);
		static readonly CardValue Rockfall = new CardValue(BoardAction.Rockfall);
		static readonly CardValue Map = new CardValue(BoardAction.Map);

		static IEnumerable<CardValue> Cards(CardValue card, int count) => Enumerable.Repeat(card, count);

		/// <summary>
		/// A round of players 1..n, player 1 first, from a deck's string form.
		/// </summary>
		static SaboteurLogic NewLogic(int playersCount, IEnumerable<string> initialCards, RulesMode mode)
		{
			var settings = new GameSettings(1);
			for (var id = 1; id <= playersCount; id++)
				settings.Players.Add(new GameSettings.Player { ID = id, Name = "p" + id, AI = true });
			// StartingUserID 1 makes player 1 move first, so turns run 1, 2, 3, 1 and so on in the
			// tests below.
			return new SaboteurLogic(settings, new Round { StartingUserID = 1, InitialCards = initialCards.ToList() }, mode);
		}

		/// <summary>
		/// Hands are dealt from pile in order, six cards each; the finish column holds rocks, gold,
		/// rocks at rows 4, 6, 8.
		/// </summary>
		static SaboteurLogic NewLogic(Role[] roles, IEnumerable<CardValue> pile) =>
			NewLogic(roles.Length, pile.Concat(roles.Select(role => new CardValue(role))).Concat(new[] { Rocks, Gold, Rocks }).Select(card => card.ToString()), RulesMode.Standard);

		static readonly Role[] DiggerSaboteurDigger = { Role.Digger, Role.Saboteur, Role.Digger };

		static void Play(SaboteurLogic logic, CardValue card, int column = -1, int row = -1)
		{
			// Without a column the turn has no cell, and the card is played on the deck; tool
			// cards and discards use this form.
			var turn = column == -1 ? new Turn(logic.CurrentHandID, card) : new Turn(logic.CurrentHandID, card, column, row);
			// Asserting first makes a refused turn fail the test at this point rather than later.
			Assert.True(logic.CanMakeTurn(turn));
			logic.MakeTurn(turn);
		}

		[Fact]
		public void PathFitsOnlyWhereItLinksWithoutClashOrOpenDeadEnd()
		{
			// With three players the first 18 cards are dealt, which leaves 12 path cards to draw.
			var logic = NewLogic(DiggerSaboteurDigger, Cards(LRC, 30));
			var top = new CardValue(BoardPath.Top | BoardPath.Bottom | BoardPath.Center, null);

			Assert.True(logic.CanMakeTurn(new Turn(1, LRC, 1, 6)));
			// Its closed left side meets the entrance's open right side.
			Assert.False(logic.CanMakeTurn(new Turn(1, top, 1, 6)));
			// A dead end may not point at an empty cell, but may close a path.
			Assert.False(logic.CanMakeTurn(new Turn(1, new CardValue(BoardPath.Left | BoardPath.Right, null), 1, 6)));
			Assert.True(logic.CanMakeTurn(new Turn(1, new CardValue(BoardPath.Left, null), 1, 6)));
			// (3, 3) touches no laid card, and (0, 6) already holds the entrance.
			Assert.False(logic.CanMakeTurn(new Turn(1, LRC, 3, 3)));
			Assert.False(logic.CanMakeTurn(new Turn(1, LRC, 0, 6)));
			// Above the entrance only the rotated form (bottom, left, centre) fits.
			Assert.False(logic.CanMakeTurn(new Turn(1, TRC, 0, 5)));
			Assert.True(logic.CanMakeTurn(new Turn(1, TRC, 0, 5, true)));
		}

		[Fact]
		public void DistanceCountsEmptyCellsAndStopsAtDeadEnds()
		{
			var board = new Board();
			board.SetCell(0, 6, CardValue.Enter);
			board.SetCell(SaboteurLogic.FinishColumn, 4, Rocks);
			board.SetCell(SaboteurLogic.FinishColumn, 6, Gold);
			board.SetCell(SaboteurLogic.FinishColumn, 8, Rocks);
			int goldDistance()
			{
				var calculator = new DistanceCalculator(board);
				calculator.Process();
				return calculator.GetDistance(SaboteurLogic.FinishColumn, 6);
			}

			// On the bare board seven empty cells lie between the entrance and the gold on row 6;
			// each laid path card lowers the count by one, so 7 - 2 = 5.
			Assert.Equal(7, goldDistance());
			board.SetCell(1, 6, LRC);
			board.SetCell(2, 6, LRC);
			Assert.Equal(5, goldDistance());
			// A dead end blocks the row, so the walk goes round it.
			board.SetCell(3, 6, new CardValue(BoardPath.Left | BoardPath.Right, null));
			Assert.Equal(9, goldDistance());

			// A card's two routes are walked apart, and a route with no centre stops the walk: the
			// path on to the gold is reached only by the route it leaves from.
			for (var column = 4; column < SaboteurLogic.FinishColumn; column++)
				board.SetCell(column, 6, LRC);
			board.SetCell(3, 6, new CardValue(BoardPath.Left | BoardPath.Bottom | BoardPath.Center, null, BoardPath.Top | BoardPath.Right | BoardPath.Center));
			Assert.Equal(4, goldDistance());
			// The second route has no centre, so it leads nowhere, and the distance is that of the
			// plain dead end, 9.
			board.SetCell(3, 6, new CardValue(BoardPath.Top | BoardPath.Bottom | BoardPath.Center, null, BoardPath.Left | BoardPath.Right));
			Assert.Equal(9, goldDistance());
		}

		[Fact]
		public void GoldReachedOrNotDecidesWinnerAndRoleScores()
		{
			var logic = NewLogic(DiggerSaboteurDigger, Cards(LRC, 30));
			// Columns 1 to FinishColumn - 1 are filled on row 6, one card per turn, by players 1,
			// 2 and 3 in rotation.
			for (var column = 1; column < SaboteurLogic.FinishColumn; column++)
			{
				Assert.Null(logic.WinnerID);
				Assert.False(logic.FinishCellHasPath(SaboteurLogic.FinishColumn, 6));
				Play(logic, LRC, column, 6);
			}
			Assert.True(logic.FinishCellHasPath(SaboteurLogic.FinishColumn, 6));
			Assert.False(logic.FinishCellHasPath(SaboteurLogic.FinishColumn, 4));
			// The seventh card is player 1's: the digger who reached the gold scores 2.
			Assert.Equal(1, logic.WinnerID);
			// Scores by ID: the digger who reached the gold 2, the saboteur 0, the other digger 1.
			Assert.Equal(new[] { 2, 0, 1 }, new[] { 1, 2, 3 }.Select(logic.GetPlayerScore));

			// Every hand played out without gold: the saboteur wins, a geologist scores anyway.
			logic = NewLogic(new[] { Role.Digger, Role.Saboteur, Role.Geologist }, Cards(LRC, 18));
			// All 18 path cards are dealt, so the draw pile is empty and 18 turns on the deck
			// empty every hand.
			for (var i = 0; i < 18; i++)
			{
				Assert.Null(logic.WinnerID);
				Play(logic, LRC);
			}
			Assert.Equal(2, logic.WinnerID);
			Assert.Equal(new[] { 0, 4, 1 }, new[] { 1, 2, 3 }.Select(logic.GetPlayerScore));
		}

		[Fact]
		public void BrokenToolRefusesPathsUntilRepaired()
		{
			// Player 1 gets six path cards, player 2 six lamp sabotages, player 3 six lamps; ten
			// path cards remain to draw.
			var logic = NewLogic(DiggerSaboteurDigger, Cards(LRC, 6).Concat(Cards(BreakLamp, 6)).Concat(Cards(Lamp, 6)).Concat(Cards(LRC, 10)));
			Play(logic, LRC, 1, 6);
			// The three-argument turn names a player ID instead of a cell: player 2 breaks player
			// 1's lamp.
			logic.MakeTurn(new Turn(2, BreakLamp, 1));
			Assert.Equal(Instrument.Pike | Instrument.Truck, logic.GetInstrumentsById(1));
			Assert.True(logic.HasBrokenInstruments(1));
			Play(logic, Lamp);
			Assert.False(logic.CanMakeTurn(new Turn(1, LRC, 2, 6)));
			// Map and rockfall do not need tools.
			Assert.True(logic.CanMakeTurn(new Turn(1, Map, SaboteurLogic.FinishColumn, 4)));
			Assert.True(logic.CanMakeTurn(new Turn(1, Rockfall, 1, 6)));
			Play(logic, LRC);
			Play(logic, BreakLamp);
			// Player 1 and player 2 have used their turns on the deck; now player 3 repairs player
			// 1's lamp.
			logic.MakeTurn(new Turn(3, Lamp, 1));
			Assert.Equal(Instrument.All, logic.GetInstrumentsById(1));
			Assert.True(logic.CanMakeTurn(new Turn(1, LRC, 2, 6)));
		}

		[Fact]
		public void RockfallClearsAPlacedPathAndMapOnlyPeeksAtFinishCards()
		{
			// Hands: player 1 path cards, player 2 rockfalls, player 3 maps.
			var logic = NewLogic(DiggerSaboteurDigger, Cards(LRC, 6).Concat(Cards(Rockfall, 6)).Concat(Cards(Map, 6)).Concat(Cards(LRC, 10)));
			Play(logic, LRC, 1, 6);

			// Rockfall is refused on an empty cell, on the entrance and on a finish card.
			Assert.False(logic.CanMakeTurn(new Turn(2, Rockfall, 2, 6)));
			Assert.False(logic.CanMakeTurn(new Turn(2, Rockfall, 0, 6)));
			Assert.False(logic.CanMakeTurn(new Turn(2, Rockfall, SaboteurLogic.FinishColumn, 6)));
			Play(logic, Rockfall, 1, 6);
			Assert.Null(logic.GetBoardCard(1, 6));

			Assert.False(logic.CanMakeTurn(new Turn(3, Map, 1, 6)));
			Assert.False(logic.CanMakeTurn(new Turn(3, Map, 0, 6)));
			// A map on the gold shows the card but links no path, so the round goes on.
			Play(logic, Map, SaboteurLogic.FinishColumn, 6);
			Assert.Equal(Gold, logic.GetBoardCard(SaboteurLogic.FinishColumn, 6));
			Assert.False(logic.FinishCellHasPath(SaboteurLogic.FinishColumn, 6));
			Assert.Null(logic.WinnerID);
			Assert.True(logic.CanMakeTurn(new Turn(1, LRC, 1, 6)));
		}

		[Fact]
		public void SaboteurComputerPlayerBreaksToolsNearTheGold()
		{
			// Player 2, the saboteur, holds lamp sabotage cards; four path cards bring the gold
			// within three steps.
			var logic = NewLogic(DiggerSaboteurDigger, Cards(LRC, 6).Concat(Cards(BreakLamp, 6)).Concat(Cards(LRC, 16)));
			// Players 1 and 3 lay columns 1 to 4 while player 2 plays its sabotages on the deck,
			// so after seven turns player 2 is to move again with the path at column 4.
			Play(logic, LRC, 1, 6);
			Play(logic, BreakLamp);
			Play(logic, LRC, 2, 6);
			Play(logic, LRC, 3, 6);
			Play(logic, BreakLamp);
			Play(logic, LRC, 4, 6);
			Play(logic, LRC);

			var turn = (Turn)logic.GetAITurn();
			Assert.Equal(2, turn.UserID);
			Assert.Equal(BreakLamp, turn.Card);
			Assert.Contains(turn.TargetUserID, new[] { 1, 3 });
		}

		[Fact]
		public void DecksHoldTheCodedCardsAndSurviveTheirStringForm()
		{
			Assert.Equal((3, 4), new Rules(RulesMode.Standard).PlayersCountRange);
			Assert.Equal((2, 4), new Rules(RulesMode.Deluxe).PlayersCountRange);
			// Each case gives the mode, the seats, the number of non-role cards at the deck's
			// start, and the sorted role cards that follow them.
			var cases = new[]
			{
				(RulesMode.Standard, 3, 69, "Digger Digger Digger Saboteur"),
				(RulesMode.Standard, 4, 69, "Digger Digger Digger Digger Saboteur"),
				(RulesMode.Deluxe, 2, 99, "BlueDigger BlueDigger BlueDigger BlueDigger Boss Geologist Geologist GreenDigger GreenDigger GreenDigger GreenDigger Saboteur Saboteur Saboteur Trader"),
			};
			foreach (var (mode, playersCount, pileCount, roles) in cases)
			{
				var list = new Rules(mode).GetInitialDeck(playersCount).ToStringList().ToList();
				var cards = list.Select(text => { var card = new CardValue(); card.Parse(text); return card; }).ToList();
				// Role cards sit between the pile and the last three cards, which are the finish
				// cards: for three standard players that is 69 + 4 + 3 cards.
				var roleCards = cards.Skip(pileCount).Take(cards.Count - pileCount - 3).ToList();
				Assert.Equal(roles, string.Join(" ", roleCards.Select(card => card.Role.Value.ToString()).OrderBy(role => role)));
				Assert.All(cards.Take(pileCount), card => Assert.True(card.Role == null && card.GetCardSuit() != CardSuit.Finish));
				Assert.Equal(new[] { "Gold", "Rocks", "Rocks" }, cards.Skip(cards.Count - 3).Select(card => card.PathItem.ToString()).OrderBy(item => item));

				var deck = new SaboteurDeck();
				deck.Parse(list);
				Assert.Equal(list, deck.ToStringList());

				// A round dealt from that string form: six cards a hand, roles and finish cards in
				// deck order.
				var logic = NewLogic(playersCount, list, mode);
				for (var id = 1; id <= playersCount; id++)
				{
					// Player id gets list entries 6·(id-1) to 6·id-1; for example, player 2 gets
					// entries 6 to 11.
					Assert.Equal(list.Skip(6 * (id - 1)).Take(6), logic.GetHand(id).GetCards());
					// The role card at position id - 1 after the pile goes to player id.
					Assert.Equal(roleCards[id - 1].Role, logic.GetRoleById(id));
				}
				Assert.Equal(cards.Skip(cards.Count - 3), new[] { 4, 6, 8 }.Select(row => logic.GetBoardCard(SaboteurLogic.FinishColumn, row)));
			}
		}

		[Fact]
		public void TurnSurvivesItsStringForm()
		{
			var door = new CardValue(BoardPath.Top | BoardPath.Bottom | BoardPath.Center, BoardPathItem.GreenDoor, BoardPath.Right);
			var board = new Turn(2, door, 3, 5, true);
			var back = new Turn { Value = board.Value };
			// A board turn keeps its card, cell and rotation; with no target, the target ID reads
			// -1.
			Assert.Equal((door, 3, 5, true, -1), (back.Card, back.Column, back.Row, back.Rotate, back.TargetUserID));
			Assert.Equal(new[] { door.Rotate().ToString() }, back.GetCards());

			back = new Turn { Value = new Turn(1, BreakLamp, 3).Value };
			Assert.Equal((BreakLamp, -1, -1, false, 3), (back.Card, back.Column, back.Row, back.Rotate, back.TargetUserID));
		}
	}
}
