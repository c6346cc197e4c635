using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Queens.Logic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static Queens.Logic.CardValue;

namespace BoardGames.Tests
{
	public class QueensTests
	{
		static readonly CardValue[] tableQueens =
			{ Cake, Cat, Dog, Heart, LadyBug, Moon, Pancake, Peacock, Rainbow, Rose, SeaStar, Sunflower };

		// Seats 10, 11, ...; seat 10 starts. The pile deals five cards a hand from the top, the rest
		// (then tens) are drawn in order.
		static Logic newRound( int players, CardValue[] pile, CardValue[] queens = null )
		{
			var settings = new GameSettings( 1 );
			for(int i = 0; i < players; ++i)
				settings.Players.Add( new GameSettings.Player { ID = 10 + i, Name = "P" + i, AI = true } );
			var cards = pile.Concat( Enumerable.Repeat( V10, 20 ) ).Concat( queens ?? tableQueens );
			var round = new Round { StartingUserID = 10, InitialCards = cards.Select( card => card.ToString() ).ToList() };
			return (Logic)new Rules().CreateRoundLogic( settings, round );
		}

		[Fact]
		public void QueensNumberEquations()
		{
			Assert.True( Turn.CanMakeTurn( new[] { Dragon } ) );
			Assert.True( Turn.CanMakeTurn( new[] { V7, V7 } ) );
			Assert.True( Turn.CanMakeTurn( new[] { V1, V2, V4, V5 } ) );
			Assert.False( Turn.CanMakeTurn( new[] { V2, V3 } ) );
			Assert.False( Turn.CanMakeTurn( new[] { V1, V2, V4 } ) );
			Assert.False( Turn.CanMakeTurn( new[] { V1, V1, Wand } ) );
			var (row, result) = Turn.SplitToEquation( new[] { V5, V3, V2 } );
			Assert.Equal( new[] { V2, V3 }, row );
			Assert.Equal( new[] { V5 }, result );

			var logic = newRound( 2, new[] { V2, V3, V5, Dragon, V9, V1, V1, V1, V1, V1, V6, V7, V8 } );
			Assert.False( logic.CanMakeTurn( new Turn( 10, new[] { V2, V3 } ) ) );
			var turn = new Turn( 10, new[] { V2, V3, V5 } );
			Assert.True( logic.CanMakeTurn( turn ) );
			logic.MakeTurn( turn );
			Assert.Equal( new[] { Dragon, V9, V6, V7, V8 }, logic.GetHand( 10 ) );
			Assert.Equal( 11, logic.CurrentHandID );
		}

		[Fact]
		public void QueensKingWakesATableQueen()
		{
			var logic = newRound( 2, new[] { Chess, Fire, V1, V1, V1, V2, V2, V2, V2, V2, V3 } );
			logic.MakeTurn( new Turn( 10, Chess, 3 ) );
			var hand = logic.GetHand( 10 );
			Assert.Equal( Heart, hand.GetQueen( 0 ) );
			Assert.False( logic.Deck.HasQueenAt( 3 ) );
			Assert.Equal( 20, logic.GetPlayerScore( 10 ) );
			Assert.Equal( new[] { Fire, V1, V1, V1, V3 }, hand );
			Assert.Equal( 11, logic.CurrentHandID );
			logic.MakeTurn( new Turn( 11, V2 ) );
			// A king on an empty slot is spent and wakes nothing.
			logic.MakeTurn( new Turn( 10, Fire, 3 ) );
			Assert.Equal( 1, hand.QueensCount );
			Assert.DoesNotContain( Fire, hand );
		}

		[Fact]
		public void QueensRoseQueenGivesAnotherPick()
		{
			var logic = newRound( 3, new[] { Chess, V1, V1, V1, V1 } );
			logic.MakeTurn( new Turn( 10, Chess, 9 ) );
			Assert.True( logic.LastTurn.IsRoseQueen );
			Assert.Equal( 10, logic.CurrentHandID );
			Assert.False( logic.CanMakeTurn( new Turn( 10, V1 ) ) );
			// The page's grid click: the queen at the clicked slot.
			var pick = new Turn( 10, logic.Deck.QueenAt( 2 ) );
			Assert.True( logic.CanMakeTurn( pick ) );
			logic.MakeTurn( pick );
			var hand = logic.GetHand( 10 );
			Assert.Equal( new[] { Rose, Dog }, new[] { hand.GetQueen( 0 ), hand.GetQueen( 1 ) } );
			Assert.False( logic.Deck.HasQueenAt( 2 ) );
			Assert.Equal( 11, logic.CurrentHandID );
			Assert.False( logic.IsLastTurnPartial );
		}

		[Fact]
		public void QueensCatAndDogClash()
		{
			var logic = newRound( 2, new[] { Chess, Fire, V1, V1, V1, Cookies, BlackKnight, V2, V2, V2 } );
			logic.MakeTurn( new Turn( 10, Chess, 1 ) ); // Cat
			logic.MakeTurn( new Turn( 11, V2 ) );
			logic.MakeTurn( new Turn( 10, Fire, 2 ) ); // Dog refused, king spent
			Assert.True( logic.Deck.HasQueenAt( 2 ) );
			Assert.Equal( 1, logic.GetHand( 10 ).QueensCount );
			Assert.Equal( 0, logic.GetHand( 10 ).FindIncompatibleQueenIndex( Dog ) );
			logic.MakeTurn( new Turn( 11, Cookies, 2 ) ); // Dog to the other player
			logic.MakeTurn( new Turn( 10, V1 ) );
			// A knight takes the Cat from its holder, but a Dog holder cannot get it.
			logic.MakeTurn( new Turn( 11, BlackKnight, 0, 10 ) );
			logic.MakeTurn( logic.GetFleeTurn() );
			Assert.Equal( Cat, logic.GetHand( 10 ).GetQueen( 0 ) );
			Assert.Equal( 1, logic.GetHand( 11 ).QueensCount );
		}

		[Fact]
		public void QueensKnightAndPotionAttacks()
		{
			var logic = newRound( 3, new[] { Chess, Dragon, Wand, V1, V1,
				BlackKnight, RedKnight, V2, V2, V2,
				SleepingPotion, SleepingPotion, V3, V3, V3 } );
			logic.MakeTurn( new Turn( 10, Chess, 3 ) ); // Heart
			Assert.False( logic.CanMakeTurn( new Turn( 11, BlackKnight, 1, 10 ) ) ); // no such queen
			logic.MakeTurn( new Turn( 11, BlackKnight, 0, 10 ) );
			Assert.True( logic.LastTurn.IsAttack );
			Assert.Equal( 10, logic.CurrentHandID );
			Assert.False( logic.CanMakeTurn( new Turn( 10, Wand ) ) );
			Assert.False( logic.CanMakeTurn( new Turn( 10, V1 ) ) );
			Assert.Equal( Dragon, ((Turn)logic.GetAITurn()).Card );
			logic.MakeTurn( new Turn( 10, Dragon ) );
			Assert.Equal( 12, logic.CurrentHandID );

			logic.MakeTurn( new Turn( 12, SleepingPotion, 0, 10 ) );
			Assert.False( logic.CanMakeTurn( new Turn( 10, Dragon ) ) );
			logic.MakeTurn( new Turn( 10, Wand ) );
			Assert.Equal( Heart, logic.GetHand( 10 ).GetQueen( 0 ) );
			Assert.Equal( 10, logic.CurrentHandID );
			logic.MakeTurn( new Turn( 10, V1 ) );

			// Giving up: a knight's queen goes to the attacker, a potion's back to the table.
			logic.MakeTurn( new Turn( 11, RedKnight, 0, 10 ) );
			logic.MakeTurn( logic.GetFleeTurn() );
			Assert.Equal( 0, logic.GetHand( 10 ).QueensCount );
			Assert.Equal( Heart, logic.GetHand( 11 ).GetQueen( 0 ) );
			Assert.Equal( 12, logic.CurrentHandID );
			logic.MakeTurn( new Turn( 12, SleepingPotion, 0, 11 ) );
			logic.MakeTurn( logic.GetFleeTurn() );
			Assert.Equal( 0, logic.GetHand( 11 ).QueensCount );
			Assert.Equal( Heart, logic.Deck.QueenAt( 3 ) );
			Assert.Equal( 10, logic.CurrentHandID );
		}

		[Fact]
		public void QueensJester()
		{
			// The first jester draws a dragon: it joins the hand and the same player goes on. The
			// second draws a 3: the third player from the jester's (counted as 1) picks a queen.
			var logic = newRound( 3, new[] { Jester, Jester, V1, V1, V1,
				V2, V2, V2, V2, V2, V4, V4, V4, V4, V4, Dragon, V3 } );
			logic.MakeTurn( new Turn( 10, Jester ) );
			Assert.Equal( new[] { Jester, V1, V1, V1, Dragon }, logic.GetHand( 10 ) );
			Assert.Equal( 10, logic.CurrentHandID );
			Assert.False( logic.IsLastTurnPartial );
			logic.MakeTurn( new Turn( 10, Jester ) );
			Assert.True( logic.LastTurn.IsTakeAChance );
			Assert.Equal( 12, logic.CurrentHandID );
			logic.MakeTurn( new Turn( 12, logic.Deck.QueenAt( 5 ) ) );
			Assert.Equal( Moon, logic.GetHand( 12 ).GetQueen( 0 ) );
			Assert.Equal( 11, logic.CurrentHandID );
		}

		[Fact]
		public void QueensWinnerByScore()
		{
			// Four players need 40: Rose 5, then Heart 20, then Cat 15. The winning turn draws no
			// cards.
			var logic = newRound( 4, new[] { Chess, Fire, V1, V1, V1 } );
			logic.MakeTurn( new Turn( 10, Chess, 9 ) );
			logic.MakeTurn( new Turn( 10, Heart ) );
			for(int id = 11; id <= 13; ++id)
				logic.MakeTurn( new Turn( id, V10 ) );
			Assert.Null( logic.WinnerID );
			logic.MakeTurn( new Turn( 10, Fire, 1 ) );
			Assert.Equal( 10, logic.WinnerID );
			Assert.Equal( 4, logic.GetHand( 10 ).Count() );

			// Once the table is empty the highest score wins, not the last mover.
			var queens = Enumerable.Repeat( Null, 12 ).ToArray();
			queens[0] = Heart;
			queens[5] = Cake;
			logic = newRound( 2, new[] { Chess, V1, V1, V1, V1, Fire, V2, V2, V2, V2 }, queens );
			logic.MakeTurn( new Turn( 10, Chess, 0 ) );
			Assert.Null( logic.WinnerID );
			logic.MakeTurn( new Turn( 11, Fire, 5 ) );
			Assert.Equal( 10, logic.WinnerID );

			// A queen given up to a knight can win the round: the winning turn is the last one, with no
			// attack left pending (the page looked for the given-up queen and failed).
			logic = newRound( 2, new[] { Chess, Fire, BlackKnight, V1, V1, Puzzle, V2, V2, V2, V2 } );
			logic.MakeTurn( new Turn( 10, Chess, 3 ) ); // Heart
			logic.MakeTurn( new Turn( 11, Puzzle, 1 ) ); // Cat
			logic.MakeTurn( new Turn( 10, Fire, 6 ) ); // Pancake
			logic.MakeTurn( new Turn( 11, V2 ) );
			logic.MakeTurn( new Turn( 10, BlackKnight, 0, 11 ) );
			logic.MakeTurn( logic.GetFleeTurn() );
			Assert.Equal( 10, logic.WinnerID );
			Assert.False( logic.IsLastTurnPartial );
		}

		[Fact]
		public void QueensDeckAndTurnStringForms()
		{
			var deck = (Deck)new Rules().GetInitialDeck( 2 );
			var cards = deck.ToStringList().ToList();
			Assert.Equal( 67 + 12, cards.Count );
			var copy = new Deck();
			copy.Parse( cards );
			Assert.Equal( cards, copy.ToStringList() );

			// A state turn (after a reshuffle) carries the slots of taken queens too.
			var logic = newRound( 2, new[] { Chess, V1, V1, V1, V1 } );
			logic.MakeTurn( new Turn( 10, Chess, 3 ) );
			var state = logic.Deck.ToStringList().ToList();
			logic.SetNewState( string.Join( ",", state ).Split( ',' ) );
			Assert.Equal( state, logic.Deck.ToStringList() );
			Assert.False( logic.Deck.HasQueenAt( 3 ) );

			foreach(var turn in new[] { new Turn( 10, new[] { V2, V3, V5 } ),
				new Turn( 11, BlackKnight, 0, 10 ), new Turn( 10, Heart, -1, 11 ) })
			{
				var parsed = new Turn { Value = turn.Value };
				Assert.Equal( turn.Cards, parsed.Cards );
				Assert.Equal( (turn.Index, turn.HandID), (parsed.Index, parsed.HandID) );
			}
		}

		[Fact]
		public void QueensComputerPlayersFinishRounds()
		{
			// Shuffled decks, so a dozen rounds of two to four players; a reshuffled state is read
			// back as a network device would.
			for(int game = 0; game < 12; ++game)
			{
				var settings = new GameSettings( 1 );
				for(int i = 0; i < 2 + game % 3; ++i)
					settings.Players.Add( new GameSettings.Player { ID = 10 + i, Name = "P" + i, AI = true } );
				var rules = new Rules();
				var round = new Round { StartingUserID = 10,
					InitialCards = rules.GetInitialDeck( settings.Players.Count ).ToStringList().ToList() };
				var logic = (Logic)rules.CreateRoundLogic( settings, round );
				for(int turns = 0; logic.WinnerID == null; ++turns)
				{
					Assert.True( turns < 2000 );
					var state = logic.GetNewState();
					if(state != null)
						logic.SetNewState( state.ToList() );
					var turn = (Turn)logic.GetAITurn();
					Assert.True( logic.CanMakeTurn( turn ), turn.ToString() );
					logic.MakeTurn( turn );
				}
			}
		}
	}
}
