/*
 * Tests the game's helper services against the engine: translation lookup, task cards, alerts and
 * queries, a coroutine runner that outlives scene loads, the battle splash, a sprite hit
 * animation, the loading screen during sign-in, and bundle loads. The constructor resets the
 * engine and loads one English translation, which the lookup, task card and query tests all read.
 * Most tests wire up their components by hand and then advance time with Frame, RunFor or
 * RunUntil. The sign-in and loader tests instead start a full GameFlow and wait on scene or
 * component state with a timeout.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityTools.Localization;
using Xunit;

/// <summary>
/// The small services that the first commit calls but does not declare: translations, alerts and
/// queries, the coroutine runner, the battle splash, the toggle group and the hit animation.
/// </summary>
[Collection("Engine")]
public class ServicesTests
{
    public ServicesTests()
    {
        Engine.Reset();
        // The translation text covers a '#' comment line, both CRLF and LF line ends, an escaped
        // \n inside a value, and an '=' inside a value.
        LanguageManager.SetTranslations("en", new TextAsset(
            "# test translation\n$Task_3=Kill {0} enemies with {1}\r\n$complete=Done\n$yes=Yes\n$no=No\n$two=a=b\\nc\n"));
    }

    static T Make<T>(string name) where T : Component
    {
        // Creates a GameObject that carries only the requested component and returns that
        // component.
        return new GameObject(name, typeof(T)).GetComponent<T>();
    }

    [Fact]
    public void GetPutsTheArgumentsInAndGivesTheKeyWhenItIsMissing()
    {
        // A missing argument leaves its placeholder as it is. Here "10" fills {0} and {1} stays.
        Assert.Equal("Kill 10 enemies with {1}", LanguageManager.Get("$Task_3", "10"));
        Assert.Equal("Kill 10 enemies with knife", LanguageManager.Get("$Task_3", "10", "knife"));
        // Only the first '=' splits key from value, and the escaped \n becomes a real newline.
        Assert.Equal("a=b\nc", LanguageManager.Get("$two"));
        // An unknown key comes back unchanged, and any arguments given with it are ignored.
        Assert.Equal("$nothere", LanguageManager.Get("$nothere", "1"));
    }

    [Fact]
    public void TaskCardShowsTheTranslatedTaskWithItsTarget()
    {
        // As the menu shows a daily task: the description key is "$Task_" + id, the target its argument.
        DataManager.User = (UserClass)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(UserClass));
        // Set before the card is initialised, together with a user object whose constructor never
        // runs.
        DataManager.Settings["TaskRefreshPrice"] = 5;
        var card = Make<TaskCard>("Card");
        card.TaskDescriptionText = Make<Text>("Description");
        card.RewardValueText = Make<Text>("Reward");
        card.BackPriceValueText = Make<Text>("Price");
        card.ProgressText = Make<Text>("Progress");
        card.ProgressFiller = Make<Image>("Filler");
        card.TakeRewardButton = new GameObject("Take");
        card.CloseTaskButton = new GameObject("Close");
        card.BackPriceContainer = new GameObject("PriceBox");
        var data = new System.Collections.Generic.Dictionary<string, object> {
            { "id", 3 }, { "isFinished", true }, { "isLooked", false }, { "currentResult", 10 }, { "target", 10 }, { "reward", 50 } };

        // Task 3 is finished. The description takes the target 10 as its first argument, and
        // progress shows the $complete translation, "Done".
        card.Init(0, null, new TaskClass(data));
        Assert.Equal("Kill 10 enemies with {1}", card.TaskDescriptionText.text);
        Assert.Equal("Done", card.ProgressText.text);

        // The same dictionary is reused. Task 4 has no translation, so the card shows the bare
        // key.
        data["id"] = 4;
        data["isFinished"] = false;
        card.Init(0, null, new TaskClass(data));
        Assert.Equal("$Task_4", card.TaskDescriptionText.text);
    }

    [Fact]
    public void QueryRunsThePressedActionAndCloses()
    {
        // As MainController.EscapeHandler asks: the first action quits, the second cancels.
        int ran = -1;
        AlertManager.Query("Exit", "Leave the game?", () => ran = 0, () => ran = 1);
        var buttons = UnityEngine.Object.FindObjectsOfType<Button>();
        // One button per action, named by index. The text "No" comes from the $no translation.
        Assert.Equal(new[] { "Button0", "Button1" }, buttons.Select(b => b.name).OrderBy(n => n).ToArray());
        Assert.Equal("No", buttons.First(b => b.name == "Button1").GetComponent<Text>().text);

        // Clicks the second button, then runs one frame so the destroyed alert is really gone.
        buttons.First(b => b.name == "Button1").OnPointerClick(null);
        Engine.Frame();
        Assert.Equal(1, ran);
        Assert.Null(GameObject.Find("AlertQuery"));
    }

    [Fact]
    public void QueryWithOneActionCanBeClosedWithoutIt()
    {
        // As BattleUI.ClickExit asks with only ClickStrongExit.
        bool ran = false;
        // Even with a single action the query still has a second button, and that button closes
        // the query without running anything.
        AlertManager.Query("Exit", "Leave the battle?", () => ran = true);
        var no = UnityEngine.Object.FindObjectsOfType<Button>().Single(b => b.name == "Button1");
        no.OnPointerClick(null);
        Engine.Frame();
        Assert.False(ran);
        Assert.Null(GameObject.Find("AlertQuery"));
    }

    [Fact]
    public void ShowKeepsTheMessageForItsSeconds()
    {
        // With a 2 s life, the message is still there at 1.5 s and gone by 2.5 s.
        AlertManager.Show("Server unavailable", 2f);
        Engine.RunFor(1.5f);
        Assert.Equal("Server unavailable", GameObject.Find("Alert").GetComponent<Text>().text);
        Engine.RunFor(1f);
        Assert.Null(GameObject.Find("Alert"));
    }

    /// <summary>
    /// Adds one to the counter on each frame, forever. The array lets the test read the count from
    /// outside the iterator.
    /// </summary>
    static IEnumerator CountFrames(int[] counter)
    {
        while (true)
        {
            counter[0]++;
            yield return null;
        }
    }

    [Fact]
    public void MonoToolsCoroutinesSurviveASceneLoad()
    {
        Engine.RegisterScene(41, "Services41", () => new GameObject("InScene41"));
        var counter = new int[1];
        UnityTools.Tools.MonoTools.Coroutine(CountFrames(counter));
        Engine.RunFor(0.1f);
        int before = counter[0];
        Assert.True(before > 0);
        // The count keeps rising after the scene change, so the runner is not destroyed with the
        // old scene.
        UnityEngine.SceneManagement.SceneManager.LoadScene(41);
        Engine.RunFor(0.1f);
        Assert.NotNull(GameObject.Find("InScene41"));
        Assert.True(counter[0] > before);
    }

    [Fact]
    public void BattleSplashHoldsTheSceneUntilOnContinueLoad()
    {
        // As BattleController.ShowAdsAndLoadMain: load, show the interstitial, then continue.
        Engine.RegisterScene(42, "Services42", () => new GameObject("InScene42"));
        var splash = Make<BattleSplash>("Splash");
        bool loaded = false;
        // The callback fires once loading is done, yet the scene does not activate until
        // OnContinueLoad. The check 0.2 s later confirms the scene is still not there.
        splash.Load(42, () => loaded = true);
        Assert.True(Engine.RunUntil(() => loaded, 2f));
        Engine.RunFor(0.2f);
        Assert.Null(GameObject.Find("InScene42"));

        splash.OnContinueLoad();
        Assert.True(Engine.RunUntil(() => GameObject.Find("InScene42") != null, 2f));
        // The splash survives the scene activation, and only Hide(true) followed by a frame
        // removes it.
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<BattleSplash>());

        // As MainController.ActivateMain hides it once the menu is up.
        UnityEngine.Object.FindObjectOfType<BattleSplash>().Hide(true);
        Engine.Frame();
        Assert.Null(UnityEngine.Object.FindObjectOfType<BattleSplash>());
    }

    [Fact]
    public void SpriteAnimBackPlaysItsFramesAndHandsItselfBack()
    {
        var effect = Make<SpriteAnimBack>("Hit");
        var frames = new[] { new Sprite(), new Sprite() };
        SpriteAnimBack done = null;
        // The callback receives the animation component itself. By then the last frame is left on
        // the renderer and the object is deactivated.
        effect.Animate(frames, sab => done = sab);
        Engine.Frame();
        Assert.Same(frames[0], effect.GetComponent<SpriteRenderer>().sprite);
        Assert.True(Engine.RunUntil(() => done != null, 1f));
        Assert.Same(effect, done);
        Assert.Same(frames[1], effect.GetComponent<SpriteRenderer>().sprite);
        Assert.False(effect.gameObject.activeSelf);
    }

    [Fact]
    public void SignInWhileTheLoadingScreenFadesOutStillReachesTheMenu()
    {
        // The guest presses Play as soon as the sign-in form shows, while the loading screen still
        // fades out: ConnectToServer's Show must take over from that fade.
        using var game = new Game.Tests.GameFlow();
        // Builds the Host on loopback with the game's port, then loads the Loading scene. The wait
        // ends once the sign-in form exists and the loading screen's alpha has dropped below 0.5,
        // which means it is partway through fading out.
        Host.Program.Setup(RuntimePlatform.Android, game.DataPath);
        Host.SceneBuilders.Register("127.0.0.1", game.Port);
        UnityEngine.SceneManagement.SceneManager.LoadScene((int)Scenes.Loading);
        Assert.True(Game.Tests.GameFlow.Run(() => Engine.ActiveComponents(typeof(AuthForm)).Count > 0
            && Game.Tests.GameFlow.Find<SWLoadManager>().FadeGroup.alpha < 0.5f, 30));
        var auth = Game.Tests.GameFlow.Find<AuthForm>();
        // One frame after choosing anonymous sign-in, the name field can be filled in, and Play is
        // then pressed while the fade is still running.
        auth.SelectAnounimus();
        Engine.Frame();
        Game.Tests.GameFlow.Find<InputField>().text = "Bob";
        auth.PlayClick();
        Assert.True(Game.Tests.GameFlow.Run(() => MainController.instance != null, 30));
    }

    [Fact]
    public void ShowCalledFromAHideCallbackRunsItsOwnCallback()
    {
        using var game = new Game.Tests.GameFlow();
        // Starts the game as far as the sign-in scene, so the loading manager is up before Hide is
        // called.
        game.StartToSignIn();
        bool shown = false;
        SWLoadManager.Hide(() => SWLoadManager.Show(() => shown = true, false));
        Assert.True(Engine.RunUntil(() => shown, 10f));
        // The loading manager is still active after the nested Show.
        Assert.NotEmpty(Engine.ActiveComponents(typeof(SWLoadManager)));
    }

    [Fact]
    public void ABundleOpenedAgainAfterAnUnloadServesTheNextLoads()
    {
        Host.Program.Setup(RuntimePlatform.Android, Path.Combine(Path.GetTempPath(), "services-bundles"));
        var got = new System.Collections.Generic.List<TextAsset>();
        // Loads the same asset four times, with the unload flag set to true, false, false and
        // true. Each load waits for its own callback before the next one starts.
        foreach (bool unload in new[] { true, false, false, true })
        {
            int count = got.Count;
            SWBundleManager.LoadResource<TextAsset>("translation.en", unload, t => got.Add(t));
            Assert.True(Engine.RunUntil(() => got.Count > count, 2f));
        }
        // The bundle opened by the second load is the one the third load finds.
        Assert.NotNull(got[1]);
        Assert.Same(got[1], got[2]);
    }

    [Fact]
    public void ALoadOfAComponentTypeGivesThatComponentOfThePrefab()
    {
        Host.Program.Setup(RuntimePlatform.Android, Path.Combine(Path.GetTempPath(), "services-bundles"));
        OptionsWindow window = null;
        bool called = false;
        // Asking for a component type returns that component from the prefab, whose object keeps
        // the asset's name.
        SWBundleManager.LoadResource<OptionsWindow>("options_win", true, w => { window = w; called = true; });
        Assert.True(Engine.RunUntil(() => called, 2f));
        Assert.NotNull(window);
        Assert.Equal("options_win", window.gameObject.name);
    }
}
