/*
 * Each test starts its own game server on a free loopback port, with the users file in a folder of
 * this instance, and talks to it through the game's SWNetController. Replies come on the server's
 * threads, so every request is followed by GameFlow.Run, which spins engine frames until the
 * callback has filled a variable. The first test buys skins, then restarts the server on the same
 * port and file to show the record is read back. The second follows the battle address from the
 * main server's reply and checks that UnSubscribe ends the pushes.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// The game server stand-in on a loopback port, asked through the game's own SWNetController and
/// read back into the game's classes.
/// </summary>
[Collection("Engine")]
public class GameServerTests : IDisposable
{
    /// <summary>
    /// A fresh GUID per instance keeps the users file and persistentDataPath of one test away from
    /// every other test.
    /// </summary>
    private readonly string _data = Path.Combine(Path.GetTempPath(), "server-tests-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        Engine.Reset();
        // Directory.Delete throws DirectoryNotFoundException, an IOException, when nothing created
        // the folder; that case and busy files are ignored so cleanup cannot fail a test.
        try { Directory.Delete(_data, true); } catch (IOException) { }
    }

    [Fact]
    public void GuestBuysSkinWithAndWithoutTheGold()
    {
        int port = Game.Tests.GameFlow.FreePort();
        // The path is held in a local so the restart below can hand the very same file to the new
        // server.
        string users = Path.Combine(_data, "server-users.json");
        var server = GameServer.Program.Start(port, Game.Tests.GameFlow.FreePort(), 0, users);
        try
        {
            Engine.Reset();
            Application.persistentDataPath = _data;
            SWNetController net = null;
            // Each call builds a new controller, so after the restart the old connection is simply
            // replaced; an empty uid leaves the server to assign one, which the sign-in reply then
            // contains.
            void Connect(string uid)
            {
                net = new GameObject("Net").AddComponent<SWNetController>();
                net.Connect("127.0.0.1", port, "wss://game.example", null,
                    new KeyValuePair<string, string>("uid", uid), new KeyValuePair<string, string>("nick", "Tester"));
            }
            Connect("");

            // Sends one request and spins frames for up to 5 s until its callback sets reply; a
            // timeout fails the assert.
            byte[] Ask(byte target, byte method, byte[] data)
            {
                byte[] reply = null;
                net.Send(target, method, data, bb => reply = bb);
                Assert.True(Game.Tests.GameFlow.Run(() => reply != null, 5));
                return reply;
            }

            // Target 0, method 1 is the sign-in; Ready is set only after its reply, the same order
            // the second test keeps in its callback, and then (1, 0) fetches the user bytes.
            string signIn = Encoding.UTF8.GetString(Ask(0, 1, new byte[0]));
            net.Ready = true;
            DataManager.DecodeUser(Ask(1, 0, new byte[0]));
            Assert.Contains(DataManager.User.UID, signIn);
            Assert.Equal("Tester", DataManager.User.DisplayName);
            // 500 is the starting balance the numbers below count from.
            Assert.Equal(500, DataManager.User.Money);

            // Skin 1 costs 300 of the 500; skin 4 costs 2000 and is refused.
            Assert.Equal(1, BitConverter.ToInt32(Ask(1, 11, BitConverter.GetBytes(1)), 0));
            Assert.True(BitConverter.ToInt32(Ask(1, 11, BitConverter.GetBytes(4)), 0) <= 0);
            // The buy replies carry only an int status, so the user is fetched again to see money
            // and skins.
            DataManager.DecodeUser(Ask(1, 0, new byte[0]));
            // 500 − 300 for skin 1 = 200; the refused skin 4 took nothing.
            Assert.Equal(200, DataManager.User.Money);
            Assert.Contains(1, DataManager.User.Skins);
            Assert.DoesNotContain(4, DataManager.User.Skins);

            // A restart reads the records file: the same uid, renamed before, finds its record.
            net.Send(1, 5, Encoding.UTF8.GetBytes("Alice"));
            // The rename has no reply callback, so the test waits until the file on disk holds the
            // new name, which proves the record was written before the server stops.
            Assert.True(Game.Tests.GameFlow.Run(() => File.Exists(users) && File.ReadAllText(users).Contains("Alice"), 5));
            server.Stop();
            // Same port and same file: whatever the new server knows of the player can only have
            // come from that file.
            server = GameServer.Program.Start(port, Game.Tests.GameFlow.FreePort(), 0, users);
            // The kept UID lets the server find the saved record instead of making a new guest.
            Connect(DataManager.User.UID);
            Ask(0, 1, new byte[0]);
            net.Ready = true;
            DataManager.DecodeUser(Ask(1, 0, new byte[0]));
            Assert.Equal("Alice", DataManager.User.DisplayName);
            Assert.Equal(200, DataManager.User.Money);
            Assert.Contains(1, DataManager.User.Skins);
        }
        finally
        {
            // server was reassigned by the restart, so this stops whichever instance is current.
            server.Stop();
        }
    }

    [Fact]
    public void UnSubscribeStopsTheBattlePushesOfThatMethod()
    {
        int port = Game.Tests.GameFlow.FreePort();
        var server = GameServer.Program.Start(port, Game.Tests.GameFlow.FreePort(), 0, Path.Combine(_data, "server-users.json"));
        try
        {
            Engine.Reset();
            Application.persistentDataPath = _data;
            var main = new GameObject("Main").AddComponent<SWNetController>();
            // No uid pair is sent, so this signs in as a new guest.
            main.Connect("127.0.0.1", port, "wss://game.example", null, new KeyValuePair<string, string>("nick", "Tester"));
            byte[] reply = null;
            // The calls are chained in the callback: Ready is set after the sign-in reply, then
            // (0, 3) asks for a battle. Its reply is read below as an int port in bytes 0–3, a
            // length in byte 4, then that many UTF-8 bytes of hash.
            main.Send(0, 1, bb =>
            {
                main.Ready = true;
                main.Send(0, 3, b3 => reply = b3);
            });
            Assert.True(Game.Tests.GameFlow.Run(() => reply != null, 5));

            // As RemoteServer subscribes: the room pushes a SYNC every SyncPeriod until the handler goes.
            var battle = new GameObject("Battle").AddComponent<SWNetController>();
            int syncs = 0;
            // The handler is registered before Connect so it is in place when the first push
            // arrives.
            battle.Subscribe((byte)Network.StatePackageType.START, (byte)Network.ProcedureType.CLIENT_SERVER_SYNC, (code, data) => syncs++);
            battle.Ready = true;
            battle.Connect("127.0.0.1", BitConverter.ToInt32(reply, 0), "wss://battle.example",
                new KeyValuePair<string, string>("hash", Encoding.UTF8.GetString(reply, 5, reply[4])));
            Assert.True(Game.Tests.GameFlow.Run(() => syncs > 0, 5));

            battle.UnSubscribe((byte)Network.StatePackageType.START, (byte)Network.ProcedureType.CLIENT_SERVER_SYNC);
            int before = syncs;
            // Run returns false on timeout; 0.6 s of frames with the counter unchanged is what
            // shows the pushes stopped.
            Assert.False(Game.Tests.GameFlow.Run(() => syncs > before, 0.6));
        }
        finally
        {
            server.Stop();
        }
    }
}
