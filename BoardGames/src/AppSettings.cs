/*
 * Plain settings holder: only the player name and the three AI names have defaults, and the other
 * fields start at their type defaults.
 */
namespace BoardGames
{
	public class AppSettings
	{
		public string PlayerName = "Player";
		public string [] AIPlayerNames = {"Ziggy", "Lou", "Mick"};

		public string GameName;
		public int PlayersCount;
		public string ConnectionAddress;
		public bool AutoPlay;
		public bool AllowAnyCardPlay;
		public bool DebugEnabled;
	}
}
