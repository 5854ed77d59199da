/*
 * Tracks one achievement built from a data dictionary and reports its progress to Google Play
 * Games. For Type 1, the count is kept in PlayerPrefs under "achiv_" plus Key, and completion is
 * reported once it reaches Total. Other types send a one-step increment on each matching event and
 * report completion when the caller's target is reached. SetValue and SetTarget set the starting
 * count and goal before Update is used, and Callback marks the achievement Unlocked and notifies
 * AchivManager.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;

public class GameAchiv
{
    public string Key;

    public string Name;

    public int Type;

    public int Total;

    public bool isEnabled;

    public AchivGroup Group;

    public AchivPrize Prize;

    public int TargetValue;

    public int CurrentValue;

    public int[] Parameters;

    public bool Unlocked;

    public GameAchiv(Dictionary<string, object> data)
    {
        Key = Convert.ToString(data["_id"]);
        Name = Convert.ToString(data["name"]);
        Type = Convert.ToInt32(data["type"]);
        Total = Convert.ToInt32(data["total"]);
        isEnabled = Convert.ToBoolean(data["isEnabled"]);
        Group = (AchivGroup) Convert.ToInt32(data["group"]);
        // The as-cast leaves Parameters null when "params" is not an int array, and a null filter
        // makes Update count every event.
        Parameters = data["params"] as int[];
    }

    public void SetValue(int val)
    {
        if (Type == 1)
        {
            CurrentValue = PlayerPrefs.GetInt("achiv_" + Key, 0);
            return;
        }

        CurrentValue = val;
    }

    public void SetTarget(int val)
    {
        if (Type == 1)
        {
            TargetValue = Total;
            return;
        }

        TargetValue = val;
    }


    public void Update(params int[] args)
    {
        // Fewer arguments than parameters cannot match the filter.
        var matches = Parameters == null || Parameters.Length <= args.Length;

        // Parameters act as a prefix filter: with Parameters {3, 1}, args (3, 1, 7) match, while
        // (3, 2) or (3) do not.
        if (matches && Parameters != null)
        {
            for (int i = 0; i < Parameters.Length; i++)
            {
                if (Parameters[i] != args[i])
                {
                    matches = false;
                }
            }
        }

        if (matches)
        {
            CurrentValue += 1;
            Report();
        }
    }

    public void Report()
    {

        Debug.Log(
            $"Report - Key:{Key},Name:{Name},Type:{Type},Total:{Total},Target:{TargetValue},Current:{CurrentValue}");

        // Type 1 saves the local count on every report but contacts the platform only once the
        // target is reached.
        if (Type == 1)
        {
            PlayerPrefs.SetInt("achiv_" + Key, CurrentValue);

            if (CurrentValue >= TargetValue)
            {
                PlayGamesPlatform.Instance.ReportProgress(Key, 100, Callback);
            }
        }
        else
        {
            if (CurrentValue >= TargetValue)
            {
                PlayGamesPlatform.Instance.ReportProgress(Key, 100, Callback);
            }
            else
            {
                PlayGamesPlatform.Instance.IncrementAchievement(Key, 1, Callback);
            }
        }
    }

    public void Callback(bool val)
    {
        // Increment callbacks below the target succeed without unlocking; only a successful call
        // at or past the target unlocks.
        if (val && CurrentValue >= TargetValue)
        {
            Unlocked = true;
            AchivManager.OnAchivPassed(Key);
        }
    }
}
