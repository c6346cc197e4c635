/*
 * Base for per-round game logic. It tracks whose turn it is among the game's players and holds one
 * hand per player, in the same order as the player list, so one index names the same seat in both
 * lists.
 */
using System.Collections.Generic;

namespace BoardGames
{
    public abstract class IRoundLogic
	{
		public int? WinnerID { get; protected set; }
		public int CurrentHandID => players[currentHandIndex].ID;
		public bool AllowAnyCardPlay { get; set; }
		public IHand CurrentHand => hands[currentHandIndex];
		protected List<GameSettings.Player> players;
		protected int currentHandIndex;
		protected List<IHand> hands { get; private set; } = new List<IHand>();

		protected IRoundLogic(GameSettings settings, Round round)
		{
			players = settings.Players;	
			// The round's starting user moves first; currentHandIndex is a position in players,
			// not a user ID.
			currentHandIndex = players.FindIndex(player => player.ID == round.StartingUserID);
			TraceExt.WriteLine($"Hands count {players.Count}, start hand {round.StartingUserID}");
		}

		/// <summary>
		/// Gets the AI move.
		/// </summary>
		/// <returns>The AI turn.</returns>
		public abstract ITurn GetAITurn();

		public IHand GetHand(int userId)
		{
			return hands[indexById(userId)];
		}

        public abstract int GetPlayerScore(int id);

		/// <summary>
		/// Null means the round has no new state to pass on.
		/// </summary>
		public virtual IEnumerable<string> GetNewState()
		{
			return null;
		}

		public virtual void SetNewState(IEnumerable<string> state)
		{
		}

		public abstract void MakeTurn(ITurn turn);

		protected int indexById(int id) => players.FindIndex(player => player.ID == id);
    }
}
