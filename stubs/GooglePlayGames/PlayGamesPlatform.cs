// Stand-in for the Google Play Games plugin's GooglePlayGames.PlayGamesPlatform: signs in the one local user
// (UnityEngine.SocialPlatforms.Impl.LocalUser); achievements and scores are kept in memory; the UI calls print what they would show.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;

        private readonly Dictionary<string, Achievement> _achievements = new Dictionary<string, Achievement>();
        private readonly Dictionary<string, long> _scores = new Dictionary<string, long>();
        private string _defaultLeaderboard;

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform()); }
        }

        /// <summary>
        /// Makes this platform Social.Active.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return LocalUser.Instance; } }

        /// <summary>
        /// silent is ignored; the plugin uses it to sign in without showing UI.
        /// </summary>
        public void Authenticate(Action<bool, string> callback, bool silent)
        {
            var ok = LocalUser.Instance.SignIn();
            callback(ok, ok ? string.Empty : LocalUser.RefusedMessage);
        }

        public void SignOut()
        {
            LocalUser.Instance.SignOut();
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(_achievements.Keys.Select(k => (IAchievement)new PlayGamesAchievement { id = k }).ToArray());
        }

        /// <summary>
        /// Null for an achievement this platform has not seen.
        /// </summary>
        public Achievement GetAchievement(string achievementId)
        {
            Achievement a;
            return _achievements.TryGetValue(achievementId, out a) ? a : null;
        }

        /// <summary>
        /// 100 or more unlocks the achievement. Fails when no user is signed in.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            // Below 100 this only logs, whereas the plugin reveals an achievement at 0 and turns a
            // percentage into steps for an incremental one.
            if (!Check(callback)) return;
            var a = Get(achievementID);
            if (progress >= 100.0) a.IsUnlocked = true;
            Debug.Log("[PlayGames] achievement " + achievementID + " progress " + progress);
            if (callback != null) callback(true);
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (!Check(callback)) return;
            // Steps add up against no total, so this never unlocks, unlike the plugin once the
            // achievement's total is reached.
            var a = Get(achievementID);
            a.IsIncremental = true;
            a.CurrentSteps += steps;
            Debug.Log("[PlayGames] achievement " + achievementID + " steps " + a.CurrentSteps);
            if (callback != null) callback(true);
        }

        public void SetDefaultLeaderboardForUI(string lbid)
        {
            _defaultLeaderboard = lbid;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!Check(callback)) return;
            // The last score overwrites the stored one even when lower, while the service keeps
            // the best.
            _scores[board] = score;
            Debug.Log("[PlayGames] score " + score + " on " + board);
            if (callback != null) callback(true);
        }

        public void ShowAchievementsUI()
        {
            if (!Check(null)) return;
            Debug.Log("[PlayGames] Achievements UI: " + string.Join(", ", _achievements.Values.Select(a =>
                a.Id + (a.IsUnlocked ? " unlocked" : " " + a.CurrentSteps + " steps"))));
        }

        public void ShowLeaderboardUI()
        {
            if (!Check(null)) return;
            long score;
            Debug.Log("[PlayGames] Leaderboard UI: " + _defaultLeaderboard + " " + localUser.userName + " " +
                (_defaultLeaderboard != null && _scores.TryGetValue(_defaultLeaderboard, out score) ? score.ToString() : "no score"));
        }

        private bool Check(Action<bool> callback)
        {
            if (localUser.authenticated) return true;
            Debug.Log("[PlayGames] not signed in");
            if (callback != null) callback(false);
            return false;
        }

        private Achievement Get(string id)
        {
            Achievement a;
            if (!_achievements.TryGetValue(id, out a))
            {
                a = new Achievement { Id = id };
                _achievements[id] = a;
            }
            return a;
        }

        private class PlayGamesAchievement : IAchievement
        {
            public string id { get; set; }
        }
    }
}
