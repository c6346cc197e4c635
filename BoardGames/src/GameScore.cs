/*
 * Per-user scores for each round. GameScore is the list of rounds and sums a player's total across
 * them.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace BoardGames
{
	public class Score
	{
		public int UserID { get; set; }
		[JsonProperty("Score")]
		public int Value { get; set; }
	}

	public class RoundScore
	{
		public int RoundID { get; set; }
		public IEnumerable<Score> UserScore { get; set; }

		public int GetUserScore(int userID)
		{
			// First throws InvalidOperationException when the user has no entry in this round, so
			// TotalScore throws if any round lacks the player.
			return UserScore.First(score => score.UserID == userID).Value;
		}
	}

	public class GameScore : List<RoundScore>
	{
		public void ScoreResults(RoundScore roundScore)
		{
			Add(roundScore);
		}

		public void ScoreResults(IEnumerable<RoundScore> roundScores)
		{
			foreach (var score in roundScores)
				Add(score);
		}

		public int TotalScore(int playerID)
		{
			return this.Sum(roundScore => roundScore.GetUserScore(playerID));
		}
	}
}
