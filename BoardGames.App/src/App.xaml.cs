/*
 * Sets up the Xamarin.Forms application and decides what it shows first. The constructor shows a
 * Splash page, builds the main page and adds a trace listener that holds it. OnStart starts App
 * Center, then registers each game under a string key by starting its images, registering its page
 * type and registering a rules instance. It then merges a light or dark theme. Last, it either
 * shows settings on first run or connects.
 */
using System.Diagnostics;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;
using BoardGames.UI;

using UnoImages = UNO.UI.Images;
using UnoGame = UNO.UI.GamePage;
using UnoRules = UNO.Logic.Rules;

using QueensLogic = Queens.Logic;
using QueensUI = Queens.UI;
using QueensImages = Queens.UI.Images;
using QueensGame = Queens.UI.GamePage;
using QueensRules = Queens.Logic.Rules;

using TTTUI = TicTacToe.UI;
using TTTLogic = TicTacToe.Logic;
using TTTImages = TicTacToe.UI.Images;

using SaboteurUI = Saboteur.UI;
using SaboteurImages = Saboteur.UI.Images;
using SaboteurLogic = Saboteur.Logic;

namespace BoardGames.App
{
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// Built in the constructor but not made visible there; Splash stays the visible page until
        /// OnStart decides otherwise.
        /// </summary>
        MainPage mainPage;
        public App()
        {
            InitializeComponent();
            MainPage = new Splash();
            mainPage = new MainPage();

            // The listener is given mainPage, so trace output written anywhere in the process is
            // handed to that page.
            System.Diagnostics.Trace.Listeners.Add(new DebugTraceListener(mainPage));
        }

        protected override void OnStart()
        {
            // Enables the Analytics, Crashes and Distribute services, keyed per platform.
            AppCenter.Start("ios={Your iOS App secret here};" +
                  "uwp={Your UWP App secret here};" +
                  "android={Your Android App secret here}",
                  typeof(Analytics), typeof(Crashes), typeof(Distribute));

            // Board games
            UnoImages.Start();
            // The same key string links a game's page type to its rules, so each Register pair
            // must use identical keys.
            GamePageFactory.Instance.Register("uno", typeof(UnoGame));
            RulesFactory.Register("uno", new UnoRules());

            QueensImages.Start();
            GamePageFactory.Instance.Register("queens", typeof(QueensGame));
            RulesFactory.Register("queens", new QueensRules());

            TTTImages.Start();
            GamePageFactory.Instance.Register("TicTacToe", typeof(TTTUI.GamePage));
            RulesFactory.Register("TicTacToe", new TTTLogic.Rules(TTTLogic.Logic.Mode.Naughts));

            // "TicTacToe" and "crosses" share one page type and differ only by the rules Mode
            // passed in.
            GamePageFactory.Instance.Register("crosses", typeof(TTTUI.GamePage));
            RulesFactory.Register("crosses", new TTTLogic.Rules(TTTLogic.Logic.Mode.Crosses));

            SaboteurImages.Start();
            GamePageFactory.Instance.Register("saboteur", typeof(SaboteurUI.GamePage));
            RulesFactory.Register("saboteur", new SaboteurLogic.Rules(SaboteurLogic.RulesMode.Standard));

            // Both Saboteur keys share one page type; RulesMode Standard or Deluxe makes the
            // difference.
            GamePageFactory.Instance.Register("saboteur_deluxe", typeof(SaboteurUI.GamePage));
            RulesFactory.Register("saboteur_deluxe", new SaboteurLogic.Rules(SaboteurLogic.RulesMode.Deluxe));

            // Set theme
            ICollection<ResourceDictionary> mergedDictionaries = Xamarin.Forms.Application.Current.Resources.MergedDictionaries;
            // Cleared first so the chosen theme ends up as the only merged dictionary.
            mergedDictionaries.Clear();
            ResourceDictionary darkLightTheme;
            // Any requested theme other than Dark, including unspecified, falls to LightTheme.
            if (Xamarin.Forms.Application.Current.RequestedTheme != OSAppTheme.Dark)
            {
                darkLightTheme = new LightTheme();
            }
            else
            {
                darkLightTheme = new DarkTheme();
            }
            mergedDictionaries.Add(darkLightTheme);

            Device.SetFlags(new List<string> { "Shapes_Experimental" });

            if (mainPage.IsFirstRun)
            {
                // Only this branch makes mainPage visible, wrapped in a NavigationPage; the else
                // branch leaves MainPage as set in the constructor.
                MainPage = new NavigationPage(mainPage);
                mainPage.ShowSettings();
            }
            else
            {
                mainPage.Connect();
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
