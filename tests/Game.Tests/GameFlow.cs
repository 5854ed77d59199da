using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WebSocketSharp.Server;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The start as the Host joins it, for the tests: the game server stand-in on a free loopback port, the
/// Host's scene builders, scene 0 loaded and the frames run. PlayerPrefs live in a folder of its own, so a
/// second start in the same test is the same player's next start.
/// </summary>
internal sealed class GameFlow : IDisposable
{
    public readonly int Port = FreePort();
    public readonly WebSocketServer Server;
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-flow-" + Guid.NewGuid().ToString("N"));

    public GameFlow()
    {
        Server = GameServer.Program.Start(Port, FreePort(), 0, Path.Combine(DataPath, "server-users.json"));
    }

    public void Dispose()
    {
        Engine.Reset();
        Server.Stop();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    /// <summary>Starts the game afresh and runs until the sign-in form shows, the loading screen gone.</summary>
    public AuthForm StartToSignIn()
    {
        Engine.Reset();
        Host.Program.Setup(RuntimePlatform.Android, DataPath);
        Host.SceneBuilders.Register("127.0.0.1", Port);
        SceneManager.LoadScene((int)Scenes.Loading);
        Assert.True(Run(() => SceneManager.GetActiveScene().buildIndex == (int)Scenes.Authorisation
            && Engine.ActiveComponents(typeof(SWLoadManager)).Count == 0, 30));
        return Find<AuthForm>();
    }

    /// <summary>Runs until the menu shows the user and the loading screen is gone.</summary>
    public static MainController WaitForMenu()
    {
        Assert.True(Run(() => MainController.instance != null && MainController.instance.Money.text.Length > 0
            && Engine.ActiveComponents(typeof(SWLoadManager)).Count == 0, 60), Host.Commands.Screen());
        return MainController.instance;
    }

    /// <summary>A guest signs in to the menu: a new one types the nick, a known one goes straight in.</summary>
    public MainController SignInToMenu(string nick = "Bob")
    {
        var auth = StartToSignIn();
        auth.SelectAnounimus();
        Engine.Frame();
        if (Engine.ActiveComponents(typeof(InputField)).Count > 0)
        {
            Find<InputField>().text = nick;
            auth.PlayClick();
        }
        return WaitForMenu();
    }

    /// <summary>The server's record of the signed-in player.</summary>
    public static GameServer.UserRecord Record()
    {
        return GameServer.UserRecord.SignIn(DataManager.User.UID, null, null, null);
    }

    /// <summary>Runs frames until done() or the real-time timeout; the server answers on its own threads.</summary>
    public static bool Run(Func<bool> done, double seconds = 10)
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

    /// <summary>The n-th active component of that type.</summary>
    public static T Find<T>(int n = 0) where T : Component
    {
        return (T)Engine.ActiveComponents(typeof(T))[n];
    }

    /// <summary>
    /// Presses the active button that the scene builders wired to T.method (what `click` in the start
    /// does), then runs a frame.
    /// </summary>
    public static void Press<T>(string method, int n = 0) where T : Component
    {
        var button = Engine.ActiveComponents(typeof(Button)).Cast<Button>().Where(b => b.GetComponent<Host.Build.Click>() is var c
            && c != null && c.Target is T && c.Method == method).ElementAt(n);
        button.onClick.Invoke();
        Engine.Frame();
    }

    /// <summary>What the game prints (Debug.Log, OpenURL) while act runs.</summary>
    public static string Printed(Action act)
    {
        var old = Console.Out;
        var text = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(text));
        try { act(); }
        finally { Console.SetOut(old); }
        return text.ToString();
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
