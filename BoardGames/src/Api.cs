/*
 * Game lifecycle states, numbered from 1, so the default value names none of them.
 */
namespace BoardGames
{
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
}
