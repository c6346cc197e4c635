/*
 * Gives the generic rules base a two-to-four player range and a factory creating Logic per round.
 */
using BoardGames;

namespace UNO.Logic
{
	public class Rules : GameRulesImpl<Deck, Turn, Logic>
	{
		public Rules(): base(2/*minPlayersSupported*/, 4/*maxPlayersSupported*/,
			createLogic)
		{
		}

		private static Logic createLogic(GameSettings settings, Round round)
		{
			return new Logic(settings, round);
		}
	}
}
