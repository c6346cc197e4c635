using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BoardGames.UI
{
	 [XamlCompilation(XamlCompilationOptions.Compile)] 
	 // Learn more about making custom code visible in the Xamarin.Forms previewer
	 // by visiting https://aka.ms/xamarinforms-previewer
	 
	public partial class Splash : ContentPage
	{
		public Splash ()
		{
			InitializeComponent ();
            // The splash image is set in code from the "BoardGames" resource rather than in the
            // XAML.
            SplashImg.Source = Images.GetResource("BoardGames");
        }
    }
}
