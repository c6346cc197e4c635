/*
 * Image button sized to one card image and centred in its cell, with an optional position held in
 * Pos.
 */
using Xamarin.Forms;


namespace Queens.UI
{
    class QueenButton : ImageButton
    {
        public int? Pos;



        public QueenButton()
        {
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions   = LayoutOptions.Center;

            HeightRequest = BoardGames.UI.Images.Height;
            WidthRequest  = BoardGames.UI.Images.Width;
        }
    }
}
