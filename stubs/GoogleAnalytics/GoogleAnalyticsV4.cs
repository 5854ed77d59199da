// Stand-in for the Google Analytics for Unity plugin's GoogleAnalyticsV4: a MonoBehaviour that prints each event.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string bundleVersion;

    public void StartSession()
    {
        Debug.Log("[Analytics] session start, version " + bundleVersion);
    }

    public void LogScreen(string title)
    {
        Debug.Log("[Analytics] screen " + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("[Analytics] event " + eventCategory + "/" + eventAction + "/" + eventLabel + " " + value);
    }
}
