/*
 * Runs three groups of engine tests: the platform sign-in wrapper, the JSON decoding of skins and
 * the user record, and the tool library's loading screen and bar. Each class starts from a state
 * it sets itself, either by resetting the engine in its constructor or by clearing shared statics
 * such as PlayerPrefs and LocalUser's flags. The sign-in tests assert right after each call
 * without running frames, so the callbacks have to fire before Init, SignIn and LogOut return. The
 * loader tests build their objects by hand and drive the engine clock with RunFor and RunUntil
 * until a callback flips a flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using Xunit;

/// <summary>
/// FirebaseAuth through the Android sign-in stand-in: Init, SignIn and LogOut reach their
/// callbacks with the local user, or with the error when sign-in is refused.
/// </summary>
[Collection("Engine")]
public class SdkTests
{
    /// <summary>
    /// Each test gets a fresh engine. LocalUser's flags are static, so they are set again here;
    /// otherwise a refusal left by another test could carry over.
    /// </summary>
    public SdkTests()
    {
        Engine.Reset();
        LocalUser.RefuseSignIn = false;
        LocalUser.SignInName = "Tester1";
        // Puts a FirebaseAuth component into the fresh scene before the static calls below.
        new GameObject("FirebaseAuth", typeof(FirebaseAuth));
    }

    [Fact]
    public void FirebaseAuthInitSignInAndLogOutReachTheirCallbacksWithTheUser()
    {
        string error = null;
        SocialUser user = null;

        // No frames run between the call and the asserts, so the callback must already have run by
        // the time Init returns. On success the error is an empty string, not null.
        FirebaseAuth.Init(new FirebaseData(), AuthProviders.Google, (e, u) => { error = e; user = u; });
        Assert.Equal(string.Empty, error);
        Assert.Equal("Tester1", user.DisplayName);
        Assert.Equal(AuthProviders.Google, user.Provider);
        Assert.Equal(Social.localUser.id, user.Id);
        Assert.False(string.IsNullOrEmpty(user.ServerAuthCode));
        // Init also keeps the user it reported as FirebaseAuth.User, and this is the same object,
        // not a copy.
        Assert.Same(user, FirebaseAuth.User);

        user = null;
        // SignIn with a different provider still reports the same local name, tagged with the
        // provider asked for.
        FirebaseAuth.SignIn(AuthProviders.Email, (e, u) => { error = e; user = u; });
        Assert.Equal(string.Empty, error);
        Assert.Equal(AuthProviders.Email, user.Provider);
        Assert.Equal("Tester1", user.DisplayName);

        // Logging out falls back to an anonymous user.
        user = null;
        // After LogOut the platform's local user is no longer authenticated, and the callback gets
        // an anonymous user instead of null.
        FirebaseAuth.LogOut((e, u) => { error = e; user = u; });
        Assert.Equal(string.Empty, error);
        Assert.True(user.Anonymous);
        Assert.False(Social.localUser.authenticated);
    }

    [Fact]
    public void RefusedSignInReachesTheCallbackWithTheError()
    {
        // The finally block resets the flag even when an assert fails, so the refusal cannot reach
        // later tests in the same collection.
        LocalUser.RefuseSignIn = true;
        try
        {
            string error = null;
            // The user starts non-null, so the later Assert.Null shows that the callback really
            // wrote null.
            SocialUser user = new SocialUser();
            FirebaseAuth.Init(new FirebaseData(), AuthProviders.Google, (e, u) => { error = e; user = u; });
            Assert.Equal(LocalUser.RefusedMessage, error);
            Assert.Null(user);

            // Clears the error so the next assert checks what SignIn reported, not what was left
            // over from Init.
            error = null;
            FirebaseAuth.SignIn(AuthProviders.Google, (e, u) => { error = e; user = u; });
            Assert.Equal(LocalUser.RefusedMessage, error);
            // A refused SignIn leaves no current user behind.
            Assert.Null(FirebaseAuth.User);
        }
        finally
        {
            LocalUser.RefuseSignIn = false;
        }
    }
}

/// <summary>
/// DataManager reads the server's JSON through the JsonFx stand-in into the game's classes.
/// </summary>
[Collection("Game statics")]
public class SdkJsonTests
{
    [Fact]
    public void DecodeSkinsReadsEachSkinWithItsAbilityIds()
    {
        // Each skin is looked up by its _id. Skins[1] is "Ninja" and Skins[2] is "Pirate", so a
        // zero-based list would fail these asserts.
        DataManager.DecodeSkins("[{\"_id\":1,\"name\":\"Ninja\",\"isDisplayedInShop\":true,\"isDisplayed\":true," +
            "\"abilitysId\":[2,5],\"specialprice\":\"\",\"goldprice\":250}," +
            "{\"_id\":2,\"name\":\"Pirate\",\"isDisplayedInShop\":false,\"isDisplayed\":true," +
            "\"abilitysId\":[3],\"specialprice\":\"sale\",\"goldprice\":0}]");

        Assert.Equal(2, DataManager.Skins.Count);
        Assert.Equal("Ninja", DataManager.Skins[1].Name);
        Assert.Equal(new[] { 2, 5 }, DataManager.Skins[1].AbilitysId);
        Assert.Equal(250, DataManager.Skins[1].GoldPrice);
        Assert.False(DataManager.Skins[2].IsDisplayedInShop);
        Assert.Equal("sale", DataManager.Skins[2].SpecialPrice);
    }

    [Fact]
    public void DecodeUserReadsTheUserRecord()
    {
        // Gives the test its own persistent data folder, and creates it, before decoding runs.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "sdktests");
        Directory.CreateDirectory(Application.persistentDataPath);
        // The UID decoded here is read back through SettingsManager from PlayerPrefs, so they are
        // cleared before and after to keep other tests from seeing it.
        PlayerPrefs.DeleteAll();
        // The time goes into the JSON in DateTime's default string form and must parse back to the
        // same value. It has zero seconds, so a format without seconds still round-trips.
        var lastUpdate = new DateTime(2024, 3, 5, 14, 30, 0);
        var json = "{\"uid\":\"u42\",\"name\":\"Tester1\",\"noAds\":0,\"skinId\":2,\"exp\":150,\"money\":1200," +
            "\"currentRank\":1,\"ranks\":[{\"isOpen\":true},{\"isOpen\":false}]," +
            "\"weaponsInventory\":[0,-1,2,-1]," +
            "\"tasks\":[{\"id\":3,\"isFinished\":false,\"isLooked\":true,\"currentResult\":4,\"target\":10,\"reward\":50}]," +
            "\"lastTaskUpdate\":\"" + lastUpdate + "\",\"skins\":[1,2]," +
            "\"weaponUpgradeLegend\":[[1,3,8],[9,13,16],[20,22,26],[29,31,35]]," +
            "\"kills\":30,\"deaths\":10,\"wins\":3,\"loss\":1,\"maxkills\":9," +
            "\"weaponsUsed\":{\"1\":12,\"9\":4},\"rate\":\"17\"}";

        DataManager.DecodeUser(Encoding.UTF8.GetBytes(json));
        var user = DataManager.User;

        Assert.Equal("u42", user.UID);
        Assert.Equal(1200, user.Money);
        Assert.Equal(new[] { true, false }, user.Ranks);
        Assert.Equal(new[] { 0, -1, 2, -1 }, user.WeaponsInventory);
        Assert.Equal(10, user.Tasks[0].target);
        Assert.Equal(lastUpdate, user.LastTaskUpgradeTime);
        Assert.Equal(new[] { 1, 2 }, user.Skins);
        // The expected value is the default legend, compared against what decoding made of the
        // weaponUpgradeLegend array.
        Assert.Equal(DataManager.defaultUpgradeLegend, user.WeaponUpgradeLegend);
        // Weapon 1 has the larger count in weaponsUsed (12 against 4).
        Assert.Equal(1, user.FavWeaponStat);
        // Kills 30 against deaths 10 and wins 3 against loss 1 both give 75 percent, so this
        // assert cannot tell which pair is used.
        Assert.Equal(75, user.PercStat);
        // The rate arrives as the string "17" and comes out as an integer.
        Assert.Equal(17, user.WorldStat);
        Assert.Equal("u42", SettingsManager.GetAnonymousUID());
        PlayerPrefs.DeleteAll();
    }
}

/// <summary>
/// The tool library's loading screen (ToolsLib.Loader.LoadManager and its LoadBar): fades and slides
/// that follow one another, and loads chained from a load's callback.
/// </summary>
[Collection("Engine")]
public class ToolsLibLoaderTests
{
    public ToolsLibLoaderTests()
    {
        Engine.Reset();
    }

    /// <summary>
    /// The bar's Root is its own transform cast to RectTransform. The progress image and percent
    /// text are made children of the bar.
    /// </summary>
    static ToolsLib.Loader.LoadBar MakeBar(Transform parent)
    {
        var bar = new GameObject("Bar", typeof(ToolsLib.Loader.LoadBar)).GetComponent<ToolsLib.Loader.LoadBar>();
        bar.transform.SetParent(parent);
        bar.Root = (RectTransform)bar.transform;
        bar.ProgressBar = new GameObject("Progress", typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>();
        bar.ProgressText = new GameObject("Percent", typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
        bar.ProgressBar.transform.SetParent(bar.transform);
        bar.ProgressText.transform.SetParent(bar.transform);
        return bar;
    }

    /// <summary>A loading screen kept over scene loads.</summary>
    static void MakeLoader()
    {
        // The object stays inactive while the fields are filled in, because Unity does not run a
        // component's Awake on an inactive object. The loader therefore sees FadeGroup, Bar and
        // Modules set once it is activated below.
        var go = new GameObject("Loader");
        go.SetActive(false);
        var loader = go.AddComponent<ToolsLib.Loader.LoadManager>();
        loader.FadeGroup = go.AddComponent<CanvasGroup>();
        loader.Bar = MakeBar(go.transform);
        loader.Modules = new GameObject[0];
        // The loader survives scene loads, which the LoadLevel test relies on.
        UnityEngine.Object.DontDestroyOnLoad(go);
        go.SetActive(true);
    }

    [Fact]
    public void LoadBarHiddenDuringItsShowCallsBackOnceHidden()
    {
        var bar = MakeBar(null);
        bool hidden = false, showedWhenHidden = true;
        // The Hide below starts 0.1 s into the show animation, before the show has finished.
        bar.Show(() => { });
        Engine.RunFor(0.1f);
        // Records Showed at the moment the hide callback runs, and it is expected to be false by
        // then.
        bar.Hide(() => { hidden = true; showedWhenHidden = bar.Showed; });
        Assert.True(Engine.RunUntil(() => hidden, 2f));
        Assert.False(showedWhenHidden);
        Assert.Equal(-179f, bar.Root.anchoredPosition.y);
    }

    [Fact]
    public void HideDuringTheFadeInEndsHidden()
    {
        // The first Hide brings the loader to a known hidden state. A Show is then cut off 0.2 s
        // in by a second Hide, which must still finish.
        MakeLoader();
        bool hidden = false;
        ToolsLib.Loader.LoadManager.Hide(() => hidden = true);
        Assert.True(Engine.RunUntil(() => hidden, 5f));
        hidden = false;
        ToolsLib.Loader.LoadManager.Show(() => { }, false);
        Engine.RunFor(0.2f);
        ToolsLib.Loader.LoadManager.Hide(() => hidden = true);
        Assert.True(Engine.RunUntil(() => hidden, 5f));
    }

    [Fact]
    public void ShowFromAHideCallbackFadesIn()
    {
        MakeLoader();
        bool shown = false;
        // The Show starts from inside the Hide's completion callback and must still reach its own
        // callback.
        ToolsLib.Loader.LoadManager.Hide(() => ToolsLib.Loader.LoadManager.Show(() => shown = true, false));
        Assert.True(Engine.RunUntil(() => shown, 5f));
    }

    [Fact]
    public void LoadLevelFromAnOnLoadCallbackCallsItsOwnCallback()
    {
        // Scene 0 builds the loader, while scenes 43 and 44 each hold a single marker object.
        Engine.RegisterScene(0, "ToolsLibLoading", MakeLoader);
        Engine.RegisterScene(43, "ToolsLib43", () => new GameObject("InScene43"));
        Engine.RegisterScene(44, "ToolsLib44", () => new GameObject("InScene44"));
        try
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            // One frame lets scene 0 load, so the loader exists before LoadLevel is called.
            Engine.Frame();
            bool chained = false;
            // The second LoadLevel starts from inside the first load's callback. The chained flag
            // is set only when the nested load finishes, and the marker of scene 44 confirms it.
            ToolsLib.Loader.LoadManager.LoadLevel(43, false,
                () => ToolsLib.Loader.LoadManager.LoadLevel(44, false, () => chained = true));
            Assert.True(Engine.RunUntil(() => chained, 10f));
            Assert.NotNull(GameObject.Find("InScene44"));
        }
        finally
        {
            // Registers the Host's scene builders again, so later tests load the game's scenes and
            // not the test scenes set up above.
            Host.SceneBuilders.Register(Host.SceneBuilders.ServerIp, Host.SceneBuilders.ServerPort);
        }
    }
}
