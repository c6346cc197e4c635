using System.Collections.Generic;

namespace BoardGames
{
	/// <summary>
	/// Contract for a hand that exposes its cards as a string list.
	/// </summary>
	public interface IHand
	{
		IList<string> GetCards();
	}

}
