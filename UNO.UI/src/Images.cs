using System;
using System.Collections.Generic;
using BoardGames.UI;
using UNO.Logic;
using Xamarin.Forms;

namespace UNO.UI
{
	/// <summary>
	/// Registers an image under every card string the logic produces ("Suit-Value"), which is how
	/// views look up card images. Any member access, including Start, runs the static constructor.
	/// </summary>
	public static class Images
	{
		/// <summary>
		/// File name of each value; a suit's card file is "suit-value", e.g. "red-7", "blue-plus2".
		/// </summary>
		private static Dictionary<CardValue, string> valueNames =
			new Dictionary<CardValue, string>
		{
			{ CardValue.V0,						"0" },
			{ CardValue.V1,						"1" },
			{ CardValue.V2,						"2" },
			{ CardValue.V3,						"3" },
			{ CardValue.V4,						"4" },
			{ CardValue.V5,						"5" },
			{ CardValue.V6,						"6" },
			{ CardValue.V7,						"7" },
			{ CardValue.V8,						"8" },
			{ CardValue.V9,						"9" },
			{ CardValue.SkipTurn,				"skip" },
			{ CardValue.PlusTwo,				"plus2" },
			{ CardValue.ChangeDirection,		"reverse" },
			{ CardValue.ChooseColor,			"wild" },
			{ CardValue.ChooseColorPlusFour,	"wild-plus4" },
		};

		/// <summary>
		/// A wild card is held in a hand as Special ("wild", "wild-plus4") and lies on the table
		/// with its chosen suit ("green-wild", "green-wild-plus4"); Special has no other cards.
		/// </summary>
		static Images()
		{
			foreach (CardSuit suit in Enum.GetValues(typeof(CardSuit)))
			{
				foreach (var value in valueNames)
				{
					var card = new Deck.Card { Suit = suit, Value = value.Key };
					if (suit != CardSuit.Special)
					{
						add(card, suit.ToString().ToLower() + "-" + value.Value);
					}
					else if (card.IsNewColor)
					{
						add(card, value.Value);
					}
				}
			}

			// These keys are picked by name elsewhere (card back, UNO switch), so renaming them
			// breaks the lookups.
			BoardGames.UI.Images.AddResource("uno-back", "back", typeof(Images));
			add("uno");
			add("uno-toggled");
		}

		public static ImageSource GetResource(string name) => BoardGames.UI.Images.GetResource(name);

		private static void add(Deck.Card card, string name) => BoardGames.UI.Images.AddResource(card.ToString(), name, typeof(Images));

		private static void add(string name) => BoardGames.UI.Images.AddResource(name, name, typeof(Images));

		/// <summary>
		/// Calling this forces the static constructor to run, so every resource is registered
		/// before the first lookup.
		/// </summary>
		public static void Start()
		{
		}
	}
}
