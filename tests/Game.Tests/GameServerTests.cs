using System.Collections.Concurrent;
using System.Text;
using WebSocketSharp;
using WebSocketSharp.Net;
using Xunit;

/// <summary>
/// The game server stand-in on a loopback port, asked through a raw websocket-sharp client that
/// frames packets as SWNetController does. (SWNetController itself can't connect on .NET 10 yet:
/// websocket-sharp's ConnectAsync and SendAsync use Delegate.BeginInvoke, which .NET does not run.)
/// </summary>
public class GameServerTests
{
    [Fact]
    public void GuestSignsInGetsUserAndBuysSkin()
    {
        var server = GameServer.Program.Start(17700, 17701, 0);
        var replies = new BlockingCollection<byte[]>();
        using var socket = new WebSocket("ws://127.0.0.1:17700/");
        socket.SetCookie(new Cookie("uid", "") { HttpOnly = true });
        socket.SetCookie(new Cookie("nick", "Tester") { HttpOnly = true });
        socket.OnMessage += (s, e) => replies.Add(e.RawData);
        socket.Connect();

        byte[] Ask(byte target, byte method, int id, byte[] data)
        {
            var packet = new byte[8 + data.Length];
            packet[0] = target;
            packet[1] = method;
            BitConverter.GetBytes(id).CopyTo(packet, 2);
            data.CopyTo(packet, 8);
            socket.Send(packet);
            Assert.True(replies.TryTake(out var reply, 5000));
            Assert.Equal(id, BitConverter.ToInt32(reply, 2));
            return reply.Skip(8).ToArray();
        }

        string signIn = Encoding.UTF8.GetString(Ask(0, 1, 1, new byte[0]));
        string user = Encoding.UTF8.GetString(Ask(1, 0, 2, new byte[0]));
        int bought = BitConverter.ToInt32(Ask(1, 11, 3, BitConverter.GetBytes(1)), 0);
        string after = Encoding.UTF8.GetString(Ask(1, 0, 4, new byte[0]));
        server.Stop();

        string uid = System.Text.Json.JsonDocument.Parse(signIn).RootElement.GetProperty("uid").GetString();
        Assert.Contains("\"versionState\":0", signIn);
        Assert.Contains("\"uid\":\"" + uid + "\"", user);
        Assert.Contains("\"name\":\"Tester\"", user);
        Assert.Contains("\"money\":500", user);
        Assert.Equal(1, bought);
        Assert.Contains("\"money\":200", after);
        Assert.Contains("\"skins\":[0,1]", after);
    }
}
