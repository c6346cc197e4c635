namespace BoardGames
{
	public interface IGameRules
	{
		(int, int) PlayersCountRange { get; }

		IDeck GetInitialDeck(int playersCount);
		ITurn CreateTurn();
		IRoundLogic CreateRoundLogic(GameSettings settings, Round round);
	}

}
