namespace TicTacToe.Logic
{
	/// <summary>
	/// What a board cell holds, and the one card in a player's hand: the mark that player places.
	/// </summary>
	public enum Mark
	{
		Empty,
		Naught,
		Cross,
	}
}
