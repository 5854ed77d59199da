// Stand-in for the Google Play Games plugin's GooglePlayGames.BasicApi.Achievement: an achievement's state, kept in memory by PlayGamesPlatform.
namespace GooglePlayGames.BasicApi
{
    public class Achievement
    {
        public string Id { get; set; }

        public bool IsIncremental { get; set; }

        public bool IsUnlocked { get; set; }

        public int CurrentSteps { get; set; }

        public int TotalSteps { get; set; }
    }
}
