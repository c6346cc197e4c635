/*
 * Holds the 13 by 13 grid of placed cards, with null for an empty cell, and decides whether a path
 * card may be laid in an empty cell by testing it against its four neighbours with the CardValue
 * edge checks. Gold and Rocks finish cards are hidden from those checks, so next to them a side
 * counts as facing an absent neighbour.
 */
using System.Diagnostics;

namespace Saboteur.Logic
{
	public class Board
	{
		public const int ColumnsCount = 13;
		public const int RowsCount = 13;

		private CardValue[,] cells = new CardValue[ColumnsCount, RowsCount];

		public CardValue GetCell(int column, int row) => cells[column, row];
		public void SetCell(int column, int row, CardValue card) => cells[column, row] = card;

		/// <summary>
		/// Array.Clone is shallow, so the copy gets its own grid but shares the card objects with
		/// this board.
		/// </summary>
		public Board Clone() => new Board() { cells = (CardValue[,])cells.Clone() };

		public bool IsValidPath(int column, int row, CardValue card)
		{
			Trace.Assert(card.Path1.HasValue);

			if (GetCell(column, row) != null)
				return false;

			// Cells off the edge of the grid come back as null, the same as empty cells.
			var (left, top, right, bottom) = getAdjacentCards(column, row);

			return card.HasConnection(left, top, right, bottom)
				&& !card.HasIntersection(left, top, right, bottom)
				&& !card.HasOpenDeadEnd(left, top, right, bottom);
		}

		private (CardValue, CardValue, CardValue, CardValue) getAdjacentCards(int column, int row)
		{
			var left = column > 0 ? pathCard(column - 1, row) : null;
			var top = row > 0 ? pathCard(column, row - 1) : null;
			var right = column + 1 < ColumnsCount ? pathCard(column + 1, row) : null;
			var bottom = row + 1 < RowsCount ? pathCard(column, row + 1) : null;

			return (left, top, right, bottom);
		}

		private CardValue pathCard(int column, int row)
		{
			var cell = GetCell(column, row);
			return cell?.PathItem == BoardPathItem.Gold || cell?.PathItem == BoardPathItem.Rocks ? null : cell;
		}
	}
}
