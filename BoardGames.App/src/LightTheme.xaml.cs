/*
 * Resource dictionary whose light-theme resources load from its XAML.
 */
using Xamarin.Forms.Xaml;

namespace BoardGames.App
{
    public partial class LightTheme : Xamarin.Forms.ResourceDictionary
    {
        public LightTheme()
        {
            InitializeComponent();
        }
    }
}
