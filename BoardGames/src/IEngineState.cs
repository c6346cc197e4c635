namespace BoardGames
{
	//Interface for a state of game.
	//Any action in game must be defined in a state (regarding the current state).
	public interface IEngineState
	{
		//returns if current mode can make any new ITurn
		bool CanMakeNewTurn { get; }

		/// <summary>
		/// Only this hook receives the Engine, so a state needing the engine later must keep it
		/// here.
		/// </summary>
		void OnStartingGame(Engine engine);
		void OnNewRound();
		void BeforeTurn(ITurn turn);
		void AfterTurn(ITurn turn);
		void OnFinishGame();
		void OnFinishRound();
	}

}
