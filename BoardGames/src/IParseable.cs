/*
 * Contract for any type that fills itself in from a string.
 */
namespace BoardGames
{
	public interface IParseable
	{
		void Parse(string s);
	}

}
