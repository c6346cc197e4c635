using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BoardGames.Tests
{
	/// <summary>
	/// A Xamarin.Forms Application for tests that register images (Images.AddResource reads
	/// Application.Current.RequestedTheme). The platform services answer every call with an
	/// empty value: no assemblies, empty system resources, unspecified theme.
	/// </summary>
	public class TestApp : DispatchProxy
	{
		public static void Ensure()
		{
			if (Application.Current != null)
				return;
			Device.PlatformServices = DispatchProxy.Create<IPlatformServices, TestApp>();
			DependencyService.RegisterSingleton(DispatchProxy.Create<ISystemResourcesProvider, TestApp>());
			new Application();
		}

		/// <summary>
		/// Starts App on the device stand-in, as the start program does, with its own settings file
		/// (the JSON members given, and a server address where nothing listens), then taps the local
		/// game's play button. A seed makes the shuffles and the computer players' choices repeat.
		/// </summary>
		public static TextDevice.Phone StartLocalGame(string settings, int? seed = null)
		{
			var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "boardgames-" + Guid.NewGuid() + ".json");
			System.IO.File.WriteAllText(path, "{" + settings + ",\"net_address\":\"http://127.0.0.1:1\"}");
			Environment.SetEnvironmentVariable("BOARDGAMES_SETTINGS", path);
			if (seed != null)
				Extensions.Rnd = new Random(seed.Value);
			var phone = new TextDevice.Phone();
			phone.Start(() => new BoardGames.App.App());
			phone.WaitFor("Network connection failed");
			phone.Send($"tap {phone.Number("StartBtn")}");
			return phone;
		}

		protected override object Invoke(MethodInfo method, object[] args) =>
			method.Name == nameof(IPlatformServices.GetAssemblies) ? new Assembly[0]
				: method.ReturnType == typeof(IResourceDictionary) ? new ResourceDictionary()
				: method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
	}
}
