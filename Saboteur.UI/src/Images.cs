/*
 * Builds, once per process, a table that maps each Saboteur card face and a few plain UI pictures
 * to an image resource name, and stores it in the shared BoardGames.UI.Images registry. The static
 * constructor fills the table through the add overloads. Every card overload turns its arguments
 * into a CardValue and uses that value's ToString() text as the key. GetResource builds the same
 * CardValue again and looks up the same text, so a face is found only if it was registered with
 * exactly the same parts. Start does nothing itself, but calling it runs the static constructor,
 * which registers everything before the first lookup.
 */
using BoardGames.UI;
using Saboteur.Logic;
using Xamarin.Forms;

namespace Saboteur.UI
{
    public static class Images
    {
        /// <summary>
        /// Runs once, before the first use of any member of this class. Every card picture must be
        /// listed here, because GetResource can only find keys added by these calls.
        /// </summary>
        static Images()
        {
            //instruments
            add(Instrument.Lamp | Instrument.Sabotage, "broken-lamp");
            add(Instrument.Pike | Instrument.Sabotage, "broken-pike");
            add(Instrument.Truck | Instrument.Sabotage, "broken-truck");
            // A plain instrument flag, alone or OR-ed with one other, maps to an intact-tool
            // picture. The three lines above add Sabotage to a single instrument to reach the
            // broken-* pictures.
            add(Instrument.Lamp, "lamp");
            add(Instrument.Pike, "pike");
            add(Instrument.Truck, "truck");
            add(Instrument.Lamp | Instrument.Pike, "pike-lamp");
            add(Instrument.Pike | Instrument.Truck, "pike-truck");
            add(Instrument.Lamp | Instrument.Truck, "truck-lamp");

            //actions
            add(BoardAction.Rockfall, "rockfall");
            // An action card's key is a CardValue built from the BoardAction alone.
            add(BoardAction.Map, "map");

            //paths
            add(BoardPath.AllDeadEnds, null, "end-ltrb");

            // Paths without the Center flag map to end-* pictures. An optional item such as Gem or
            // Stairway makes a separate key, so Left with Gem and Left with null are different
            // faces.
            add(BoardPath.Left, null, "end-l");
            add(BoardPath.Left, BoardPathItem.Gem, "end-l-gem");
            add(BoardPath.Left, BoardPathItem.Stairway, "end-l-stairs");

            add(BoardPath.Right, null, "end-r");
            add(BoardPath.Right, BoardPathItem.Gem, "end-r-gem");
            add(BoardPath.Right, BoardPathItem.Stairway, "end-r-stairs");

            add(BoardPath.Top, null, "end-t");
            add(BoardPath.Top, BoardPathItem.Gem, "end-t-gem");
            add(BoardPath.Top, BoardPathItem.Stairway, "end-t-stairs");

            add(BoardPath.Bottom, null, "end-b");
            add(BoardPath.Bottom, BoardPathItem.Gem, "end-b-gem");
            add(BoardPath.Bottom, BoardPathItem.Stairway, "end-b-stairs");

            add(BoardPath.Left | BoardPath.Right, null, "end-lr");
            add(BoardPath.Top | BoardPath.Bottom, null, "end-tb");

            add(BoardPath.Left | BoardPath.Bottom, null, "end-lb");
            add(BoardPath.Top | BoardPath.Right, null, "end-tr");
            add(BoardPath.Left | BoardPath.Top, null, "end-lt");
            add(BoardPath.Right | BoardPath.Bottom, null, "end-rb");

            add(BoardPath.Left | BoardPath.Top | BoardPath.Right, null, "end-ltr");
            add(BoardPath.Left | BoardPath.Right | BoardPath.Bottom, null, "end-lrb");
            add(BoardPath.Left | BoardPath.Top | BoardPath.Bottom, null, "end-ltb");
            add(BoardPath.Top | BoardPath.Right | BoardPath.Bottom, null, "end-trb");

            // From here on the path includes Center, which gives path-* pictures. Center with
            // AllDeadEnds is the four-way path, and its gem variant has its own key.
            add(BoardPath.Center | BoardPath.AllDeadEnds, null, "path-ltrb");
            add(BoardPath.Center | BoardPath.AllDeadEnds, BoardPathItem.Gem, "path-ltrb-gem");

            add(BoardPath.Center | BoardPath.Left | BoardPath.Right, null, "path-lr");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Right, BoardPathItem.BlueDoor, "path-lr-door-blue");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Right, BoardPathItem.GreenDoor, "path-lr-door-green");

            // The four-argument form describes a card with two separate parts. With a null item it
            // also registers the swapped order, so Center|Left|Right followed by
            // Center|Top|Bottom, and the reverse, both resolve to path-lr-tb.
            add(BoardPath.Center | BoardPath.Left | BoardPath.Right, null, BoardPath.Center | BoardPath.Top | BoardPath.Bottom, "path-lr-tb");
            // With an item only the written order is registered. A lookup for this gem card must
            // give the Center|Left|Right part first and Bottom second, or no picture is found.
            add(BoardPath.Center | BoardPath.Left | BoardPath.Right, BoardPathItem.Gem, BoardPath.Bottom, "path-lr-gem-end-b");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Right, BoardPathItem.Gem, BoardPath.Top, "path-lr-gem-end-t");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Right, null, BoardPath.Top | BoardPath.Bottom, "path-lr-end-tb");

            add(BoardPath.Center | BoardPath.Top | BoardPath.Bottom, null, "path-tb");
            add(BoardPath.Center | BoardPath.Top | BoardPath.Bottom, null, BoardPath.Left, "path-tb-end-l");
            add(BoardPath.Center | BoardPath.Top | BoardPath.Bottom, null, BoardPath.Right, "path-tb-end-r");
            add(BoardPath.Center | BoardPath.Top | BoardPath.Bottom, null, BoardPath.Left | BoardPath.Right, "path-tb-end-lr");
            add(BoardPath.Center | BoardPath.Top | BoardPath.Bottom, BoardPathItem.BlueDoor, "path-tb-door-blue");
            add(BoardPath.Center | BoardPath.Top | BoardPath.Bottom, BoardPathItem.GreenDoor, "path-tb-door-green");
            // The green-door cards with an extra end follow the same rule: they are registered
            // only with the door part first.
            add(BoardPath.Center | BoardPath.Top | BoardPath.Bottom, BoardPathItem.GreenDoor, BoardPath.Right, "path-tb-door-green-end-r");
            add(BoardPath.Center | BoardPath.Top | BoardPath.Bottom, BoardPathItem.GreenDoor, BoardPath.Left, "path-tb-door-green-end-l");

            add(BoardPath.Center | BoardPath.Left | BoardPath.Bottom, null, "path-lb");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Bottom, null, BoardPath.Top, "path-lb-end-t");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Bottom, BoardPathItem.BlueDoor, "path-lb-door-blue");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Bottom, BoardPathItem.Stairway, "path-lb-stairs");

            add(BoardPath.Center | BoardPath.Top | BoardPath.Right, null, "path-tr");
            add(BoardPath.Center | BoardPath.Top | BoardPath.Right, null, BoardPath.Bottom, "path-tr-end-b");
            add(BoardPath.Center | BoardPath.Top | BoardPath.Right, BoardPathItem.BlueDoor, "path-tr-door-blue");
            add(BoardPath.Center | BoardPath.Top | BoardPath.Right, BoardPathItem.Stairway, "path-tr-stairs");

            add(BoardPath.Center | BoardPath.Left | BoardPath.Top, null, "path-lt");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Top, BoardPathItem.Stairway, "path-lt-stairs");

            // Both halves carry Center here. The swapped keys added for the null item therefore
            // resolve to path-lt-rb and path-lb-tr in either order.
            add(BoardPath.Center | BoardPath.Left | BoardPath.Top, null, BoardPath.Center | BoardPath.Right | BoardPath.Bottom, "path-lt-rb");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Bottom, null, BoardPath.Center | BoardPath.Top | BoardPath.Right, "path-lb-tr");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Top, null, BoardPath.Bottom, "path-lt-end-b");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Top, BoardPathItem.GreenDoor, "path-lt-door-green");

            add(BoardPath.Center | BoardPath.Right | BoardPath.Bottom, null, "path-rb");
            add(BoardPath.Center | BoardPath.Right | BoardPath.Bottom, null, BoardPath.Top, "path-rb-end-t");
            add(BoardPath.Center | BoardPath.Right | BoardPath.Bottom, BoardPathItem.GreenDoor, "path-rb-door-green");
            add(BoardPath.Center | BoardPath.Right | BoardPath.Bottom, BoardPathItem.Stairway, "path-rb-stairs");

            add(BoardPath.Center | BoardPath.Left | BoardPath.Top | BoardPath.Right, null, "path-ltr");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Top | BoardPath.Right, BoardPathItem.Gem, "path-ltr-gem");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Top | BoardPath.Right, BoardPathItem.Gem, BoardPath.Bottom, "path-ltr-gem-end-b");

            add(BoardPath.Center | BoardPath.Left | BoardPath.Right | BoardPath.Bottom, null, "path-lrb");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Right | BoardPath.Bottom, BoardPathItem.Gem, "path-lrb-gem");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Right | BoardPath.Bottom, BoardPathItem.Gem, BoardPath.Top, "path-lrb-gem-end-t");

            add(BoardPath.Center | BoardPath.Left | BoardPath.Top | BoardPath.Bottom, null, "path-ltb");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Top | BoardPath.Bottom, BoardPathItem.Gem, "path-ltb-gem");
            add(BoardPath.Center | BoardPath.Left | BoardPath.Top | BoardPath.Bottom, BoardPathItem.Gem, BoardPath.Right, "path-ltb-gem-end-r");

            add(BoardPath.Center | BoardPath.Top | BoardPath.Right | BoardPath.Bottom, null, "path-trb");
            add(BoardPath.Center | BoardPath.Top | BoardPath.Right | BoardPath.Bottom, BoardPathItem.Gem, "path-trb-gem");
            add(BoardPath.Center | BoardPath.Top | BoardPath.Right | BoardPath.Bottom, BoardPathItem.Gem, BoardPath.Left, "path-trb-gem-end-l");

            // Both finish faces share BoardPath.NoPath and differ only by item.
            add(BoardPath.NoPath, BoardPathItem.Rocks, "finish-empty");
            add(BoardPath.NoPath, BoardPathItem.Gold, "finish-gold");

            //cards
            add(CardValue.Enter, "enter");
            // Each role is keyed by a CardValue built from that role alone, so every digger
            // variant gets its own entry.
            add(Role.Digger, "digger");
            add(Role.Saboteur, "saboteur");
            add(Role.GreenDigger, "digger-green");
            add(Role.BlueDigger, "digger-blue");
            add(Role.Boss, "digger-boss");
            add(Role.Trader, "trader");
            add(Role.Geologist, "geologist");
            // These pictures have no CardValue, so the name itself is the key, and lookups go
            // through GetResource(string) with the same text.
            add("back-tools");
            add("finish-back");
            add("gold");
            add("saboteur-deck");

            //buttons
            add("rotate");
            // The button icons are registered the same way, one name for each toggle state.
            add("rotate-toggled");
        }

        /// <summary>
        /// Every card registration ends here. The key is the CardValue text, the resource name is
        /// passed through unchanged, and this type is handed to the shared registry with them.
        /// </summary>
        private static void add(CardValue value, string name) => BoardGames.UI.Images.AddResource(value.ToString(), name, typeof(Images));

        /// <summary>
        /// Registers a two-part face. For example, path1 = Center|Top|Bottom, item null and path2 =
        /// Left adds that key and also the key Left, null, Center|Top|Bottom, both under
        /// path-tb-end-l. When item has a value, only the first key is added.
        /// </summary>
        private static void add(BoardPath path1, BoardPathItem? item, BoardPath path2, string name)
        {
            add(new CardValue(path1, item, path2), name);
            if (!item.HasValue)
                add(new CardValue(path2, item, path1), name);
        }

        /// <summary>
        /// A single-part path card: the second path is null.
        /// </summary>
        private static void add(BoardPath path, BoardPathItem? item, string name) => add(new CardValue(path, item, null), name);
        /// <summary>
        /// Action, instrument and role keys are each a CardValue made from that one value.
        /// </summary>
        public static void add(BoardAction action, string name) => add(new CardValue(action), name);
        public static void add(Instrument instrument, string name) => add(new CardValue(instrument), name);
        public static void add(Role role, string name) => add(new CardValue(role), name);

        /// <summary>
        /// Key and resource name are the same text.
        /// </summary>
        private static void add(string name) => BoardGames.UI.Images.AddResource(name, name, typeof(Images));

        /// <summary>
        /// Looks up by key text, so it finds both the plain-name entries and the CardValue text
        /// registered above.
        /// </summary>
        public static ImageSource GetResource(string name) => BoardGames.UI.Images.GetResource(name);
        /// <summary>
        /// Uses the same ToString() text as registration, so a CardValue with the same parts finds
        /// its picture.
        /// </summary>
        public static ImageSource GetResource(CardValue card) => GetResource(card.ToString());
        public static ImageSource GetResource(BoardAction action) => GetResource(new CardValue(action));
        public static ImageSource GetResource(Instrument instrument) => GetResource(new CardValue(instrument));
        public static ImageSource GetResource(Role role) => GetResource(new CardValue(role));

        public static void Start()
        {
        }
    }
}
