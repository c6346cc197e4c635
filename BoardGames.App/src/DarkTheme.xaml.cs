/*
 * Resource dictionary whose dark-theme resources load from its XAML.
 */
using Xamarin.Forms.Xaml;

namespace BoardGames.App
{
    public partial class DarkTheme : Xamarin.Forms.ResourceDictionary
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
