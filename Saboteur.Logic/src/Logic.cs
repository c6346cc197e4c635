/*
 * Runs one Saboteur round on top of the shared game base. The constructor lays the entrance and
 * three finish cards on a new board, records which finish row holds gold, and gives the player IDs
 * and role cards to a SaboteurAI that holds the same board reference. Each MakeTurn passes the
 * turn to the AI, which writes cards onto that shared board. It then refills the mover's hand and
 * recomputes the distance to every finish cell. From that it sets WinnerID when gold is connected
 * or all hands are empty. Scores then follow from each player's role and whether gold was reached.
 */
using System;
using System.Diagnostics;
using System.Linq;
using BoardGames;

namespace Saboteur.Logic
{
    public class Logic : LogicImpl<Deck>
    {
        public const int FinishColumn = 8;

        public Logic(GameSettings settings, Round round, RulesMode mode) : base( settings, round, 6)
        {
            board = new Board();
            finishColumnDistance = new int[Board.RowsCount];

            board.SetCell(0, 6, CardValue.Enter);
            // The three finish cards sit in column 8, two rows apart: rows 4, 6 and 8. The
            // entrance is at column 0 in the middle row 6.
            board.SetCell(FinishColumn, 4, Deck.FinishCard(0));
            board.SetCell(FinishColumn, 6, Deck.FinishCard(1));
            board.SetCell(FinishColumn, 8, Deck.FinishCard(2));

            for ( int row = 0; row < Board.RowsCount; ++row)
            {
                // int.MaxValue marks every finish cell as unconnected until the first
                // updateFinishColumnDistance call replaces these values.
                finishColumnDistance[row] = int.MaxValue;
                if (board.GetCell(FinishColumn, row)?.PathItem == BoardPathItem.Gold)
                    goldRow = row;
            }

            // The i-th player gets role card i, so roles follow the order of players.
            var playerIdRoles = players.Select(
                ( player, i) => ValueTuple.Create(player.ID, Deck.RoleCard(i)));

            // The AI receives the board reference itself, not a copy, so its MakeTurn changes what
            // GetBoardCard and the distance calculation see.
            ai = new SaboteurAI( board, playerIdRoles, mode);
        }

        public CardValue GetBoardCard( int column, int row)
        {
            return board.GetCell(column, row);
        }

        public Role GetRoleById( int id)
        {
            return ai.PlayerRole( id);
        }

        public bool HasBrokenInstruments( int id)
        {
            // True if any one of lamp, pike or truck is missing from the player's set.
            return GetInstrumentsById(id) != Instrument.All;
        }

        public Instrument GetInstrumentsById( int id)
        {
            return ai.PlayerInstruments( id);
        }

        public RulesMode Mode { get => ai.Mode; }

        public override ITurn GetAITurn()
        {
            return ai.SelectTurn(CurrentHandID, (Hand<CardValue>) CurrentHand);
        }

        public override int GetPlayerScore( int playerId)
        {
            switch ( GetRoleById(playerId))
            {
                case Role.Digger:
                case Role.BlueDigger:
                case Role.GreenDigger:
                case Role.Boss:
                case Role.Trader:
                    // If gold was reached, the player whose turn reached it scores 2 and every
                    // other digger-type role scores 1; otherwise they score 0.
                    return isGoldFound ? ( playerId == WinnerID ? 2 : 1) : 0;

                case Role.Saboteur:
                    return !isGoldFound ? 4 : 0;

                case Role.Geologist:
                    return 1;

                default:
                    Trace.Assert(false);
                    return 0;
            }
        }

        public override void MakeTurn(ITurn _turn)
        {
            var turn = (Turn) _turn;

            // This must run before updateFinishColumnDistance, because the AI places the card on
            // the board that the distances are measured on.
            ai.MakeTurn( turn);

            // Remove card from player's hand & add a card from the deck (if deck is not empty).
            var hand = (Hand<CardValue>) GetHand( turn.UserID);
            hand.RemoveCard( turn.Card);

            if (Deck.Length > 0)
                hand.AddCard( Deck.DrawCard());

            updateFinishColumnDistance();
            if (isGoldFound)
            {
                // CurrentHandID is still the mover here, since currentHandIndex advances only at
                // the end. A digger who completes the path wins; otherwise WinnerID is -1.
                WinnerID = GetRoleById( CurrentHandID).IsDigger() ? CurrentHandID : -1;
            }
            else if (players.Sum( player => GetHand( player.ID).GetCards().Count) == 0)
            {
                // Once every hand is empty without gold, the saboteur wins. SaboteurID gives -1 if
                // no player holds that role.
                WinnerID = ai.SaboteurID();
            }

            currentHandIndex = ( currentHandIndex + 1) % players.Count;
        }

        void updateFinishColumnDistance()
        {
            var dc = new DistanceCalculator( board);
            dc.Process();

            for (int i = 0; i < Board.RowsCount; ++i)
            {
                // Distance 0 means a path connects that finish cell. Its row is then dropped from
                // every player's list of possible gold rows.
                finishColumnDistance[ i] = dc.GetDistance( FinishColumn, i);
                if (finishColumnDistance[i] == 0)
                    ai.RemovePossibleFinishRow( i);
            }
        }

        bool isGoldFound => finishColumnDistance[ goldRow] == 0;

        public bool CanMakeTurn(Turn turn)
        {
            // AllowAnyCardPlay skips the AI's validity check entirely.
            return AllowAnyCardPlay || ai.CanMakeTurn( turn);
        }

        public bool FinishCellHasPath(int column, int row)
        {
            Trace.Assert( column == FinishColumn);
            // column always = FinishColumn.
            return finishColumnDistance[ row] == 0;
        }

        int goldRow;
        Board board;
        int[] finishColumnDistance;
        SaboteurAI ai;
    }
}
