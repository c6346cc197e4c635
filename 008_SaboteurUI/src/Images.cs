using BoardGames.UI;
using Saboteur.Logic;
using Xamarin.Forms;

namespace Saboteur.UI
{
    /// <summary>
    /// All lookups depend on the registrations made in the static constructor. Any member access,
    /// including Start, runs it first.
    /// </summary>
    public static class Images
    {
        /// <summary>
        /// Each image is keyed by the ToString text of its CardValue, or by its bare name for
        /// non-card art. GetResource must build the same key to find it.
        /// </summary>
        static Images()
        {
            //instruments
            add(Instrument.BrokenLamp, "broken-lamp");
            add(Instrument.BrokenPickAxe, "broken-pike");
            add(Instrument.BrokenLorryCart, "broken-truck");
            add(Instrument.LampWorking, "lamp");
            add(Instrument.PickAxeWorking, "pike");
            add(Instrument.LorryCartWorking, "truck");
            add(Instrument.PickAxeLampWorking, "pike-lamp");
            add(Instrument.PickAxeLorryCartWorking, "pike-truck");
            add(Instrument.LampLorryCartWorking, "truck-lamp");

            //actions
            add(BoardAction.Destroy, "rockfall");
            add(BoardAction.Map, "map");

            //paths
            add(BoardPath.LTRB, null, "end-ltrb");

            add(BoardPath.L, null, "end-l");
            add(BoardPath.L, BoardPathItem.Gem, "end-l-gem");
            add(BoardPath.L, BoardPathItem.Stairs, "end-l-stairs");

            add(BoardPath.R, null, "end-r");
            add(BoardPath.R, BoardPathItem.Gem, "end-r-gem");
            add(BoardPath.R, BoardPathItem.Stairs, "end-r-stairs");

            add(BoardPath.T, null, "end-t");
            add(BoardPath.T, BoardPathItem.Gem, "end-t-gem");
            add(BoardPath.T, BoardPathItem.Stairs, "end-t-stairs");

            add(BoardPath.B, null, "end-b");
            add(BoardPath.B, BoardPathItem.Gem, "end-b-gem");
            add(BoardPath.B, BoardPathItem.Stairs, "end-b-stairs");

            add(BoardPath.LR, null, "end-lr");
            add(BoardPath.TB, null, "end-tb");

            add(BoardPath.LB, null, "end-lb");
            add(BoardPath.TR, null, "end-tr");
            add(BoardPath.LT, null, "end-lt");
            add(BoardPath.RB, null, "end-rb");

            add(BoardPath.LTR, null, "end-ltr");
            add(BoardPath.LRB, null, "end-lrb");
            add(BoardPath.LTB, null, "end-ltb");
            add(BoardPath.TRB, null, "end-trb");

            // Adding Center selects the path- images. The same directions without Center map to
            // the end- images.
            add(BoardPath.Center | BoardPath.LTRB, null, "path-ltrb");
            add(BoardPath.Center | BoardPath.LTRB, BoardPathItem.Gem, "path-ltrb-gem");

            add(BoardPath.Center | BoardPath.LR, null, "path-lr");
            add(BoardPath.Center | BoardPath.LR, BoardPathItem.DoorBlue, "path-lr-door-blue");
            add(BoardPath.Center | BoardPath.LR, BoardPathItem.DoorGreen, "path-lr-door-green");

            // A two-halves card with no item is registered under both (Center|LR, Center|TB) and
            // (Center|TB, Center|LR).
            add(BoardPath.Center | BoardPath.LR, null, BoardPath.Center | BoardPath.TB, "path-lr-tb");
            // An item stops the swap, so only this exact order (Center|LR, Gem, B) has an image.
            add(BoardPath.Center | BoardPath.LR, BoardPathItem.Gem, BoardPath.B, "path-lr-gem-end-b");
            add(BoardPath.Center | BoardPath.LR, BoardPathItem.Gem, BoardPath.T, "path-lr-gem-end-t");
            add(BoardPath.Center | BoardPath.LR, null, BoardPath.TB, "path-lr-end-tb");

            add(BoardPath.Center | BoardPath.TB, null, "path-tb");
            add(BoardPath.Center | BoardPath.TB, null, BoardPath.L, "path-tb-end-l");
            add(BoardPath.Center | BoardPath.TB, null, BoardPath.R, "path-tb-end-r");
            add(BoardPath.Center | BoardPath.TB, null, BoardPath.LR, "path-tb-end-lr");
            add(BoardPath.Center | BoardPath.TB, BoardPathItem.DoorBlue, "path-tb-door-blue");
            add(BoardPath.Center | BoardPath.TB, BoardPathItem.DoorGreen, "path-tb-door-green");
            add(BoardPath.Center | BoardPath.TB, BoardPathItem.DoorGreen, BoardPath.R, "path-tb-door-green-end-r");

            add(BoardPath.Center | BoardPath.LB, null, "path-lb");
            add(BoardPath.Center | BoardPath.LB, null, BoardPath.T, "path-lb-end-t");
            add(BoardPath.Center | BoardPath.LB, BoardPathItem.DoorBlue, "path-lb-door-blue");
            add(BoardPath.Center | BoardPath.LB, BoardPathItem.Stairs, "path-lb-stairs");

            add(BoardPath.Center | BoardPath.TR, null, "path-tr");
            add(BoardPath.Center | BoardPath.TR, null, BoardPath.B, "path-tr-end-b");
            add(BoardPath.Center | BoardPath.TR, BoardPathItem.DoorBlue, "path-tr-door-blue");
            add(BoardPath.Center | BoardPath.TR, BoardPathItem.Stairs, "path-tr-stairs");

            add(BoardPath.Center | BoardPath.LT, null, "path-lt");
            add(BoardPath.Center | BoardPath.LT, BoardPathItem.Stairs, "path-lt-stairs");

            add(BoardPath.Center | BoardPath.LT, null, BoardPath.Center | BoardPath.RB, "path-lt-rb");
            add(BoardPath.Center | BoardPath.LB, null, BoardPath.Center | BoardPath.TR, "path-lb-tr");
            add(BoardPath.Center | BoardPath.LT, null, BoardPath.B, "path-lt-end-b");
            add(BoardPath.Center | BoardPath.LT, BoardPathItem.DoorGreen, "path-lt-door-green");

            add(BoardPath.Center | BoardPath.RB, null, "path-rb");
            add(BoardPath.Center | BoardPath.RB, null, BoardPath.T, "path-rb-end-t");
            add(BoardPath.Center | BoardPath.RB, BoardPathItem.DoorGreen, "path-rb-door-green");

            add(BoardPath.Center | BoardPath.LTR, null, "path-ltr");
            add(BoardPath.Center | BoardPath.LTR, BoardPathItem.Gem, "path-ltr-gem");
            add(BoardPath.Center | BoardPath.LTR, BoardPathItem.Gem, BoardPath.B, "path-ltr-gem-end-b");

            add(BoardPath.Center | BoardPath.LRB, null, "path-lrb");
            add(BoardPath.Center | BoardPath.LRB, BoardPathItem.Gem, "path-lrb-gem");
            add(BoardPath.Center | BoardPath.LRB, BoardPathItem.Gem, BoardPath.T, "path-lrb-gem-end-t");

            add(BoardPath.Center | BoardPath.LTB, null, "path-ltb");
            add(BoardPath.Center | BoardPath.LTB, BoardPathItem.Gem, "path-ltb-gem");
            add(BoardPath.Center | BoardPath.LTB, BoardPathItem.Gem, BoardPath.R, "path-ltb-gem-end-r");

            add(BoardPath.Center | BoardPath.TRB, null, "path-trb");
            add(BoardPath.Center | BoardPath.TRB, BoardPathItem.Gem, "path-trb-gem");
            add(BoardPath.Center | BoardPath.TRB, BoardPathItem.Gem, BoardPath.L, "path-trb-gem-end-l");

            // Both finish faces share BoardPath.Empty and differ only by item.
            add(BoardPath.Empty, BoardPathItem.Empty, "finish-empty");
            add(BoardPath.Empty, BoardPathItem.Gold, "finish-gold");

            //cards
            add(CardValue.Enter, "enter");
            add(Role.Digger, "digger");
            add(Role.Saboteur, "saboteur");
            // The green and blue door images go to the first and second door-digger roles
            // respectively.
            add(Role.FirstDiggerWithDoor, "digger-green");
            add(Role.SecondDiggerWithDoor, "digger-blue");
            add(Role.BossDigger, "digger-boss");
            add(Role.Trader, "trader");
            add(Role.Geologist, "geologist");
            add("back-tools");
            add("finish-back");
            add("gold");
            add("saboteur-deck");

            //buttons
            add("rotate");
            add("rotate-toggled");
        }

        /// <summary>
        /// Every card registration ends here. Two CardValues whose ToString text matches would
        /// share one entry.
        /// </summary>
        private static void add(CardValue value, string name) => BoardGames.UI.Images.AddResource(value.ToString(), name, typeof(Images));

        /// <summary>
        /// Registers path1 and path2 in the given order, and also in swapped order when item is
        /// null, so either order finds the image. With an item, the reversed order stays
        /// unregistered.
        /// </summary>
        private static void add(BoardPath path1, BoardPathItem? item, BoardPath path2, string name)
        {
            add(new CardValue(path1, item, path2), name);
            if (!item.HasValue)
                add(new CardValue(path2, item, path1), name);
        }

        /// <summary>
        /// Single-path cards are registered with a null second path, so lookups must pass null too.
        /// </summary>
        private static void add(BoardPath path, BoardPathItem? item, string name) => add(new CardValue(path, item, null), name);
        public static void add(BoardAction action, string name) => add(new CardValue(action), name);
        public static void add(Instrument instrument, string name) => add(new CardValue(instrument), name);
        public static void add(Role role, string name) => add(new CardValue(role), name);

        /// <summary>
        /// Non-card art such as buttons and card backs uses its file name as the key, e.g.
        /// GetResource("rotate").
        /// </summary>
        private static void add(string name) => BoardGames.UI.Images.AddResource(name, name, typeof(Images));

        public static ImageSource GetResource(string name) => BoardGames.UI.Images.GetResource(name);
        /// <summary>
        /// Uses the same ToString key as registration.
        /// </summary>
        public static ImageSource GetResource(CardValue card) => GetResource(card.ToString());
        public static ImageSource GetResource(BoardAction action) => GetResource(new CardValue(action));
        public static ImageSource GetResource(Instrument instrument) => GetResource(new CardValue(instrument));
        public static ImageSource GetResource(Role role) => GetResource(new CardValue(role));

        /// <summary>
        /// Empty body. Calling it runs the static constructor, registering every image before the
        /// first lookup.
        /// </summary>
        public static void Start()
        {
        }
    }
}
