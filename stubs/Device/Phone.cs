// Stand-in for a phone running a Xamarin.Forms app (the platform backend's part): it initialises
// Xamarin.Forms on a main loop, loads the application, lays its pages out at the screen size,
// sends them Appearing and Disappearing as they are shown and hidden, and shows alerts and action
// sheets. What the screen shows is printed as text (TextScreen) and commands act on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TextDevice
{
	public class Phone
	{
		public MainLoop Loop { get; } = new MainLoop();
		public PlatformServices Services { get; }
		public Size ScreenSize { get; }
		public Application App { get; private set; }
		/// <summary>Where screens are printed as they change; null prints nothing.</summary>
		public TextWriter Output { get; set; }

		readonly TextScreen textScreen;
		readonly List<AlertArguments> alerts = new List<AlertArguments>();
		readonly List<ActionSheetArguments> sheets = new List<ActionSheetArguments>();
		readonly HashSet<Element> hooked = new HashSet<Element>();
		readonly object screenLock = new object();
		string screen = "";
		Exception failure;
		Thread loopThread;
		Page shownRoot, shownLeaf;

		public Phone(double width = 400, double height = 700, OSAppTheme theme = OSAppTheme.Light, TextWriter output = null)
		{
			ScreenSize = new Size(width, height);
			Output = output;
			textScreen = new TextScreen(this);
			Services = new PlatformServices(Loop) { RequestedTheme = theme };
			Device.PlatformServices = Services;
			Device.Info = new ScreenInfo(ScreenSize);
			DependencyService.Register<ISystemResourcesProvider, SystemResources>();
			DependencyService.Register<IDeserializer, PropertiesStore>();
			Ticker.SetDefault(new LoopTicker(Loop));
			Loop.Idle += () => Refresh(false);
		}

		/// <summary>Runs the phone on the calling thread, taking commands from input, until quit.</summary>
		public void Run(Func<Application> createApp, TextReader input)
		{
			new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null)
					Send(line);
				Send("quit");
			}) { IsBackground = true }.Start();
			Loop.Post(() => load(createApp));
			Loop.Run();
		}

		/// <summary>Runs the phone on a thread of its own (for tests).</summary>
		public void Start(Func<Application> createApp)
		{
			Loop.Post(() => load(createApp));
			loopThread = new Thread(() =>
			{
				try { Loop.Run(); }
				catch (Exception ex) { failure = ex; }
				lock (screenLock)
					Monitor.PulseAll(screenLock);
			}) { IsBackground = true };
			loopThread.Start();
		}

		/// <summary>Posts a command to the main loop: tap N, type N TEXT, pick N ITEM, toggle N, back, ok, cancel, show, quit.</summary>
		public void Send(string command) => Loop.Post(() =>
		{
			var message = textScreen.Execute(command);
			if (message != null)
				Output?.WriteLine(message);
		});

		/// <summary>Ends the main loop; from another thread, waits until it ended.</summary>
		public void Quit()
		{
			MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
			MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
			Loop.Quit();
			if (!Loop.IsLoopThread)
				loopThread?.Join();
		}

		/// <summary>The screen as last printed.</summary>
		public string Screen
		{
			get { lock (screenLock) return screen; }
		}

		/// <summary>Waits until the screen shows text and returns the screen.</summary>
		public string WaitFor(string text, int timeoutMs = 20000)
		{
			var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
			lock (screenLock)
			{
				while (!screen.Contains(text))
				{
					if (failure != null)
						throw new Exception("The phone's main loop ended", failure);
					var left = deadline - DateTime.UtcNow;
					if (left <= TimeSpan.Zero)
						throw new TimeoutException($"'{text}' not shown; the screen is:\n{screen}");
					Monitor.Wait(screenLock, left);
				}
				return screen;
			}
		}

		/// <summary>The number of the element whose text holds text, else the first one on the line that holds it.</summary>
		public int Number(string text)
		{
			var s = Screen;
			var item = Regex.Matches(s, @"\[(\d+) ([^\]]*)\]").FirstOrDefault(m => m.Groups[2].Value.Contains(text));
			if (item == null)
				item = Regex.Match(s.Split('\n').FirstOrDefault(line => line.Contains(text)) ?? "", @"\[(\d+) ");
			return item.Success ? int.Parse(item.Groups[1].Value) : throw new ArgumentException($"'{text}' not on the screen:\n{s}");
		}

		/// <summary>Sets the theme the device requests and tells the app.</summary>
		public void SetTheme(OSAppTheme theme) => Loop.Post(() =>
		{
			Services.RequestedTheme = theme;
			App.TriggerThemeChanged(new AppThemeChangedEventArgs(theme));
		});

		internal IList<AlertArguments> Alerts => alerts;

		internal IList<ActionSheetArguments> Sheets => sheets;

		internal Page TopPage => App?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App?.MainPage;

		internal static Page Leaf(Page page) => page is NavigationPage navigation ? Leaf(navigation.CurrentPage) : page;

		void load(Func<Application> createApp)
		{
			App = createApp();
			App.DescendantAdded += (sender, args) => enable(args.Element);
			App.PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName == nameof(Application.MainPage))
					Loop.Post(showPages);
			};
			App.ModalPushed += (sender, args) => Loop.Post(showPages);
			App.ModalPopped += (sender, args) => Loop.Post(showPages);
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => alerts.Add(args));
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => sheets.Add(args));
			// As on a phone, the main page shows before the app's OnStart runs.
			showPages();
			Refresh(false);
			Loop.Post(() =>
			{
				App.SendStart();
				showPages();
			});
		}

		/// <summary>Lays out the page now shown and sends Appearing and Disappearing where it changed.</summary>
		void showPages()
		{
			var top = TopPage;
			if (top == null)
				return;
			enable(top);
			var leaf = Leaf(top);
			if (top != shownRoot)
			{
				shownRoot?.SendDisappearing();
				shownRoot = top;
				shownLeaf = leaf;
				layout(top, leaf);
				top.SendAppearing();
			}
			else if (leaf != shownLeaf)
			{
				shownLeaf?.SendDisappearing();
				shownLeaf = leaf;
				layout(top, leaf);
				leaf.SendAppearing();
			}
		}

		void layout(Page top, Page leaf)
		{
			var bounds = new Rectangle(Point.Zero, ScreenSize);
			top.Layout(bounds);
			leaf.Layout(bounds);
			forceLayout(leaf);
		}

		static void forceLayout(Element element)
		{
			if (element is Page page)
				page.ForceLayout();
			else if (element is Layout layout)
				layout.ForceLayout();
			foreach (var child in ((IElementController)element).LogicalChildren)
				forceLayout(child);
		}

		/// <summary>Makes an element and its descendants platform-enabled, bottom-up, and hooks what a backend handles.</summary>
		void enable(Element element)
		{
			if (element is VisualElement visual && visual.IsPlatformEnabled)
				return;
			foreach (var child in ((IElementController)element).LogicalChildren.ToList())
				enable(child);
			if (element is Page page && NavigationPage.GetTitleView(page) is View titleView)
				enable(titleView);
			if (element is NavigationPage navigation && hooked.Add(navigation))
			{
				navigation.Pushed += (sender, args) => Loop.Post(showPages);
				// As on a phone, a popped page disappears while it is still on the navigation stack.
				((INavigationPageController)navigation).PopRequested += (sender, args) =>
				{
					if (args.Page == shownLeaf)
					{
						shownLeaf = null;
						args.Page.SendDisappearing();
					}
				};
				navigation.Popped += (sender, args) => Loop.Post(showPages);
				navigation.PoppedToRoot += (sender, args) => Loop.Post(showPages);
			}
			if (element is ScrollView scroll && hooked.Add(scroll))
				scroll.ScrollToRequested += (sender, args) => Loop.Post(() =>
				{
					((IScrollViewController)scroll).SetScrolledPosition(args.ScrollX, args.ScrollY);
					((IScrollViewController)scroll).SendScrollFinished();
				});
			if (element is VisualElement ve)
				ve.IsPlatformEnabled = true;
		}

		/// <summary>Prints the screen if it changed since last printed (or always).</summary>
		internal void Refresh(bool always)
		{
			var top = TopPage;
			if (top == null)
				return;
			var text = textScreen.Render(top, Leaf(top));
			lock (screenLock)
			{
				if (text == screen && !always)
					return;
				screen = text;
				Monitor.PulseAll(screenLock);
			}
			Output?.Write(text);
			Output?.Flush();
		}
	}
}
