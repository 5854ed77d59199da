// Scene 0 Loading: the loading screen, the main server's gateway, analytics and the audio manager, all kept
// over scene loads, then Boot goes on to the sign-in scene.
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class SceneBuilders
    {
        public static void LoadingScene()
        {
            // The loading screen first: SWLoadManager must wake before anything calls its statics.
            var canvas = Root("LoadingCanvas");
            var loader = Child<SWLoadManager>(canvas, "LoadingScreen");
            loader.FadeGroup = Add<CanvasGroup>(loader.gameObject);
            loader.FadeGroup.alpha = 0f;
            var bar = Child<SWLoadBar>(loader, "Bar");
            bar.Root = (RectTransform)bar.transform;
            bar.ProgressBar = Img(bar, "ProgressBar");
            bar.ProgressBar.type = Image.Type.Filled;
            bar.ProgressText = Label(bar, "ProgressText", "0 %");
            loader.Bar = bar;
            // Module ids are the indexes; module 1 is hidden before the game quits.
            loader.Modules = new[] { Obj("Logo", loader), Obj("Tips", loader) };
            Object.DontDestroyOnLoad(canvas);

            // SWGateway.Main: the main server's connection for the whole run.
            var gateway = Add<SWGateway>(Obj("Gateway"));
            gateway.MainNet = Add<SWNetController>(gateway.gameObject);
            Object.DontDestroyOnLoad(gateway);

            var analytics = Obj("GoogleAnalytics");
            Add<GoogleAnalyticsV4>(analytics);
            Add<GoogleAnalytics>(analytics);
            Object.DontDestroyOnLoad(analytics);

            var audio = Add<AudioManager>(Obj("AudioManager"));
            audio.AmbientMusic = Child<AudioSource>(audio, "AmbientMusic");
            audio.MenuSounds = Child<AudioSource>(audio, "MenuSounds");
            Object.DontDestroyOnLoad(audio);

            Add<Boot>(Obj("Boot"));
        }
    }
}
