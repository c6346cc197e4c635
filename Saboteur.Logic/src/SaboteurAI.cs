/*
 * Models a round for decisions and bookkeeping. Each player has a role, a set of working
 * instruments and a list of finish rows it still thinks may hold gold. There is one shared board
 * and at most one saboteur suspect. MakeTurn applies a turn to the board or to a player's
 * instruments, then updates the suspect. SelectTurn lists candidate turns, plays each on a clone
 * and scores the result with getMark, which measures how far the gold candidates are. Diggers pick
 * the lowest score and saboteurs the highest, with a random choice among ties.
 */
using BoardGames;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Saboteur.Logic
{
    class SaboteurAI
    {
        public SaboteurAI( Board board, IEnumerable< ( int id, Role role)> playerIdRoles, RulesMode mode)
        {
            this.board = board;
            Mode = mode;

            // At start every finish row is a gold candidate.
            var goldPosition = findGoldRows();

            // Each player gets a copy of the rows, since a map narrows only its player's guess.
            foreach (var ( id, role) in playerIdRoles)
            {
                players.Add( id, new Player( role, Instrument.All, new List< int>( goldPosition)));
            }
        }

        SaboteurAI() { }

        SaboteurAI clone()
        {
            // The board is cloned so that trial turns in selectTurn never change the real board.
            // Each player's row list is copied for the same reason.
            var newAi = new SaboteurAI {board = this.board.Clone(), saboteurSuspect = this.saboteurSuspect};

            foreach (var id in players.Keys)
            {
                var rows = new List< int>();
                rows.AddRange( players[ id].PossibleFinishRows);

                var player = new Player( players[id].Role, players[id].Instruments, rows);

                newAi.players.Add( id, player);
            }

            return newAi;
        }

        private List< int> findGoldRows()
        {
            var result = new List<int>();

            for ( int row = 0; row < Board.RowsCount; ++row)
            {
                if (board.GetCell( Logic.FinishColumn, row)?.GetCardSuit() == CardSuit.Finish)
                    result.Add( row);
            }

            return result;
        }

        public Role PlayerRole( int id)
        {
            return players[ id].Role;
        }

        public Instrument PlayerInstruments( int id)
        {
            return players[ id].Instruments;
        }

        public int SaboteurID()
        {
            foreach (var id in players.Keys)
            {
                if (players[id].Role == Role.Saboteur)
                    return id;
            }
            return -1; // Should not happen!
        }

        public void RemovePossibleFinishRow( int row)
        {
            // Called when a finish cell becomes connected, because its content is then known to
            // every player.
            foreach (var player in players.Values)
                player.PossibleFinishRows.Remove( row);
        }

        public bool CanMakeTurn( Turn turn)
        {
            // Row -1 covers discards and instrument turns, which are always allowed here.
            if (turn.Row == -1)
                return true;

            if (turn.Card.Path1 != null) // board card requiring target position
                return PlayerInstruments( turn.UserID) == Instrument.All && board.IsValidPath( turn.Column, turn.Row, turn.BoardCard);

            var cell = board.GetCell(turn.Column, turn.Row);
            switch ( turn.Card.Action.Value)
            {
                case BoardAction.Rockfall:
                    // Rockfall needs an occupied cell that is neither a finish card with gold or
                    // rocks nor the entrance.
                    return cell != null && ( cell.PathItem != BoardPathItem.Gold && cell.PathItem != BoardPathItem.Rocks) && !CardValue.Enter.Equals( cell);

                case BoardAction.Map:
                    return cell?.GetCardSuit() == CardSuit.Finish;

                default:
                    Trace.Assert(false);
                    return false;
            }
        }

        public void MakeTurn( Turn turn)
        {
            Trace.Assert( CanMakeTurn( turn));

            // The mark is taken before the turn is applied, so updateSaboteurSuspect can tell
            // whether this turn moved the gold further away for the mover.
            var markBefore = getMark( turn.UserID);

            if (turn.TargetUserID != -1)
            {
                makeInstrumentTurn(turn);
            }
            else if (turn.Row != -1)
            {
                makeBoardTurn( turn);
            }

            updateSaboteurSuspect( turn, markBefore);
        }

        private void makeInstrumentTurn( Turn turn)
        {
            Trace.Assert( turn.Card.Instrument.HasValue);

            var player = players[ turn.TargetUserID];

            if (turn.Card.Instrument.Value.HasFlag( Instrument.Sabotage))
            {
                // Sabotage cards carry the Sabotage bit plus the instrument bits they break. For
                // example, All (7) with a Pike|Sabotage card (10) gives 7 & ~10 = 5, which is
                // Lamp|Truck. A repair card instead ORs its bits back in.
                player.Instruments &= ~turn.Card.Instrument.Value;
            }
            else
                player.Instruments |= turn.Card.Instrument.Value;
        }

        private void makeBoardTurn( Turn turn)
        {
            Trace.Assert(turn.Card.IsBoardCard);

            if (turn.Card.Path1 != null)
            {
                // BoardCard is the rotated form when Rotate is set, so the board stores the card's
                // real orientation.
                board.SetCell(turn.Column, turn.Row, turn.BoardCard);
            }
            else // Non-path card
            {
                Trace.Assert(turn.Card.Action != null);

                switch (turn.Card.Action.Value)
                {
                    case BoardAction.Rockfall:
                        board.SetCell(turn.Column, turn.Row, null);
                        break;

                    case BoardAction.Map:
                        var cell = board.GetCell(turn.Column, turn.Row);

                        Trace.Assert(cell.PathItem != null);
                        switch (cell.PathItem)
                        {
                            case BoardPathItem.Gold:
                                var player = players[turn.UserID];
                                // A map that finds gold leaves that row as the only candidate, but
                                // only for the player who looked.
                                player.PossibleFinishRows = new List< int>() {turn.Row};
                                break;

                            case BoardPathItem.Rocks:
                                // Rocks rule out that row for the looking player alone. Other
                                // players keep it until the cell is connected.
                                players[turn.UserID].PossibleFinishRows.Remove(turn.Row);
                                break;

                            default:
                                Trace.Assert(false);
                                break;
                        }

                        break;


                    default:
                        Trace.Assert(false);
                        break;
                }
            }
        }

        /// <summary>
        /// The suspect becomes the mover if they placed a dead end on the board, or sabotaged
        /// anyone other than the current suspect. Otherwise the mover becomes the suspect only if
        /// their own mark rose, meaning their nearest gold candidates got further away. Sabotaging
        /// the current suspect falls through to that mark check.
        /// </summary>
        private void updateSaboteurSuspect( Turn turn, int markBefore)
        {
            if (turn.Card.GetCardSuit() == CardSuit.DeadEnd && turn.Row != -1)
            {
                saboteurSuspect = turn.UserID;
                return;
            }

            if (turn.Card.GetCardSuit() == CardSuit.Sabotage && turn.TargetUserID != -1)
            {
                if (turn.TargetUserID != saboteurSuspect)
                {
                    saboteurSuspect = turn.UserID;
                    return;
                }
            }

            if (getMark( turn.UserID) > markBefore)
            {
                saboteurSuspect = turn.UserID;
            }
        }

        public Turn SelectTurn( int userId, IEnumerable< CardValue> cards)
        {
            var turns = new List< Turn>();
            // Each card gets a discard turn here and again inside the loop. Board, repair and
            // sabotage candidates are added per card after that.
            turns.AddRange( cards.Select( card => new Turn( userId, card)));

            foreach (var card in cards)
            {
                turns.Add( new Turn( userId, card));

                addBoardTurns(turns, userId, card);
                addRepairTurns( turns, userId, card);
                addSabotageTurns( turns, userId, card);
            }

            return selectTurn( turns, userId);
        }

        private Turn selectTurn( List<Turn> turns, int userId)
        {
            Trace.Assert(turns.Count > 0);

            var goodTurns = new List< Turn>();
            int? bestMark = null;

            Role role = PlayerRole( userId);
            var markBefore = getMark( userId);
            // For a saboteur a mark above 450 means the gold is already far off. For example,
            // candidate distances [4, 6, 8] give 400 + 60 + 8 = 468. Then only discards and map
            // turns are kept.
            var shouldOnlyDiscardOrMap = role == Role.Saboteur && markBefore > 450;

            foreach (var turn in turns)
            {
                var ai = clone();

                // A map changes no distances, so it is not simulated. getTurnMarkAddition alone
                // decides its value.
                if (turn.Card.Action != BoardAction.Map)
                    ai.MakeTurn(turn);

                var mark = ai.getMark(userId) + getTurnMarkAddition( role, turn);

                var shouldIgnore = shouldOnlyDiscardOrMap && ( turn.Row != -1 || turn.TargetUserID != -1) && turn.Card.Action != BoardAction.Map;
                var txt = shouldIgnore ? "(ignore)": "";
                TraceExt.WriteLine( $"AI Turn {txt} {turn.BoardCard} ({turn.Column}, {turn.Row}): {mark}");

                if (shouldIgnore)
                    continue;
                
                // A better mark, lower for diggers and higher for a saboteur, empties the tie list
                // before this turn is added.
                if (bestMark == null || role.IsDigger() && mark < bestMark || role == Role.Saboteur && mark > bestMark)
                {
                    goodTurns.Clear();
                    bestMark = mark;
                }
                if (mark == bestMark)
                    goodTurns.Add( turn);
            }

            Trace.Assert(goodTurns.Count > 0);
            // A random choice among equal marks keeps the AI from always picking the first
            // candidate.
            return goodTurns[ Extensions.Rnd.Next(goodTurns.Count)];
        }

        int getTurnMarkAddition( Role role, Turn turn)
        {
            if (turn.Card.Action == BoardAction.Map && turn.Row != -1)
            {
                // A map shifts the mark by 10 in each side's favoured direction, lower for diggers
                // and higher for a saboteur. This makes it win over turns that do not change
                // distances.
                return role.IsDigger() ? -10 : 10;
            }
            if (turn.Row == -1)
            {
                // A 1-point nudge so a digger prefers to discard a dead end and a saboteur prefers
                // to discard a path card.
                if (role.IsDigger() && turn.Card.GetCardSuit() == CardSuit.DeadEnd)
                    return -1;
                if (role == Role.Saboteur && turn.Card.GetCardSuit() == CardSuit.Path)
                    return +1;
            }

            return 0; // No additional mark.
        }

        /// <summary>
        /// Every candidate row needs at least one entry, or rowDistance[0] throws. Capped distances
        /// are weighted so the nearest row dominates. For example, distances [3, 5] with one broken
        /// instrument give [4, 6], so 400 + 60 = 460. The score then drops by 10 for each
        /// instrument the suspect has lost.
        /// </summary>
        private int getMark( int userId)
        {
            var rowDistance = new List< int>();

            var dc = new DistanceCalculator(board);
            dc.Process();

            int instrumentsAdd = getInstrumentsDistanceAdd();

            foreach (int row in players[ userId].PossibleFinishRows)
            {
                rowDistance.Add(distanceWithInstruments(dc.GetDistance(Logic.FinishColumn, row), instrumentsAdd));
            }
            rowDistance.Sort();

            int mark = Math.Min(rowDistance[ 0], 30) * 100; // The mark depends only on the row with minimal distance.
            if (rowDistance.Count > 1)
                mark += Math.Min(rowDistance[ 1], 10) * 100 / 10; // Take into account the 2nd row if no path exists to the 1st one.
            if (rowDistance.Count > 2)
                mark += Math.Min( rowDistance[ 2], 10); // 3rd row has minor value.

            if( saboteurSuspect != null)
                mark -= 10 * players[saboteurSuspect.Value].Instruments.BrokenInstrumentsCount();

            return mark;
        }

        private static int distanceWithInstruments(int distance, int instrumentsAdd)
        {
            // A connected row stays 0. Any other distance grows by the number of broken
            // instruments, because broken players cannot build paths.
            return ( distance != 0) ? distance + instrumentsAdd : 0;
        }

        private int getInstrumentsDistanceAdd()
        {
            int instrumentsAdd = 0;
            foreach ( int id in players.Keys)
            {
                // The suspect's broken instruments are left out here, since they lower the mark in
                // getMark instead.
                if (id != saboteurSuspect)
                    instrumentsAdd += players[id].Instruments.BrokenInstrumentsCount();
            }

            return instrumentsAdd;
        }

        void addBoardTurns( List<Turn> result, int userId, CardValue card)
        {
            // A player who is missing any instrument gets no board turns. Non-saboteurs are never
            // offered dead ends.
            if (PlayerInstruments(userId) != Instrument.All)
                return;

            var cs = card.GetCardSuit();
            if (cs == CardSuit.DeadEnd && PlayerRole( userId) != Role.Saboteur)
                return;

            if (!card.IsBoardCard)
                return;

            // Place a card on any not used position.
            for (int startColumn = 0; startColumn < Board.ColumnsCount; ++startColumn)
                for (int startRow = 0; startRow < Board.RowsCount; ++startRow)
                {
                    {
                        var turn = new Turn(userId, card, startColumn, startRow, false);
                        if (CanMakeTurn(turn))
                            result.Add(turn);
                    }
                    // Only path and dead-end cards are also tried rotated, because action cards
                    // have no orientation.
                    if (cs == CardSuit.DeadEnd || cs == CardSuit.Path)
                    {
                        var turn = new Turn(userId, card, startColumn, startRow, true);
                        if (CanMakeTurn(turn))
                            result.Add(turn);
                    }
                }
        }

        void addRepairTurns(List<Turn> result, int userId, CardValue card)
        {
            if (card.GetCardSuit() != CardSuit.Repair)
                return;

            foreach (var id in players.Keys)
            {
                // With HasFlag, a two-instrument repair card is offered whenever the player lacks
                // either instrument.
                if (PlayerInstruments(id).HasFlag( card.Instrument.Value))
                    continue;

                // A player can always repair themselves. A digger may also repair anyone except
                // the suspect, and other roles repair only themselves.
                if (id != userId && (!PlayerRole( userId).IsDigger() || id == saboteurSuspect))
                    continue;

                result.Add( new Turn( userId, card, id));
            }
        }

        void addSabotageTurns(List<Turn> result, int userId, CardValue card)
        {
            var cs = card.GetCardSuit();
            if (cs != CardSuit.Sabotage)
                return;

            IEnumerable<int> targetUserIds = new int[0];
            switch (PlayerRole(userId))
            {
                case Role.Saboteur:
                    targetUserIds = players
                        .Where(pair => pair.Key != userId)
                        .Select(pair => pair.Key);
                    break;

                case Role.Digger:
                case Role.BlueDigger:
                case Role.GreenDigger:
                case Role.Boss:
                    // Diggers sabotage only a known suspect other than themselves. Roles not
                    // listed in this switch get no targets.
                    if (saboteurSuspect != null && saboteurSuspect != userId)
                        targetUserIds = new[] { saboteurSuspect.Value };
                    break;
            }

            foreach (var targetUserId in targetUserIds)
            {
                // The Sabotage bit is masked out, so the target must still have every instrument
                // the card would break. For example, a Lamp|Sabotage card needs the target to have
                // Lamp.
                if (PlayerInstruments(targetUserId).HasFlag( card.Instrument.Value & ~Instrument.Sabotage))
                    result.Add(new Turn(userId, card, targetUserId));
            }
        }

        public readonly RulesMode Mode;

        private class Player
        {
            public Player( Role role, Instrument instruments, List<int> rows)
            {
                Role = role;
                Instruments = instruments;
                PossibleFinishRows = rows;
            }
            // Player's data easy to compare for the AI purposes.

            public Role Role { get; private set; }
            /// <summary>
            /// Flags of the instruments that still work. All means the player can build.
            /// </summary>
            public Instrument Instruments;

            public List<int> PossibleFinishRows; // To reach GOLD.
        }

        Dictionary< int, Player> players = new Dictionary< int, Player>();

        /// <summary>
        /// ID of the player currently suspected, or null before any suspicious turn.
        /// </summary>
        private int? saboteurSuspect;

        Board board;
    }
}
