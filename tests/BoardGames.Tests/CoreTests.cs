/*
 * Unit checks with no screen or server: how a turn's text value is split into its parts, how turns
 * cross JSON as the registered game's own type, and how GameScore adds up each player's rounds.
 */
using System.Collections.Generic;
using System.Linq;
using BoardGames;
using Newtonsoft.Json;
using Xunit;

namespace BoardGames.Tests
{
	public class CoreTests
	{
		[Fact]
		public void ControlTurnCarriesTheStateBehindItsPrefixAndOtherTurnsParse()
		{
			var turn = new UNO.Logic.Turn();
			turn.Value = "$$NewDeck Red-V1,Blue-V2";
			Assert.True(turn.IsControl);
			Assert.Equal("Red-V1,Blue-V2", turn.ValueImpl);
			Assert.Equal("$$NewDeck Red-V1,Blue-V2", turn.Value);

			// A value without the prefix is split at semicolons: the second field is parsed as the
			// card and the third as the count, 2.
			turn.Value = "True;Red-V1;2";
			Assert.False(turn.IsControl);
			Assert.Equal("Red-V1", turn.Card.ToString());
			Assert.Equal(2, turn.CardsCount);
			Assert.Equal("True;Red-V1;2", turn.Value);
		}

		[Fact]
		public void TurnsGoOverJsonAsTheRegisteredGamesTurn()
		{
			// The converter builds turns from the registered game's rules, so registration and
			// GameName must come before deserializing.
			RulesFactory.Register("uno", new UNO.Logic.Rules());
			TurnJsonConverter.GameName = "uno";
			var json = JsonConvert.SerializeObject(new ITurn[] { new UNO.Logic.Turn(false, new UNO.Logic.Deck.Card { Suit = UNO.Logic.CardSuit.Green, Value = UNO.Logic.CardValue.V7 }) { Id = 5, UserID = 3 } });
			// The card and the count 1 are written into the turn's text as its fields.
			Assert.Contains("\"Turn\":\"False;Green-V7;1\"", json);

			var turn = Assert.IsType<UNO.Logic.Turn>(JsonConvert.DeserializeObject<List<ITurn>>(json).Single());
			Assert.Equal((5, 3, "Green-V7"), (turn.Id, turn.UserID, turn.Card.ToString()));
		}

		[Fact]
		public void GameScoreTotalsEachPlayersRounds()
		{
			var score = new GameScore();
			Assert.Equal(0, score.TotalScore(1));
			score.ScoreResults(new[]
			{
				new RoundScore { RoundID = 1, UserScore = new[] { new Score { UserID = 1, Value = -10 }, new Score { UserID = 2, Value = 0 } } },
				new RoundScore { RoundID = 2, UserScore = new[] { new Score { UserID = 1, Value = 0 }, new Score { UserID = 2, Value = -25 } } },
			});
			// Player 1: -10 + 0 = -10; player 2: 0 + -25 = -25.
			Assert.Equal((-10, -25), (score.TotalScore(1), score.TotalScore(2)));
			// Last() is round 2, where player 2 scored -25.
			Assert.Equal(-25, score.Last().GetUserScore(2));
		}
	}
}
