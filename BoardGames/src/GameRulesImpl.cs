/*
 * Implements IGameRules from three type arguments. Decks and turns are built with their
 * parameterless constructors, round logic comes from the supplied factory, and the player range is
 * fixed at construction.
 */
using System;

namespace BoardGames
{
	public class GameRulesImpl<DeckClass, TurnClass, LogicClass> : IGameRules where DeckClass : IDeck, new() where TurnClass : ITurn, new() where LogicClass : IRoundLogic
	{
		Func<GameSettings, Round, LogicClass> createLogicFunc;
		int minPlayers, maxPlayers;

		public GameRulesImpl(int minPlayers, int maxPlayers, Func<GameSettings, Round, LogicClass> createLogicFunc)
		{
			this.minPlayers = minPlayers;
			this.maxPlayers = maxPlayers;
            this.createLogicFunc = createLogicFunc;
        }

		public virtual (int Min, int Max) PlayersCountRange => (minPlayers, maxPlayers);

		public virtual IRoundLogic CreateRoundLogic(GameSettings settings, Round round)
		{
			return createLogicFunc(settings, round);
		}

		public virtual ITurn CreateTurn()
		{
			return new TurnClass();
		}

		public virtual IDeck GetInitialDeck(int playersCount)
		{
			// Each call builds a fresh deck initialized for the given player count, so callers
			// never share one deck object.
			var deck = new DeckClass();
			deck.Initialize(playersCount);
			return deck;
		}
	}
}
