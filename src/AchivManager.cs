/*
 * Keeps the enabled achievements from JSON game data in a static map keyed by achievement id,
 * syncs their progress with Google Play Games, and forwards gameplay events to them by group. Init
 * must run first: it fills the map, drops the ones Play Games reports as unlocked, and calls its
 * callback only after the platform answers. AchivHandle then updates every remaining achievement
 * of a group, and OnAchivPassed removes one so it stops receiving updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using JsonFx.Json;
using UnityEngine;

public class AchivManager  {

    public static void Init(string data, Action callback)
    {
        // Guest or lower, Local, the editor and macOS skip the platform; the callback still runs
        // so startup continues, and the map keeps whatever it held.
        if(SettingsManager.Provider <= AuthProviders.Guest || Application.isEditor ||
            SettingsManager.Provider == AuthProviders.Local ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            callback();
            return;
        }

        Achivs.Clear();

        var gameDataAchivs = JsonReader.Deserialize(data) as Dictionary<string, object>[];

        foreach (var doc in gameDataAchivs)
        {
            var ach = new GameAchiv(doc);
            if (ach.isEnabled)
            {
                // Dictionary.Add throws if two enabled entries share a key.
                Achivs.Add(ach.Key, ach);
            }
        }

        PlayGamesPlatform.Instance.LoadAchievements(achivs =>
        {            
            foreach (var achiv in achivs)
            {
                var playAchiv = PlayGamesPlatform.Instance.GetAchievement(achiv.id);
                if (playAchiv.IsUnlocked)
                {
                    OnAchivPassed(playAchiv.Id);
                }
                else
                {
                    if (!Achivs.ContainsKey(achiv.id))
                    {
                        continue;
                    }

                    var curAchiv = Achivs[achiv.id];
                    curAchiv.SetValue(playAchiv.CurrentSteps);
                    // Non-incremental achievements get a target of one step.
                    curAchiv.SetTarget(playAchiv.IsIncremental ? playAchiv.TotalSteps : 1);
                    
                }
            }
            callback();
            
        });
        
    }

    public static void OnAchivPassed(string key)
    {
        if (!Achivs.ContainsKey(key))
        {
            return;
        }

        Achivs.Remove(key);
    }

    public static void AchivHandle(AchivGroup group, params int[] args)
    {
        if(SettingsManager.Provider <= AuthProviders.Guest || Application.isEditor)
        {
            return;
        }
        
        var achivs = Achivs.Where(k => k.Value.Group == group);

        foreach (var achiv in achivs)
        {
            achiv.Value.Update(args);
        }
    }
    
    
    /// <summary>
    /// Shared by all the static methods; Init clears and refills it.
    /// </summary>
    private static readonly Dictionary<string, GameAchiv> Achivs = new Dictionary<string, GameAchiv>();

    public static void SetLeaderBoardScore(string leaderBoardId, long score, Action<bool> callback)
    {
        PlayGamesPlatform.Instance.SetDefaultLeaderboardForUI(leaderBoardId);
        PlayGamesPlatform.Instance.ReportScore(score, leaderBoardId, callback);
    }
}
