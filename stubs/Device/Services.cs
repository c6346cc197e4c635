// Stand-in for the services a Xamarin.Forms platform backend gives (Forms.Init on a phone):
// IPlatformServices on the main loop, the device's screen info, system resources, the properties
// store and the animation ticker.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TextDevice
{
	public class PlatformServices : IPlatformServices
	{
		readonly MainLoop loop;

		public PlatformServices(MainLoop loop)
		{
			this.loop = loop;
		}

		public OSAppTheme RequestedTheme { get; set; } = OSAppTheme.Light;

		public bool IsInvokeRequired => !loop.IsLoopThread;

		public string RuntimePlatform => "TextDevice";

		public void BeginInvokeOnMainThread(Action action) => loop.Post(action);

		public void StartTimer(TimeSpan interval, Func<bool> callback) => loop.StartTimer(interval, callback);

		public Ticker CreateTicker() => new LoopTicker(loop);

		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

		public string GetHash(string input) => GetMD5Hash(input);

		public string GetMD5Hash(string input) =>
			string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

		/// <summary>
		/// Every colour name gives Color.Default here, where a phone backend resolves the name to a
		/// platform colour.
		/// </summary>
		public Color GetNamedColor(string name) => Color.Default;

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: case NamedSize.Caption: return 12;
				case NamedSize.Medium: case NamedSize.Subtitle: return 16;
				case NamedSize.Large: case NamedSize.Header: return 20;
				case NamedSize.Title: return 24;
				default: return 14;
			}
		}

		/// <summary>A plain size: a label's text at 8 by 20 per character, other leaf views 40 by 40.</summary>
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
		{
			string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
			if (text == null)
				return new SizeRequest(new Size(40, 40));
			var lines = text.Split('\n');
			double width = lines.Max(line => line.Length) * 8 + (view is Label ? 0 : 16);
			double lineCount = lines.Length;
			if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint)
			{
				lineCount += Math.Ceiling(width / widthConstraint) - 1;
				width = widthConstraint;
			}
			return new SizeRequest(new Size(width, Math.Max(lineCount * 20, view is Label ? 20 : 40)));
		}

		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
			new HttpClient().GetStreamAsync(uri, cancellationToken);

		/// <summary>
		/// Throws, where a phone backend returns the app's isolated storage.
		/// </summary>
		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

		/// <summary>
		/// The URI is ignored, where a phone opens it in the browser or the app that handles it.
		/// </summary>
		public void OpenUriAction(Uri uri)
		{
		}

		public void QuitApplication() => loop.Quit();
	}

	public class ScreenInfo : DeviceInfo
	{
		public ScreenInfo(Size size)
		{
			ScaledScreenSize = PixelScreenSize = size;
		}

		public override Size PixelScreenSize { get; }
		public override Size ScaledScreenSize { get; }
		public override double ScalingFactor => 1;
	}

	public class SystemResources : ISystemResourcesProvider
	{
		/// <summary>
		/// The dictionary is empty, so none of the system styles that a phone backend defines are
		/// available.
		/// </summary>
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}

	/// <summary>Application.Properties, kept in memory.</summary>
	public class PropertiesStore : IDeserializer
	{
		static IDictionary<string, object> stored = new Dictionary<string, object>();

		public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
			Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(stored));

		public Task SerializePropertiesAsync(IDictionary<string, object> properties)
		{
			stored = new Dictionary<string, object>(properties);
			return Task.CompletedTask;
		}
	}

	/// <summary>Signals animations every 16 ms on the main loop while enabled.</summary>
	public class LoopTicker : Ticker
	{
		readonly MainLoop loop;
		int generation;

		public LoopTicker(MainLoop loop)
		{
			this.loop = loop;
		}

		protected override void EnableTimer()
		{
			int current = ++generation;
			loop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
			{
				if (current != generation)
					return false;
				SendSignals();
				return current == generation;
			});
		}

		protected override void DisableTimer() => generation++;
	}
}
