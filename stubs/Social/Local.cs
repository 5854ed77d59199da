// Stand-in for Unity's UnityEngine.SocialPlatforms.Local: the default platform (Game Center's place); it signs in the one local user.
// Its views show only to a signed-in user.
namespace UnityEngine.SocialPlatforms
{
    public class Local : ISocialPlatform
    {
        public ILocalUser localUser { get { return Impl.LocalUser.Instance; } }

        public void ShowAchievementsUI()
        {
            if (!localUser.authenticated) { Debug.Log("[Social] not signed in"); return; }
            Debug.Log("[Social] Achievements UI: no achievements on the local platform");
        }

        public void ShowLeaderboardUI()
        {
            if (!localUser.authenticated) { Debug.Log("[Social] not signed in"); return; }
            Debug.Log("[Social] Leaderboard UI: no scores on the local platform");
        }
    }
}
