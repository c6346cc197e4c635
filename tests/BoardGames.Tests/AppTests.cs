/*
 * Drives the app through a text screen: each test points the settings at a fresh temporary file,
 * starts the app on a Phone, addresses controls by the number the screen shows beside their label,
 * and waits for expected text before going on. The first test fills in the settings page on a
 * first run, then starts again to check that the saved values come back without that page opening
 * first. The second test seeds the settings file and checks that the app falls back to local play
 * when the server address refuses connections or never answers.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using TextDevice;
using Xamarin.Forms;
using Xunit;

namespace BoardGames.Tests
{
	/// <summary>App started as the start program (BoardGames.Head) starts it, used through the text screen.</summary>
	public class AppTests
	{
		static (Phone, StringWriter) start(OSAppTheme theme = OSAppTheme.Light)
		{
			var output = new StringWriter();
			var phone = new Phone(theme: theme, output: output);
			phone.Start(() => new BoardGames.App.App());
			return (phone, output);
		}

		/// <summary>
		/// A new Guid name gives each test an empty, unshared file; because CrossSettings.Current
		/// reads the file again whenever this variable names another path, the change takes effect
		/// on the next settings read.
		/// </summary>
		static string freshSettings()
		{
			var path = Path.Combine(Path.GetTempPath(), "boardgames-" + Guid.NewGuid() + ".json");
			Environment.SetEnvironmentVariable("BOARDGAMES_SETTINGS", path);
			return path;
		}

		/// <summary>An address where nothing listens (a port just freed).</summary>
		static (string, int) deadAddress()
		{
			// Binding to port 0 lets the OS pick a free port; stopping the listener right away
			// leaves that port with nothing on it, so connecting is refused.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return ("http://127.0.0.1:" + port, port);
		}

		/// <summary>
		/// phone.Number resolves the label text to the control's screen number, so commands keep
		/// working if controls move; the screen is returned once waitFor appears.
		/// </summary>
		static string act(Phone phone, string command, string target, string argument, string waitFor)
		{
			phone.Send($"{command} {phone.Number(target)} {argument}");
			return phone.WaitFor(waitFor);
		}

		[Fact]
		public void FirstRunShowsSettingsSavesThemAndTheNextStartReloadsThem()
		{
			freshSettings();
			var (address, _) = deadAddress();
			var (phone, output) = start();
			var screen = phone.WaitFor("=== AdvancedSettings ===");
			Assert.Contains("(UNO, Queens, Tic-Tac-Toe, Crosses from Another Planet, The Saboteur, The Saboteur: Deluxe Edition)", screen);
			act(phone, "type", "Player Name:", "Ann", "Entry: Ann");
			act(phone, "pick", "Game Name:", "The Saboteur", "Picker: 3 (3, 4)");
			act(phone, "pick", "Number of players:", "4", "Picker: 4 (3, 4)");
			act(phone, "tap", "More...", "", "Computer players:");
			act(phone, "type", "Ziggy", "Zed", "Entry: Zed");
			act(phone, "type", "Network connection address:", address, address);
			act(phone, "toggle", "AutoPlay", "", "AutoPlay  [8 Switch: on]");
			act(phone, "toggle", "Allow any card", "", "played  [9 Switch: on]");
			act(phone, "toggle", "Debug", "", "Debug  [10 Switch: on]");
			phone.Send("back");
			screen = phone.WaitFor("Network connection failed");
			Assert.Contains("Welcome, Ann", screen);
			Assert.Contains("Clone round", screen);
			phone.Quit();
			// The first run must show these three pages in this order.
			Assert.Matches("(?s)=== Splash ===.*=== AdvancedSettings ===.*=== MainPage ===", output.ToString());

			(phone, output) = start();
			screen = phone.WaitFor("Network connection failed");
			Assert.Contains("Welcome, Ann", screen);
			Assert.Contains("Clone round", screen);
			act(phone, "tap", "AdvancedBtn", "", "=== AdvancedSettings ===");
			screen = act(phone, "tap", "More...", "", "Computer players:");
			phone.Quit();
			// On the second start the main page comes straight after the splash, so the settings
			// page shows only after it, opened by the tap.
			Assert.DoesNotMatch("(?s)AdvancedSettings.*MainPage", output.ToString());
			foreach (var shown in new[] { "Picker: The Saboteur", "Picker: 4 (3, 4)", "Entry: Zed", "Entry: " + address,
				"AutoPlay  [8 Switch: on]", "played  [9 Switch: on]", "Debug  [10 Switch: on]" })
				Assert.Contains(shown, screen);
		}

		[Fact]
		public void NetworkFailureFallsBackToLocalModeAndConnectAndDisconnectWork()
		{
			// The file is written before anything reads CrossSettings.Current, so the next line
			// loads these two values and adds the address to them.
			File.WriteAllText(freshSettings(), "{\"player_name\":\"Bea\",\"game_name\":\"queens\"}");
			var (address, port) = deadAddress();
			Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("net_address", address);
			var (phone, _) = start(OSAppTheme.Dark);
			var screen = phone.WaitFor("Network connection failed: ");
			Assert.Contains("(Connection refused", screen);
			Assert.Single(Regex.Matches(screen, "GameInfoView"));
			Assert.Contains("Local game\n  Bea\n", screen);
			Assert.DoesNotContain("Clone round", screen);
			// The Dark theme handed to the Phone sets the background resource to black.
			Assert.Equal(Color.Black, Application.Current.Resources["BackgroundColor"]);

			// Connect tries again: now something listens but never answers, so the app stays connecting.
			var listener = new TcpListener(IPAddress.Loopback, port);
			// A started listener lets connections queue, but nothing reads or answers them, so the
			// request hangs until Cancel is tapped.
			listener.Start();
			try
			{
				act(phone, "tap", "Connect", "", "Connecting...");
				screen = act(phone, "tap", "Cancel", "", "Playing in local mode");
				Assert.Contains("Local game\n  Bea\n", screen);
			}
			finally
			{
				// Quitting the phone before stopping the listener keeps the app from seeing a
				// refused connection during shutdown.
				phone.Quit();
				listener.Stop();
			}
		}
	}
}
