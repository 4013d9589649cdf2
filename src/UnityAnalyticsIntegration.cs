/*
 * Starts the Unity Analytics SDK with a project ID when the component starts.
 */
using UnityEngine;
using UnityEngine.Cloud.Analytics;

public class UnityAnalyticsIntegration : MonoBehaviour
{
	
    // Use this for initialization
    private void Start()
    {
        UnityAnalytics.StartSDK("YOUR-UNITY-ANALYTICS-PROJECT-ID");
    }
}
