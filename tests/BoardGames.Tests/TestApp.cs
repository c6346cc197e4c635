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

		protected override object Invoke(MethodInfo method, object[] args) =>
			method.Name == nameof(IPlatformServices.GetAssemblies) ? new Assembly[0]
				: method.ReturnType == typeof(IResourceDictionary) ? new ResourceDictionary()
				: method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
	}
}
