// Stand-in for Unity's UnityEngine.Social: the active social platform and its local user; the UI calls print what they would show.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform _active;

        /// <summary>
        /// The default platform is Local (Game Center's place); PlayGamesPlatform.Activate replaces it.
        /// </summary>
        public static ISocialPlatform Active
        {
            get { return _active ?? (_active = new Local()); }
            set { _active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}
