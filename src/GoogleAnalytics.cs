/*
 * Sends screen views and events to Google Analytics through one static GoogleAnalyticsV4
 * reference, which only the loading scene's Awake fetches, enables and starts a session on; later
 * scenes and Log reuse it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoogleAnalytics : MonoBehaviour 
{
    private static GoogleAnalyticsV4 _gAnalitycs;
	
    void Awake () 
    {
        if (SceneManager.GetActiveScene().buildIndex == (int)Scenes.Loading)
        {
            _gAnalitycs = GetComponent<GoogleAnalyticsV4>();
            _gAnalitycs.bundleVersion = 78.ToString();
            _gAnalitycs.enabled = true;
            _gAnalitycs.StartSession();
        }

        // Runs in every scene, so the loading scene must have run first for this reference to be
        // set.
        _gAnalitycs.LogScreen(SceneManager.GetActiveScene().name);
	}

    public static void Log(StatEventGroup eventCategory, string eventAction, string eventLabel, long value)
    {
        _gAnalitycs.LogEvent(eventCategory.ToString(), eventAction, eventLabel, value);
    }
}
