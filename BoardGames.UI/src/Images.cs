/*
 * Caches image sources by key, loaded from embedded PNG resources under an assembly's "images"
 * folder. When the app runs in dark theme and a "-dm" variant exists, that variant is used
 * instead. The class also holds the item height and width-to-height ratio from which item sizes
 * are computed.
 */
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using System;

namespace BoardGames.UI
{
    public static class Images
    {
        static SortedDictionary<string, ImageSource> resources = new SortedDictionary<string, ImageSource>();
        public static string BackResourceName = null;
        public static double Height { get; private set; } = 0;
        static double WidthHeightRatio = 0.6343283582089553; 

        static Images()
        {
            // Preloads the built-in images so GetEmpty, and GetResource for these keys, work
            // without prior registration.
            AddResource("empty");
            AddResource("eye");
            AddResource("new");
            AddResource("play");
            AddResource("settings");
            AddResource("trophy");
            AddResource("BoardGames");
        }
        
        /// <summary>
        /// With a ratio of 0.5, a width of 50 gives a height of 100.
        /// </summary>
        public static double HeightFromWidth(double width) => width / WidthHeightRatio;
        public static double Width => WidthFromHeight(Height);
        public static double WidthFromHeight(double height) => height * WidthHeightRatio;

        public static ImageSource GetEmpty() => GetResource("empty");
        public static ImageSource GetResource(string key) => resources[key];

        public static void SetItemSize(double height, double widthHeightRatio = 0.6343283582089553)
        {
            Height = height;
            WidthHeightRatio = widthHeightRatio;
        }

        public static void AddResource(string name) => AddResource(name, name, typeof(Images));

        static string getResourceName(string name, Type assemblyType)
        {
            // For an assembly named "Asm" and name "play", this yields "Asm.images.play.png".
            return assemblyType.Assembly.GetName().Name + ".images." + name + ".png";
        }
        static bool isResourceExists(string name, Type assemblyType)
        {
            string resourceName = getResourceName(name, assemblyType);
            return assemblyType.Assembly.GetManifestResourceNames().Contains(resourceName);
        }

        public static void AddResource(string key, string name, Type assemblyType)
        {
            var modeName = Application.Current.RequestedTheme == OSAppTheme.Dark && isResourceExists(name + "-dm", assemblyType) ?
                name + "-dm" : name;

            // The theme is checked only when the image is added, so a later theme change does not
            // affect cached entries; re-adding a key replaces it.
            resources[key] = ImageSource.FromResource(getResourceName(modeName, assemblyType), assemblyType);
        }

    }

}
