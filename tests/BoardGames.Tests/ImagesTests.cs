/*
 * Runs each game's image registration, then reads the shared image dictionary of
 * BoardGames.UI.Images by reflection. Every entry must open a stream, so each registered name has
 * an embedded resource behind it. The cards each game's logic can produce are then looked up by
 * name: Queens card values, the UNO initial deck plus coloured wild cards, Tic-Tac-Toe marks, and
 * every Saboteur card of both rule modes in both orientations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Saboteur.Logic;
using Xamarin.Forms;
using Xunit;

namespace BoardGames.Tests
{
	public class ImagesTests
	{
		[Fact]
		public void EveryRegisteredImageIsEmbeddedAndEveryCardHasOne()
		{
			TestApp.Ensure();
			Queens.UI.Images.Start();
			Saboteur.UI.Images.Start();
			TicTacToe.UI.Images.Start();
			UNO.UI.Images.Start();
			// The private static field is found by its name "resources", so renaming it breaks
			// this test.
			var registry = (IDictionary<string, ImageSource>)typeof(BoardGames.UI.Images)
				.GetField("resources", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			// Blocking on Result is fine here; a null stream means the name has no embedded
			// resource.
			Assert.All(registry, pair => Assert.NotNull(((StreamImageSource)pair.Value).Stream(CancellationToken.None).Result));

			// Every card the games' logic can show finds its image.
			foreach (var card in Enum.GetValues<Queens.Logic.CardValue>().Except(new[] { Queens.Logic.CardValue.Null, Queens.Logic.CardValue.Empty }))
				Assert.True(registry.ContainsKey(card.ToString()), card.ToString());
			// Four suits times two wild values give eight more names, each made by the card's own
			// ToString as the registry keys expect.
			var wilds = from suit in new[] { UNO.Logic.CardSuit.Green, UNO.Logic.CardSuit.Yellow, UNO.Logic.CardSuit.Blue, UNO.Logic.CardSuit.Red }
						from value in new[] { UNO.Logic.CardValue.ChooseColor, UNO.Logic.CardValue.ChooseColorPlusFour }
						select new UNO.Logic.Deck.Card { Suit = suit, Value = value }.ToString();
			foreach (var card in new UNO.Logic.Rules().GetInitialDeck(2).ToStringList().Concat(wilds))
				Assert.True(registry.ContainsKey(card), card);
			foreach (var mark in Enum.GetValues<TicTacToe.Logic.Mark>())
				Assert.True(registry.ContainsKey(mark.ToString()), mark.ToString());
			// Saboteur: every card of both decks, also turned round, and the entrance.
			Assert.NotNull(Saboteur.UI.Images.GetResource(CardValue.Enter));
			foreach (var mode in new[] { RulesMode.Standard, RulesMode.Deluxe })
				foreach (var text in new Rules(mode).GetInitialDeck(4).ToStringList())
				{
					// Each card text gets a fresh CardValue, because Parse fills in the instance
					// it is called on.
					var card = new CardValue();
					card.Parse(text);
					Assert.NotNull(Saboteur.UI.Images.GetResource(card));
					Assert.NotNull(Saboteur.UI.Images.GetResource(card.Rotate()));
				}
		}
	}
}
