using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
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
    private readonly string _data = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(_data, true); } catch (IOException) { }
    }

    [Fact]
    public void GuestSignsInToTheMenu()
    {
        int port = FreePort();
        var server = GameServer.Program.Start(port, FreePort(), 0);
        try
        {
            Engine.Reset();
            Host.Program.Setup(RuntimePlatform.Android, _data);
            Host.SceneBuilders.Register("127.0.0.1", port);
            SceneManager.LoadScene((int)Scenes.Loading);

            // The loading bar fills, the sign-in scene loads and the loading screen fades out.
            Assert.True(Run(() => SceneManager.GetActiveScene().buildIndex == (int)Scenes.Authorisation
                && Engine.ActiveComponents(typeof(SWLoadManager)).Count == 0, 30));
            var auth = (AuthForm)Engine.ActiveComponents(typeof(AuthForm))[0];

            // A new guest gets the nick form; the nick typed there is cleaned by VerifyNick.
            auth.SelectAnounimus();
            Engine.Frame();
            var nick = (InputField)Assert.Single(Engine.ActiveComponents(typeof(InputField)));
            nick.text = "Bob the #1!";
            auth.VerifyNick(nick.text);
            Assert.Equal("Bob the 1", nick.text);
            auth.PlayClick();

            Assert.True(Run(() => MainController.instance != null && MainController.instance.Money.text.Length > 0
                && Engine.ActiveComponents(typeof(SWLoadManager)).Count == 0, 60));
            var menu = MainController.instance;
            Assert.Equal((int)Scenes.Main, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal("Bob the 1", DataManager.User.DisplayName);
            Assert.Equal("Bob the 1", menu.Table.Nick.text);
            Assert.Equal(DataManager.NumberFormatter(DataManager.User.Money), menu.Money.text);
            Assert.Equal(DataManager.User.SkinId.ToString(), menu.UserSkinImage.sprite.name);
            // The UID that the server gave is kept for the next start.
            Assert.False(string.IsNullOrEmpty(DataManager.User.UID));
            Assert.Equal(DataManager.User.UID, SettingsManager.GetAnonymousUID());
        }
        finally
        {
            server.Stop();
        }
    }

    /// <summary>Runs frames until done() or the real-time timeout; the server answers on its own threads.</summary>
    private static bool Run(Func<bool> done, double seconds)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            Engine.Frame();
            Thread.Sleep(1);
        }
        return true;
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
