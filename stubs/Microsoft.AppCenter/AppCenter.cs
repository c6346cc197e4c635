// Stand-in for Microsoft.AppCenter (telemetry service, not served here): the members the app calls.
// Start accepts the app secret and the services and does nothing else.
using System;

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		public static void Start(string appSecret, params Type[] services)
		{
		}
	}
}

namespace Microsoft.AppCenter.Analytics
{
	public class Analytics
	{
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public class Crashes
	{
	}
}

namespace Microsoft.AppCenter.Distribute
{
	public class Distribute
	{
	}
}
