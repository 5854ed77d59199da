// Stand-in for Unity's UnityEngine.SocialPlatforms.Impl.LocalUser: the one local user of every sign-in stand-in
// (Social, GooglePlayGames, the Android sign-in activity), named by a setting.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        /// <summary>
        /// Stand-in setting: the user's name, from the environment variable SIGNIN_USER (default "Player").
        /// </summary>
        public static string SignInName = Environment.GetEnvironmentVariable("SIGNIN_USER") ?? "Player";

        /// <summary>
        /// Stand-in setting: when true every sign-in is refused. From SIGNIN_REFUSE=1; tests may set it.
        /// </summary>
        public static bool RefuseSignIn = Environment.GetEnvironmentVariable("SIGNIN_REFUSE") == "1";

        public const string RefusedMessage = "Sign-in refused";

        public static readonly LocalUser Instance = new LocalUser();

        private bool _authenticated;

        public string userName { get { return _authenticated ? SignInName : string.Empty; } }

        /// <summary>
        /// A stable id made from the name.
        /// </summary>
        public string id { get { return _authenticated ? "local-" + SignInName : "0"; } }

        public bool authenticated { get { return _authenticated; } }

        public void Authenticate(Action<bool, string> callback)
        {
            var ok = SignIn();
            if (callback != null)
            {
                callback(ok, ok ? string.Empty : RefusedMessage);
            }
        }

        /// <summary>
        /// Signs the user in unless the setting refuses; true when signed in.
        /// </summary>
        public bool SignIn()
        {
            _authenticated = !RefuseSignIn;
            Debug.Log(_authenticated ? "[Social] signed in as " + SignInName : "[Social] " + RefusedMessage);
            return _authenticated;
        }

        public void SignOut()
        {
            _authenticated = false;
            Debug.Log("[Social] signed out");
        }
    }
}
