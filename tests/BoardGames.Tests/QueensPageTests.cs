using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Queens.Logic;
using TextDevice;
using Xamarin.Forms;
using Xunit;

namespace BoardGames.Tests
{
	/// <summary>Local Queens games played by "Hu" through the page, with App started in the device stand-in as the
	/// start program does; debug mode (no animations) and a seeded shuffle keep every game the same.</summary>
	public class QueensPageTests
	{
		/// <summary>What the screen shows: element numbers of each player's cards and queens, of the table slots
		/// that hold a sleeping queen, of the table; the highlighted player.</summary>
		class Seen
		{
			public string Text, Current;
			public Dictionary<string, List<(string Card, int N)>> Cards = new(), Queens = new();
			public List<int> Sleeping = new();
			public int Table;
			public List<(string Card, int N)> Mine => Cards["Hu"];
			public string LastTurn => Regex.Match(Text, @"LastTurn CardsList\n.*?Card=(\w+)").Groups[1].Value;
		}

		static Phone start(int players, int seed, bool autoPlay = false) => TestApp.StartLocalGame(
			$"\"player_name\":\"Hu\",\"game_name\":\"queens\",\"players_count\":\"{players}\",\"debug\":\"{!autoPlay}\",\"auto_play\":\"{autoPlay}\"", seed);

		static Seen read(Phone phone, string screen)
		{
			var seen = new Seen { Text = screen };
			List<(string, int)> list = null;
			string hand = null;
			foreach (var line in screen.Split('\n').Select(line => line.Trim()))
			{
				if (hand == "")
				{
					hand = line.Split(" (")[0];
					seen.Current = line.Contains("(bg ") ? hand : seen.Current;
					list = seen.Cards[hand] = new();
					seen.Queens[hand] = new();
				}
				else if (Regex.IsMatch(line, @"^\[\d+ HandView"))
					hand = "";
				else if (line == "QueensList CardsList")
					list = seen.Queens[hand];
				else if (line.StartsWith("table QueensTable"))
					list = null;
				foreach (Match m in Regex.Matches(line, @"\[(\d+) (CardView Card=([\w-]+)|QueenButton|MainLayout)"))
				{
					var n = int.Parse(m.Groups[1].Value);
					if (m.Groups[3].Success && list != null && m.Groups[3].Value != "queens-empty")
						list.Add((m.Groups[3].Value, n));
					else if (m.Groups[2].Value == "QueenButton")
						seen.Sleeping.Add(n);
					else if (m.Groups[2].Value == "MainLayout")
						seen.Table = n;
				}
			}
			// A slot shows queens-empty once its queen is taken; the screen does not name images, so the slots'
			// images are read from the page.
			var empty = BoardGames.UI.Images.GetResource("queens-empty");
			phone.Loop.Send(_ =>
			{
				var table = descendant<Queens.UI.QueensTable>(phone.App.MainPage);
				if (table != null)
					seen.Sleeping = seen.Sleeping.Where((n, i) => table.GetQueenButton(i).Source != empty).ToList();
			}, null);
			return seen;
		}

		static T descendant<T>(Element element) where T : Element => element as T ??
			((IElementController)element).LogicalChildren.Select(descendant<T>).FirstOrDefault(found => found != null);

		/// <summary>Waits until the screen shows what is asked; after `seconds` it fails, or with `asIs` returns the
		/// screen as it is.</summary>
		static string until(Phone phone, Func<string, bool> shown, double seconds = 20, bool asIs = false)
		{
			var deadline = DateTime.UtcNow.AddSeconds(seconds);
			for (; !shown(phone.Screen) && !(asIs && DateTime.UtcNow > deadline); Thread.Sleep(10))
				if (DateTime.UtcNow > deadline)
					phone.WaitFor("\u0001", 1); // throws, with the main loop's failure if it ended
			return phone.Screen;
		}

		/// <summary>Taps, then waits until the game has moved on (not only a selection or a flash) to Hu's turn or
		/// the round's end. A jester played as the last card that draws a jester leaves the screen as it was.</summary>
		static Seen tap(Phone phone, Seen seen, params int[] numbers)
		{
			string state(string screen) => Regex.Replace(screen, @"IsSelected=\w+|\(BoxView.*|\[\d+ flashingElement.*", "");
			foreach (var n in numbers)
				phone.Send($"tap {n}");
			var jester = seen.Mine.LastOrDefault() == ("Jester", numbers[0]);
			return read(phone, until(phone, screen => state(screen) != state(seen.Text) &&
				(screen.Contains("Hu (bg ") || screen.Contains(" won round #")), jester ? 3 : 20, jester));
		}

		static bool isPick(Seen seen) => seen.Text.Contains("(BoxView");

		static string attack(Seen seen) => Regex.Match(seen.Text, @"flashingElement CardView Card=(\w+)").Groups[1].Value;

		/// <summary>Hu's move as a player would choose it: a queen pick, an answer to an attack (else giving the
		/// queen up), a king on a sleeping queen, a jester, a knight or potion on another player's queen, an
		/// equation, else the first card. Returns the next state and what was played.</summary>
		static (Seen, string) play(Phone phone, Seen seen, bool answer = true)
		{
			var mine = seen.Mine;
			(string Card, int N) find(Func<string, bool> match) => mine.FirstOrDefault(card => match(card.Card));
			if (isPick(seen))
				return (tap(phone, seen, seen.Sleeping[0]), "pick");
			if (attack(seen) != "")
			{
				var reply = find(card => card == (attack(seen) == "SleepingPotion" ? "Wand" : "Dragon"));
				return answer && reply.N > 0 ? (tap(phone, seen, reply.N, seen.Queens["Hu"][0].N), "answer")
					: (tap(phone, seen, seen.Queens["Hu"][0].N), "flee");
			}
			var king = find(card => Deck.CardSuits[card.ParseEnum<CardValue>()] == CardSuit.King);
			if (king.N > 0)
				return (tap(phone, seen, king.N, seen.Sleeping[0]), "king");
			var jester = find(card => card == "Jester");
			if (jester.N > 0)
				return (tap(phone, seen, jester.N, seen.Table), "jester");
			var target = seen.Queens.Where(hand => hand.Key != "Hu").SelectMany(hand => hand.Value).FirstOrDefault();
			var weapon = find(card => card.EndsWith("Knight") || card == "SleepingPotion");
			if (weapon.N > 0 && target.N > 0)
				return (tap(phone, seen, weapon.N, target.N), "attack");
			var equation = equations(seen).FirstOrDefault();
			if (equation != null)
				return (tap(phone, seen, equation.Append(seen.Table).ToArray()), "equation");
			return (tap(phone, seen, mine[0].N, seen.Table), "single");
		}

		/// <summary>Sets of two or more of Hu's number cards, as element numbers, that make an equation or not.</summary>
		static IEnumerable<int[]> equations(Seen seen, bool valid = true)
		{
			var numbers = seen.Mine.Where(card => card.Card.StartsWith("V")).ToList();
			return Enumerable.Range(1, (1 << numbers.Count) - 1)
				.Select(mask => numbers.Where((card, i) => (mask >> i & 1) == 1).ToList())
				.Where(set => set.Count > 1 && Turn.CanMakeTurn(set.Select(card => card.Card.ParseEnum<CardValue>())) == valid)
				.Select(set => set.Select(card => card.N).ToArray());
		}

		[Fact]
		public void QueensLocalRoundIsPlayedThroughThePageAndTheNextRoundStarts()
		{
			var phone = start(3, 3);
			try
			{
				var seen = read(phone, until(phone, screen => screen.Contains("Hu (bg ")));
				Assert.Equal(5, seen.Mine.Count);

				// Numbers that do not add up are refused with the message; the cards stay.
				var wrong = equations(seen, false).First();
				phone.Send($"tap {wrong[0]}");
				phone.Send($"tap {wrong[1]}");
				phone.Send($"tap {seen.Table}");
				var refused = read(phone, phone.WaitFor("It is not your turn."));
				Assert.Equal(seen.Mine, refused.Mine);
				Assert.DoesNotContain("IsSelected=True", refused.Text);
				seen = tap(phone, refused, seen.Table);
				Assert.DoesNotContain("It is not your turn.", seen.Text);
				// A single card, then Hu plays on (the computer players between) until the round ends.
				seen = tap(phone, seen, seen.Mine.First(card => card.Card.StartsWith("V")).N, seen.Table);

				var played = new HashSet<string>();
				while (!seen.Text.Contains(" won round #1"))
				{
					(seen, var move) = play(phone, seen);
					played.Add(move);
					Assert.False(seen.Text.Contains("It is not your turn."), $"{move} refused:\n{seen.Text}");
				}
				Assert.Superset(new HashSet<string> { "equation", "king", "jester", "attack", "answer", "flee", "pick" }, played);

				// The winner has the highest queens' score; every player's score is that of the queens shown.
				var scores = seen.Queens.ToDictionary(hand => hand.Key,
					hand => hand.Value.Sum(queen => Deck.CardValues[queen.Card.ParseEnum<CardValue>()]));
				foreach (var (name, score) in scores)
					Assert.Contains($"\n{name}  {score}  {score}\n", seen.Text);
				Assert.Contains($"{scores.MaxBy(score => score.Value).Key} won round #1", seen.Text);

				phone.Send($"tap {phone.Number("Next game")}");
				// New hands and all twelve queens again (some may be taken before Hu's turn).
				seen = read(phone, until(phone, screen => screen.Contains("Round #2") && screen.Contains("Hu (bg ")));
				Assert.All(seen.Cards.Values, cards => Assert.Equal(5, cards.Count));
				Assert.Equal(12, seen.Sleeping.Count + seen.Queens.Values.Sum(queens => queens.Count));
			}
			finally
			{
				phone.Quit();
			}
		}

		[Fact]
		public void NextGameRightAfterTheRoundEndsWaitsForItsAnimations()
		{
			// Not in debug mode, so turns are animated: the round's last turn still moves its cards when Hu
			// taps Next game.
			var phone = TestApp.StartLocalGame("\"player_name\":\"Hu\",\"game_name\":\"queens\",\"players_count\":\"2\",\"debug\":\"False\",\"auto_play\":\"False\"", 5);
			try
			{
				var seen = read(phone, until(phone, screen => screen.Contains("Hu (bg ")));
				while (!seen.Text.Contains(" won round #1"))
					(seen, _) = play(phone, seen);
				phone.Send($"tap {phone.Number("Next game")}");
				until(phone, screen => screen.Contains("Round #2") && screen.Contains("Hu (bg "));
			}
			finally
			{
				phone.Quit();
			}
		}

		[Fact]
		public void QueensPageMovesWhereTheyCanFail()
		{
			var phone = start(2, 2);
			try
			{
				var seen = read(phone, until(phone, screen => screen.Contains("Hu (bg ")));
				bool king = false, flee = false, pick = false;
				while (!(king && flee && pick))
				{
					var kingCard = seen.Mine.FirstOrDefault(card => Deck.CardSuits[card.Card.ParseEnum<CardValue>()] == CardSuit.King);
					var queens = seen.Queens["Hu"].Count;
					if (seen.Text.Contains(" won round #"))
					{
						phone.Send($"tap {phone.Number("Next game")}");
						seen = read(phone, until(phone, screen => !screen.Contains(" won round #") && screen.Contains("Hu (bg ")));
					}
					else if (!king && kingCard.N > 0 && !isPick(seen) && attack(seen) == "")
					{
						// A king played without a table slot is refused, and stays in the hand.
						phone.Send($"tap {kingCard.N}");
						phone.Send($"tap {seen.Table}");
						var refused = read(phone, phone.WaitFor("It is not your turn."));
						Assert.Equal(seen.Mine, refused.Mine);
						Assert.Equal("Hu", refused.Current);
						seen = tap(phone, refused, seen.Table);
						king = true;
					}
					else if (!pick && isPick(seen) && seen.LastTurn.StartsWith("V") && queens > 0 &&
						!seen.Queens["Hu"].Any(queen => queen.Card is "Cat" or "Dog"))
					{
						// Take a chance: a tap on one's own queen picks nothing (it asked the logic to flee); a slot
						// tap picks the queen in it.
						phone.Send($"tap {seen.Queens["Hu"][0].N}");
						var next = tap(phone, seen, seen.Sleeping[0]);
						Assert.Equal(queens + 1, next.Queens["Hu"].Count);
						(seen, pick) = (next, true);
					}
					else if (!flee && attack(seen) != "")
					{
						// Giving the queen up: a knight's attacker takes it, a potion puts it back on the table.
						var knight = attack(seen).EndsWith("Knight");
						var other = seen.Queens.Keys.Single(name => name != "Hu");
						var next = tap(phone, seen, seen.Queens["Hu"][0].N);
						Assert.Equal(queens - 1, next.Queens["Hu"].Count);
						Assert.Equal(seen.Queens[other].Count + (knight ? 1 : 0), next.Queens[other].Count);
						Assert.Equal(seen.Sleeping.Count + (knight ? 0 : 1), next.Sleeping.Count);
						(seen, flee) = (next, true);
					}
					else
						(seen, _) = play(phone, seen, answer: false);
				}
			}
			finally
			{
				phone.Quit();
			}
		}

		/// <summary>AutoPlay with animations: the next round waits for the last turn's animations, which use
		/// the hands the new round refreshes (else the app ended on a card view no longer shown).</summary>
		[Fact]
		public void AutoPlayWithAnimationsGoesOnToTheNextRound()
		{
			var phone = start(2, 2, autoPlay: true);
			try
			{
				phone.WaitFor("Round #3", 180000);
			}
			finally
			{
				phone.Quit();
			}
		}
	}
}
