using Refit;
using BoardGames.RefitInternalGenerated;
using System.Collections.Generic;
using System.Reflection;

namespace BoardGames
{
	/// <summary>
	/// Starts at 1, so the default value 0 is not a valid status.
	/// </summary>
	public enum GameStatus
	{
		Waiting = 1,
		Starting,
		Completed,
		Broken,
		RoundInProgress,
		Canceled,
		Paused
	}

	[RefitInternalGenerated.Preserve(AllMembers = true)]
	[Obfuscation(Exclude = true)]
	public interface IBoardGamesServer
	{
		[Get("/server")]
		System.Threading.Tasks.Task CheckServer();

		[Get("/server/version")]
		System.Threading.Tasks.Task<ServerVersionInfo> GetVersionInfo();

		[Post("/users")]
		System.Threading.Tasks.Task<int> CreateUser([Body] GameSettings.Player user);

		[Put("/users/{gameId}/{userId}/ping")]
		System.Threading.Tasks.Task PingGame(int gameId, int userId);

		[Get("/{gameName}")]
        System.Threading.Tasks.Task<List<GameSettings>> GetGames(string gameName);

		[Post("/{gameName}/games/{userId}")]
		System.Threading.Tasks.Task<GameSettings> NewGame(string gameName, int userId, GameSettings settings);

		[Get("/games/{gameId}")]
		System.Threading.Tasks.Task<GameSettings> GetGameInfo(int gameId);

		[Patch("/games")]
		System.Threading.Tasks.Task SetGameInfo(int? userID, [Body] GameSettings info);

		[Put("/users/{userId}")]
		System.Threading.Tasks.Task Clear(int userId, bool extended);

		[Put("/games/{gameId}/users")]
		System.Threading.Tasks.Task<GameSettings> JoinGame(int gameId, [Body] GameSettings.Player user);

		[Delete("/games/{gameId}/users/{userId}")]
		System.Threading.Tasks.Task<GameSettings> LeaveGame(int gameId, int userId);

		/// <summary>
		/// The route uses {userID} while the parameter is userId. The players list goes in the
		/// body, in seat order.
		/// </summary>
		[Put("/games/{gameId}/users/{userID}/start")]
        System.Threading.Tasks.Task<GameSettings> StartGame(int gameId, int userId, [Body] IEnumerable<int> users);

		[Post("/rounds/{srcRoundId}/{turnsCount}")]
		System.Threading.Tasks.Task<GameSettings> CloneRound(int srcRoundId, int turnsCount);

		[Get("/games/{gameId}/score")]
		System.Threading.Tasks.Task<GameScore> GetGameScore(int gameId);

		[Get("/rounds/{roundId}")]
		System.Threading.Tasks.Task<Round> GetRoundInfo(int roundId);

		[Post("/games/{gameId}/rounds/{startUserID}")]
		System.Threading.Tasks.Task<Round> StartRound(int gameId, int startUserID, [Body] IEnumerable<string> cards);

		[Put("/rounds/{roundId}/won/{winnerUserID}")]
		System.Threading.Tasks.Task ScoreRound(int roundId, int winnerUserID, [Body] IEnumerable<Score> score);

		[Get("/rounds/{roundId}/turns/{fromId}")]
		System.Threading.Tasks.Task<List<ITurn>> GetTurns(int roundId, int fromId);

		/// <summary>
		/// Sent with type names so the server can keep the concrete turn type.
		/// </summary>
		[Put("/rounds/{roundId}/turns")]
		System.Threading.Tasks.Task<int> MakeTurn(int roundId, [Body(BodySerializationMethod.TypeNameHandling)] ITurn turn);

		/// <summary>
		/// Two overloads; Refit tells them apart by the argument types given in the stub.
		/// </summary>
		[Get("/{gameName}/records")]
		System.Threading.Tasks.Task<Dictionary<string, GameRecord>> GetRecords(string gameName);

		[Get("/{gameName}/records/{recordName}")]
		System.Threading.Tasks.Task<List<GameRecord>> GetRecords(string gameName, string recordName);		
	}
}
