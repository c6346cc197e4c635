using System;
using System.Collections.Generic;

namespace Saboteur.Logic
{
    /// <summary>
    /// Breadth-first walk from the entrance over placed paths. A step onto an empty cell costs one,
    /// and moving along connected path cards costs nothing.
    /// </summary>
    class DistanceCalculator
    {
        private Board board;
        // The last index is the route: 0 for an empty cell or a card's Path1, 1 for its Path2.
        private int[,,] distance = new int[Board.ColumnsCount, Board.RowsCount, 2];
        private int startColumn, startRow;
        private List<(int, int, int)> processedCells = new List<(int, int, int)>();

        public DistanceCalculator(Board board)
        {
            this.board = board;

            for (var column = 0; column < distance.GetLength(0); column++)
                for (var row = 0; row < distance.GetLength(1); row++)
                {
                    // int.MaxValue means not reached.
                    distance[column, row, 0] = distance[column, row, 1] = int.MaxValue;

                    // If no entrance is found, the start stays at cell (0, 0).
                    if (CardValue.Enter.Equals(board.GetCell(column, row)))
                    {
                        startColumn = column;
                        startRow = row;
                    }
                }

            distance[startColumn, startRow, 0] = 0;
        }

        public void Process()
        {
            var currentIndex = 0;

            processedCells.Add((startColumn, startRow, 0));

            while (currentIndex < processedCells.Count)
            {
                var (column, row, route) = processedCells[currentIndex];
                var currentDistance = distance[column, row, route];
                var cell = board.GetCell(column, row);
                // A cell with no card counts as open on every side, so the walk can go on through
                // empty cells; on a card it goes on only along the route it came in by.
                var cellPath = (route == 0 ? cell?.Path1 : cell?.Path2) ?? BoardPath.AllDeadEnds;

                if (cellPath.HasFlag(BoardPath.Right))
                    setDistance(column + 1, row, currentDistance, BoardPath.Left);

                if (cellPath.HasFlag(BoardPath.Left))
                    setDistance(column - 1, row, currentDistance, BoardPath.Right);

                if (cellPath.HasFlag(BoardPath.Bottom))
                    setDistance(column, row + 1, currentDistance, BoardPath.Top);

                if (cellPath.HasFlag(BoardPath.Top))
                    setDistance(column, row - 1, currentDistance, BoardPath.Bottom);

                currentIndex++;
            }
        }

        public int GetDistance(int column, int row) => distance[column, row, 0];

        private void setDistance(int column, int row, int currentDistance, BoardPath requiredPath)
        {
            // Cells off the board are skipped.
            if (column < 0 || row < 0 || column >= Board.ColumnsCount || row >= Board.RowsCount)
                return;

            var processedCell = board.GetCell(column, row);

            if (processedCell == null )
            {
                // Empty cell: one more than the cell it was reached from; queued again only if the
                // distance gets shorter.
                if (currentDistance + 1 < distance[column, row, 0])
                {
                    processedCells.Add((column, row, 0));
                    distance[column, row, 0] = currentDistance + 1;
                }
            }
            else if (processedCell.GetCardSuit() == CardSuit.Path && processedCell.MergedPath.HasFlag(requiredPath))
            {
                // A connected path card takes the same distance, e.g. entrance 0, path card 0,
                // next empty cell 1. Of two routes only the one with the side reached is walked, and
                // a route with no centre is a dead end that stops the walk.
                var route = processedCell.Path1.Value.HasFlag(requiredPath) ? 0 : 1;
                if ((route == 0 ? processedCell.Path1 : processedCell.Path2).Value.HasFlag(BoardPath.Center) && currentDistance < distance[column, row, route])
                {
                    processedCells.Add((column, row, route));
                    distance[column, row, route] = currentDistance;
                }
            }
            else if (processedCell?.GetCardSuit() == CardSuit.Finish)
            {
                // Finish cards record the distance but are never queued, so the walk stops at
                // them.
                distance[column, row, 0] = Math.Min(distance[column, row, 0], currentDistance);
            }
        }
    }
}
