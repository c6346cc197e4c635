/*
 * Describes one move: the player, the card, and either a board cell with an optional rotation or a
 * target player. Row, Column and TargetUserID default to -1 when unused, so a turn with none set
 * is a discard. ToStringList and Parse exchange the same five fields in the same order. That
 * string form stands in for JSON, which skips these properties.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;

namespace Saboteur.Logic
{
    public class Turn : BoardGames.ITurn
    {
        /// <summary>
        /// Used before Parse fills the fields.
        /// </summary>
        public Turn() { }

        public Turn( int userId, CardValue card)
        {
            UserID = userId;
            Card = card;
        }

        public Turn( int userId, CardValue card, int column, int row, bool rotate = false)
        {
            Trace.Assert( card.IsBoardCard);

            UserID = userId;
            Card = card;

            Row = row;
            Column = column;
            Rotate = rotate;
        }

        public Turn( int userId, CardValue card, int targetUser)
        {
            Trace.Assert( card.Instrument.HasValue);

            UserID = userId;
            Card = card;

            TargetUserID = targetUser;
        }

        [JsonIgnore] public CardValue Card { get; private set; }
        [JsonIgnore] public bool Rotate { get; private set; }

        /// <summary>
        /// The card as it lies on the board, rotated when Rotate is set. GetCards and board
        /// placement use this rather than Card.
        /// </summary>
        [JsonIgnore] public CardValue BoardCard => Rotate ? Card.Rotate() : Card;

        [JsonIgnore] public int Row { get; private set; } = -1;
        [JsonIgnore] public int Column { get; private set; } = -1;

        [JsonIgnore] public int TargetUserID { get; private set; } = -1;

        public override IEnumerable<string> GetCards()
        {
            return new string[] { BoardCard.ToString() };
        }

        public override IEnumerable<string> ToStringList()
        {
            // The order card, column, row, target, rotate must match the indexes Parse reads.
            return new[] { Card.ToString(), Column.ToString(), Row.ToString(), TargetUserID.ToString(), Rotate.ToString() };
        }

        public override void Parse( string[] parts)
        {
            Trace.Assert(parts.Length == 5);

            Card = new CardValue();
            // Card keeps the card unrotated. Rotation is restored from the fifth part, so
            // BoardCard comes out the same as before serialization.
            Card.Parse(parts[ 0]);

            Column = int.Parse(parts[ 1]);
            Row = int.Parse(parts[ 2]);

            TargetUserID = int.Parse(parts[ 3]);

            Rotate = bool.Parse(parts[ 4]);
        }
    }
}
