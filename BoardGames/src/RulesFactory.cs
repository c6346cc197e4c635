/*
 * Process-wide registry mapping game names to rules. Registering a name again replaces its rules,
 * and GetRules throws for unknown names.
 */
using System.Collections.Generic;

namespace BoardGames
{
	public static class RulesFactory
	{
		static Dictionary<string, IGameRules> rules = new Dictionary<string, IGameRules>();

		public static void Register(string gameName, IGameRules rulesObj)
		{
			rules[gameName] = rulesObj;
		}

		public static IGameRules GetRules(string gameName) => rules[gameName];

		public static IEnumerable<string> GetGameNames()
		{
			return rules.Keys;
		}
	}
}
