// Stand-in for the Google Analytics V3 plug-in: logs the events and screens instead of sending them.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("GoogleAnalytics.LogEvent: " + eventCategory + ", " + eventAction + ", " + eventLabel + ", " + value);
    }

    public void LogScreen(string title)
    {
        Debug.Log("GoogleAnalytics.LogScreen: " + title);
    }
}
