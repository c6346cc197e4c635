/*
 * Shared randomness and small helpers. Rnd is seeded once from the clock, and the seed is written
 * to the trace.
 */
using System;
using System.Collections.Generic;

namespace BoardGames
{
	public static class Extensions
	{
		public static Random Rnd;

		static Extensions()
		{
			var seed = (int)DateTime.Now.Ticks;
			TraceExt.WriteLine($"Using seed {seed}");
			Rnd = new Random(seed);
		}

		public static void Shuffle<T>(this IList<T> list)
		{
			TraceExt.WriteSignature();
			// Performs Count times 100 random swaps with element 0, for example 5200 swaps for 52
			// cards. An empty list is left untouched.
			for (var i = 0; i < (list.Count * 100); i++)
			{
				var newIndex = Rnd.Next(list.Count);
				var element = list[newIndex];
				list[newIndex] = list[0];       // swap
				list[0] = element;
			}
		}

		public static T ParseEnum<T>(this string s) where T : Enum
		{
			return (T)Enum.Parse(typeof(T), s);
		}
	}
}
