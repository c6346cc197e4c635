/*
 * Turn and server data contracts serialized with Newtonsoft.Json. ITurn stores its content in the
 * single JSON field Turn. An ordinary turn is written as its ToStringList joined by semicolons and
 * is read back through Parse. A control turn is written as Prefix followed by ValueImpl, which is
 * left unparsed for the engine to split.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BoardGames
{
	[JsonConverter(typeof(TurnJsonConverter))]
	public abstract class ITurn
	{
		const string Prefix = "$$NewDeck ";

		public abstract IEnumerable<string> GetCards();
		public abstract void Parse(string[] parts);
		public abstract IEnumerable<string> ToStringList();

		public int Id { get; set; }
		public int UserID { get; set; }

		[JsonIgnore]
		public bool IsControl { get; set; }

		[JsonIgnore]
		public string ValueImpl { get; set; }

		[JsonProperty("Turn")]
		public string Value
		{
			get
			{
				// The getter also refreshes ValueImpl from ToStringList for ordinary turns, so
				// ValueImpl reflects the turn only after Value has been read.
				if (!IsControl)
					ValueImpl = string.Join(";", ToStringList());
				return IsControl ? Prefix + ValueImpl : ValueImpl;
			}
			set
			{
				IsControl = value.StartsWith(Prefix);
				ValueImpl = IsControl ? value.Substring(Prefix.Length) : value;
				if (!IsControl)
				{
					// Example: the value a;b is split into the two parts a and b, which are passed
					// to Parse.
					var parts = ValueImpl.Split(';');
					Parse(parts);
				}
			}
		}

		public override string ToString()
		{
			return string.Join(";", ToStringList());
		}
	}

	public class Round
	{
		public int Id { get; set; }
		public int StartingUserID { get; set; }
		public IEnumerable<string> InitialCards { get; set; }
	}

	public class GameRecord
	{
		[JsonProperty("Name")]
		public string RecordName { get; set; }

		[JsonProperty(nameof(Value))]
		public int Value { get; set; }

		/// <summary>
		/// Required.Default lets this and the other marked fields be absent from the JSON.
		/// </summary>
		[JsonProperty(nameof(UserName), Required = Required.Default)]
		public string UserName { get; set; }

		[JsonProperty(nameof(GameID), Required = Required.Default)]
		public int GameID { get; set; }

		[JsonProperty("Against")]
		public string Opponents { get; set; }

		[JsonProperty(nameof(Date), Required = Required.Default)]
		public DateTime Date { get; set; }

		[JsonProperty(nameof(Description), Required = Required.Default)]
		public string Description { get; set; }
	}

	public class ServerVersionInfo
	{
		[JsonProperty(nameof(Major))]
		public int Major { get; set; }

		[JsonProperty(nameof(Minor))]
		public int Minor { get; set; }

		[JsonProperty(nameof(Build), Required = Required.Default)]
		public int Build { get; set; }
	}
}
