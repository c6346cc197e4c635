/*
 * Maps game names to the parameterless constructors of page types, so a page for a named game can
 * later be built through the shared Instance.
 */
using System.Collections.Generic;
using System;
using System.Reflection;
using Xamarin.Forms;

namespace BoardGames.UI
{
    public class GamePageFactory
    {
        public void Register(string gameName, Type pageClass)
        {
            // Registering the same name again replaces the earlier entry.
            pageClasses[gameName] = pageClass.GetConstructor(new Type[0]);
        }
        public GamePage CreatePage(string name)
        {
            return pageClasses[name].Invoke(new object[0]) as GamePage;
        }
        public static GamePageFactory Instance { get; } = new GamePageFactory();

        Dictionary<string, ConstructorInfo> pageClasses = new Dictionary<string, ConstructorInfo>();
    }
}
