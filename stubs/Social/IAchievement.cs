// Stand-in for Unity's UnityEngine.SocialPlatforms.IAchievement: an achievement by its id.
namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; set; }
    }
}
