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
        private int[,] distance = new int[Board.ColumnsCount, Board.RowsCount];
        private int startColumn, startRow;
        private List<(int, int)> processedCells = new List<(int, int)>();

        public DistanceCalculator(Board board)
        {
            this.board = board;

            for (var column = 0; column < distance.GetLength(0); column++)
                for (var row = 0; row < distance.GetLength(1); row++)
                {
                    // int.MaxValue means not reached.
                    distance[column, row] = int.MaxValue;

                    // If no entrance is found, the start stays at cell (0, 0).
                    if (CardValue.Enter.Equals(board.GetCell(column, row)))
                    {
                        startColumn = column;
                        startRow = row;
                    }
                }

            distance[startColumn, startRow] = 0;
        }

        public void Process()
        {
            var currentIndex = 0;

            processedCells.Add((startColumn, startRow));

            while (currentIndex < processedCells.Count)
            {
                var (column, row) = processedCells[currentIndex];
                var currentDistance = distance[column, row];
                var cell = board.GetCell(column, row);
                // A cell with no card counts as open on every side, so the walk can go on through
                // empty cells.
                var cellPath = cell?.Path1 ?? BoardPath.AllDeadEnds;
                cellPath |= cell?.Path2 ?? 0;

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

        public int GetDistance(int column, int row) => distance[column, row];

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
                if (currentDistance + 1 < distance[column, row])
                {
                    processedCells.Add((column, row));
                    distance[column, row] = currentDistance + 1;
                }
            }
            else if (processedCell.GetCardSuit() == CardSuit.Path && processedCell.MergedPath.HasFlag(requiredPath))
            {
                // A connected path card takes the same distance, e.g. entrance 0, path card 0,
                // next empty cell 1.
                if (currentDistance < distance[column, row])
                {
                    processedCells.Add((column, row));
                    distance[column, row] = currentDistance;
                }
            }
            else if (processedCell?.GetCardSuit() == CardSuit.Finish)
            {
                // Finish cards record the distance but are never queued, so the walk stops at
                // them.
                distance[column, row] = Math.Min(distance[column, row], currentDistance);
            }
        }
    }
}
