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
        static Images()
        {
            add(CardValue.Queen1  ,  "1");
            add(CardValue.Queen2  ,  "2");
            add(CardValue.Queen3  ,  "3");
            add(CardValue.Queen4  ,  "4");
            add(CardValue.Queen5  ,  "5");
            add(CardValue.Queen6  ,  "6");
            add(CardValue.Queen7  ,  "7");
            add(CardValue.Queen8  ,  "8");
            add(CardValue.Queen9  ,  "9");
            add(CardValue.Queen10 ,  "10");

            add(CardValue.Jester , "jester");

            add(CardValue.Dragon , "dragon");

            add(CardValue.SleepingPotion , "sleepingpotion");

            add(CardValue.Wand , "wand");

            add(CardValue.KnightBlack , "knight-black");
            add(CardValue.KnightBlue  , "knight-blue");
            add(CardValue.KnightRed   , "knight-red");
            add(CardValue.KnightGreen , "knight-green");

            add(CardValue.KingCheckMate    , "king-checkmate");
            add(CardValue.KingChewingGum   , "king-chewinggum");
            add(CardValue.KingCookies      , "king-cookies");
            add(CardValue.KingFire         , "king-fire");
            add(CardValue.KingNightmare    , "king-hat");
            add(CardValue.KingJigsawPuzzle , "king-puzzle");
            add(CardValue.KingTieDye       , "king-tiedye");
            add(CardValue.KingTurtle       , "king-turtle");

            add(CardValue.QueenCake      , "queen-cake");
            add(CardValue.QueenCat       , "queen-cat");
            add(CardValue.QueenDog       , "queen-dog");
            add(CardValue.QueenHeart     , "queen-heart");
            add(CardValue.QueenLadyBug   , "queen-ladybug");
            add(CardValue.QueenMoon      , "queen-moon");
            add(CardValue.QueenPancake   , "queen-pancake");
            add(CardValue.QueenPeacock   , "queen-peacock");
            add(CardValue.QueenRainbow   , "queen-rainbow");
            add(CardValue.QueenRose      , "queen-rose");
            add(CardValue.QueenStarfish  , "queen-seastar");
            add(CardValue.QueenSunFlower , "queen-sunflower");


            // These keys are picked by name elsewhere, so renaming them breaks the lookups.
            BoardGames.UI.Images.AddResource("queens-back-normal" , "back-gold"  , typeof(Images));
            BoardGames.UI.Images.AddResource("queens-back-queen"  , "back-green" , typeof(Images));

            BoardGames.UI.Images.AddResource("queens-empty"       , "queens-empty" , typeof(Images));
        }



        public static ImageSource GetResource(string name) { return BoardGames.UI.Images.GetResource(name); }
        
        public static ImageSource GetResource(CardValue  card) { return BoardGames.UI.Images.GetResource(card.ToString()); }


        private static void add(CardValue value , string name) { BoardGames.UI.Images.AddResource(value.ToString() , name , typeof(Images)); }

        private static void add(string name) { BoardGames.UI.Images.AddResource(name , name , typeof(Images)); }


        /// <summary>
        /// Calling this forces the static constructor to run, so every resource is registered
        /// before the first lookup.
        /// </summary>
        public static void Start() 
        { }
    }
}
