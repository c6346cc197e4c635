/*
 * Declares the typed HTTP client contract for the game server, which Refit builds into calls from
 * each method's verb and route attribute. Each AliasAs sets the name a parameter is sent under,
 * and on GET routes the parameters go into the query string. The calls cover users, games, rounds
 * with their turns, and records, all under the v10 route prefix.
 */
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BoardGames
{
	public interface IBoardGamesServer
	{
		// -------------------------------------------- API v10 --------------------------------------------

		[Get("/api/v10/check")]
		Task CheckServer();

		[Get("/api/v10/full_version")]
		Task<ServerVersionInfo> GetVersionInfo();


		[Post("/api/v10/user")]
		Task<int> CreateUser([AliasAs("User")] GameSettings.Player user);


		[Get("/api/v10/game/ping")]
		Task PingGame([AliasAs("GameID")] int gameId, [AliasAs("UserID")] int userId);

		[Get("/api/v10/game/list")]
		Task<List<GameSettings>> GetGames([AliasAs("Name")] string gameName);

		[Post("/api/v10/game")]
		Task<GameSettings> NewGame([AliasAs("Name")] string gameName, [AliasAs("UserID")] int userID, GameSettings settings);

		[Get("/api/v10/game")]
		Task<GameSettings> GetGameInfo([AliasAs("GameID")] int gameId);

		[Put("/api/v10/game")]
		Task SetGameInfo([AliasAs("UserID")] int? userID, GameSettings info);

		[Get("/api/v10/game/clear")]
		Task Clear([AliasAs("UserID")] int userId, [AliasAs("Extended")] bool extended);

		//returns the updated game info
		[Post("/api/v10/game/join")] 
		Task<GameSettings> JoinGame([AliasAs("GameID")] int gameId, [AliasAs("User")] GameSettings.Player user);

		//returns the updated game info
		[Get("/api/v10/game/leave")]
		Task<GameSettings> LeaveGame([AliasAs("GameID")] int gameId, [AliasAs("UserID")] int userId);

		[Post("/api/v10/game/start")]
		Task<GameSettings> StartGame([AliasAs("GameID")] int gameId, [AliasAs("UserID")] int userId, [AliasAs("Users")] IEnumerable<int> users);

		[Get("/api/v10/round/clone")]
		Task<GameSettings> CloneRound([AliasAs("RoundID")] int srcRoundId, [AliasAs("TurnsCount")] int turnsCount);

		[Get("/api/v10/game/score")]
		Task<GameScore> GetGameScore([AliasAs("GameID")] int gameId);


		[Get("/api/v10/round")]
		Task<Round> GetRoundInfo([AliasAs("RoundID")] int roundId);

		[Post("/api/v10/round/start")]
		Task<Round> StartRound([AliasAs("GameID")] int gameId, [AliasAs("StartUserID")] int startUserID, [AliasAs("Cards")] IEnumerable<string> cards);

		/// <summary>
		/// The score list is sent as the request body through [Body], while the round and winner
		/// IDs keep their aliased names.
		/// </summary>
		[Post("/api/v10/round/score")]
		Task ScoreRound([AliasAs("RoundID")] int roundId, [AliasAs("WinnerUserID")] int winnerUserID, [Body] IEnumerable<Score> score);

		/// <summary>
		/// The From value is passed as the turn ID to list from, and the turns come back typed only
		/// as the ITurn interface.
		/// </summary>
		[Get("/api/v10/round/turn/list")]
		Task<List<ITurn>> GetTurns([AliasAs("RoundID")] int roundId, [AliasAs("From")] int fromId);

		[Post("/api/v10/round/turn/new")]
		Task<int> MakeTurn([AliasAs("RoundID")] int roundId, [AliasAs("Turn")] ITurn turn);


		[Get("/api/v10/record/list")]
		Task<Dictionary<string, GameRecord>> GetRecords([AliasAs("Name")] string gameName);

		/// <summary>
		/// This overload adds a record name, and it returns a list of GameRecord instead of a
		/// dictionary keyed by string.
		/// </summary>
		[Get("/api/v10/record")]
		Task<List<GameRecord>> GetRecords([AliasAs("Name")] string gameName, [AliasAs("ATRName")] string recordName);
	}

}
