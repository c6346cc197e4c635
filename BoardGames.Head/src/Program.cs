using System;
using System.Linq;
using Xamarin.Forms;
using TextDevice;

namespace BoardGames.Head
{
	/// <summary>
	/// The platform head: starts the device stand-in and loads the app into it, as a phone's head
	/// project does. "--dark" makes the device request the dark theme.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			var phone = new Phone(theme: args.Contains("--dark") ? OSAppTheme.Dark : OSAppTheme.Light, output: Console.Out);
			phone.Run(() => new BoardGames.App.App(), Console.In);
			// Worker threads of the app may still wait for the main loop.
			Environment.Exit(0);
		}
	}
}
