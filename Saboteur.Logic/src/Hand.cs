/*
 * Specialises the generic hand for Saboteur cards and adds no members.
 */
using BoardGames;

namespace Saboteur.Logic
{
	public class Hand : Hand<CardValue>
	{
		public Hand() { }
	}
}
