// Stands in for Microsoft.AppCenter (AppCenter, Analytics, Crashes): prints what it is given.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		public static void Start(string appSecret, params Type[] services)
		{
			Console.WriteLine("[AppCenter] Start " + string.Join(", ", services.Select(s => s.Name)));
		}
	}
}

namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics
	{
		public static void TrackEvent(string name, IDictionary<string, string> properties = null)
		{
			Console.WriteLine("[AppCenter] Event " + name + (properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value))));
		}
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public static class Crashes
	{
	}
}
