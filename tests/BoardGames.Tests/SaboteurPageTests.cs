using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using TextDevice;
using Xunit;

namespace BoardGames.Tests
{
	/// <summary>
	/// Local Saboteur games in App as the start program runs it, played through the text screen. The
	/// seed fixes the seats, the deck and the computer players' picks; debug mode skips animations.
	/// </summary>
	public class SaboteurPageTests
	{
		static Phone startLocalGame(string game, int players, int seed) => TestApp.StartLocalGame(
			$"\"player_name\":\"Ann\",\"game_name\":\"{game}\",\"players_count\":\"{players}\",\"debug\":\"True\"", seed);

		static string tap(Phone phone, string target, string waitFor)
		{
			phone.Send($"tap {phone.Number(target)}");
			return phone.WaitFor(waitFor);
		}

		static string line(string screen, string start, int below = 0)
		{
			var lines = screen.Split('\n');
			return lines[Array.FindIndex(lines, l => l.StartsWith(start)) + below];
		}

		static string until(Phone phone, Func<string, bool> shown)
		{
			for (var deadline = DateTime.UtcNow.AddSeconds(20); DateTime.UtcNow < deadline; Thread.Sleep(10))
				if (shown(phone.Screen))
					return phone.Screen;
			throw new TimeoutException(phone.Screen);
		}

		/// <summary>Waits until the round ends or the human's turn comes with a hand other than hand.</summary>
		static string humanTurn(Phone phone, string hand = null) =>
			until(phone, screen => screen.Contains("Next game") || screen.Contains("Ann (bg Aquamarine") && line(screen, "  Ann ", 2) != hand);

		/// <summary>Selects the human's card number card, taps number target and waits for the human's next turn.</summary>
		static string play(Phone phone, int card, int target)
		{
			phone.Send($"tap {card}");
			var hand = line(until(phone, screen => Regex.IsMatch(screen, $@"\[{card} CardView[^\]]*IsSelected=True")), "  Ann ", 2);
			phone.Send($"tap {target}");
			return humanTurn(phone, hand);
		}

		[Theory]
		[InlineData("saboteur", 3, 8, "You are a saboteur")]
		[InlineData("saboteur_deluxe", 2, 9, "You are a green digger")]
		public void LocalRoundIsPlayedThroughThePage(string game, int players, int seed, string role)
		{
			var phone = startLocalGame(game, players, seed);
			try
			{
				var screen = phone.WaitFor(role);
				Assert.Single(Regex.Matches(screen, @"\(Image RoleImg"));
				// Tapping one's hand puts the note away; the next round shows it again.
				phone.Send($"tap {phone.Number("RotateSw") - 1}");
				until(phone, shown => !shown.Contains("You are"));
				// The human discards on the deck every turn; the computer players dig.
				for (screen = humanTurn(phone); !screen.Contains("Next game"); )
					screen = play(phone, phone.Number("Ann (bg Aquamarine") + 1, phone.Number("DeckBtn"));
				Assert.Matches(@"\n(Lou|Ziggy|Ann) won round #1\n", screen);
				Assert.Matches(@"Cell Row=\d+ Column=\d+ (path|end)-", screen);
				Assert.Contains("finish-gold", screen);
				Assert.DoesNotContain("finish-back", screen);
				Assert.Equal(players, Regex.Matches(screen, @"\(Image RoleImg").Count);
				Assert.Equal(players, Regex.Matches(screen, @"(?m)^\w+  \d+  \d+$").Count);

				// The trophy hides and shows the scores again; then a tap on the table starts the next round.
				phone.Send($"tap {phone.Number("ScoreBtn")}");
				until(phone, shown => !shown.Contains("Player name"));
				tap(phone, "ScoreBtn", "Player name");
				tap(phone, "MainLayout", "Round #2");
				phone.WaitFor("You are a");
			}
			finally
			{
				phone.Quit();
			}
		}

		[Fact]
		public void BoardCardsTakeTwoTapsAndABrokenToolRefusesThemUntilRepairedThroughTheDeck()
		{
			// Ann plays first holding a lamp sabotage, a lamp and truck repair, path cards and a map.
			var phone = startLocalGame("saboteur", 3, 18);
			try
			{
				var screen = phone.WaitFor("Ann (bg Aquamarine");
				tap(phone, "IsSelected=False path-lrb", "IsSelected=True path-lrb");
				tap(phone, "Cell Row=3 Column=3 ", "flashingElement path-lrb");
				tap(phone, "Cell Row=3 Column=3 ", "It is not your turn.");
				Assert.DoesNotContain("flashingElement", phone.Screen);

				// The first tap only previews, also after the score panel hid the preview.
				tap(phone, "IsSelected=False path-lrb", "IsSelected=True path-lrb");
				tap(phone, "Cell Row=6 Column=1 ", "flashingElement path-lrb");
				tap(phone, "ScoreBtn", "Player name");
				phone.Send($"tap {phone.Number("ScoreBtn")}");
				Assert.DoesNotContain("flashingElement", until(phone, screen => !screen.Contains("Player name")));
				screen = tap(phone, "Cell Row=6 Column=1 ", "flashingElement path-lrb");
				Assert.Contains("Cell Row=6 Column=1 empty", screen);
				screen = tap(phone, "Cell Row=6 Column=1 ", "Cell Row=6 Column=1 path-lrb");

				// A sabotage card played on one's own hand breaks one's own tool.
				humanTurn(phone);
				screen = play(phone, phone.Number("IsSelected=False broken-lamp"), phone.Number("RotateSw") - 1);
				Assert.Contains("LampImg broken-lamp", line(screen, "  Ann "));

				tap(phone, "IsSelected=False path-", "IsSelected=True path-");
				tap(phone, "Cell Row=6 Column=2 ", "flashingElement");
				screen = tap(phone, "Cell Row=6 Column=2 ", "You cannot lay a card on the board while a tool is broken.");
				Assert.Contains("Cell Row=6 Column=2 empty", screen);
				Assert.Contains("Ann (bg Aquamarine", screen);

				// A repair card played on the deck mends one's own tools.
				screen = play(phone, phone.Number("IsSelected=False truck-lamp"), phone.Number("DeckBtn"));
				Assert.Contains("LampImg lamp)", line(screen, "  Ann "));
			}
			finally
			{
				phone.Quit();
			}
		}
	}
}
