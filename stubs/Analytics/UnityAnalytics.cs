// Stand-in for the analytics service (UnityEngine.Cloud.Analytics): no event leaves this machine;
// each prints one line with its name and values.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Cloud.Analytics
{
	public static class UnityAnalytics
	{
		public static void StartSDK(string appId)
		{
			Player.Log("Analytics: StartSDK " + appId);
		}

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Player.Log("Analytics: " + customEventName + " {" + string.Join(", ", eventData.Select(e => e.Key + "=" + e.Value)) + "}");
		}
	}
}
