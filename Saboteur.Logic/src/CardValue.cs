/*
 * Models one card as a set of optional fields, where the fields that are set decide its kind, as
 * GetCardSuit works out. Path cards carry one or two routes of sides, and the edge checks compare
 * the union of a neighbour's routes with each route of this card. Cards compare and match field by
 * field, and ToString and Parse turn a card into six slash-separated pieces and back.
 */
using BoardGames;
using System;
using System.Diagnostics;

namespace Saboteur.Logic
{
	public class CardValue : IComparable, IParseable
	{
		/// <summary>
		/// Path1 is set on path and finish cards, and Path2 only on cards with a second route;
		/// Instrument, Role or Action mark the other kinds.
		/// </summary>
		public BoardPath? Path1 { get; private set; }
		public BoardPath? Path2 { get; private set; }
		public BoardPathItem? PathItem { get; private set; }
		public Instrument? Instrument { get; private set; }
		public Role? Role { get; private set; }
		public BoardAction? Action { get; private set; }

		/// <summary>
		/// The starting card has every side open plus Stairway; IsEnter matches only this exact
		/// combination, so the other Stairway cards are not the entrance.
		/// </summary>
		public static readonly CardValue Enter = new CardValue(BoardPath.AllPaths, BoardPathItem.Stairway);

		public CardValue(BoardPath path, BoardPathItem? item, BoardPath? path2 = null)
		{
			Path1 = path;
			Path2 = path2;
			PathItem = item;
		}

		public CardValue(Instrument instruments) => Instrument = instruments;
		public CardValue(Role role) => Role = role;
		public CardValue(BoardAction action) => Action = action;
		public CardValue() { }

		public CardSuit GetCardSuit()
		{
			// Finish is tested first, so Gold and Rocks cards, which also carry Path1, are never
			// Path cards; a path card is Path when either route has Center, and DeadEnd otherwise.
			if (PathItem == BoardPathItem.Gold || PathItem == BoardPathItem.Rocks)
				return CardSuit.Finish;

			if (Path1 != null)
				return MergedPath.HasFlag(BoardPath.Center)
					  ? CardSuit.Path
					  : CardSuit.DeadEnd;

			if (Instrument != null)
				return Instrument.Value.HasFlag(Saboteur.Logic.Instrument.Sabotage)
					  ? CardSuit.Sabotage
					  : CardSuit.Repair;

			if (Role != null)
				return CardSuit.Role;

			if (Action != null)
				return CardSuit.Special;

			Trace.Assert(false);
			return CardSuit.Path;
		}

		/// <summary>
		/// Orders field by field in declaration order, and Nullable.Compare puts an unset field
		/// before a set one, so a card without Path1 sorts before any path card. A non-CardValue
		/// argument throws on the cast.
		/// </summary>
		public int CompareTo(object obj)
		{
			var card = (CardValue)obj;
			int cmp;

			if ((cmp = Nullable.Compare(Path1, card.Path1)) != 0)
				return cmp;

			if ((cmp = Nullable.Compare(Path2, card.Path2)) != 0)
				return cmp;

			if ((cmp = Nullable.Compare(PathItem, card.PathItem)) != 0)
				return cmp;

			if ((cmp = Nullable.Compare(Instrument, card.Instrument)) != 0)
				return cmp;

			if ((cmp = Nullable.Compare(Role, card.Role)) != 0)
				return cmp;

			return Nullable.Compare(Action, card.Action);
		}

		public override bool Equals(object obj)
		{
			var card = obj as CardValue;

			if (card == null)
				return false;

			return Path1 == card?.Path1
					&& Path2 == card?.Path2
					&& PathItem == card?.PathItem
					&& Instrument == card?.Instrument
					&& Role == card?.Role
					&& Action == card?.Action;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public CardValue Clone()
		{
			if (Path1.HasValue)
				return new CardValue(Path1.Value, PathItem);

			if (Path2.HasValue)
				return new CardValue(Path2.Value, PathItem);

			if (Instrument.HasValue)
				return new CardValue(Instrument.Value);

			if (Role.HasValue)
				return new CardValue(Role.Value);

			if (Action.HasValue)
				return new CardValue(Action.Value);

			Trace.Assert(false);
			return null;
		}

		/// <summary>
		/// Turns the card half a turn: each route gets Left and Right swapped and Top and Bottom
		/// swapped, and a card without Path1 comes back as a Clone.
		/// </summary>
		public CardValue Rotate() =>
			Path1.HasValue
				 ? new CardValue(Path1.Value.Rotate(), PathItem, Path2?.Rotate())
				 : Clone();
		/// <summary>
		/// The union of both routes; reading it on a card without Path1 throws, since Path1.Value
		/// is taken.
		/// </summary>
		public BoardPath MergedPath => Path1.Value | (Path2 ?? 0);

		/// <summary>
		/// True only when Path1 links to some neighbour and Path2, if set, links to one as well.
		/// </summary>
		public bool HasConnection(CardValue left, CardValue top, CardValue right, CardValue bottom) =>
			Path1.HasValue
				 ? Path1.Value.HasConnection(left?.MergedPath, top?.MergedPath, right?.MergedPath, bottom?.MergedPath) && (Path2 == null ? true : ((BoardPath)Path2).HasConnection(left?.MergedPath, top?.MergedPath, right?.MergedPath, bottom?.MergedPath))
				 : false;

		public bool HasIntersection(CardValue left, CardValue top, CardValue right, CardValue bottom) =>
			MergedPath.HasIntersection(left?.MergedPath, top?.MergedPath, right?.MergedPath, bottom?.MergedPath);

		/// <summary>
		/// A dead end in either route is enough to make this true.
		/// </summary>
		public bool HasOpenDeadEnd(CardValue left, CardValue top, CardValue right, CardValue bottom) =>
			 (Path1.HasValue && Path1.Value.HasOpenDeadEnd(left?.MergedPath, top?.MergedPath, right?.MergedPath, bottom?.MergedPath))
				|| (Path2 == null ? false : ((BoardPath)Path2).HasOpenDeadEnd(left?.MergedPath, top?.MergedPath, right?.MergedPath, bottom?.MergedPath));

		public bool IsBoardCard =>
			Path1.HasValue 
				|| Action == BoardAction.Rockfall
				|| Action == BoardAction.Map;

		public bool IsEnter => Enter.Equals(this);

		/// <summary>
		/// An unset field becomes an empty piece, so a saboteur role card writes as
		/// "////Saboteur/".
		/// </summary>
		public override string ToString() =>
			string.Join("/", Path1, Path2, PathItem, Instrument, Role, Action);

		/// <summary>
		/// Builds a new card from the text and leaves this one unchanged.
		/// </summary>
		public CardValue FromString(string s)
		{
			var result = new CardValue();
			result.Parse(s);
			return result;
		}

		/// <summary>
		/// Needs exactly six pieces in ToString order, and each empty piece leaves that field
		/// unset.
		/// </summary>
		public void Parse(string s)
		{
			var arr = s.Split('/');
			Trace.Assert(arr.Length == 6);
			Path1 = string.IsNullOrEmpty(arr[0]) ? (BoardPath?)null : arr[0].ParseEnum<BoardPath>();
			Path2 = string.IsNullOrEmpty(arr[1]) ? (BoardPath?)null : arr[1].ParseEnum<BoardPath>();
			PathItem = string.IsNullOrEmpty(arr[2]) ? (BoardPathItem?)null : arr[2].ParseEnum<BoardPathItem>();
			Instrument = string.IsNullOrEmpty(arr[3]) ? (Instrument?)null : arr[3].ParseEnum<Instrument>();
			Role = string.IsNullOrEmpty(arr[4]) ? (Role?)null : arr[4].ParseEnum<Role>();
			Action = string.IsNullOrEmpty(arr[5]) ? (BoardAction?)null : arr[5].ParseEnum<BoardAction>();
		}
	}
}
