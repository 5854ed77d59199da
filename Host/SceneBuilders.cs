// The scene builders: what Unity's scene files hold. Each creates its scene's objects with the components
// that the code expects there (shared/reference/jobs.md 1), in the order their Awake must run, and sets
// the fields that the code indexes, counts or instantiates; the engine stand-in fills the other
// serialized fields of component and GameObject types.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class SceneBuilders
    {
        /// <summary>The game server's address, set on GameLoader in the sign-in scene.</summary>
        public static string ServerIp = "127.0.0.1";
        public static int ServerPort = 7700;

        /// <summary>Registers the builders of scenes 0 Loading, 1 Authorisation, 2 Main and 3 Arena.</summary>
        public static void Register(string serverIp, int serverPort)
        {
            ServerIp = serverIp;
            ServerPort = serverPort;
            Engine.RegisterScene((int)Scenes.Loading, "Loading", Begin(LoadingScene));
            Engine.RegisterScene((int)Scenes.Authorisation, "Authorisation", Begin(AuthorisationScene));
            Engine.RegisterScene((int)Scenes.Main, "Main", Begin(MainScene));
            Engine.RegisterScene((int)Scenes.Arena, "Arena", Begin(ArenaScene));
        }

        private static UnityEngine.Events.UnityAction Begin(UnityEngine.Events.UnityAction builder)
        {
            return () =>
            {
                Build.Made.RemoveAll(c => c == null);
                builder();
            };
        }

        /// <summary>A screen-space canvas root.</summary>
        private static Canvas Root(string name)
        {
            return Build.Add<Canvas>(Build.Obj(name));
        }
    }
}
