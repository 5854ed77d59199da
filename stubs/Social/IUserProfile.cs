// Stand-in for Unity's UnityEngine.SocialPlatforms.IUserProfile: a user's name and id.
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }

        string id { get; }
    }
}
