/*
 * Returns the user id if that user plays in the game, otherwise null.
 */
namespace BoardGames
{
	static class GameSettingsExtensions
	{
		public static int? userIdForPing(this GameSettings game, int userId)
		{
			return (game.PlayerWithId(userId) == null) ? (int?)null : userId;
		}
	}
}
