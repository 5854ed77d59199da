using System;
using UnityEngine;

/// <summary>
/// Seasonal events: each runs in its own dates of the year, and each keeps numbered states (for
/// example "window dismissed") in PlayerPrefs.
/// </summary>
public static class EventsManager
{
    private static bool _decorationsActive;

    /// <summary>
    /// Shown in menus, hidden in battle. No decoration object reads the flag yet.
    /// </summary>
    public static void SetActiveEventsDecorations(bool active)
    {
        _decorationsActive = active;
    }

    /// <summary>
    /// Halloween runs from 15 October to 10 November, Cristmass from 15 December to 15 January.
    /// </summary>
    public static bool GetEventStatus(EventsTypes eventType)
    {
        var today = DateTime.Today;
        switch (eventType)
        {
            case EventsTypes.Halloween:
                return (today.Month == 10 && today.Day >= 15) || (today.Month == 11 && today.Day <= 10);
            case EventsTypes.Cristmass:
                return (today.Month == 12 && today.Day >= 15) || (today.Month == 1 && today.Day <= 15);
        }
        return false;
    }

    public static bool GetState(EventsTypes eventType, int index)
    {
        return PlayerPrefs.GetInt(StateKey(eventType, index), 0) == 1;
    }

    public static void SetState(EventsTypes eventType, int index, bool state)
    {
        PlayerPrefs.SetInt(StateKey(eventType, index), state ? 1 : 0);
        PlayerPrefs.Save();
    }

    private static string StateKey(EventsTypes eventType, int index)
    {
        return "event_" + eventType + "_" + index;
    }
}
