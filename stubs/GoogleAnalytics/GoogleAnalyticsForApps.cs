// Stand-in for the Google Analytics for apps client: sends nothing and logs what it was given.
using UnityEngine;

public class GoogleAnalyticsForApps
{
	public GoogleAnalyticsForApps(string profileId, string appName, string appVersion, MonoBehaviour owner)
	{
		Debug.Log("GoogleAnalytics: profile " + profileId + ", app " + appName + " " + appVersion);
	}

	public void TrackSession(bool start)
	{
		Debug.Log("GoogleAnalytics: session " + (start ? "start" : "end"));
	}

	public void TrackEvent(string category, string action, string label, int value)
	{
		Debug.Log("GoogleAnalytics: event " + category + " / " + action + " / " + label + " / " + value);
	}
}
