// Stand-in for Unity's UnityEngine.SocialPlatforms.ILocalUser: the signed-in user of this device.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool, string> callback);

        bool authenticated { get; }
    }
}
