// Stand-in for the game's battle server: one connection of the battle service (jobs.md 3.3); the room is BattleRoom.
using System;
using System.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
    /// <summary>
    /// One player's battle socket. The cookie "hash" that (0,3) gave names the user; the player
    /// then joins the room, which pushes CLIENT_CONNECT at once. Packets are framed as on the main
    /// service: [0] target, [1] method, [2..5] Int32 packet id, [6..7] 0, then the payload.
    /// </summary>
    public class BattleService : WebSocketBehavior
    {
        private BattleRoom.Player _player;

        protected override void OnOpen()
        {
            WebSocketSharp.Net.Cookie cookie = Context.CookieCollection["hash"];
            UserRecord user = cookie == null ? null : UserRecord.FindByBattleHash(cookie.Value.Trim('"'));
            if (user == null)
            {
                Console.WriteLine("battle: unknown hash");
                Context.WebSocket.Close(CloseStatusCode.PolicyViolation, "unknown hash");
                return;
            }
            _player = BattleRoom.Join(user, SendPacket);
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            byte[] packet = e.RawData;
            if (_player == null || packet.Length < 8)
            {
                return;
            }
            _player.Room.Receive(_player, packet[1], BitConverter.ToInt32(packet, 2), packet.Skip(8).ToArray());
        }

        protected override void OnClose(CloseEventArgs e)
        {
            if (_player != null)
            {
                _player.Room.Leave(_player);
            }
        }

        /// <summary>
        /// Sends one packet with target StatePackageType.START; a closed socket drops it.
        /// </summary>
        private void SendPacket(byte method, int packetId, byte[] data)
        {
            var packet = new byte[8 + data.Length];
            packet[0] = (byte)Network.StatePackageType.START;
            packet[1] = method;
            BitConverter.GetBytes(packetId).CopyTo(packet, 2);
            data.CopyTo(packet, 8);
            if (State == WebSocketState.Open)
            {
                try
                {
                    Send(packet);
                }
                catch (InvalidOperationException)
                {
                }
            }
        }
    }
}
