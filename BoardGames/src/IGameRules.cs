/*
 * Game rules contract: allowed player-count range, starting deck, turn and round-logic factories.
 */
namespace BoardGames
{
	public interface IGameRules
	{
		(int Min, int Max) PlayersCountRange { get; }

		IDeck GetInitialDeck(int playersCount);
		ITurn CreateTurn();
		IRoundLogic CreateRoundLogic(GameSettings settings, Round round);
	}

}
