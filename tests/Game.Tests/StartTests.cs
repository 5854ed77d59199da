using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;
using Xunit;

// The game keeps its state in statics (DataManager, SettingsManager, the engine stand-in), so the
// test classes take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests;

/// <summary>
/// The start as the Host joins it: the Host's scene builders, the game server stand-in on a loopback
/// port, scene 0 loaded and the frames run; a new guest signs in to the menu.
/// </summary>
[Collection("Engine")]
public class StartTests : IDisposable
{
    private readonly GameFlow _game = new GameFlow();

    public void Dispose()
    {
        _game.Dispose();
    }

    [Fact]
    public void GuestSignsInToTheMenu()
    {
        // The loading bar fills, the sign-in scene loads and the loading screen fades out.
        var auth = _game.StartToSignIn();

        // A new guest gets the nick form; the nick typed there is cleaned by VerifyNick.
        auth.SelectAnounimus();
        Engine.Frame();
        var nick = (InputField)Assert.Single(Engine.ActiveComponents(typeof(InputField)));
        nick.text = "Bob the #1!";
        auth.VerifyNick(nick.text);
        Assert.Equal("Bob the 1", nick.text);
        auth.PlayClick();

        var menu = GameFlow.WaitForMenu();
        Assert.Equal((int)Scenes.Main, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("Bob the 1", DataManager.User.DisplayName);
        Assert.Equal("Bob the 1", menu.Table.Nick.text);
        Assert.Equal(DataManager.NumberFormatter(DataManager.User.Money), menu.Money.text);
        Assert.Equal(DataManager.User.SkinId.ToString(), menu.UserSkinImage.sprite.name);
        // The UID that the server gave is kept for the next start.
        Assert.False(string.IsNullOrEmpty(DataManager.User.UID));
        Assert.Equal(DataManager.User.UID, SettingsManager.GetAnonymousUID());
    }

    [Fact]
    public void UpdateOnAnIPhoneLeavesTheAndroidStoreAlone()
    {
        var auth = _game.StartToSignIn();
        Application.platform = RuntimePlatform.IPhonePlayer;
        Assert.DoesNotContain("market://", GameFlow.Printed(auth.UpdateClick));
    }

    [Fact]
    public void RefusedPlatformSignInIsToldInThePlayersLanguage()
    {
        var auth = _game.StartToSignIn();
        LocalUser.RefuseSignIn = true;
        try
        {
            auth.SelectProvider();
            Assert.True(GameFlow.Run(() => Engine.ActiveComponents(typeof(Text)).Exists(t => ((Text)t).text == "Could not sign in with Google Play Games.")));
        }
        finally
        {
            LocalUser.RefuseSignIn = false;
        }
    }
}
