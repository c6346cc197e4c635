using BoardGames;

namespace TicTacToe.Logic
{
	public class Rules : GameRulesImpl<Deck<Mark>, Turn, Logic>
	{
		/// <summary>
		/// Two players. The deck stays empty: the marks come from the mode and the seat order.
		/// </summary>
		public Rules(Logic.Mode mode)
			: base(2/*minPlayersSupported*/, 2/*maxPlayersSupported*/,
			(settings, round) => new Logic(settings, round, mode))
		{
		}
	}
}
