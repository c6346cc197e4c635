/*
 * Card images are stored in the shared BoardGames.UI image store the first time any member of
 * Images is touched. Every CardValue's image is keyed by the enum name from ToString(). Two card
 * backs and an empty-hand placeholder are keyed by fixed strings. Both GetResource overloads read
 * from that same store, so a card view only needs the card's name to find its picture.
 */
using BoardGames.UI;
using Queens.Logic;
using Xamarin.Forms;


namespace Queens.UI
{
    /// <summary>
    /// Registers an image resource under each card's enum name, which is how views look up card
    /// images.
    /// </summary>
    public static class Images
    {
        /// <summary>
        /// A static constructor runs once, before the first use of any static member, so all
        /// registrations below happen together and cannot repeat.
        /// </summary>
        static Images()
        {
            // Number cards map to images named by their digit; for example V7 is stored under the
            // key "V7" with image name "7".
            add(CardValue.V1  ,  "1");
            add(CardValue.V2  ,  "2");
            add(CardValue.V3  ,  "3");
            add(CardValue.V4  ,  "4");
            add(CardValue.V5  ,  "5");
            add(CardValue.V6  ,  "6");
            add(CardValue.V7  ,  "7");
            add(CardValue.V8  ,  "8");
            add(CardValue.V9  ,  "9");
            add(CardValue.V10 ,  "10");

            add(CardValue.Jester , "jester");

            add(CardValue.Dragon , "dragon");

            add(CardValue.SleepingPotion , "sleepingpotion");

            add(CardValue.Wand , "wand");

            add(CardValue.BlackKnight , "knight-black");
            add(CardValue.BlueKnight  , "knight-blue");
            add(CardValue.RedKnight   , "knight-red");
            add(CardValue.GreenKnight , "knight-green");

            add(CardValue.Chess    , "king-checkmate");
            add(CardValue.ChewingGum   , "king-chewinggum");
            add(CardValue.Cookies      , "king-cookies");
            add(CardValue.Fire         , "king-fire");
            add(CardValue.Hat    , "king-hat");
            add(CardValue.Puzzle , "king-puzzle");
            add(CardValue.TieDye       , "king-tiedye");
            add(CardValue.Turtle       , "king-turtle");

            add(CardValue.Cake      , "queen-cake");
            add(CardValue.Cat       , "queen-cat");
            add(CardValue.Dog       , "queen-dog");
            add(CardValue.Heart     , "queen-heart");
            add(CardValue.LadyBug   , "queen-ladybug");
            add(CardValue.Moon      , "queen-moon");
            add(CardValue.Pancake   , "queen-pancake");
            add(CardValue.Peacock   , "queen-peacock");
            add(CardValue.Rainbow   , "queen-rainbow");
            add(CardValue.Rose      , "queen-rose");
            add(CardValue.SeaStar  , "queen-seastar");
            add(CardValue.Sunflower , "queen-sunflower");


            // These keys are picked by name elsewhere, so renaming them breaks the lookups.
            BoardGames.UI.Images.AddResource("queens-back-normal" , "back-gold"  , typeof(Images));
            BoardGames.UI.Images.AddResource("queens-back-queen"  , "back-green" , typeof(Images));

            // HandView.Refresh shows this placeholder when a hand holds no queens, and its key and
            // image name are identical.
            BoardGames.UI.Images.AddResource("queens-empty"       , "queens-empty" , typeof(Images));
        }



        public static ImageSource GetResource(string name) { return BoardGames.UI.Images.GetResource(name); }
        
        /// <summary>
        /// The key is the enum name, the same one add used, so GetResource(CardValue.Rose) finds
        /// the image registered as "queen-rose".
        /// </summary>
        public static ImageSource GetResource(CardValue  card) { return BoardGames.UI.Images.GetResource(card.ToString()); }


        /// <summary>
        /// Every card registration goes through here, so the key is always value.ToString().
        /// </summary>
        private static void add(CardValue value , string name) { BoardGames.UI.Images.AddResource(value.ToString() , name , typeof(Images)); }

        /// <summary>
        /// Uses one string both as the lookup key and as the image name.
        /// </summary>
        private static void add(string name) { BoardGames.UI.Images.AddResource(name , name , typeof(Images)); }


        /// <summary>
        /// Calling this forces the static constructor to run, so every resource is registered
        /// before the first lookup.
        /// </summary>
        public static void Start() 
        { }
    }
}
