/*
 * Sets up the Saboteur rules. A factory builds a Logic for each round in the chosen mode. In
 * Deluxe mode it builds the deck itself, with that mode applied.
 */
using BoardGames;

namespace Saboteur.Logic
{
    public class Rules : GameRulesImpl< Deck, Turn, Logic>
    {
        public Rules(RulesMode mode) : base ( mode == RulesMode.Standard ? 3 : 2, 4,
            (settings, round) => new Logic( settings, round, mode))
        {
            this.mode = mode;
        }

        /// <summary>
        /// Gets the initial deck for the given overall number of players.
        /// </summary>
        public override IDeck GetInitialDeck( int playersCount)
        {
            if (mode == RulesMode.Standard)
                return base.GetInitialDeck( playersCount);

            // Mode is set in the object initializer so that it is already in place when Initialize
            // builds the cards.
            var deck = new Deck {Mode = RulesMode.Deluxe};
            deck.Initialize( playersCount);

            return deck;
        }

        readonly RulesMode mode;
    }
}
