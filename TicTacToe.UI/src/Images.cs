using TicTacToe.Logic;
using Xamarin.Forms;

namespace TicTacToe.UI
{
    /// <summary>
    /// Registers one image per Mark under the mark's name (the cells' and the hands' cards), from
    /// the embedded file of the same name in lower case.
    /// </summary>
    public static class Images
    {
        static Images()
        {
            foreach (Mark mark in System.Enum.GetValues(typeof(Mark)))
            {
                BoardGames.UI.Images.AddResource(mark.ToString(), mark.ToString().ToLower(), typeof(Images));
            }
        }

        public static ImageSource GetResource(Mark mark) { return BoardGames.UI.Images.GetResource(mark.ToString()); }

        /// <summary>
        /// Calling this forces the static constructor to run, so every resource is registered
        /// before the first lookup.
        /// </summary>
        public static void Start()
        {
        }
    }
}
