/*
 * Json.NET creates ITurn objects through the rules registered under GameName, which must be set
 * first.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace BoardGames
{
	public class TurnJsonConverter : CustomCreationConverter<ITurn>
	{
		public static string GameName;

		public override ITurn Create(Type objectType)
		{
			return RulesFactory.GetRules(GameName).CreateTurn();
		}
	}
}
