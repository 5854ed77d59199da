// Stand-in for Unity's UnityEngine.SocialPlatforms.ISocialPlatform: the members that Social passes on.
namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ShowAchievementsUI();

        void ShowLeaderboardUI();
    }
}
