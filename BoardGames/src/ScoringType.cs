/*
 * Enumerates the two scoring modes, BonusToWinner and PenaltyToLosers.
 */
namespace BoardGames
{
	public enum ScoringType { BonusToWinner, PenaltyToLosers }
}
