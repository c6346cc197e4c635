/*
 * Tests the tic-tac-toe round logic and its page. play seats the human as ID 1 and the computer as
 * ID 2, then gives each listed cell to whichever hand is current, so the cells alternate between
 * player 1 and player 2. The asserts read cells 0 to 8 row by row: Naughts is won by completing a
 * line, Crosses is lost by it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using TextDevice;
using TicTacToe.Logic;
using Xunit;
using Mode = TicTacToe.Logic.Logic.Mode;

namespace BoardGames.Tests
{
    public class TicTacToeTests
    {
        /// <summary>
        /// A round built as the engine builds it, player 1 starting, with the given cells played in turn.
        /// </summary>
        static TicTacToe.Logic.Logic play(Mode mode, params int[] cells)
        {
            var rules = new Rules(mode);
            // The computer seat is added before the human, yet StartingUserID 1 still makes the
            // human move first.
            var settings = new GameSettings(-1);
            settings.Players.Add(new GameSettings.Player { ID = 2, Name = "computer", AI = true });
            settings.Players.Add(new GameSettings.Player { ID = 1, Name = "human" });
            var round = new Round { StartingUserID = 1, InitialCards = rules.GetInitialDeck(2).ToStringList() };
            var logic = (TicTacToe.Logic.Logic)rules.CreateRoundLogic(settings, round);
            foreach (var cell in cells)
                logic.MakeTurn(new Turn(logic.CurrentHandID, cell));
            return logic;
        }

        static int[] scores(IRoundLogic logic) => new[] { logic.GetPlayerScore(1), logic.GetPlayerScore(2) };

        static int aiCell(IRoundLogic logic) => ((Turn)logic.GetAITurn()).Cell;

        [Fact]
        public void NaughtsEndsWithALineOrAFullBoard()
        {
            // Player 1 holds 0, 2, 3 and 7, player 2 holds 1, 4, 5 and 6: there is no line, only
            // cell 8 is free, and player 1 is to move.
            var open = play(Mode.Naughts, 0, 1, 2, 4, 3, 5, 7, 6);
            Assert.Equal(new[] { "Cross" }, open.GetHand(1).GetCards());
            Assert.Equal(new[] { "Naught" }, open.GetHand(2).GetCards());
            Assert.Null(open.WinnerID);
            Assert.Equal(1, open.CurrentHandID);
            Assert.False(open.CanMakeTurn(new Turn(1, 6)));
            Assert.True(open.CanMakeTurn(new Turn(1, 8)));

            // Player 1 completes the top row 0, 1, 2; the next game completes the left column 0,
            // 3, 6, and in the one after it player 2 completes the diagonal 2, 4, 6.
            var row = play(Mode.Naughts, 0, 3, 1, 4, 2);
            Assert.Equal(1, row.WinnerID);
            Assert.Equal(new[] { 1, 0 }, scores(row));
            Assert.Equal(1, play(Mode.Naughts, 0, 1, 3, 2, 6).WinnerID);
            var diagonal = play(Mode.Naughts, 0, 2, 1, 4, 8, 6);
            Assert.Equal(2, diagonal.WinnerID);
            Assert.Equal(new[] { 0, 1 }, scores(diagonal));

            // Player 1 fills 8 without making a line; a full board with no winner gives WinnerID
            // -1, not null.
            var tie = play(Mode.Naughts, 0, 1, 2, 4, 3, 5, 7, 6, 8);
            Assert.Equal(-1, tie.WinnerID);
            Assert.Equal(new[] { 0, 0 }, scores(tie));
        }

        [Fact]
        public void NaughtsComputerWinsElseBlocks()
        {
            // Player 2 has no line to finish, so it takes 2 to stop player 1's 0, 1.
            Assert.Equal(2, aiCell(play(Mode.Naughts, 0, 3, 1)));
            // Player 2 can finish 3, 4, 5, and it does so rather than block player 1 at 2.
            Assert.Equal(5, aiCell(play(Mode.Naughts, 0, 3, 1, 4, 8)));
        }

        [Fact]
        public void CrossesCompletingALineLoses()
        {
            // Crosses on 0 1 3 5 7: of the free cells only 8 completes no line.
            var logic = play(Mode.Crosses, 0, 1, 3, 5, 7);
            Assert.Equal(new[] { "Cross" }, logic.GetHand(1).GetCards());
            Assert.Equal(new[] { "Cross" }, logic.GetHand(2).GetCards());
            Assert.Null(logic.WinnerID);
            Assert.Equal(2, logic.CurrentHandID);
            Assert.Equal(8, aiCell(logic));
            // With every free cell completing a line the computer still moves.
            Assert.Contains(aiCell(play(Mode.Crosses, 0, 1, 3, 5, 7, 8)), new[] { 2, 4, 6 });

            // Back on the first round, player 2 takes 2 and completes 0, 1, 2, so player 1 wins.
            logic.MakeTurn(new Turn(2, 2));
            Assert.Equal(1, logic.WinnerID);
            Assert.Equal(new[] { 1, 0 }, scores(logic));
        }

        [Fact]
        public void TurnStringRoundTrip()
        {
            var turn = new Rules(Mode.Naughts).CreateTurn();
            // CreateTurn gives an empty turn; setting Value rebuilds it, and the string form is
            // just the cell number.
            turn.Value = new Turn(1, 7).Value;
            Assert.Equal(7, ((Turn)turn).Cell);
            Assert.Equal("7", turn.Value);
        }

        /// <summary>
        /// A local round through App on the device stand-in: both hands show their marks, a taken cell is
        /// refused with the message, the human taps free cells until the round ends with a winner (or a tie in
        /// Naughts; a full board of crosses always holds a line), scores are 1 for the winner and 0 for the
        /// other, and Next game starts round #2.
        /// </summary>
        [Theory]
        [InlineData("TicTacToe", "Cross Naught")]
        [InlineData("crosses", "Cross Cross")]
        public void LocalRoundIsPlayedThroughThePage(string game, string marks)
        {
            // No seed is given, so the computer's picks vary and the loop below reads the screen
            // afresh each time.
            var phone = TestApp.StartLocalGame($"\"player_name\":\"Tom\",\"game_name\":\"{game}\"");
            try
            {
                var screen = phone.WaitFor("TicTacToeTable");
                var hands = screen.Substring(0, screen.IndexOf("TicTacToeTable"));
                Assert.Equal(marks, string.Join(" ", Regex.Matches(hands, @"Card=(\w+)").Select(m => m.Groups[1].Value).OrderBy(m => m)));

                var refused = false;
                for (var deadline = DateTime.UtcNow.AddSeconds(30); !(screen = phone.Screen).Contains("Next game"); Thread.Sleep(50))
                {
                    Assert.True(DateTime.UtcNow < deadline, screen);
                    var cells = Regex.Matches(screen.Substring(screen.IndexOf("TicTacToeTable")), @"\[(\d+) CardView Card=(\w+)").Take(9);
                    var taken = cells.FirstOrDefault(cell => cell.Groups[2].Value != "Empty");
                    refused |= screen.Contains("It is not your turn.");
                    // On the human's turn the first tap goes to a taken cell to draw the refusal;
                    // after that, or while no cell is taken, the first empty cell is tapped.
                    if (screen.Contains("Tom (bg"))
                        phone.Send("tap " + (refused || taken == null ? cells.First(cell => cell.Groups[2].Value == "Empty") : taken).Groups[1].Value);
                }
                Assert.True(refused);
                var winner = Regex.Match(screen, @"(\w+) won round #1").Groups[1].Value;
                // An empty winner name means there is no winner line, which is allowed only as a
                // Naughts tie.
                Assert.True(winner != "" || game == "TicTacToe" && screen.Contains("Round #1 is tied"), screen);
                foreach (var name in new[] { "Tom", "Ziggy" })
                    Assert.Contains($"\n{name}  {(name == winner ? 1 : 0)}  {(name == winner ? 1 : 0)}\n", screen);

                phone.Send($"tap {phone.Number("Next game")}");
                phone.WaitFor("Round #2");
            }
            finally
            {
                phone.Quit();
            }
        }
    }
}
