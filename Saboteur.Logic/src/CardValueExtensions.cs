/*
 * Edge tests on the flag sets of sides, which CardValue uses to check a card against its four
 * neighbours, where a null neighbour means there is no card on that side. The file also mirrors a
 * route for rotation, counts tool flags and tells which roles count as diggers.
 */
namespace Saboteur.Logic
{
	public static class CardValueExtensions
	{
		/// <summary>
		/// A neighbour links when its facing side and this card's side toward it are both open,
		/// such as a left neighbour with Right and this card with Left; one link is enough.
		/// </summary>
		public static bool HasConnection(this BoardPath value, BoardPath? left, BoardPath? top, BoardPath? right, BoardPath? bottom) =>
			left.HasValue && left.Value.HasFlag(BoardPath.Right) && value.HasFlag(BoardPath.Left)
				|| top.HasValue && top.Value.HasFlag(BoardPath.Bottom) && value.HasFlag(BoardPath.Top)
				|| right.HasValue && right.Value.HasFlag(BoardPath.Left) && value.HasFlag(BoardPath.Right)
				|| bottom.HasValue && bottom.Value.HasFlag(BoardPath.Top) && value.HasFlag(BoardPath.Bottom);

		/// <summary>
		/// A neighbour clashes when its facing side and this card's side disagree, one open and the
		/// other closed; absent neighbours never clash.
		/// </summary>
		public static bool HasIntersection(this BoardPath value, BoardPath? left, BoardPath? top, BoardPath? right, BoardPath? bottom) =>
			left.HasValue && ((BoardPath)left).HasFlag(BoardPath.Right) != value.HasFlag(BoardPath.Left)
				|| top.HasValue && top.Value.HasFlag(BoardPath.Bottom) != value.HasFlag(BoardPath.Top)
				|| right.HasValue && right.Value.HasFlag(BoardPath.Left) != value.HasFlag(BoardPath.Right)
				|| bottom.HasValue && bottom.Value.HasFlag(BoardPath.Top) != value.HasFlag(BoardPath.Bottom);

		/// <summary>
		/// Only routes without Center are checked, and such a route may not point an open side at
		/// an absent neighbour.
		/// </summary>
		public static bool HasOpenDeadEnd(this BoardPath value, BoardPath? left, BoardPath? top, BoardPath? right, BoardPath? bottom) =>
			!value.HasFlag(BoardPath.Center)
				&& (left == null && value.HasFlag(BoardPath.Left)
					|| top == null && value.HasFlag(BoardPath.Top)
					|| right == null && value.HasFlag(BoardPath.Right)
					|| bottom == null && value.HasFlag(BoardPath.Bottom));

		/// <summary>
		/// Mirrors both axes and keeps every other bit, so Left | Bottom | Center becomes Right |
		/// Top | Center.
		/// </summary>
		public static BoardPath Rotate(this BoardPath value)
		{
			var rotated = BoardPath.NoPath;

			if (value.HasFlag(BoardPath.Left))
				rotated |= BoardPath.Right;

			if (value.HasFlag(BoardPath.Right))
				rotated |= BoardPath.Left;

			if (value.HasFlag(BoardPath.Top))
				rotated |= BoardPath.Bottom;

			if (value.HasFlag(BoardPath.Bottom))
				rotated |= BoardPath.Top;

			return (value & ~(BoardPath.Left | BoardPath.Top | BoardPath.Right | BoardPath.Bottom)) | rotated;
		}

        public static int InstrumentsCount(this Instrument value)
        {
            var result = 0;

            if (value.HasFlag(Instrument.Lamp))
                result++;

            if (value.HasFlag(Instrument.Pike))
                result++;

            if (value.HasFlag(Instrument.Truck))
                result++;

            return result;
        }

        /// <summary>
        /// Counts the tools set in Instrument.All that are missing from value.
        /// </summary>
        public static int BrokenInstrumentsCount(this Instrument value) =>
            Instrument.All.InstrumentsCount() - value.InstrumentsCount();

        /// <summary>
        /// Boss counts as a digger, while Saboteur, Trader and Geologist do not.
        /// </summary>
        public static bool IsDigger(this Role role) =>
            role == Role.Digger
                || role == Role.BlueDigger
                || role == Role.GreenDigger
                || role == Role.Boss;
    }
}
